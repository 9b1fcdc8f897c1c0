/*
 * Holds bug data in two shapes: BugInfo, a short record of number, subject, status, type,
 * priority, fix release and user, and BugItem, the full record that adds audit fields, source,
 * category, assignee, resolution, found-in release, description and work log. Both are keyed by a
 * string Id.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace FenleRex.Web.Models
{
    public class BugInfo
    {
        [Key()]
        public string Id { get; set; }
        public int BugNumber { get; set; }
        public string Subject { get; set; }
        public string Status { get; set; }
        public string BugType { get; set; }
        public string Priority { get; set; }
        public string FixedInRelease { get; set; }
        public string User { get; set; }
    }

    public class BugItem
    {
        [Key()]
        public string Id { get; set; }

        public string CreatedBy { get; set; }
        public string CreatedByUser { get; set; }
        public Nullable<DateTime> DateEntered { get; set; }

        public string ModifiedUserId { get; set; }
        public string ModifiedByUser { get; set; }
        public Nullable<DateTime> DateModified { get; set; }

        /// <summary>
        /// BugNumber is a non-nullable int, so a new item reads 0 until it is set. The string Id,
        /// not this number, is the key.
        /// </summary>
        public int BugNumber { get; set; }
        public string Priority { get; set; }
        public string BugType { get; set; }
        public string BugSource { get; set; }
        public string BugCategory { get; set; }
        public string Subject { get; set; }
        public string AssignedTo { get; set; }
        public string Status { get; set; }
        public string Resolution { get; set; }
        public string FoundInRelease { get; set; }
        public string FixedInRelease { get; set; }
        public string Description { get; set; }
        public string WorkLog { get; set; }
    }
}
