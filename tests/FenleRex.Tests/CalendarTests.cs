using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using Blacklight.Controls.Calendar;
using Blacklight.Controls.Calendar.ViewModels;
using CommonServiceLocator;
using FenleRex.Helpers;
using Microsoft.Practices.Prism;
using Microsoft.Practices.Prism.Regions;
using Xunit;

namespace FenleRex.Tests
{
    /// <summary>
    /// Calendar (month/week/day, add from the calendar) and the mini calendar on home: the
    /// calendar's date and time-slot arithmetic, the navigation its service sends, and its query.
    /// </summary>
    [Collection("Session")]
    public class CalendarTests
    {
        // Calendar views: a day has 96 quarter-hour rows; a work week runs Monday to
        // Friday, a full week from the culture's first day; a month shows six weeks from the week
        // of its first day; the header steps by a day, a week or a month.
        [Fact]
        public void CalendarShowsTheDayWeekAndMonthOfItsDate()
        {
            Assert.Equal(96, new CalendarViewModel().TimeSlotsPerDay);

            var sunday = new DateTime(2026, 12, 13, 15, 0, 0);
            var workWeek = CalendarDates.GetVisibleDates(CalendarMode.WorkWeek, sunday, DayOfWeek.Sunday);
            Assert.Equal(new[] { new DateTime(2026, 12, 7), new DateTime(2026, 12, 11) }, new[] { workWeek.First(), workWeek.Last() });
            Assert.Equal(5, workWeek.Count);
            Assert.Equal(new DateTime(2026, 12, 13), CalendarDates.GetFirstVisibleDate(CalendarMode.FullWeek, sunday, DayOfWeek.Sunday));
            Assert.Equal(new DateTime(2026, 12, 7), CalendarDates.GetFirstVisibleDate(CalendarMode.FullWeek, sunday, DayOfWeek.Monday));
            Assert.Equal(new[] { sunday.Date }, CalendarDates.GetVisibleDates(CalendarMode.Day, sunday, DayOfWeek.Monday));

            // 1 December 2026 is a Tuesday.
            var month = CalendarDates.GetVisibleDates(CalendarMode.Month, sunday, DayOfWeek.Monday);
            Assert.Equal(42, month.Count);
            Assert.Equal(new DateTime(2026, 11, 30), month.First());
            Assert.Contains(new DateTime(2026, 12, 31), month);

            Assert.Equal(new DateTime(2027, 2, 28), CalendarDates.Move(CalendarMode.Month, new DateTime(2027, 1, 31), 1));
            Assert.Equal(sunday.AddDays(-7), CalendarDates.Move(CalendarMode.WorkWeek, sunday, -1));
            Assert.Equal(sunday.AddDays(1), CalendarDates.Move(CalendarMode.Day, sunday, 1));
        }

        // The day's appointments are placed from their start slot over the slots up to
        // their end; one that ends on a later day runs to midnight; each covers at least one slot,
        // and an hour label is as tall as the rows of that hour.
        [Fact]
        public void AppointmentCoversTheSlotsFromItsStartToItsEnd()
        {
            var day = new DateTime(2026, 12, 14);
            var app = new AppointmentViewModel { StartDate = day.AddMinutes(580), StartTime = TimeSpan.FromMinutes(580), EndDate = day.AddMinutes(605), EndTime = TimeSpan.FromMinutes(605) };
            Assert.Equal(38, app.GetStartSlot(15));
            Assert.Equal(3, app.GetSlotCount(15));

            app.EndDate = day.AddDays(1).AddHours(1);
            app.EndTime = TimeSpan.FromHours(1);
            Assert.Equal(58, app.GetSlotCount(15));

            app.EndDate = app.StartDate;
            app.EndTime = app.StartTime;
            Assert.Equal(1, app.GetSlotCount(15));

            var calendar = new CalendarViewModel { DayItemHeight = 30 };
            var timeSlots = new TimeSlotViewModel(calendar, "Day");
            Assert.Equal(120, timeSlots.HourHeight);
            Assert.Equal(24, timeSlots.HourLabels.Count);
        }

        // Add from the calendar: a new appointment opens AppointmentView at the slot's
        // time in UTC; an existing call opens the call form in edit mode, returning to the
        // calendar; an unknown kind opens nothing.
        [Fact]
        public void CalendarOpensNewAppointmentsAndExistingCalls()
        {
            var regions = FakeRegions.Use();
            var service = new AppointmentService();
            var day = new DateTime(2026, 12, 14);

            service.ShowAppointmentWindow(new AppointmentViewModel { IsNewAppointment = true, StartDate = day, StartTime = TimeSpan.FromMinutes(570) });
            service.ShowAppointmentWindow(new AppointmentViewModel { ID = "c1", AppointmentType = "Calls", StartDate = day });
            service.ShowAppointmentWindow(new AppointmentViewModel { ID = "x1", AppointmentType = "Notes", StartDate = day });

            Assert.Equal(new[]
            {
                "AppointmentView?startDate=" + day.AddMinutes(570).ToUniversalTime(),
                "CallView?caller=CrmCalendarView&id=c1&mode=Edit"
            }, regions.Navigated.Select(Uri.UnescapeDataString));
        }

        // Mini calendar: the date the home calendar sends as "sd" becomes the calendar
        // page's date, the same day whatever the culture's short date looks like.
        [Fact]
        public void MiniCalendarDateReachesTheCalendarAsTheSameDay()
        {
            var regions = FakeRegions.Use();
            var picked = new DateTime(2026, 3, 4);
            foreach (var culture in new[] { "de-DE", "en-GB" })
            {
                TestDb.InCulture(new CultureInfo(culture), () =>
                {
                    var calendar = new FenleRex.ViewModels.CrmCalendarViewModel();
                    var query = new UriQuery();
                    query.Add("sd", picked.ToShortDateString());
                    // The appointments of that day are then read from the server, which is not here.
                    Record.Exception(() => regions.NavigateTo(calendar, "CrmCalendarView" + query));
                    Assert.Equal(picked, calendar.CalendarViewModel.CurrentDate);
                });
            }
        }

        // The calendar's query translates, and takes the user's calls and meetings (assigned or
        // attended) and the user's tasks that start in the range, start included and end not.
        [Fact]
        public void CalendarQueryTakesTheUsersCallsMeetingsAndTasksStartingInTheRange()
        {
            DateTime start = new DateTime(2026, 12, 1), end = new DateTime(2027, 1, 1);
            var query = TestDb.NewContext().GetCalendarInfo("u1", start, end);
            var sql = query.ToString();

            foreach (var table in new[] { "[calls]", "[meetings]", "[tasks]", "[calls_users]", "[meetings_users]" })
                Assert.Contains(table, sql);
            Assert.Equal(3, System.Text.RegularExpressions.Regex.Matches(sql, @"\[date_start\] >= @p__linq__\d+").Count);
            Assert.Equal(3, System.Text.RegularExpressions.Regex.Matches(sql, @"\[date_start\] < @p__linq__\d+").Count);
            Assert.Contains("[assigned_user_id] = @p__linq__", sql);
            // Calls and meetings: start, end, then the user as assignee and as attendee; tasks:
            // the user as assignee, then start and end.
            Assert.Equal(new object[] { start, end, "u1", "u1", start, end, "u1", "u1", "u1", start, end }, TestDb.ParameterValues(query));
        }
    }
}
