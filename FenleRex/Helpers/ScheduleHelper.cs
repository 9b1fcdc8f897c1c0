/*
 * Converts an attendee's start time and duration into quarter-hour slot numbers within a day, and
 * groups an attendee with an integer state code and a list of those slots. A time slot counts
 * quarters from local midnight, so hour and minute values become small integers that can be
 * compared directly.
 */
using System.Collections.Generic;
using System;
using FenleRex.Web.Models;
using Blacklight.Controls;
using FenleRex.Context;
using FenleRex.Controls;
using System.Windows.Controls;

namespace FenleRex.Helpers
{
    class ScheduleTimeSlot : IEquatable<ScheduleTimeSlot>
    {

        public ScheduleTimeSlot() { }

        /// <summary>
        /// If info.StartTime is null, StartDate stays null and both StartTime and EndTime stay 0.
        /// </summary>
        public ScheduleTimeSlot(AttendeeInfo info)
        {
            if (info.StartTime != null)
            {
                StartDate = DateTimeHelper.ConvertToLocalDateTime(info.StartTime.Value);

                if (this.StartDate != null)
                {
                    // Slot index is hour times 4 plus whole quarters of the minute, so 09:40 gives
                    // 36 + 2 = 38; integer division drops the leftover 10 minutes.
                    StartTime = (this.StartDate.Value.Hour * 4) + (StartDate.Value.Minute / 15);
                }

                // EndTime is the start slot plus hours times 4 plus whole quarters of the minutes,
                // so 38 with 1h 20m gives 38 + 4 + 1 = 43.
                EndTime = StartTime;

                if (info.DurationHours != null)
                {
                    EndTime += info.DurationHours.Value * 4;
                }
                if (info.DurationMinutes != null)
                {
                    EndTime += info.DurationMinutes.Value / 15;
                }
            }
        }

        public DateTime? StartDate { get; set; }
        public int StartTime { get; set; }
        public int EndTime { get; set; }

        /// <summary>
        /// Two slots are equal only when the date, start slot and end slot all match.
        /// </summary>
        public bool Equals(ScheduleTimeSlot other)
        {
            return StartDate == other.StartDate &&
                StartTime == other.StartTime &&
                EndTime == other.EndTime;
        }
    }

    /// <summary>
    /// AttendeeData.State flags of the call form.
    /// </summary>
    static class AttendeeState
    {
        public const int None = 0;
        public const int Add = 1;
        public const int Delete = 2;
    }

    /// <summary>
    /// AttendeeData.State flags of the meeting form.
    /// </summary>
    static class AttendeeProc
    {
        public const int None = 0;
        public const int Inserted = 1;
        public const int Deleted = 2;
        public const int NoChangeReadOnly = 4;
    }

    /// <summary>
    /// State holds an integer code, and TimeSlots starts as an empty list so callers can add to it
    /// without a null check.
    /// </summary>
    class AttendeeData
    {
        public AttendeeData()
        {
            TimeSlots = new List<ScheduleTimeSlot>();
        }

        public AttendeeInfo Info { get; set; }
        public int State { get; set; }
        public List<ScheduleTimeSlot> TimeSlots { get; set; }
    }
}
