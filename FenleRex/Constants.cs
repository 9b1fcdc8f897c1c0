/*
 * Holds shared string constants in three groups: form modes, region names and view names. In every
 * group each constant's value is exactly its own identifier, so a caller may pass either the
 * constant or the same literal text. Because these are const fields, their values are copied into
 * any code compiled against them, so changing a value needs that code rebuilt too.
 */
namespace FenleRex
{
    /// <summary>
    /// Four form modes; comparing them with == or string.Equals is case-sensitive, so "add" would
    /// not match Add.
    /// </summary>
    public static class FormModeType
    {
        // Constants
        public const string Add = "Add";
        public const string Edit = "Edit";
        public const string Delete = "Delete";
        public const string View = "View";
    }

    /// <summary>
    /// The three region names differ only by suffix; each is a distinct value, so choosing the
    /// wrong one targets a different region name.
    /// </summary>
    public static class RegionNames
    {
        // Constants
        public const string MainContent = @"MainContent";
        public const string MainContentRegion = @"MainContentRegion";
        public const string MainRegion = @"MainRegion";
    }

    /// <summary>
    /// Summary description for ViewNames.
    /// </summary>
    public static class ViewNames
    {
        // Constants
        public const string AboutView = @"AboutView";
        /// <summary>
        /// Singular and plural names are separate entries, for example AccountsView and
        /// AccountView, so each needs its own constant.
        /// </summary>
        public const string AccountsView = @"AccountsView";
        public const string AccountView = @"AccountView";
        public const string AdminView = @"AdminView";
        public const string AppointmentView = @"AppointmentView";
        public const string BugsView = @"BugsView";
        public const string BugView = @"BugView";
        public const string CallsView = @"CallsView";
        public const string CallView = @"CallView";
        public const string CampaignsView = @"CampaignsView";
        public const string CampaignView = @"CampaignView";
        public const string CasesView = @"CasesView";
        public const string CaseView = @"CaseView";
        public const string ChangeLogView = @"ChangeLogView";
        public const string ChangePasswordView = @"ChangePasswordView";
        public const string ContactsView = @"ContactsView";
        public const string ContactView = @"ContactView";
        public const string CrmCalendarView = @"CrmCalendarView";
        public const string CurrenciesView = @"CurrenciesView";
        public const string CurrencyView = @"CurrencyView";
        public const string DashletView = @"DashletView";
        public const string EmployeesView = @"EmployeesView";
        public const string EmployeeView = @"EmployeeView";
        public const string ErrorView = @"ErrorView";
        public const string LeadsView = @"LeadsView";
        public const string LeadView = @"LeadView";
        public const string LoginView = @"LoginView";
        public const string MainHomeView = @"MainHomeView";
        /// <summary>
        /// MainWindow and ReportViewer, unlike the other entries, carry no View suffix, so code
        /// that builds a name by appending View would not produce them.
        /// </summary>
        public const string MainWindow = @"MainWindow";
        public const string MeetingsView = @"MeetingsView";
        public const string MeetingView = @"MeetingView";
        public const string MessageView = @"MessageView";
        public const string NotesView = @"NotesView";
        public const string NoteView = @"NoteView";
        public const string OpportunitiesView = @"OpportunitiesView";
        public const string OpportunityView = @"OpportunityView";
        public const string RegistrationView = @"RegistrationView";
        public const string ReleasesView = @"ReleasesView";
        public const string ReleaseView = @"ReleaseView";
        public const string ReminderView = @"ReminderView";
        public const string ReportViewer = @"ReportViewer";
        /// <summary>
        /// The Select entries follow their own order rather than the alphabetical order of the
        /// rest; position has no effect on any value.
        /// </summary>
        public const string SelectAccountView = @"SelectAccountView";
        public const string SelectCampaignView = @"SelectCampaignView";
        public const string SelectContactView = @"SelectContactView";
        public const string SelectLeadView = @"SelectLeadView";
        public const string SelectBugView = @"SelectBugView";
        public const string SelectCallView = @"SelectCallView";
        public const string SelectCaseView = @"SelectCaseView";
        public const string SelectMeetingView = @"SelectMeetingView";
        public const string SelectOpportunityView = @"SelectOpportunityView";
        public const string SelectTaskView = @"SelectTaskView";
        public const string SelectUserView = @"SelectUserView";
        public const string SimpleCalendarView = @"SimpleCalendarView";
        public const string SystemSettingsView = @"SystemSettingsView";
        public const string TasksView = @"TasksView";
        public const string TaskView = @"TaskView";
        public const string TrackerSettingsView = @"TrackerSettingsView";
        public const string UsersView = @"UsersView";
        /// <summary>
        /// Adding a view means adding a constant here whose value matches its identifier, keeping
        /// the rule every existing entry follows.
        /// </summary>
        public const string UserView = @"UserView";
    }
}
