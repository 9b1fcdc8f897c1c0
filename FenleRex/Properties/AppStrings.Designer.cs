namespace FenleRex.Properties {
    using System;
    
    
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class AppStrings {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal AppStrings() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("FenleRex.Properties.AppStrings", typeof(AppStrings).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Account.
        /// </summary>
        public static string Account {
            get {
                return ResourceManager.GetString("Account", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Change Log: Account {0}.
        /// </summary>
        public static string AccountAuditCaptionFormat {
            get {
                return ResourceManager.GetString("AccountAuditCaptionFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Account.
        /// </summary>
        public static string AccountCaption {
            get {
                return ResourceManager.GetString("AccountCaption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Account ({0}).
        /// </summary>
        public static string AccountCaptionFormat {
            get {
                return ResourceManager.GetString("AccountCaptionFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to the account.
        /// </summary>
        public static string AccountLogComment {
            get {
                return ResourceManager.GetString("AccountLogComment", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Copy the office phone and the billing address of the chosen account into this contact?.
        /// </summary>
        public static string AccountMessageViewText {
            get {
                return ResourceManager.GetString("AccountMessageViewText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Account Name.
        /// </summary>
        public static string AccountName {
            get {
                return ResourceManager.GetString("AccountName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0} must be at most {1} characters long..
        /// </summary>
        public static string AccountNameErrorMessage {
            get {
                return ResourceManager.GetString("AccountNameErrorMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0} must be at most {1} characters long..
        /// </summary>
        public static string AccountNameErrorMessage1 {
            get {
                return ResourceManager.GetString("AccountNameErrorMessage1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Accounts.
        /// </summary>
        public static string Accounts {
            get {
                return ResourceManager.GetString("Accounts", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Actual Cost.
        /// </summary>
        public static string ActualCost {
            get {
                return ResourceManager.GetString("ActualCost", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Add or Remove Dashlets.
        /// </summary>
        public static string AddRemoveDashlets {
            get {
                return ResourceManager.GetString("AddRemoveDashlets", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Address.
        /// </summary>
        public static string Address {
            get {
                return ResourceManager.GetString("Address", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0} must be at most {1} characters long..
        /// </summary>
        public static string AddressErrorMessage {
            get {
                return ResourceManager.GetString("AddressErrorMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Administration.
        /// </summary>
        public static string Administration {
            get {
                return ResourceManager.GetString("Administration", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Amount.
        /// </summary>
        public static string Amount {
            get {
                return ResourceManager.GetString("Amount", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Annual Revenue.
        /// </summary>
        public static string AnnualRevenue {
            get {
                return ResourceManager.GetString("AnnualRevenue", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0} must be at most {1} characters long..
        /// </summary>
        public static string AnnualRevenueErrorMessage {
            get {
                return ResourceManager.GetString("AnnualRevenueErrorMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Any Address.
        /// </summary>
        public static string AnyAddress {
            get {
                return ResourceManager.GetString("AnyAddress", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0} must be at most {1} characters long..
        /// </summary>
        public static string AnyAddressErrorMessage {
            get {
                return ResourceManager.GetString("AnyAddressErrorMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Any E-mail.
        /// </summary>
        public static string AnyEmail {
            get {
                return ResourceManager.GetString("AnyEmail", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0} must be at most {1} characters long..
        /// </summary>
        public static string AnyEmailErrorMessage {
            get {
                return ResourceManager.GetString("AnyEmailErrorMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Any Phone.
        /// </summary>
        public static string AnyPhone {
            get {
                return ResourceManager.GetString("AnyPhone", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0} must be at most {1} characters long..
        /// </summary>
        public static string AnyPhoneErrorMessage {
            get {
                return ResourceManager.GetString("AnyPhoneErrorMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0} must be at most {1} characters long..
        /// </summary>
        public static string AnyPhoneErrorMessage1 {
            get {
                return ResourceManager.GetString("AnyPhoneErrorMessage1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Add Appointment.
        /// </summary>
        public static string AppointmentAdd {
            get {
                return ResourceManager.GetString("AppointmentAdd", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Assigned To.
        /// </summary>
        public static string AssignedTo {
            get {
                return ResourceManager.GetString("AssignedTo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0} must be at most {1} characters long..
        /// </summary>
        public static string AssignedToErrorMessage {
            get {
                return ResourceManager.GetString("AssignedToErrorMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Assistant.
        /// </summary>
        public static string Assistant {
            get {
                return ResourceManager.GetString("Assistant", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0} must be at most {1} characters long..
        /// </summary>
        public static string AssistantErrorMessage {
            get {
                return ResourceManager.GetString("AssistantErrorMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Audit.
        /// </summary>
        public static string Audit {
            get {
                return ResourceManager.GetString("Audit", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to authenticate.
        /// </summary>
        public static string authenticate {
            get {
                return ResourceManager.GetString("authenticate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Budget.
        /// </summary>
        public static string Budget {
            get {
                return ResourceManager.GetString("Budget", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Bug.
        /// </summary>
        public static string Bug {
            get {
                return ResourceManager.GetString("Bug", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Change Log: Bug {0}.
        /// </summary>
        public static string BugAuditCaptionFormat {
            get {
                return ResourceManager.GetString("BugAuditCaptionFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Bug.
        /// </summary>
        public static string BugCaption {
            get {
                return ResourceManager.GetString("BugCaption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Bug ({0}).
        /// </summary>
        public static string BugCaptionFormat {
            get {
                return ResourceManager.GetString("BugCaptionFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to the bug.
        /// </summary>
        public static string BugLogComment {
            get {
                return ResourceManager.GetString("BugLogComment", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Bugs.
        /// </summary>
        public static string Bugs {
            get {
                return ResourceManager.GetString("Bugs", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Calendar.
        /// </summary>
        public static string Calendar {
            get {
                return ResourceManager.GetString("Calendar", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Call.
        /// </summary>
        public static string Call {
            get {
                return ResourceManager.GetString("Call", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Call.
        /// </summary>
        public static string CallCaption {
            get {
                return ResourceManager.GetString("CallCaption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Call ({0}).
        /// </summary>
        public static string CallCaptionFormat {
            get {
                return ResourceManager.GetString("CallCaptionFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to caller.
        /// </summary>
        public static string caller {
            get {
                return ResourceManager.GetString("caller", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Calls.
        /// </summary>
        public static string Calls {
            get {
                return ResourceManager.GetString("Calls", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Campaign.
        /// </summary>
        public static string Campaign {
            get {
                return ResourceManager.GetString("Campaign", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Change Log: Campaign {0}.
        /// </summary>
        public static string CampaignAuditCaptionFormat {
            get {
                return ResourceManager.GetString("CampaignAuditCaptionFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Campaign.
        /// </summary>
        public static string CampaignCaption {
            get {
                return ResourceManager.GetString("CampaignCaption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Campaign ({0}).
        /// </summary>
        public static string CampaignCaptionFormat {
            get {
                return ResourceManager.GetString("CampaignCaptionFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to the campaign.
        /// </summary>
        public static string CampaignLogComment {
            get {
                return ResourceManager.GetString("CampaignLogComment", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Campaign Name.
        /// </summary>
        public static string CampaignName {
            get {
                return ResourceManager.GetString("CampaignName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0} must be at most {1} characters long..
        /// </summary>
        public static string CampaignNameErrorMessage {
            get {
                return ResourceManager.GetString("CampaignNameErrorMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Campaigns.
        /// </summary>
        public static string Campaigns {
            get {
                return ResourceManager.GetString("Campaigns", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Cancel.
        /// </summary>
        public static string CancelButton {
            get {
                return ResourceManager.GetString("CancelButton", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Close.
        /// </summary>
        public static string CancelButtonContent {
            get {
                return ResourceManager.GetString("CancelButtonContent", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to caption.
        /// </summary>
        public static string caption {
            get {
                return ResourceManager.GetString("caption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Case.
        /// </summary>
        public static string Case {
            get {
                return ResourceManager.GetString("Case", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Change Log: Case {0}.
        /// </summary>
        public static string CaseAuditCaptionFormat {
            get {
                return ResourceManager.GetString("CaseAuditCaptionFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Case.
        /// </summary>
        public static string CaseCaption {
            get {
                return ResourceManager.GetString("CaseCaption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Case ({0}).
        /// </summary>
        public static string CaseCaptionFormat {
            get {
                return ResourceManager.GetString("CaseCaptionFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to the case.
        /// </summary>
        public static string CaseLogComment {
            get {
                return ResourceManager.GetString("CaseLogComment", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Cases.
        /// </summary>
        public static string Cases {
            get {
                return ResourceManager.GetString("Cases", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Change log of {0}.
        /// </summary>
        public static string ChangeLogComment {
            get {
                return ResourceManager.GetString("ChangeLogComment", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to City.
        /// </summary>
        public static string City {
            get {
                return ResourceManager.GetString("City", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0} must be at most {1} characters long..
        /// </summary>
        public static string CityErrorMessage {
            get {
                return ResourceManager.GetString("CityErrorMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Close Date.
        /// </summary>
        public static string CloseDate {
            get {
                return ResourceManager.GetString("CloseDate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to comment.
        /// </summary>
        public static string comment {
            get {
                return ResourceManager.GetString("comment", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Contact.
        /// </summary>
        public static string Contact {
            get {
                return ResourceManager.GetString("Contact", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Change Log: Contact {0}.
        /// </summary>
        public static string ContactAuditCaptionFormat {
            get {
                return ResourceManager.GetString("ContactAuditCaptionFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Contact.
        /// </summary>
        public static string ContactCaption {
            get {
                return ResourceManager.GetString("ContactCaption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Contact ({0}).
        /// </summary>
        public static string ContactCaptionFormat {
            get {
                return ResourceManager.GetString("ContactCaptionFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to the contact.
        /// </summary>
        public static string ContactLogComment {
            get {
                return ResourceManager.GetString("ContactLogComment", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Contact Name.
        /// </summary>
        public static string ContactName {
            get {
                return ResourceManager.GetString("ContactName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0} must be at most {1} characters long..
        /// </summary>
        public static string ContactNameErrorMessage {
            get {
                return ResourceManager.GetString("ContactNameErrorMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Contacts.
        /// </summary>
        public static string Contacts {
            get {
                return ResourceManager.GetString("Contacts", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Country.
        /// </summary>
        public static string Country {
            get {
                return ResourceManager.GetString("Country", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0} must be at most {1} characters long..
        /// </summary>
        public static string CountryErrorMessage {
            get {
                return ResourceManager.GetString("CountryErrorMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0} must be at most {1} characters long..
        /// </summary>
        public static string CountryErrorMessage1 {
            get {
                return ResourceManager.GetString("CountryErrorMessage1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Currencies.
        /// </summary>
        public static string Currencies {
            get {
                return ResourceManager.GetString("Currencies", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Currency.
        /// </summary>
        public static string CurrencyCaption {
            get {
                return ResourceManager.GetString("CurrencyCaption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Currency ({0}).
        /// </summary>
        public static string CurrencyCaptionFormat {
            get {
                return ResourceManager.GetString("CurrencyCaptionFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Conversion Rate.
        /// </summary>
        public static string CurrencyConversionRate {
            get {
                return ResourceManager.GetString("CurrencyConversionRate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Currency Name.
        /// </summary>
        public static string CurrencyName {
            get {
                return ResourceManager.GetString("CurrencyName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0} must be at most {1} characters long..
        /// </summary>
        public static string CurrencyNameErrorMessage {
            get {
                return ResourceManager.GetString("CurrencyNameErrorMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Currency Symbol.
        /// </summary>
        public static string CurrencySymbol {
            get {
                return ResourceManager.GetString("CurrencySymbol", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0} must be at most {1} characters long..
        /// </summary>
        public static string CurrencySymbolErrorMessage {
            get {
                return ResourceManager.GetString("CurrencySymbolErrorMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to data.
        /// </summary>
        public static string data {
            get {
                return ResourceManager.GetString("data", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Department.
        /// </summary>
        public static string Department {
            get {
                return ResourceManager.GetString("Department", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0} must be at most {1} characters long..
        /// </summary>
        public static string DepartmentErrorMessage {
            get {
                return ResourceManager.GetString("DepartmentErrorMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0} must be at most {1} characters long..
        /// </summary>
        public static string DepartmentErrorMessage1 {
            get {
                return ResourceManager.GetString("DepartmentErrorMessage1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0} must be at most {1} characters long..
        /// </summary>
        public static string DepartmentErrorMessage2 {
            get {
                return ResourceManager.GetString("DepartmentErrorMessage2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Dismiss all reminders?.
        /// </summary>
        public static string DismissAllMessage {
            get {
                return ResourceManager.GetString("DismissAllMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Due Date.
        /// </summary>
        public static string DueDate {
            get {
                return ResourceManager.GetString("DueDate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to editview.
        /// </summary>
        public static string editview {
            get {
                return ResourceManager.GetString("editview", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to E-mail.
        /// </summary>
        public static string Email {
            get {
                return ResourceManager.GetString("Email", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0} must be at most {1} characters long..
        /// </summary>
        public static string EmailErrorMessage {
            get {
                return ResourceManager.GetString("EmailErrorMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The e-mail address is not valid..
        /// </summary>
        public static string EmailInvalid {
            get {
                return ResourceManager.GetString("EmailInvalid", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Employee.
        /// </summary>
        public static string EmployeeCaption {
            get {
                return ResourceManager.GetString("EmployeeCaption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Employee ({0}).
        /// </summary>
        public static string EmployeeCaptionFormat {
            get {
                return ResourceManager.GetString("EmployeeCaptionFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Employees.
        /// </summary>
        public static string Employees {
            get {
                return ResourceManager.GetString("Employees", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0} must be at most {1} characters long..
        /// </summary>
        public static string EmployeesErrorMessage {
            get {
                return ResourceManager.GetString("EmployeesErrorMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to End Date.
        /// </summary>
        public static string EndDate {
            get {
                return ResourceManager.GetString("EndDate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The user name or password is incorrect..
        /// </summary>
        public static string ErrorBadUserNameOrPassword {
            get {
                return ResourceManager.GetString("ErrorBadUserNameOrPassword", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Error.
        /// </summary>
        public static string ErrorMessage {
            get {
                return ResourceManager.GetString("ErrorMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Expected Cost.
        /// </summary>
        public static string ExpectedCost {
            get {
                return ResourceManager.GetString("ExpectedCost", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Expected Revenue.
        /// </summary>
        public static string ExpectedRevenue {
            get {
                return ResourceManager.GetString("ExpectedRevenue", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to First Name.
        /// </summary>
        public static string FirstName {
            get {
                return ResourceManager.GetString("FirstName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0} must be at most {1} characters long..
        /// </summary>
        public static string FirstNameErrorMessage {
            get {
                return ResourceManager.GetString("FirstNameErrorMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0} must be at most {1} characters long..
        /// </summary>
        public static string FirstNameErrorMessage1 {
            get {
                return ResourceManager.GetString("FirstNameErrorMessage1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Home.
        /// </summary>
        public static string Home {
            get {
                return ResourceManager.GetString("Home", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to id.
        /// </summary>
        public static string id {
            get {
                return ResourceManager.GetString("id", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Impressions.
        /// </summary>
        public static string Impressions {
            get {
                return ResourceManager.GetString("Impressions", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to index.
        /// </summary>
        public static string index {
            get {
                return ResourceManager.GetString("index", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Please choose a valid value..
        /// </summary>
        public static string InvalidValue {
            get {
                return ResourceManager.GetString("InvalidValue", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to ISO 4217 Code.
        /// </summary>
        public static string ISO4217 {
            get {
                return ResourceManager.GetString("ISO4217", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0} must be at most {1} characters long..
        /// </summary>
        public static string ISO4217ErrorMessage {
            get {
                return ResourceManager.GetString("ISO4217ErrorMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Last Name.
        /// </summary>
        public static string LastName {
            get {
                return ResourceManager.GetString("LastName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0} must be at most {1} characters long..
        /// </summary>
        public static string LastNameErrorMessage {
            get {
                return ResourceManager.GetString("LastNameErrorMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0} must be at most {1} characters long..
        /// </summary>
        public static string LastNameErrorMessage1 {
            get {
                return ResourceManager.GetString("LastNameErrorMessage1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Lead.
        /// </summary>
        public static string Lead {
            get {
                return ResourceManager.GetString("Lead", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Change Log: Lead {0}.
        /// </summary>
        public static string LeadAuditCaptionFormat {
            get {
                return ResourceManager.GetString("LeadAuditCaptionFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Lead.
        /// </summary>
        public static string LeadCaption {
            get {
                return ResourceManager.GetString("LeadCaption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Lead ({0}).
        /// </summary>
        public static string LeadCaptionFormat {
            get {
                return ResourceManager.GetString("LeadCaptionFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to the lead.
        /// </summary>
        public static string LeadLogComment {
            get {
                return ResourceManager.GetString("LeadLogComment", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Leads.
        /// </summary>
        public static string Leads {
            get {
                return ResourceManager.GetString("Leads", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Lead Source.
        /// </summary>
        public static string LeadSource {
            get {
                return ResourceManager.GetString("LeadSource", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Meeting.
        /// </summary>
        public static string Meeting {
            get {
                return ResourceManager.GetString("Meeting", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Meeting.
        /// </summary>
        public static string MeetingCaption {
            get {
                return ResourceManager.GetString("MeetingCaption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Meeting ({0}).
        /// </summary>
        public static string MeetingCaptionFormat {
            get {
                return ResourceManager.GetString("MeetingCaptionFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Meetings.
        /// </summary>
        public static string Meetings {
            get {
                return ResourceManager.GetString("Meetings", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Member Of.
        /// </summary>
        public static string MemberOf {
            get {
                return ResourceManager.GetString("MemberOf", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0} must be at most {1} characters long..
        /// </summary>
        public static string MemberOfErrorMessage {
            get {
                return ResourceManager.GetString("MemberOfErrorMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Message.
        /// </summary>
        public static string Message {
            get {
                return ResourceManager.GetString("Message", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to messageInfoType.
        /// </summary>
        public static string messageInfoType {
            get {
                return ResourceManager.GetString("messageInfoType", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Messenger ID.
        /// </summary>
        public static string MessengerId {
            get {
                return ResourceManager.GetString("MessengerId", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0} must be at most {1} characters long..
        /// </summary>
        public static string MessengerIdErrorMessage {
            get {
                return ResourceManager.GetString("MessengerIdErrorMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to mode.
        /// </summary>
        public static string mode {
            get {
                return ResourceManager.GetString("mode", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to msg.
        /// </summary>
        public static string msg {
            get {
                return ResourceManager.GetString("msg", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to My Accounts.
        /// </summary>
        public static string MyAccounts {
            get {
                return ResourceManager.GetString("MyAccounts", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to My Bugs.
        /// </summary>
        public static string MyBugs {
            get {
                return ResourceManager.GetString("MyBugs", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to My Calendar.
        /// </summary>
        public static string MyCalendar {
            get {
                return ResourceManager.GetString("MyCalendar", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to My Calls.
        /// </summary>
        public static string MyCalls {
            get {
                return ResourceManager.GetString("MyCalls", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to My Campaigns.
        /// </summary>
        public static string MyCampaigns {
            get {
                return ResourceManager.GetString("MyCampaigns", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to My Cases.
        /// </summary>
        public static string MyCases {
            get {
                return ResourceManager.GetString("MyCases", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to My Contacts.
        /// </summary>
        public static string MyContacts {
            get {
                return ResourceManager.GetString("MyContacts", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to My Leads.
        /// </summary>
        public static string MyLeads {
            get {
                return ResourceManager.GetString("MyLeads", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to My Meetings.
        /// </summary>
        public static string MyMeetings {
            get {
                return ResourceManager.GetString("MyMeetings", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to My Opportunities.
        /// </summary>
        public static string MyOpportunities {
            get {
                return ResourceManager.GetString("MyOpportunities", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to My Tasks.
        /// </summary>
        public static string MyTasks {
            get {
                return ResourceManager.GetString("MyTasks", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Next Step.
        /// </summary>
        public static string NextStep {
            get {
                return ResourceManager.GetString("NextStep", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0} must be at most {1} characters long..
        /// </summary>
        public static string NextStepErrorMessage {
            get {
                return ResourceManager.GetString("NextStepErrorMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Note.
        /// </summary>
        public static string NoteCaption {
            get {
                return ResourceManager.GetString("NoteCaption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Note ({0}).
        /// </summary>
        public static string NoteCaptionFormat {
            get {
                return ResourceManager.GetString("NoteCaptionFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Notes.
        /// </summary>
        public static string Notes {
            get {
                return ResourceManager.GetString("Notes", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The old password is wrong..
        /// </summary>
        public static string OldPasswordErrorMessage {
            get {
                return ResourceManager.GetString("OldPasswordErrorMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to OnlyMyItems.
        /// </summary>
        public static string OnlyMyItems1 {
            get {
                return ResourceManager.GetString("OnlyMyItems1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Opportunities.
        /// </summary>
        public static string Opportunities {
            get {
                return ResourceManager.GetString("Opportunities", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Opportunity.
        /// </summary>
        public static string Opportunity {
            get {
                return ResourceManager.GetString("Opportunity", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Change Log: Opportunity {0}.
        /// </summary>
        public static string OpportunityAuditCaptionFormat {
            get {
                return ResourceManager.GetString("OpportunityAuditCaptionFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Opportunity.
        /// </summary>
        public static string OpportunityCaption {
            get {
                return ResourceManager.GetString("OpportunityCaption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Opportunity ({0}).
        /// </summary>
        public static string OpportunityCaptionFormat {
            get {
                return ResourceManager.GetString("OpportunityCaptionFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to the opportunity.
        /// </summary>
        public static string OpportunityLogComment {
            get {
                return ResourceManager.GetString("OpportunityLogComment", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Opportunity Name.
        /// </summary>
        public static string OpportunityName {
            get {
                return ResourceManager.GetString("OpportunityName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0} must be at most {1} characters long..
        /// </summary>
        public static string OpportunityNameErrorMessage {
            get {
                return ResourceManager.GetString("OpportunityNameErrorMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Order.
        /// </summary>
        public static string Order {
            get {
                return ResourceManager.GetString("Order", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Ownership.
        /// </summary>
        public static string Ownership {
            get {
                return ResourceManager.GetString("Ownership", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0} must be at most {1} characters long..
        /// </summary>
        public static string OwnershipErrorMessage {
            get {
                return ResourceManager.GetString("OwnershipErrorMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The passwords do not match..
        /// </summary>
        public static string PasswordErrorMessage {
            get {
                return ResourceManager.GetString("PasswordErrorMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Phone.
        /// </summary>
        public static string Phone {
            get {
                return ResourceManager.GetString("Phone", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0} must be at most {1} characters long..
        /// </summary>
        public static string PhoneErrorMessage {
            get {
                return ResourceManager.GetString("PhoneErrorMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0} must be at most {1} characters long..
        /// </summary>
        public static string PhoneErrorMessage1 {
            get {
                return ResourceManager.GetString("PhoneErrorMessage1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Fax.
        /// </summary>
        public static string PhoneFax {
            get {
                return ResourceManager.GetString("PhoneFax", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0} must be at most {1} characters long..
        /// </summary>
        public static string PhoneFaxErrorMessage {
            get {
                return ResourceManager.GetString("PhoneFaxErrorMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0} must be at most {1} characters long..
        /// </summary>
        public static string PhoneFaxErrorMessage1 {
            get {
                return ResourceManager.GetString("PhoneFaxErrorMessage1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to popup.
        /// </summary>
        public static string popup {
            get {
                return ResourceManager.GetString("popup", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Postal Code.
        /// </summary>
        public static string PostalCode {
            get {
                return ResourceManager.GetString("PostalCode", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0} must be at most {1} characters long..
        /// </summary>
        public static string PostalCodeErrorMessage {
            get {
                return ResourceManager.GetString("PostalCodeErrorMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0} must be at most {1} characters long..
        /// </summary>
        public static string PostalCodeErrorMessage1 {
            get {
                return ResourceManager.GetString("PostalCodeErrorMessage1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Probability.
        /// </summary>
        public static string Probability {
            get {
                return ResourceManager.GetString("Probability", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Product Key.
        /// </summary>
        public static string ProductKey {
            get {
                return ResourceManager.GetString("ProductKey", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Rating.
        /// </summary>
        public static string Rating {
            get {
                return ResourceManager.GetString("Rating", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0} must be at most {1} characters long..
        /// </summary>
        public static string RatingErrorMessage {
            get {
                return ResourceManager.GetString("RatingErrorMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Referred By.
        /// </summary>
        public static string ReferedBy {
            get {
                return ResourceManager.GetString("ReferedBy", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0} must be at most {1} characters long..
        /// </summary>
        public static string ReferedByErrorMessage {
            get {
                return ResourceManager.GetString("ReferedByErrorMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Release.
        /// </summary>
        public static string ReleaseCaption {
            get {
                return ResourceManager.GetString("ReleaseCaption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Release ({0}).
        /// </summary>
        public static string ReleaseCaptionFormat {
            get {
                return ResourceManager.GetString("ReleaseCaptionFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Release Name.
        /// </summary>
        public static string ReleaseName {
            get {
                return ResourceManager.GetString("ReleaseName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0} must be at most {1} characters long..
        /// </summary>
        public static string ReleaseNameErrorMessage {
            get {
                return ResourceManager.GetString("ReleaseNameErrorMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Releases.
        /// </summary>
        public static string Releases {
            get {
                return ResourceManager.GetString("Releases", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to reload.
        /// </summary>
        public static string reload {
            get {
                return ResourceManager.GetString("reload", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Reports To.
        /// </summary>
        public static string ReportsTo {
            get {
                return ResourceManager.GetString("ReportsTo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0} must be at most {1} characters long..
        /// </summary>
        public static string ReportsToErrorMessage {
            get {
                return ResourceManager.GetString("ReportsToErrorMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to This field is required..
        /// </summary>
        public static string RequiredMessage {
            get {
                return ResourceManager.GetString("RequiredMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Sales Stage.
        /// </summary>
        public static string SalesStage {
            get {
                return ResourceManager.GetString("SalesStage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to save.
        /// </summary>
        public static string save {
            get {
                return ResourceManager.GetString("save", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to SIC Code.
        /// </summary>
        public static string SICCode {
            get {
                return ResourceManager.GetString("SICCode", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0} must be at most {1} characters long..
        /// </summary>
        public static string SICCodeErrorMessage {
            get {
                return ResourceManager.GetString("SICCodeErrorMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Start Date.
        /// </summary>
        public static string StartDate {
            get {
                return ResourceManager.GetString("StartDate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to State.
        /// </summary>
        public static string State {
            get {
                return ResourceManager.GetString("State", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0} must be at most {1} characters long..
        /// </summary>
        public static string StateErrorMessage {
            get {
                return ResourceManager.GetString("StateErrorMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Status.
        /// </summary>
        public static string Status {
            get {
                return ResourceManager.GetString("Status", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Street.
        /// </summary>
        public static string Street {
            get {
                return ResourceManager.GetString("Street", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0} must be at most {1} characters long..
        /// </summary>
        public static string StreetErrorMessage {
            get {
                return ResourceManager.GetString("StreetErrorMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Subject.
        /// </summary>
        public static string Subject {
            get {
                return ResourceManager.GetString("Subject", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0} must be at most {1} characters long..
        /// </summary>
        public static string SubjectErrorMessage {
            get {
                return ResourceManager.GetString("SubjectErrorMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0} must be at most {1} characters long..
        /// </summary>
        public static string SubjectErrorMessage50 {
            get {
                return ResourceManager.GetString("SubjectErrorMessage50", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to System Settings.
        /// </summary>
        public static string SystemSettings {
            get {
                return ResourceManager.GetString("SystemSettings", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to target.
        /// </summary>
        public static string target {
            get {
                return ResourceManager.GetString("target", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Task.
        /// </summary>
        public static string Task {
            get {
                return ResourceManager.GetString("Task", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Task.
        /// </summary>
        public static string TaskCaption {
            get {
                return ResourceManager.GetString("TaskCaption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Task ({0}).
        /// </summary>
        public static string TaskCaptionFormat {
            get {
                return ResourceManager.GetString("TaskCaptionFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Tasks.
        /// </summary>
        public static string Tasks {
            get {
                return ResourceManager.GetString("Tasks", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Ticker Symbol.
        /// </summary>
        public static string TickerSymbol {
            get {
                return ResourceManager.GetString("TickerSymbol", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0} must be at most {1} characters long..
        /// </summary>
        public static string TickerSymbolErrorMessage {
            get {
                return ResourceManager.GetString("TickerSymbolErrorMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Title.
        /// </summary>
        public static string Title {
            get {
                return ResourceManager.GetString("Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0} must be at most {1} characters long..
        /// </summary>
        public static string TitleErrorMessage {
            get {
                return ResourceManager.GetString("TitleErrorMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0} must be at most {1} characters long..
        /// </summary>
        public static string TitleErrorMessage1 {
            get {
                return ResourceManager.GetString("TitleErrorMessage1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The number of days must be a whole number from 1 to 180..
        /// </summary>
        public static string TrackerNumberOfDaysErrorMessage {
            get {
                return ResourceManager.GetString("TrackerNumberOfDaysErrorMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Trackers.
        /// </summary>
        public static string Trackers {
            get {
                return ResourceManager.GetString("Trackers", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to trackersettings.
        /// </summary>
        public static string trackersettings1 {
            get {
                return ResourceManager.GetString("trackersettings1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Type.
        /// </summary>
        public static string Type {
            get {
                return ResourceManager.GetString("Type", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to User.
        /// </summary>
        public static string User {
            get {
                return ResourceManager.GetString("User", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to User.
        /// </summary>
        public static string UserCaption {
            get {
                return ResourceManager.GetString("UserCaption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to User ({0}).
        /// </summary>
        public static string UserCaptionFormat {
            get {
                return ResourceManager.GetString("UserCaptionFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to User Name.
        /// </summary>
        public static string UserName {
            get {
                return ResourceManager.GetString("UserName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0} must be at most {1} characters long..
        /// </summary>
        public static string UserNameErrorMessage {
            get {
                return ResourceManager.GetString("UserNameErrorMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Password.
        /// </summary>
        public static string UserPassword {
            get {
                return ResourceManager.GetString("UserPassword", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to UserPreferences.
        /// </summary>
        public static string UserPreferences {
            get {
                return ResourceManager.GetString("UserPreferences", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Users.
        /// </summary>
        public static string Users {
            get {
                return ResourceManager.GetString("Users", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Website.
        /// </summary>
        public static string Website {
            get {
                return ResourceManager.GetString("Website", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0} must be at most {1} characters long..
        /// </summary>
        public static string WebsiteErrorMessage {
            get {
                return ResourceManager.GetString("WebsiteErrorMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Welcome, {0}.
        /// </summary>
        public static string WelcomeMessage {
            get {
                return ResourceManager.GetString("WelcomeMessage", resourceCulture);
            }
        }
    }
}
