/*
 * Row shapes for the record pickers and user lists: one class per kind of record, each keyed on a
 * string Id and holding the columns its picker shows. The call, meeting and task shapes are filled
 * by GetSelectCallInfo, GetSelectMeetingInfo and GetSelectTaskInfo, each of which copies the
 * matching list row column by column. None of these classes holds any behaviour.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace FenleRex.Web.Models
{
    /// <summary>
    /// Row of the user pickers and "Assigned to" lists; FullName is "First Last" trimmed.
    /// </summary>
    public class SelectUserInfo
    {
        [Key()]
        public string Id { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string FullName { get; set; }
        public string UserName { get; set; }
        public bool GroupUser { get; set; }
    }

    /// <summary>
    /// Picker rows: the columns of the matching list row; the picker hands back Subject,
    /// FullName or OpportunityName.
    /// </summary>
    public class SelectBugInfo
    {
        [Key()]
        public string Id { get; set; }
        public int BugNumber { get; set; }
        public string Subject { get; set; }
        public string Status { get; set; }
        public string BugType { get; set; }
        public string Priority { get; set; }
        public string User { get; set; }
    }

    /// <summary>
    /// Filled by GetSelectCallInfo from the call list row. That row also carries Direction, which
    /// is not copied here. Contact, RelatedTo and User are null when their lookups find no live
    /// contact, no parent or no user.
    /// </summary>
    public class SelectCallInfo
    {
        [Key()]
        public string Id { get; set; }
        public string Status { get; set; }
        public string Subject { get; set; }
        public string Contact { get; set; }
        public string RelatedTo { get; set; }
        public Nullable<DateTime> StartDate { get; set; }
        public string User { get; set; }
    }

    /// <summary>
    /// Same columns as SelectCallInfo, filled by GetSelectMeetingInfo. StartDate is the meeting
    /// start that orders the list, newest first.
    /// </summary>
    public class SelectMeetingInfo
    {
        [Key()]
        public string Id { get; set; }
        public string Status { get; set; }
        public string Subject { get; set; }
        public string Contact { get; set; }
        public string RelatedTo { get; set; }
        public Nullable<DateTime> StartDate { get; set; }
        public string User { get; set; }
    }

    /// <summary>
    /// Filled by GetSelectTaskInfo. DueDate takes the place of StartDate and is the column the rows
    /// are ordered by, latest first. Contact comes from the task's own contact_id rather than from
    /// a link table.
    /// </summary>
    public class SelectTaskInfo
    {
        [Key()]
        public string Id { get; set; }
        public string Status { get; set; }
        public string Subject { get; set; }
        public string Contact { get; set; }
        public string RelatedTo { get; set; }
        public Nullable<DateTime> DueDate { get; set; }
        public string User { get; set; }
    }

    public class SelectCaseInfo
    {
        [Key()]
        public string Id { get; set; }
        public int CaseNumber { get; set; }
        public string Subject { get; set; }
        public string AccountName { get; set; }
        public string Priority { get; set; }
        public string Status { get; set; }
        public string User { get; set; }
    }

    public class SelectLeadInfo
    {
        [Key()]
        public string Id { get; set; }
        public string FullName { get; set; }
        public string Status { get; set; }
        public string AccountName { get; set; }
        public string EmailAddress { get; set; }
        public string User { get; set; }
    }

    public class SelectOpportunityInfo
    {
        [Key()]
        public string Id { get; set; }
        public string OpportunityName { get; set; }
        public string AccountName { get; set; }
        public string SalesStage { get; set; }
        /// <summary>
        /// Nullable, so an opportunity without an amount carries null rather than zero.
        /// </summary>
        public Nullable<double> AmountUSD { get; set; }
        public Nullable<DateTime> CloseDate { get; set; }
        public string User { get; set; }
    }
}
