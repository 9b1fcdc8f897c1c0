/*
 * Holds the full record of one call: audit fields, subject, start time, assignee, duration in
 * separate hours and minutes, reminder time, direction and status. It is a property bag keyed by a
 * string Id.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace FenleRex.Web.Models
{
	public class CallItem
	{
        [Key()]
        public string Id { get; set; }

        public string CreatedBy { get; set; }
        public string CreatedByUser { get; set; }
        public Nullable<DateTime> DateEntered { get; set; }

        public string ModifiedUserId { get; set; }
        public string ModifiedByUser { get; set; }
        public Nullable<DateTime> DateModified { get; set; }

        public string Subject { get; set; }
        public Nullable<DateTime> StartDateTime { get; set; }
        public string AssignedTo { get; set; }
        public Nullable<int> DurationHours { get; set; }
        public Nullable<int> DurationMinutes { get; set; }
        public Nullable<int> ReminderTime { get; set; }
        public string Direction { get; set; }
        public string Status { get; set; }
        /// <summary>
        /// ParentType, ParentId and ParentName together point to the related record, and nothing
        /// here checks them against each other.
        /// </summary>
        public string ParentType { get; set; }
        public string ParentId { get; set; }
        public string ParentName { get; set; }
        public string Description { get; set; }
    }
}
