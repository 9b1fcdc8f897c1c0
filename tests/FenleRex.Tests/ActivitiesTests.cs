using System;
using System.Linq;
using System.Text.RegularExpressions;
using FenleRex.Context;
using FenleRex.Controls.Timetable.Models;
using FenleRex.Helpers;
using FenleRex.ViewModels;
using FenleRex.Web.Models;
using Xunit;

namespace FenleRex.Tests
{
    /// <summary>
    /// Calls, meetings, tasks and notes: the criteria each list builds become its query's filter
    /// (SQL text through TestDb, no server), and the quarter-hour arithmetic of the invitee
    /// schedule.
    /// </summary>
    public class ActivitiesTests
    {
        private static bool Filters(string sql, string column)
        {
            return Regex.IsMatch(sql, @"\[" + column + @"\] (=|LIKE) @p__linq__\d+");
        }

        // The advanced search of the calls list filters subject, assignee and status; the
        // "---None---" status is no filter.
        [Fact]
        public void CallsAdvancedSearchBecomesTheCallQueryFilter()
        {
            var vm = new CallsViewModel { SelectedIndex = 1, Subject2 = "Budget", AssignedTo = "u1", Status = "Held" };
            var sql = TestDb.NewContext().GetCallInfo(TestDb.SearchCriteria(vm)).ToString();
            Assert.True(Filters(sql, "name"));
            Assert.True(Filters(sql, "assigned_user_id"));
            Assert.True(Filters(sql, "status"));

            // The "---None---" status adds no filter.
            vm.Status = "---None---";
            Assert.False(Filters(TestDb.NewContext().GetCallInfo(TestDb.SearchCriteria(vm)).ToString(), "status"));
        }

        // A subject over 50 characters stops the search; the last filter stays.
        [Fact]
        public void CallsSearchWithTooLongSubjectKeepsTheLastFilter()
        {
            var vm = new CallsViewModel { SelectedIndex = 0, Subject1 = "Budget" };
            var first = TestDb.SearchCriteria(vm);
            vm.Subject1 = new string('x', 51);
            Assert.Equal(first, TestDb.SearchCriteria(vm));
            Assert.Contains("Budget", first);
        }

        // A person's busy time at a call becomes quarter-hour slots of the local day;
        // minutes are floored to the quarter; a row without a start time gives no slot.
        [Fact]
        public void AttendeeBusyTimeBecomesQuarterHourSlots()
        {
            var utc = new DateTime(2026, 3, 2, 9, 40, 0, DateTimeKind.Utc);
            var local = DateTimeHelper.ConvertToLocalDateTime(utc).Value;
            var slot = new ScheduleTimeSlot(new AttendeeInfo { StartTime = utc, DurationHours = 1, DurationMinutes = 20 });

            Assert.Equal(local, slot.StartDate);
            Assert.Equal(local.Hour * 4 + local.Minute / 15, slot.StartTime);
            Assert.Equal(slot.StartTime + 5, slot.EndTime);
            Assert.True(slot.Equals(new ScheduleTimeSlot(new AttendeeInfo { StartTime = utc, DurationHours = 1, DurationMinutes = 20 })));

            // A row without a start time gives no slot at all.
            var empty = new ScheduleTimeSlot(new AttendeeInfo { DurationHours = 2 });
            Assert.Null(empty.StartDate);
            Assert.Equal(0, empty.EndTime);
        }

        // The form's start time and duration in quarter-hours and back (12 am is
        // midnight, 12 pm is noon).
        [Fact]
        public void StartTimeAndDurationRoundTripThroughQuarterHours()
        {
            Assert.Equal(1, DateTimeHelper.ConvertToStartTime("12", "15", "am"));
            Assert.Equal(48, DateTimeHelper.ConvertToStartTime("12", "00", "pm"));
            var start = DateTimeHelper.ConvertToStartTime("09", "30", "pm");
            var info = DateTimeHelper.ConvertToTimeRangeInfo(start, start + DateTimeHelper.ConvertToDuration("1", "45"));
            Assert.Equal("09", info.StartHour);
            Assert.Equal("30", info.StartMinute);
            Assert.Equal("pm", info.AMPMDesignator);
            Assert.Equal("1", info.DurationHours);
            Assert.Equal("45", info.DurationMinutes);
        }

