/*
 * Describes one calendar entry keyed by a string Id. Its start time, due date, and duration hours
 * and minutes are nullable, so any of them may be unset.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace FenleRex.Web.Models
{
	public class CalendarInfo
	{
		[Key()]
		public string Id { get; set; }
        public string AppointmentType { get; set; }
        public String Description { get; set; }
        public string Status { get; set; }
        public Nullable<DateTime> StartDateTime { get; set; }
        public Nullable<int> DurationHours { get; set; }
        public Nullable<int> DurationMinutes { get; set; }
        public Nullable<DateTime> DueDate { get; set; }
	}
}
