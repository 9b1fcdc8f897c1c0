/*
 * Holds meeting data in two shapes: MeetingInfo, a short record of status, subject, contact,
 * related-to text, start date and user, and MeetingItem, the full record with audit fields,
 * duration in hours and minutes, reminder, location, and a parent given as type, id and name.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace FenleRex.Web.Models
{
	public class MeetingInfo
	{
        [Key()]
        public string Id { get; set; }
        public string Status { get; set; }
        public string Subject { get; set; }
        public string Contact { get; set; }
        /// <summary>
        /// RelatedTo is a single string here, while MeetingItem splits the relation into
        /// ParentType, ParentId and ParentName.
        /// </summary>
        public string RelatedTo { get; set; }
        public Nullable<DateTime> StartDate { get; set; }
        public string User { get; set; }
	}

    public class MeetingItem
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
        public string Location { get; set; }
        public string Status { get; set; }
        public string ParentType { get; set; }
        public string ParentId { get; set; }
        public string ParentName { get; set; }
        public string Description { get; set; }
    }
}