        // The timetable row leaves out columns before or after the day it shows.
        [Fact]
        public void TimetableRowIgnoresColumnsOutsideTheDay()
        {
            var row = new ScheduleInfo();
            row.ResetColumns("9");
            row.SetColumnValue(-3, "7");
            row.SetColumnValue(ScheduleInfo.ColumnCount, "7");
            row.SetColumnValue(5, "1");
            Assert.Equal(1, row.Columns.Count(c => c != "9"));
            Assert.Equal("1", row.Columns[5]);
        }

        // A call's attendees are read for that call only, with their busy times.
        [Fact]
        public void CallAttendeesAreReadForTheCallOnly()
        {
            var sql = TestDb.NewContext().GetCallAttendeeInfo("c1").ToString();
            Assert.Contains("calls_users", sql);
            Assert.Contains("meetings_users", sql);
            Assert.Matches(@"= @p__linq__0\) AND \(\[\w+\]\.\[\w+\] = @p__linq__1\)", sql);
        }

        // The meetings list uses the same criteria on meetings.
        [Fact]
        public void MeetingsOnlyMyItemsFiltersOnTheCurrentUser()
        {
            AppHelper.CurrentUser.UserId = "me";
            var vm = new MeetingsViewModel { SelectedIndex = 0, OnlyMyItems1 = true, Contact1 = "Ann" };
            var sql = TestDb.NewContext().GetMeetingInfo(TestDb.SearchCriteria(vm)).ToString();
            Assert.Contains("[meetings]", sql);
            Assert.True(Filters(sql, "assigned_user_id"));
            Assert.Contains("meetings_contacts", sql);
        }

        // The tasks list filters by status and contact.
        [Fact]
        public void TasksAdvancedSearchBecomesTheTaskQueryFilter()
        {
            var vm = new TasksViewModel { SelectedIndex = 1, Contact2 = "Smith", Status = "Held" };
            var sql = TestDb.NewContext().GetTaskInfo(TestDb.SearchCriteria(vm)).ToString();
            Assert.Contains("[tasks]", sql);
            Assert.True(Filters(sql, "status"));
            Assert.True(Filters(sql, "last_name"));
        }

        // A form loads only its own live record.
        [Fact]
        public void MeetingTaskAndNoteFormsLoadOnlyTheirLiveRecord()
        {
            var context = TestDb.NewContext();
            foreach (var sql in new[] { context.GetMeetingItem("m1").ToString(), context.GetTaskItem("t1").ToString(), context.GetNoteItem("n1").ToString() })
            {
                Assert.True(Filters(sql, "id"));
                Assert.Matches(@"WHERE \(\[Extent1\]\.\[id\] = @p__linq__0\) AND \(0 = \[Extent1\]\.\[deleted\]\)", sql);
            }
        }

        // The advanced notes search filters by attachment file name.
        [Fact]
        public void NotesAdvancedSearchFiltersByAttachment()
        {
            var vm = new NotesViewModel { SelectedIndex = 1, Subject2 = "", Attachment = "report" };
            var sql = TestDb.NewContext().GetNoteInfo(TestDb.SearchCriteria(vm)).ToString();
            Assert.True(Filters(sql, "filename"));
            Assert.False(Filters(sql, "name"));
        }

        // The call picker sends the same criteria as the list.
        [Fact]
        public void CallPickerCriteriaBecomeTheQueryFilter()
        {
            var vm = new SelectCallViewModel { Subject = "Intro", Status = "Planned" };
            var sql = TestDb.NewContext().GetSelectCallInfo(TestDb.SearchCriteria(vm)).ToString();
            Assert.True(Filters(sql, "name"));
            Assert.True(Filters(sql, "status"));
        }

        // The invitee search by e-mail filters on the e-mail address; without criteria it lists
        // users, contacts and leads.
        [Fact]
        public void InviteeSearchByEmailFiltersTheAddress()
        {
            var context = TestDb.NewContext();
            var sql = context.GetInviteeInfo("<Criteria><Data FirstName=\"\" LastName=\"\" Email=\"ann@\" /></Criteria>").ToString();
            Assert.Contains("LIKE", sql);
            Assert.Contains("[email_address]", sql);
            var all = context.GetInviteeInfo("<Criteria><Data FirstName=\"\" LastName=\"\" Email=\"\" /></Criteria>").ToString();
            Assert.DoesNotContain("LIKE", all);
            Assert.Contains("[leads]", all);
        }
    }
}
