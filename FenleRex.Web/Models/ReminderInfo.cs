using System;
using System.ComponentModel.DataAnnotations;

namespace FenleRex.Web.Models
{
    /// <summary>
    /// A call or meeting with a reminder; ReminderType is "Calls" or "Meetings", StartDateTime is
    /// UTC and ReminderTime is in seconds before the start.
    /// </summary>
    public class ReminderInfo
    {
        [Key()]
        public string Id { get; set; }
        public string ReminderType { get; set; }
        public string Subject { get; set; }
        public Nullable<DateTime> StartDateTime { get; set; }
        public Nullable<int> ReminderTime { get; set; }
    }
}
