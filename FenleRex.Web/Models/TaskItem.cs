/*
 * Two records for tasks. TaskInfo is a short row for a list, and TaskItem is the full record with
 * who created and last changed it and when. Each is keyed by its string Id, and dates and flags
 * are nullable, so they may be absent.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace FenleRex.Web.Models
{
    /// <summary>
    /// List row for tasks; DueDate is UTC and User is a display string.
    /// </summary>
    public class TaskInfo
    {
        /// <summary>
        /// The Key attribute marks Id as the row's identity for data tools that read
        /// DataAnnotations.
        /// </summary>
        [Key()]
        public string Id { get; set; }
        public string Status { get; set; }
        public string Subject { get; set; }
        public string Contact { get; set; }
        public string RelatedTo { get; set; }
        public Nullable<DateTime> DueDate { get; set; }
        public string User { get; set; }
    }

    /// <summary>
    /// Full task record; ContactName is the contact's "First Last" name, ParentName the parent's
    /// display name.
    /// </summary>
    public class TaskItem
    {
        [Key()]
        public string Id { get; set; }

        /// <summary>
        /// CreatedBy and ModifiedUserId hold user ids, and CreatedByUser and ModifiedByUser hold
        /// the matching names.
        /// </summary>
        public string CreatedBy { get; set; }
        public string CreatedByUser { get; set; }
        public Nullable<DateTime> DateEntered { get; set; }

        public string ModifiedUserId { get; set; }
        public string ModifiedByUser { get; set; }
        public Nullable<DateTime> DateModified { get; set; }

        public string Subject { get; set; }
        public Nullable<DateTime> StartDateTime { get; set; }
        public Nullable<DateTime> DueDateTime { get; set; }
        public Nullable<bool> StartDateFlag { get; set; }
        public Nullable<bool> DueDateFlag { get; set; }
        public string Priority { get; set; }
        public string AssignedTo { get; set; }
        public string Status { get; set; }
        /// <summary>
        /// ParentType, ParentId and ParentName together name the record the task hangs under.
        /// </summary>
        public string ParentType { get; set; }
        public string ParentId { get; set; }
        public string ParentName { get; set; }
        public string ContactName { get; set; }
        public string Description { get; set; }
    }
}
