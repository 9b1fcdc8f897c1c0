/*
 * Backs a shared contact form that adds, edits, views or deletes one contact record, with the mode
 * and record id arriving as navigation parameters. NavigatedTo calls LoadItem, which makes a fresh
 * CrmDomainContext, sets panel visibility through SetupForm, and copies the loaded ContactItem
 * into the bindable properties through GetItem and GetEmail. On OK, Delete submits straight away,
 * while Add and Edit validate first and, if anything changed, call Update. Update writes audit
 * rows, maps the properties back onto webItem (creating it for Add), records a tracker entry and
 * submits. The lookup commands redirect to selection views, and their answers come back through
 * NavigatedTo and are applied by GetMessage. The methods share formMode, webItem, DataContext, and
 * isTracker, which pairs GetItem's tracker entry with OnViewClosing.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using FenleRex.Base;
using FenleRex.Context;
using FenleRex.Helpers;
using FenleRex.Properties;
using FenleRex.Web.Models;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Regions;

namespace FenleRex.ViewModels
{
    /// <summary>
    /// The Select commands leave this view and come back later through NavigatedTo, so all form
    /// state lives in this instance between those navigations.
    /// </summary>
    public class ContactViewModel : ViewModelBase<ContactViewModel>
    {
        #region Members
        /// <summary>
        /// Mode string read from navigation: "Add", "Edit", "View" or "Delete". Any other value
        /// takes SetupForm's default branch, and Submit returns without queuing anything for it.
        /// </summary>
        string formMode;
        /// <summary>
        /// Entity being shown or saved. It is loaded by LoadItem for an existing record, or built
        /// by MapToEntity for Add. CheckAudit, Submit, GetItemSummary and OnViewClosing all read
        /// it.
        /// </summary>
        ContactItem webItem;
        /// <summary>
        /// True once GetItem has opened a tracker entry in a mode other than Delete. OnViewClosing
        /// uses it to send the matching closing update exactly once.
        /// </summary>
        bool isTracker;
        string caption;
        /// <summary>
        /// Visible only in Delete mode, where the message panel replaces the edit grids.
        /// </summary>
        Visibility messageVisibility;
        /// <summary>
        /// The five grid flags are all true in Add and Edit and all false in View and Delete;
        /// SetupForm always sets them together.
        /// </summary>
        bool gridVisibility1;
        bool gridVisibility2;
        bool gridVisibility3;
        bool gridVisibility4;
        bool gridVisibility5;
        /// <summary>
        /// Visible only in View mode, where the entered and modified history is shown.
        /// </summary>
        Visibility historyVisibility;
        Visibility okButtonVisibility;
        string cancelButtonContent;
        /// <summary>
        /// Choice list for Salutation. Its first entry acts as the default, and MapToEntity saves
        /// that entry as null.
        /// </summary>
        IEnumerable<string> salutations;
        string salutation;
        string firstName;
        string lastName;
        string accountName;
        IEnumerable<string> leadSources;
        string leadSource;
        string campaignName;
        string title;
        string department;
        string reportsTo;
        bool doNotCall;
        string phoneWork;
        string phoneMobile;
        string phoneHome;
        string phoneOther;
        string phoneFax;
        /// <summary>
        /// Held as text for binding. It is converted from the entity with AppHelper.ConvertToString
        /// and back with DateTimeHelper.ConvertToUtcDateTime.
        /// </summary>
        string birthdate;
        string assistant;
        string assistantPhone;
        string assignedTo;
        string primaryStreet;
        string primaryCity;
        string primaryState;
        string primaryPostalCode;
        string primaryCountry;
        string altStreet;
        string altCity;
        string altState;
        string altPostalCode;
        string altCountry;
        /// <summary>
        /// The two e-mail slots map by position to the first and second EmailAddressBeans of
        /// webItem. Each slot uses only the first EmailAddress inside its bean.
        /// </summary>
        string emailAddress1;
        bool primary1;
        bool optedOut1;
        bool invalid1;
        string emailAddress2;
        bool primary2;
        bool optedOut2;
        bool invalid2;
        string description;
        /// <summary>
        /// The entered and modified fields are display strings that combine a date with a user,
        /// built only in GetItem.
        /// </summary>
        string dateEntered;
        string dateModified;
        #endregion

        #region Properties
        /// <summary>
        /// Replaced by a new context on every LoadItem, so each form session queues its changes in
        /// its own context. Update and Submit do nothing while it is still null before the first
        /// load.
        /// </summary>
        internal CrmDomainContext DataContext { get; set; }
            
        /// <summary>
        /// Each command is a DelegateCommand built in the constructor without a can-execute test.
        /// </summary>
        public ICommand OKCommand { get; set; }
        public ICommand CancelCommand { get; set; }
        public ICommand SelectAccountNameCommand { get; set; }
        public ICommand ClearAccountNameCommand { get; set; }
        public ICommand SelectCampaignCommand { get; set; }
        public ICommand ClearCampaignCommand { get; set; }
        public ICommand SelectReportsToCommand { get; set; }
        public ICommand ClearReportsToCommand { get; set; }
        public ICommand SelectAssignedToCommand { get; set; }
        public ICommand ClearAssignedToCommand { get; set; }
        public ICommand CopyToRightCommand { get; set; }
        public ICommand CopyToLeftCommand { get; set; }

        //sent by parent view
        public string ContactID { get; set; }

        /// <summary>
        /// Starts as ContactCaption; SetupForm then formats it with the raw mode string.
        /// </summary>
        public string Caption
        {
            get { return caption; }
            set { caption = value; OnPropertyChanged(() => Caption); }
        }
      
        public Visibility MessageVisibility
        {
            get { return messageVisibility; }
            set { messageVisibility = value; OnPropertyChanged(() => MessageVisibility); }
        }

        public bool GridVisibility1
        {
            get { return gridVisibility1; }
            set { gridVisibility1 = value; OnPropertyChanged(() => GridVisibility1); }
        }

        public bool GridVisibility2
        {
            get { return gridVisibility2; }
            set { gridVisibility2 = value; OnPropertyChanged(() => GridVisibility2); }
        }

        public bool GridVisibility3
        {
            get { return gridVisibility3; }
            set { gridVisibility3 = value; OnPropertyChanged(() => GridVisibility3); }
        }

        public bool GridVisibility4
        {
            get { return gridVisibility4; }
            set { gridVisibility4 = value; OnPropertyChanged(() => GridVisibility4); }
        }

        public bool GridVisibility5
        {
            get { return gridVisibility5; }
            set { gridVisibility5 = value; OnPropertyChanged(() => GridVisibility5); }
        }

        public Visibility HistoryVisibility
        {
            get { return historyVisibility; }
            set { historyVisibility = value; OnPropertyChanged(() => HistoryVisibility); }
        }

        public Visibility OKButtonVisibility
        {
            get { return okButtonVisibility; }
            set { okButtonVisibility = value; OnPropertyChanged(() => OKButtonVisibility); }
        }

        public string CancelButtonContent
        {
            get { return cancelButtonContent; }
            set { cancelButtonContent = value; OnPropertyChanged(() => CancelButtonContent); }
        }

        /// Contact Tab

        public IEnumerable<string> Salutations
        {
            get { return salutations; }
            set { salutations = value; OnPropertyChanged(() => Salutations); }
        }

        /// <summary>
        /// Blank input is replaced by the first entry of Salutations, so clearing the field selects
        /// the default rather than leaving it empty. This needs Salutations assigned first:
        /// FirstOrDefault on a null list throws, and an empty list gives null.
        /// </summary>
        public string Salutation
        {
            get { return salutation; }
            set
            {
                salutation = value;
                if (string.IsNullOrWhiteSpace(salutation))
                {
                    //set to default
                    salutation = Salutations.FirstOrDefault();
                }
                OnPropertyChanged(() => Salutation);
            }
        }

        /// <summary>
        /// The StringLength, Required and Display attributes on these properties are picked up for
        /// validation by the constructor's AddAllAttributeValidators call and run by ValidateAll on
        /// OK.
        /// </summary>
        [StringLength(100, ErrorMessageResourceType = typeof(AppStrings), ErrorMessageResourceName = "FirstNameErrorMessage1")]
        [Display(Name = "FirstName", ResourceType = typeof(AppStrings))]
        public string FirstName
        {
            get { return firstName; }
            set { firstName = value; OnPropertyChanged(() => FirstName); }
        }
        
        /// <summary>
        /// The only Required field, so a blank last name stops OK in Add and Edit mode.
        /// </summary>
        [Display(Name = "LastName", ResourceType = typeof(AppStrings))]
        [Required]
        [StringLength(100, ErrorMessageResourceType = typeof(AppStrings), ErrorMessageResourceName = "LastNameErrorMessage1")]
        public string LastName
        {
            get { return lastName; }
            set { lastName = value; OnPropertyChanged(() => LastName); }
        }

        [Display(Name = "AccountName", ResourceType = typeof(AppStrings))]
        [StringLength(255, ErrorMessageResourceType = typeof(AppStrings), ErrorMessageResourceName = "AccountNameErrorMessage1")]
        public string AccountName
        {
            get { return accountName; }
            set { accountName = value; OnPropertyChanged(() => AccountName); }
        }

        public IEnumerable<string> LeadSources
        {
            get { return leadSources; }
            set { leadSources = value; OnPropertyChanged(() => LeadSources); }
        }
         
        /// <summary>
        /// Same blank-to-default rule as Salutation, using the first entry of LeadSources.
        /// </summary>
        public string LeadSource
        {
            get { return leadSource; }
            set
            {
                leadSource = value;
                if (string.IsNullOrWhiteSpace(leadSource))
                {
                    //set to default
                    leadSource = LeadSources.FirstOrDefault();
                }
                OnPropertyChanged(() => LeadSource);
            }
        }
        
        /// <summary>
        /// Holds the text returned from the campaign selection view. It is stored in and read from
        /// the entity's CampaignId.
        /// </summary>
        [Display(Name = "CampaignName", ResourceType = typeof(AppStrings))]
        [StringLength(50, ErrorMessageResourceType = typeof(AppStrings), ErrorMessageResourceName = "CampaignNameErrorMessage")]
        public string CampaignName
        {
            get { return campaignName; }
            set { campaignName = value; OnPropertyChanged(() => CampaignName); }
        }
        
        [Display(Name = "Title", ResourceType = typeof(AppStrings))]
        [StringLength(100, ErrorMessageResourceType = typeof(AppStrings), ErrorMessageResourceName = "TitleErrorMessage")]
        public string Title
        {
            get { return title; }
            set { title = value; OnPropertyChanged(() => Title); }
        }

        [Display(Name = "Department", ResourceType = typeof(AppStrings))]
        [StringLength(255, ErrorMessageResourceType = typeof(AppStrings), ErrorMessageResourceName = "DepartmentErrorMessage1")]
        public string Department
        {
            get { return department; }
            set { department = value; OnPropertyChanged(() => Department); }
        }

        /// <summary>
        /// Filled from a Contact-type selection returned to GetMessage.
        /// </summary>
        [Display(Name = "ReportsTo", ResourceType = typeof(AppStrings))]
        [StringLength(100, ErrorMessageResourceType = typeof(AppStrings), ErrorMessageResourceName = "ReportsToErrorMessage")]
        public string ReportsTo
        {
            get { return reportsTo; }
            set { reportsTo = value; OnPropertyChanged(() => ReportsTo); }
        }
        
        /// <summary>
        /// The entity's nullable value is mapped to false here when null; see GetItem.
        /// </summary>
        public bool DoNotCall
        {
            get { return doNotCall; }
            set { doNotCall = value; OnPropertyChanged(() => DoNotCall); }
        }

        [Display(Name = "Phone", ResourceType = typeof(AppStrings))]
        [StringLength(25, ErrorMessageResourceType = typeof(AppStrings), ErrorMessageResourceName = "PhoneErrorMessage")]
        public string PhoneWork
        {
            get { return phoneWork; }
            set { phoneWork = value; OnPropertyChanged(() => PhoneWork); }
        }

        [Display(Name = "Phone", ResourceType = typeof(AppStrings))]
        [StringLength(25, ErrorMessageResourceType = typeof(AppStrings), ErrorMessageResourceName = "PhoneErrorMessage")]
        public string PhoneMobile
        {
            get { return phoneMobile; }
            set { phoneMobile = value; OnPropertyChanged(() => PhoneMobile); }
        }

        [Display(Name = "Phone", ResourceType = typeof(AppStrings))]
        [StringLength(25, ErrorMessageResourceType = typeof(AppStrings), ErrorMessageResourceName = "PhoneErrorMessage")]
        public string PhoneHome
        {
            get { return phoneHome; }
            set { phoneHome = value; OnPropertyChanged(() => PhoneHome); }
        }

        [Display(Name = "Phone", ResourceType = typeof(AppStrings))]
        [StringLength(25, ErrorMessageResourceType = typeof(AppStrings), ErrorMessageResourceName = "PhoneErrorMessage")]
        public string PhoneOther
        {
            get { return phoneOther; }
            set { phoneOther = value; OnPropertyChanged(() => PhoneOther); }
        }

        [Display(Name = "PhoneFax", ResourceType = typeof(AppStrings))]
        [StringLength(25, ErrorMessageResourceType = typeof(AppStrings), ErrorMessageResourceName = "PhoneFaxErrorMessage")]
        public string PhoneFax
        {
            get { return phoneFax; }
            set { phoneFax = value; OnPropertyChanged(() => PhoneFax); }
        }
        
        /// <summary>
        /// Has no validation attribute; the text is converted to a UTC DateTime only when saving.
        /// </summary>
        public string Birthdate
        {
            get { return birthdate; }
            set { birthdate = value; OnPropertyChanged(() => Birthdate); }
        }

        [Display(Name = "Assistant", ResourceType = typeof(AppStrings))]
        [StringLength(75, ErrorMessageResourceType = typeof(AppStrings), ErrorMessageResourceName = "AssistantErrorMessage")]
        public string Assistant
        {
            get { return assistant; }
            set { assistant = value; OnPropertyChanged(() => Assistant); }
        }

        [Display(Name = "Phone", ResourceType = typeof(AppStrings))]
        [StringLength(25, ErrorMessageResourceType = typeof(AppStrings), ErrorMessageResourceName = "PhoneErrorMessage")]
        public string AssistantPhone
        {
            get { return assistantPhone; }
            set { assistantPhone = value; OnPropertyChanged(() => AssistantPhone); }
        }

        /// <summary>
        /// Filled from a User-type selection. A change to it writes an audit row in CheckAudit.
        /// </summary>
        [Display(Name = "AssignedTo", ResourceType = typeof(AppStrings))]
        [StringLength(25, ErrorMessageResourceType = typeof(AppStrings), ErrorMessageResourceName = "AssignedToErrorMessage")]
        public string AssignedTo
        {
            get { return assignedTo; }
            set { assignedTo = value; OnPropertyChanged(() => AssignedTo); }
        }

        [Display(Name = "Street", ResourceType = typeof(AppStrings))]
        [StringLength(150, ErrorMessageResourceType = typeof(AppStrings), ErrorMessageResourceName = "StreetErrorMessage")]
        public string PrimaryStreet
        {
            get { return primaryStreet; }
            set { primaryStreet = value; OnPropertyChanged(() => PrimaryStreet); }
        }

        [Display(Name = "City", ResourceType = typeof(AppStrings))]
        [StringLength(100, ErrorMessageResourceType = typeof(AppStrings), ErrorMessageResourceName = "CityErrorMessage")]
        public string PrimaryCity
        {
            get { return primaryCity; }
            set { primaryCity = value; OnPropertyChanged(() => PrimaryCity); }
        }

        [Display(Name = "State", ResourceType = typeof(AppStrings))]
        [StringLength(100, ErrorMessageResourceType = typeof(AppStrings), ErrorMessageResourceName = "StateErrorMessage")]
        public string PrimaryState
        {
            get { return primaryState; }
            set { primaryState = value; OnPropertyChanged(() => PrimaryState); }
        }

        [Display(Name = "PostalCode", ResourceType = typeof(AppStrings))]
        [StringLength(20, ErrorMessageResourceType = typeof(AppStrings), ErrorMessageResourceName = "PostalCodeErrorMessage")]
        public string PrimaryPostalCode
        {
            get { return primaryPostalCode; }
            set { primaryPostalCode = value; OnPropertyChanged(() => PrimaryPostalCode); }
        }

        [Display(Name = "Country", ResourceType = typeof(AppStrings))]
        [StringLength(255, ErrorMessageResourceType = typeof(AppStrings), ErrorMessageResourceName = "CountryErrorMessage")]
        public string PrimaryCountry
        {
            get { return primaryCountry; }
            set { primaryCountry = value; OnPropertyChanged(() => PrimaryCountry); }
        }

        [Display(Name = "Street", ResourceType = typeof(AppStrings))]
        [StringLength(150, ErrorMessageResourceType = typeof(AppStrings), ErrorMessageResourceName = "StreetErrorMessage")]
        public string AltStreet
        {
            get { return altStreet; }
            set { altStreet = value; OnPropertyChanged(() => AltStreet); }
        }

        [Display(Name = "City", ResourceType = typeof(AppStrings))]
        [StringLength(100, ErrorMessageResourceType = typeof(AppStrings), ErrorMessageResourceName = "CityErrorMessage")]
        public string AltCity
        {
            get { return altCity; }
            set { altCity = value; OnPropertyChanged(() => AltCity); }
        }

        [Display(Name = "State", ResourceType = typeof(AppStrings))]
        [StringLength(100, ErrorMessageResourceType = typeof(AppStrings), ErrorMessageResourceName = "StateErrorMessage")]
        public string AltState
        {
            get { return altState; }
            set { altState = value; OnPropertyChanged(() => AltState); }
        }

        [Display(Name = "PostalCode", ResourceType = typeof(AppStrings))]
        [StringLength(20, ErrorMessageResourceType = typeof(AppStrings), ErrorMessageResourceName = "PostalCodeErrorMessage")]
        public string AltPostalCode
        {
            get { return altPostalCode; }
            set { altPostalCode = value; OnPropertyChanged(() => AltPostalCode); }
        }

        [Display(Name = "Country", ResourceType = typeof(AppStrings))]
        [StringLength(255, ErrorMessageResourceType = typeof(AppStrings), ErrorMessageResourceName = "CountryErrorMessage")]
        public string AltCountry
        {
            get { return altCountry; }
            set { altCountry = value; OnPropertyChanged(() => AltCountry); }
        }

        /// <summary>
        /// Besides the length limit, the constructor adds an e-mail format rule for this field and
        /// for EmailAddress2.
        /// </summary>
        [Display(Name = "Email", ResourceType = typeof(AppStrings))]
        [StringLength(255, ErrorMessageResourceType = typeof(AppStrings), ErrorMessageResourceName = "EmailErrorMessage")]
        public string EmailAddress1
        {
            get { return emailAddress1; }
            set { emailAddress1 = value; OnPropertyChanged(() => EmailAddress1); }
        }

        /// <summary>
        /// Clear sets this to true, so a first address entered on a new record is marked primary by
        /// default.
        /// </summary>
        public bool Primary1
        {
            get { return primary1; }
            set { primary1 = value; OnPropertyChanged(() => Primary1); }
        }

        public bool OptedOut1
        {
            get { return optedOut1; }
            set { optedOut1 = value; OnPropertyChanged(() => OptedOut1); }
        }

        public bool Invalid1
        {
            get { return invalid1; }
            set { invalid1 = value; OnPropertyChanged(() => Invalid1); }
        }

        [Display(Name = "Email", ResourceType = typeof(AppStrings))]
        [StringLength(255, ErrorMessageResourceType = typeof(AppStrings), ErrorMessageResourceName = "EmailErrorMessage")]
        public string EmailAddress2
        {
            get { return emailAddress2; }
            set { emailAddress2 = value; OnPropertyChanged(() => EmailAddress2); }
        }

        public bool Primary2
        {
            get { return primary2; }
            set { primary2 = value; OnPropertyChanged(() => Primary2); }
        }

        public bool OptedOut2
        {
            get { return optedOut2; }
            set { optedOut2 = value; OnPropertyChanged(() => OptedOut2); }
        }

        public bool Invalid2
        {
            get { return invalid2; }
            set { invalid2 = value; OnPropertyChanged(() => Invalid2); }
        }

        public string Description
        {
            get { return description; }
            set { description = value; OnPropertyChanged(() => Description); }
        }

        ///History
        public string DateEntered
        {
            // Display-only history text set in GetItem; Clear does not reset it.
            get { return dateEntered; }
            set { dateEntered = value; OnPropertyChanged(() => DateEntered); }
        }

        public string DateModified
        {
            get { return dateModified; }
            set { dateModified = value; OnPropertyChanged(() => DateModified); }
        }
        #endregion

        #region Constructor
        public ContactViewModel()
        {
            // Stays empty until NavigatedTo supplies a mode, so Submit does nothing before then.
            formMode = string.Empty;

            /// COMMANDS
            OKCommand =  new DelegateCommand(ClickOK);
            // Cancel closes the parent view with false, while OK closes it with true after a
            // successful save or delete.
            CancelCommand =  new DelegateCommand(ClickCancel);
            SelectAccountNameCommand = new DelegateCommand(ClickSelectAccountName);
            ClearAccountNameCommand = new DelegateCommand(ClickClearAccountName);
            SelectCampaignCommand = new DelegateCommand(ClickSelectCampaign);
            ClearCampaignCommand = new DelegateCommand(ClickClearCampaign);
            SelectReportsToCommand = new DelegateCommand(ClickSelectReportsTo);
            ClearReportsToCommand = new DelegateCommand(ClickClearReportsTo);
            SelectAssignedToCommand = new DelegateCommand(ClickSelectAssignedTo);
            ClearAssignedToCommand = new DelegateCommand(ClickClearAssignedTo);
            CopyToRightCommand = new DelegateCommand(ClickCopyToRight);
            CopyToLeftCommand = new DelegateCommand(ClickCopyToLeft);
            
            // Defaults for a form that has not been navigated to yet; SetupForm overrides all of
            // these for each mode.
            Caption = AppStrings.ContactCaption;
            MessageVisibility = Visibility.Collapsed;
            HistoryVisibility = Visibility.Collapsed;
            OKButtonVisibility = Visibility.Visible;
            CancelButtonContent = AppStrings.CancelButton;

            // Must run before Clear or any GetItem call, because the Salutation and LeadSource
            // setters read these lists.
            PopulateCombos();

            //DataAnnotation Support
            AddAllAttributeValidators();

            // A null address is passed as an empty string so the check never receives null.
            AddValidationFor(() => EmailAddress1).When(x => Globals.IsEmailInvalid(x.EmailAddress1 ?? string.Empty)).
                Show(AppStrings.EmailInvalid);
            AddValidationFor(() => EmailAddress2).When(x => Globals.IsEmailInvalid(x.EmailAddress2 ?? string.Empty)).
                Show(AppStrings.EmailInvalid);
        }
        #endregion

        #region Methods
        /// <summary>
        /// Resets every editable field for a new session. Salutation and LeadSource fall back to
        /// their first list entries through their setters, and the first e-mail slot is preset as
        /// primary.
        /// </summary>
        private void Clear()
        {
            Salutation = string.Empty;
            FirstName = string.Empty;
            LastName = string.Empty;
            AccountName = string.Empty;
            LeadSource = string.Empty;
            CampaignName = string.Empty;
            Title = string.Empty;
            Department = string.Empty;
            ReportsTo = string.Empty;
            DoNotCall = false;
            PhoneWork = string.Empty;
            PhoneMobile = string.Empty;
            PhoneHome = string.Empty;
            PhoneOther = string.Empty;
            PhoneFax = string.Empty;
            Birthdate = DateTime.Now.Date.ToString();
            Birthdate = string.Empty;
            Assistant = string.Empty;
            AssistantPhone = string.Empty;
            AssignedTo = string.Empty;
            PrimaryStreet = string.Empty;
            PrimaryCity = string.Empty;
            PrimaryState = string.Empty;
            PrimaryPostalCode = string.Empty;
            PrimaryCountry = string.Empty;
            AltStreet = string.Empty;
            AltCity = string.Empty;
            AltState = string.Empty;
            AltPostalCode = string.Empty;
            AltCountry = string.Empty;
            EmailAddress1 = string.Empty;
            Primary1 = true;
            OptedOut1 = false;
            Invalid1 = false;
            EmailAddress2 = string.Empty;
            Primary2 = false;
            OptedOut2 = false;
            Invalid2 = false;
            Description = string.Empty;
        }

        #region Event Handlers

        /// <summary>
        /// Closes without saving; anything queued in DataContext is never submitted.
        /// </summary>
        private void ClickCancel()
        {
            CloseView("ContactsView", false);
        }
        /// <summary>
        /// Delete skips validation because the edit grids are hidden, while Add and Edit validate
        /// the whole form first. HasOpError is reset by SetupForm and set by Submit's completion
        /// callback.
        /// </summary>
        private void ClickOK()
        {
            if (formMode == "Delete")
            {
                Submit();
                if (!HasOpError)
                    CloseView("ContactsView", true);
            }
            else //Add/Edit
            {
                //Since this is a shared form, we need to call Validate method
                ValidateAll();
                // With no errors and no edits, IsDirty stays false from LoadItem, so the form
                // closes without calling Update or submitting anything.
                if (!HasErrors)
                {
                    //do not update if no changes were made
                    if (IsDirty)
                        Update();

                    if (!HasOpError)
                        CloseView("ContactsView", true);
                }
            }
        }

        /// <summary>
        /// Opens the account picker. The chosen name comes back through NavigatedTo as an Account
        /// message and is applied in GetMessage.
        /// </summary>
        private void ClickSelectAccountName()
        {
            ExecuteCommand("SelectAccountView");
        }

        /// <summary>
        /// Clears only the displayed text; any phone or address filled from the account stays.
        /// </summary>
        private void ClickClearAccountName()
        {
            AccountName = string.Empty;
        }

        /// <summary>
        /// The chosen campaign returns as a Campaign message.
        /// </summary>
        private void ClickSelectCampaign()
        {
            ExecuteCommand("SelectCampaignView");
        }

        private void ClickClearCampaign()
        {
            CampaignName = string.Empty;
        }

        /// <summary>
        /// Uses the contact picker; the answer returns as a Contact message and fills ReportsTo.
        /// </summary>
        private void ClickSelectReportsTo()
        {
            ExecuteCommand("SelectContactView");
        }

        private void ClickClearReportsTo()
        {
            ReportsTo = string.Empty;
        }
        
        /// <summary>
        /// The chosen user returns as a User message and fills AssignedTo.
        /// </summary>
        private void ClickSelectAssignedTo()
        {
            ExecuteCommand("SelectUserView");
        }

        private void ClickClearAssignedTo()
        {
            AssignedTo = string.Empty;
        }

        /// <summary>
        /// Copies all five primary address fields over the alternate ones, including blanks, so an
        /// empty primary field empties its alternate counterpart.
        /// </summary>
        private void ClickCopyToRight()
        {
            AltStreet = PrimaryStreet;
            AltCity = PrimaryCity;
            AltState = PrimaryState;
            AltPostalCode = PrimaryPostalCode;
            AltCountry = PrimaryCountry;
        }

        /// <summary>
        /// Mirror of ClickCopyToRight in the other direction.
        /// </summary>
        private void ClickCopyToLeft()
        {
            PrimaryStreet = AltStreet;
            PrimaryCity = AltCity;
            PrimaryState = AltState;
            PrimaryPostalCode = AltPostalCode;
            PrimaryCountry = AltCountry;
        }
        #endregion

        #region Form Handling
        /// <summary>
        /// Sets panel and button visibility from formMode and resets HasOpError for the new
        /// session. Add/Edit drops webItem and clears the fields, View clears the fields, and
        /// Delete keeps them, so GetItem can fill them afterwards.
        /// </summary>
        private void SetupForm()
        {
            // Formats the caption with the mode string exactly as it arrived in the navigation
            // parameters.
            Caption = string.Format(AppStrings.ContactCaptionFormat, formMode);
            HasOpError = false;

            switch (formMode)
            {
                case "Delete":
                    // The Delete layout shows only the message panel and the OK button, so the
                    // user confirms against the loaded record without seeing the fields.
                    MessageVisibility = Visibility.Visible;
                    GridVisibility1 = GridVisibility2 = GridVisibility3 = GridVisibility4 = GridVisibility5 = false;
                    HistoryVisibility = Visibility.Collapsed;
                    OKButtonVisibility = Visibility.Visible;
                    CancelButtonContent = AppStrings.CancelButton;
                    break;
                case "View":
                    MessageVisibility = Visibility.Collapsed;
                    GridVisibility1 = GridVisibility2 = GridVisibility3 = GridVisibility4 = GridVisibility5 = false;
                    HistoryVisibility = Visibility.Visible;
                    OKButtonVisibility = Visibility.Collapsed;
                    // View uses a different cancel label and hides OK, so the form can only be
                    // closed.
                    CancelButtonContent = AppStrings.CancelButtonContent;
                    // GetEmail fills only the addresses the record has, so an earlier record's are cleared.
                    Clear();
                    break;
                default: //Add or Edit, reset
                    MessageVisibility = Visibility.Collapsed;
                    GridVisibility1 = GridVisibility2 = GridVisibility3 = GridVisibility4 = GridVisibility5 = true;
                    HistoryVisibility = Visibility.Collapsed;
                    OKButtonVisibility = Visibility.Visible;
                    CancelButtonContent = AppStrings.CancelButton;
                    // For Add, webItem stays null until MapToEntity builds a new one. That null is
                    // also what makes CheckAudit write no audit rows for a new contact.
                    webItem = null;
                    Clear();
                    break;
            }
        }

        #endregion

        #region Load and Update Records

        /// <summary>
        /// Order matters. The new context must exist before SetupForm and the query, and the fields
        /// are cleared before GetItem fills them.
        /// </summary>
        private void LoadItem()
        {
            // Each load starts a fresh context, so changes queued in a previous session are not
            // carried into this one.
            DataContext = new CrmDomainContext();

            SetupForm();

            
            // The Add path: with no id, the form stays cleared and webItem stays null.
            if (string.IsNullOrWhiteSpace(ContactID))
                return;

            //IsDirty will always be true when query calls Load due to 2-way binding

            var query = DataContext.GetContactItem(ContactID);
            // A null query or no matching record leaves webItem null, and GetItem then does
            // nothing.
            if (query == null)
                return;
            webItem = query.FirstOrDefault();
            GetItem();
            // Reset after GetItem so that only edits made afterwards make ClickOK call Update.
            // Resetting it before GetItem would make every OK submit.
            IsDirty = false;
        }

        /// <summary>
        /// Copies the entity into the bindable properties for View, Edit and Delete. It returns
        /// early when nothing was loaded.
        /// </summary>
        private void GetItem()
        {
            if (webItem == null)
                return;
            //view, delete, edit
            
            Salutation = webItem.Salutation;
            FirstName = webItem.FirstName;
            LastName = webItem.LastName;
            AccountName = webItem.AccountName;
            LeadSource = webItem.LeadSource;
            // The campaign shown on the form is the entity's CampaignId value.
            CampaignName = webItem.CampaignId;
            Title = webItem.Title;
            Department = webItem.Department;
            ReportsTo = webItem.ReportsTo;
            // Comparing with true maps a stored null to false.
            DoNotCall = webItem.DoNotCall == true;
            PhoneWork = webItem.PhoneWork;
            PhoneOther = webItem.PhoneOther;
            PhoneMobile = webItem.PhoneMobile;
            PhoneHome = webItem.PhoneHome;
            PhoneFax = webItem.PhoneFax;
            Birthdate = AppHelper.ConvertToString(webItem.Birthdate);
            Assistant = webItem.Assistant;
            AssistantPhone = webItem.AssistantPhone;
            AssignedTo = webItem.AssignedTo;
            PrimaryStreet = webItem.PrimaryStreet;
            PrimaryCity = webItem.PrimaryCity;
            PrimaryState = webItem.PrimaryState;
            PrimaryPostalCode = webItem.PrimaryPostalCode;
            PrimaryCountry = webItem.PrimaryCountry;
            AltStreet = webItem.AltStreet;
            AltCity = webItem.AltCity;
            AltState = webItem.AltState;
            AltPostalCode = webItem.AltPostalCode;
            AltCountry = webItem.AltCountry;
            Description = webItem.Description;
            // History text is built from each date together with the creating or modifying user.
            DateEntered = AppHelper.GetFormatDate(webItem.DateEntered, webItem.CreatedByUser);
            DateModified = AppHelper.GetFormatDate(webItem.DateModified, webItem.ModifiedByUser);
            // Runs after the other fields. Slots the record has no address for keep the values
            // Clear gave them in SetupForm.
            GetEmail();

            //set tracker
            if (formMode != "Delete")
            {
                // The tracker entry is opened with true here and closed with false in
                // OnViewClosing, which this flag enables.
                isTracker = true;
                TrackerHelper.UpdateTracker(AppStrings.Contacts, webItem.Id, GetItemSummary(), AppStrings.editview, true);
            }
        }

        /// <summary>
        /// Fills e-mail slot 1 from the first bean and slot 2 from the second, using each bean's
        /// first address. Any third or later beans are ignored.
        /// </summary>
        private void GetEmail()
        {
            
            // With no beans, both slots keep their cleared values.
            if (webItem.EmailAddressBeans.Count() == 0)
                return;

            EmailAddressBeanItem email;
            EmailAddressItem emailAddress;
            
            if (webItem.EmailAddressBeans.Count() > 0)
            {
                email = webItem.EmailAddressBeans.ElementAt(0);
                // A bean without any address leaves its slot untouched instead of failing on
                // ElementAt.
                if (email.EmailAddresses.Count() > 0)
                {
                    emailAddress = email.EmailAddresses.ElementAt(0);
                    EmailAddress1 = emailAddress.EmailAddress;
                    Primary1 = email.Primary;
                    OptedOut1 = emailAddress.OptedOut;
                    Invalid1 = emailAddress.Invalid;
                }
            }

            if (webItem.EmailAddressBeans.Count() > 1)
            {
                email = webItem.EmailAddressBeans.ElementAt(1);
                if (email.EmailAddresses.Count() > 0)
                {
                    emailAddress = email.EmailAddresses.ElementAt(0);
                    EmailAddress2 = emailAddress.EmailAddress;
                    Primary2 = email.Primary;
                    OptedOut2 = emailAddress.OptedOut;
                    Invalid2 = emailAddress.Invalid;
                }
            }

        }

        /// <summary>
        /// Called once from the constructor. Clear later reuses the same lists.
        /// </summary>
        private void PopulateCombos()
        {
            Salutations = Globals.Salutations;
            LeadSources = Globals.LeadSources;
            // Salutation is assigned the empty string first, and that empty string is then
            // assigned to LeadSource. Both setters then replace the blank with the first entry of
            // their list.
            LeadSource = Salutation = string.Empty;
        }

        //update can only be called when a change was made!
        private void Update()
        {
            // Order matters. CheckAudit compares the stored entity with the form, so it must run
            // before MapToEntity overwrites the entity. SetTracker needs webItem.Id, which for Add
            // exists only after MapToEntity.
            if (DataContext == null)
                return;

            // One user id and one timestamp are shared by every audit row, the modified stamp and,
            // for Add, the created stamp, so they all carry the same time.
            string userId = AppHelper.CurrentUser.UserId; //get only once
            DateTime dtUTC = DateTime.UtcNow; //get only once

            // Audit rows go into the same DataContext as the contact, so Submit's single
            // SubmitChanges sends them together.
            CheckAudit(userId, dtUTC);

            MapToEntity(userId, dtUTC);

            // Queues a tracker change in the same context; GetItemSummary reads the values
            // MapToEntity just wrote.
            TrackerHelper.SetTracker(DataContext, AppStrings.Contacts, webItem.Id, GetItemSummary(), AppStrings.save);

            Submit();
        }

        /// <summary>
        /// Writes one contacts_audit row for each of three tracked fields whose form value differs
        /// from the stored one: assigned user, do-not-call and work phone. Each row gets a new GUID
        /// id and the contact id as parent_id.
        /// </summary>
        private void CheckAudit(string userId, DateTime dtUTC)
        {
            if (webItem == null)
                return;

            contacts_audit auditItem;

            // Plain string comparison, so a change from null to empty text also counts as a
            // change.
            if (webItem.AssignedTo != AssignedTo)
            {
                auditItem = new contacts_audit();
                auditItem.id = Guid.NewGuid().ToString();
                auditItem.parent_id = webItem.Id;
                auditItem.field_name = "assigned_user_id";
                auditItem.data_type = "relate";
                auditItem.before_value_string = webItem.AssignedTo;
                auditItem.after_value_string = AssignedTo;
                auditItem.date_created = dtUTC;
                auditItem.created_by = userId;
                DataContext.InsertContacts_audit(auditItem);
            }

            // The flag is stored as text in the audit row, "1" for true and "0" otherwise, so a
            // stored null is recorded as "0".
            if (webItem.DoNotCall != DoNotCall)
            {
                auditItem = new contacts_audit();
                auditItem.id = Guid.NewGuid().ToString();
                auditItem.parent_id = webItem.Id;
                auditItem.field_name = "do_not_call";
                auditItem.data_type = "bool";
                auditItem.before_value_string = webItem.DoNotCall == true ? "1" : "0";
                auditItem.after_value_string = DoNotCall == true ? "1" : "0";
                auditItem.date_created = dtUTC;
                auditItem.created_by = userId;
                DataContext.InsertContacts_audit(auditItem);
            }

            // Work phone is the only phone field that is audited; changes to the other phones are
            // saved without an audit row.
            if (webItem.PhoneWork != PhoneWork)
            {
                auditItem = new contacts_audit();
                auditItem.id = Guid.NewGuid().ToString();
                auditItem.parent_id = webItem.Id;
                auditItem.field_name = "phone_work";
                auditItem.data_type = "phone";
                auditItem.before_value_string = webItem.PhoneWork;
                auditItem.after_value_string = PhoneWork;
                auditItem.date_created = dtUTC;
                auditItem.created_by = userId;
                DataContext.InsertContacts_audit(auditItem);
            }
        }

        /// <summary>
        /// Copies every form property onto webItem, creating it for Add. Edit keeps the original
        /// id, creator and entered date.
        /// </summary>
        private void MapToEntity(string userId, DateTime dtUTC)
        {
            // A new contact gets a fresh GUID id. This must exist before MapToEmailAddress, which
            // links new beans to it through BeanId.
            if (webItem == null) //for add
            {
                webItem = new ContactItem();
                webItem.Id = Guid.NewGuid().ToString();
                webItem.CreatedBy = userId;
                webItem.DateEntered = dtUTC;
            }

            webItem.ModifiedUserId = userId;
            webItem.DateModified = dtUTC;
            // A salutation equal to the first list entry, compared without case, is saved as null,
            // which reverses the setter's blank-to-default rule. It relies on the setter having
            // already replaced a blank value.
            webItem.Salutation = Salutation.Equals(Salutations.FirstOrDefault(), StringComparison.OrdinalIgnoreCase) ?
                null : Salutation;
            webItem.FirstName = FirstName;
            webItem.LastName = LastName;
            webItem.AccountName = AccountName;
            // Same rule for the lead source: the default first entry is saved as null.
            webItem.LeadSource = LeadSource.Equals(LeadSources.FirstOrDefault(), StringComparison.OrdinalIgnoreCase) ?
                null : LeadSource;
            // The campaign text from the form is stored as CampaignId.
            webItem.CampaignId = CampaignName;
            webItem.Title = Title;
            webItem.Department = Department;
            webItem.ReportsTo = ReportsTo;
            webItem.DoNotCall = DoNotCall;
            webItem.PhoneWork = PhoneWork;
            webItem.PhoneOther = PhoneOther;
            webItem.PhoneMobile = PhoneMobile;
            webItem.PhoneHome = PhoneHome;
            webItem.PhoneFax = PhoneFax;
            // The birthdate text is parsed back into a UTC DateTime by the helper.
            webItem.Birthdate = DateTimeHelper.ConvertToUtcDateTime(Birthdate);
            webItem.Assistant = Assistant;
            webItem.AssistantPhone = AssistantPhone;
            webItem.AssignedTo = AssignedTo;
            webItem.PrimaryStreet = PrimaryStreet;
            webItem.PrimaryCity = PrimaryCity;
            webItem.PrimaryState = PrimaryState;
            webItem.PrimaryPostalCode = PrimaryPostalCode;
            webItem.PrimaryCountry = PrimaryCountry;
            webItem.AltStreet = AltStreet;
            webItem.AltCity = AltCity;
            webItem.AltState = AltState;
            webItem.AltPostalCode = AltPostalCode;
            webItem.AltCountry = AltCountry;
            webItem.Description = Description;
            // Called last, after webItem is guaranteed to exist.
            MapToEmailAddress();
        }

        /// <summary>
        /// Existing beans are never removed. Their address text is blanked, and the non-empty slots
        /// are then written to bean positions 0 and 1 in order.
        /// </summary>
        private void MapToEmailAddress()
        {
            EmailAddressBeanItem email;
            EmailAddressItem emailAddress;
            int rowsCount;

            //clear email address (keep email bean)
            for (int i = 0, rows = webItem.EmailAddressBeans.Count(); i < rows; i++)
            {
                // Only the first address of each bean is blanked, matching the one address per
                // bean that GetEmail and AddUpdateEmailAddress use.
                email = webItem.EmailAddressBeans.ElementAt(i);
                if (email.EmailAddresses.Count() > 0)
                {
                    emailAddress = email.EmailAddresses.ElementAt(0);
                    emailAddress.EmailAddress = string.Empty;
                }
            }

            // Compacts the slots. For example, with slot 1 empty and slot 2 filled, slot 2's
            // address goes into bean 0, and bean 1, if present, keeps an empty address.
            rowsCount = 0;
            if (!string.IsNullOrWhiteSpace(EmailAddress1))
            {
                AddUpdateEmailAddress(rowsCount, EmailAddress1, Primary1, OptedOut1, Invalid1);
                rowsCount++;
            }

            if (!string.IsNullOrWhiteSpace(EmailAddress2))
                AddUpdateEmailAddress(rowsCount, EmailAddress2, Primary2, OptedOut2, Invalid2);
        }

        /// <summary>
        /// Updates the bean at the given index in place if one exists; otherwise it appends a new
        /// bean with a new address. Primary is stored on the bean, while OptedOut and Invalid are
        /// stored on the address.
        /// </summary>
        private void AddUpdateEmailAddress(int index, string emailAddress, bool primary, bool optedOut, bool invalid)
        {
            EmailAddressBeanItem email;
            EmailAddressItem emailAddressItem;
            //check for existing email bean
            if (webItem.EmailAddressBeans.Count() > index)
            {
                // Existing beans keep their ids; only the primary flag and the first address's
                // values change.
                email = webItem.EmailAddressBeans.ElementAt(index);
                email.Primary = primary;
                if (email.EmailAddresses.Count() > 0) //there should only be 1 for both email beans
                {
                    emailAddressItem = email.EmailAddresses.ElementAt(0);
                    emailAddressItem.EmailAddress = emailAddress;
                    emailAddressItem.OptedOut = optedOut;
                    emailAddressItem.Invalid = invalid;
                }
                else
                {
                    //should never get here, but just in case.. email bean was saved without creating an email address
                    List<EmailAddressItem> emails = email.EmailAddresses as List<EmailAddressItem>;
                    // A new address is added only when the collection is a List; otherwise nothing
                    // is added for this bean.
                    if (emails != null)
                    {
                        emailAddressItem = new EmailAddressItem();
                        emailAddressItem.Id = Guid.NewGuid().ToString();
                        // Points the bean at the new address's id so the two records stay linked.
                        email.EmailAddressId = emailAddressItem.Id;
                        emailAddressItem.EmailAddress = emailAddress;
                        emailAddressItem.OptedOut = optedOut;
                        emailAddressItem.Invalid = invalid;
                        emails.Add(emailAddressItem);
                    }
                }
            }
            else //add new email address and parent email
            {
                // New beans are appended only when the contact's bean collection is a List;
                // otherwise the address is not saved.
                List<EmailAddressBeanItem> emails = webItem.EmailAddressBeans as List<EmailAddressBeanItem>;
                if (emails != null)
                {
                    emailAddressItem = new EmailAddressItem();
                    emailAddressItem.Id = Guid.NewGuid().ToString();
                    emailAddressItem.EmailAddress = emailAddress;
                    emailAddressItem.OptedOut = optedOut;
                    emailAddressItem.Invalid = invalid;

                    email = new EmailAddressBeanItem();
                    List<EmailAddressItem> addrs = email.EmailAddresses as List<EmailAddressItem>;
                    if (addrs != null)
                    {
                        email.Id = Guid.NewGuid().ToString();
                        // BeanId ties the new bean to this contact's id, which for Add was just
                        // created in MapToEntity.
                        email.BeanId = webItem.Id;
                        email.EmailAddressId = emailAddressItem.Id;
                        email.Primary = primary;
                        addrs.Add(emailAddressItem);
                    }

                    // Appended at the end. Because MapToEmailAddress fills positions in order, the
                    // new bean lands at the index that was asked for.
                    emails.Add(email);

                }
            }
        }

        /// <summary>
        /// The mode picks insert, update or delete on the context. View or any other mode returns
        /// without submitting, and so does a missing context or entity.
        /// </summary>
        internal void Submit()
        {
            if (DataContext == null || webItem == null)
                return;

            if (formMode == "Add")
                DataContext.InsertContactItem(webItem);
            else if (formMode == "Edit")
                DataContext.UpdateContactItem(webItem);
            else if (formMode == "Delete")
                DataContext.DeleteContactItem(webItem);
            else
                return;

            // One SubmitChanges sends everything queued in this context, including audit and
            // tracker changes. The callback stores the outcome in HasOpError and reports any error
            // through Globals.SendErrorMessage.
            DataContext.SubmitChanges(submitOp =>
                {
                    HasOpError = submitOp.HasError;
                    if (HasOpError)
                        Globals.SendErrorMessage(submitOp.Error);
                });
        }

        #endregion

        #region Utilities and Message Handling

        private void ExecuteCommand(string viewSource)
        {
            //always clear commands
            ClearParameters();
            // Parameters are cleared first so values left from an earlier redirect do not travel
            // along. The caller tells the selection view which view to return to.
            AddParameter(AppStrings.caller, "ContactView");
            Redirect(viewSource);
        }

        /// <summary>
        /// Builds "salutation first last" from webItem, not from the form, then trims it. For
        /// example, a null salutation, first name "A" and last name "B" give " A B", which becomes
        /// "A B". webItem must not be null here.
        /// </summary>
        private string GetItemSummary()
        {
            //first name can be null
            return ((webItem.Salutation ?? string.Empty) + " " + 
                (webItem.FirstName ?? string.Empty) + " " + 
                webItem.LastName).Trim();
        }

        //load selected company info
        private void GetAccountItem(string accountID)
        {
            // Fills the work phone and primary address from the account's office phone and billing
            // address, overwriting the current values. It returns silently if there is no context,
            // the id is blank or the account is not found.
            if (DataContext == null || string.IsNullOrWhiteSpace(accountID))
                return;

            var query = DataContext.GetAccountItem(accountID);
            if (query == null)
                return;
            AccountItem item = query.FirstOrDefault();
            if (item != null)
            {
                //if Phone is empty, fill all information - most case scenario
                PhoneWork = item.PhoneOffice;
                // The primary address fields take the account's billing address fields one by one.
                PrimaryStreet = item.BillingStreet;
                PrimaryCity = item.BillingCity;
                PrimaryState = item.BillingState;
                PrimaryPostalCode = item.BillingPostalCode;
                PrimaryCountry = item.BillingCountry;
            }
        }

        /// <summary>
        /// Applies a value returned by a selection or message view according to its type; unknown
        /// types are ignored. A blank message returns early, so a selection can never clear a
        /// field; the Clear commands do that.
        /// </summary>
        private void GetMessage(string messageInfoType, string message, string id)
        {
            if (string.IsNullOrWhiteSpace(message))
                return;

            //no need to update to Parent view, SelectView does it
            if (messageInfoType == AppStrings.Account)
            {
                // After the account name is set, the account's phone and address are copied in
                // only when all six of those fields are blank. Otherwise the user is first asked
                // to confirm through MessageView.
                AccountName = message;
                // The six fields are joined only to test whether all of them are blank. For
                // example, an empty phone with a city "X" gives "X", which is not blank, so the
                // user is asked before anything is overwritten.
                string phone = PhoneWork + PrimaryStreet + PrimaryCity + PrimaryState + PrimaryPostalCode + PrimaryCountry;
                if (string.IsNullOrWhiteSpace(phone))
                    GetAccountItem(id);
                else
                {
                    //clear parameters so as not to overwrite on query string
                    ClearParameters();

                    // The account id goes to MessageView and returns with its Message reply, where
                    // GetAccountItem uses it.
                    AddParameter(AppStrings.caller, "ContactView");
                    AddParameter(AppStrings.id, id);
                    AddParameter(AppStrings.data, AppStrings.AccountMessageViewText);
                    Redirect("MessageView");
                }
                
            }
            else if (messageInfoType == AppStrings.Campaign)
            {
                // Campaign, Contact and User selections only set the displayed text of their
                // field.
                CampaignName = message;
            }
            else if (messageInfoType == AppStrings.Contact)
            {
                ReportsTo = message;
            }
            else if (messageInfoType == AppStrings.Message)
            {
                //message input from account message view, not yet far along with other message views
                if (message == "OK")
                    GetAccountItem(id);
            }
            else if (messageInfoType == AppStrings.User)
            {
                AssignedTo = message;
            }
        }
        #endregion
        #endregion

        /// <summary>
        /// Sends the closing tracker update that GetItem opened, then resets the flag so it fires
        /// once. Delete never set the flag, so nothing is sent for it. GetItemSummary needs webItem
        /// here.
        /// </summary>
        protected override void OnViewClosing()
        {
            //exclude Delete and fires only once when true
            if (isTracker)
            {
                TrackerHelper.UpdateTracker(AppStrings.Contacts, webItem.Id, GetItemSummary(), AppStrings.editview, false);
                isTracker = false;
            }
        }

        // Called when this region is displayed.
        // When a reload of "0" is passed, nothing is reloaded.
        // Without a message type the form is set up from the mode and id and the item is loaded;
        // otherwise the returned selection is applied to the form.
        protected override void NavigatedTo(NavigationContext navigationContext)
        {
            //always check for this first
            if (navigationContext.Parameters[AppStrings.reload] == "0")
                return;

            //a return from AccountSelectView?
            string messageInfoType = navigationContext.Parameters[AppStrings.messageInfoType];
            // A blank message type means a fresh open: mode and id come from the parameters and
            // the whole form is reloaded.
            if (string.IsNullOrWhiteSpace(messageInfoType))
            {
                // The mode and id must be set before LoadItem, which reads both through SetupForm
                // and ContactID.
                formMode = navigationContext.Parameters[AppStrings.mode];
                ContactID = navigationContext.Parameters[AppStrings.id];

                LoadItem();
            }
            else
            {
                // A return from a selection or message view. The form is not reloaded, so unsaved
                // edits stay and only the returned value is applied.
                string message = navigationContext.Parameters[AppStrings.msg];
                string id = navigationContext.Parameters[AppStrings.id];

                GetMessage(messageInfoType, message, id);
            }
        }
    }
}
