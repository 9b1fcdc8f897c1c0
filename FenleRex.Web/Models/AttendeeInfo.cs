/*
 * Describes one attendee row: its key, owner and parent references each given as an id plus a type
 * string, a subject, a user name, and a start time with the duration split into nullable hours and
 * minutes.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace FenleRex.Web.Models
{
    public class AttendeeInfo
    {
        [Key()]
        public string Id { get; set; }
        public string OwnerId { get; set; }
        public string OwnerType { get; set; }
        public string ParentId { get; set; }
        public string ParentType { get; set; }
        public string Subject { get; set; }
        public string UserName { get; set; }
        public Nullable<DateTime> StartTime { get; set; }
        public Nullable<int> DurationHours { get; set; }
        public Nullable<int> DurationMinutes { get; set; }
    }
}
