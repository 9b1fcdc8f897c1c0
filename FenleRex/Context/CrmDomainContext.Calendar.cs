/*
 * Builds one user's calendar for a time window from three queries over calls, meetings and tasks.
 * Each query is projected to CalendarInfo with the same members, so they can be concatenated into
 * a single query that stays deferred until enumerated.
 */
using System;
using System.Linq;
using FenleRex.Web.Models;

namespace FenleRex.Context
{
    public partial class CrmDomainContext
    {
        /// <summary>
        /// The calendar's entries of a user that start in [startUtc, endUtc): the calls and
        /// meetings assigned to the user or that the user attends, and the user's tasks. The
        /// subject is the entry's description; AppointmentType is "Calls", "Meetings" or "Tasks".
        /// </summary>
        public IQueryable<CalendarInfo> GetCalendarInfo(string userId, DateTime startUtc, DateTime endUtc)
        {
            // The window is half-open: with startUtc 08:00 and endUtc 09:00, a call starting at
            // 09:00 falls into the next window. Because attendance is tested with Any, a call both
            // assigned to and attended by the user still appears once.
            var calls = from c in ObjectContext.calls
                        where c.deleted == false && c.date_start >= startUtc && c.date_start < endUtc &&
                              (c.assigned_user_id == userId ||
                               ObjectContext.calls_users.Any(u => u.call_id == c.id && u.user_id == userId && u.deleted == false))
                        select new CalendarInfo()
                        {
                            // DueDate is set to null explicitly so the three projections set the
                            // same members in the same order, which Concat in a translated query
                            // needs.
                            Id = c.id,
                            AppointmentType = "Calls",
                            Description = c.name,
                            Status = c.status,
                            StartDateTime = c.date_start,
                            DurationHours = c.duration_hours,
                            DurationMinutes = c.duration_minutes,
                            DueDate = null
                        };

            var meetings = from m in ObjectContext.meetings
                           where m.deleted == false && m.date_start >= startUtc && m.date_start < endUtc &&
                                 (m.assigned_user_id == userId ||
                                  ObjectContext.meetings_users.Any(u => u.meeting_id == m.id && u.user_id == userId && u.deleted == false))
                           select new CalendarInfo()
                           {
                               Id = m.id,
                               AppointmentType = "Meetings",
                               Description = m.name,
                               Status = m.status,
                               StartDateTime = m.date_start,
                               DurationHours = m.duration_hours,
                               DurationMinutes = m.duration_minutes,
                               DueDate = null
                           };

            // Tasks count only when assigned to the user; no attendee table is consulted.
            var tasks = from t in ObjectContext.tasks
                        where t.deleted == false && t.assigned_user_id == userId &&
                              t.date_start >= startUtc && t.date_start < endUtc
                        select new CalendarInfo()
                        {
                            Id = t.id,
                            AppointmentType = "Tasks",
                            Description = t.name,
                            Status = t.status,
                            StartDateTime = t.date_start,
                            DurationHours = null,
                            DurationMinutes = null,
                            DueDate = t.date_due
                        };

            // Concat keeps every row and sets no order, so callers must sort by StartDateTime
            // themselves.
            return calls.Concat(meetings).Concat(tasks);
        }
    }
}
