/*
 * Backs a form that adds, edits, views or deletes one lead record. Navigation supplies a mode and
 * a lead id. LoadItem then resets the form through SetupForm, opens a new CrmDomainContext,
 * fetches the record into webItem, and copies its fields and up to two e-mail addresses into
 * bindable properties. On OK, the form is validated and CheckAudit queues audit rows by comparing
 * webItem with the form. MapToEntity writes the form back into webItem, and Submit inserts,
 * updates or deletes it by mode. Campaign and user pickers are separate views whose choice comes
 * back through a later navigation handled by GetMessage.
 */
using System;
using System.Linq;
using System.ComponentModel.DataAnnotations;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;

using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Regions;

using FenleRex.Base;
using FenleRex.Helpers;
using FenleRex.Context;
using FenleRex.Web.Models;

namespace FenleRex.ViewModels
{
    /// <summary>
    /// Each bindable property stores its value and raises change notification. The LeadSource,
    /// Status and Salutation setters also replace blank input with the first entry of their option
    /// list. HasOpError, IsDirty, HasErrors, the validation calls and the navigation helpers used
    /// below are inherited from ViewModelBase.
    /// </summary>
    public class LeadViewModel : ViewModelBase<LeadViewModel>
    {
        /// <summary>
        /// Mode string read from navigation. The code tests for "Add", "Edit", "Delete" and "View".
        /// Any other value goes through SetupForm's default branch, and Submit returns for it
        /// without sending anything.
        /// </summary>
        private string formMode;
        /// <summary>
        /// The record the form was loaded from and is saved through. In add mode it stays null
        /// until MapToEntity creates it. CheckAudit reads its old values, so nothing may overwrite
        /// it between loading and the audit step.
        /// </summary>
        private LeadItem webItem;
        /// <summary>
        /// Set once GetItem has marked the record as open in the tracker, so that OnViewClosing
        /// clears that mark exactly once.
        /// </summary>
        private bool isTracker;
        private string caption = null;
        private Visibility messageVisibility;
        /// <summary>
        /// Five flags that SetupForm always sets together: all false for Delete and View, all true
        /// for every other mode.
        /// </summary>
        private bool gridVisibility1;
        private bool gridVisibility2;
        private bool gridVisibility3;
        private bool gridVisibility4;
        private bool gridVisibility5;
        private Visibility historyVisibility;
        private Visibility okButtonVisibility;
        private string cancelButtonContent;
        /// <summary>
        /// Option lists for the three combos. Each list must be set before its selection property,
        /// because that setter reads it.
        /// </summary>
        private IEnumerable<string> leadSources;
        private string leadSource;
        private IEnumerable<string> statuses;
        private string status;
        private string campaignName;
        private string leadSourceDescription;
        private string statusDescription;
        private string referedBy;
        private IEnumerable<string> salutations;
        private string salutation;
        private string firstName;
        private string lastName;
        private string accountName;
        private string title;
        private string department;
        private string phoneWork;
        private string phoneMobile;
        private string phoneHome;
        private string phoneOther;
        private string phoneFax;
        private bool doNotCall;
        private string assignedTo;
        private string primaryStreet;
        private string primaryCity;
        private string primaryState;
        private string primaryPostalCode;
        private string primaryCountry;
        private string altStreet;
        private string altCity;
        private string altState;
        private string altPostalCode;
        private string altCountry;
        private string emailAddress1;
        private bool primary1;
        private bool optedOut1;
        private bool invalid1;
        private string emailAddress2;
        private bool primary2;
        private bool optedOut2;
        private bool invalid2;
        private string description;
        /// <summary>
        /// Display text built by AppHelper.GetFormatDate from a timestamp and a user. It is never
        /// written back to the record.
        /// </summary>
        private string dateEntered;
        private string dateModified;

        public LeadViewModel()
        {
            this.formMode = string.Empty;

            // Each command runs one Click handler. None is given a CanExecute check.
            this.OKCommand = new DelegateCommand(this.ClickOK);
            this.CancelCommand = new DelegateCommand(this.ClickCancel);
            this.SelectCampaignCommand = new DelegateCommand(this.ClickSelectCampaign);
            this.ClearCampaignCommand = new DelegateCommand(this.ClickClearCampaign);
            this.SelectAssignedToCommand = new DelegateCommand(this.ClickSelectAssignedTo);
            this.ClearAssignedToCommand = new DelegateCommand(this.ClickClearAssignedTo);
            this.CopyToRightCommand = new DelegateCommand(this.ClickCopyToRight);
            this.CopyToLeftCommand = new DelegateCommand(this.ClickCopyToLeft);

            // These caption and button defaults hold only until the first navigation, when
            // SetupForm sets them again for the mode.
            this.Caption = Properties.AppStrings.LeadCaption;
            this.MessageVisibility = Visibility.Collapsed;
            this.HistoryVisibility = Visibility.Collapsed;
            this.OKButtonVisibility = Visibility.Visible;
            this.CancelButtonContent = Properties.AppStrings.CancelButton;

            // Must run before anything assigns LeadSource, Status or Salutation, because their
            // setters call FirstOrDefault on the lists it sets.
            PopulateCombos();

            // Registers rules from the StringLength and Required attributes on the properties
            // below. The two e-mail rules are added on top of these.
            AddAllAttributeValidators();
            // Null is replaced by an empty string, so Globals.IsEmailInvalid never receives null.
            AddValidationFor(() => EmailAddress1).When(x => Globals.IsEmailInvalid(x.EmailAddress1 ?? String.Empty)).Show(Properties.AppStrings.EmailInvalid);
            AddValidationFor(() => EmailAddress2).When(x => Globals.IsEmailInvalid(x.EmailAddress2 ?? String.Empty)).Show(Properties.AppStrings.EmailInvalid);
        }

        /// <summary>
        /// LoadItem replaces this with a new context on every load. Update and Submit do nothing
        /// while it is null.
        /// </summary>
        internal CrmDomainContext DataContext { get; set; }

        public ICommand OKCommand { get; set; }
        public ICommand CancelCommand { get; set; }

        public ICommand SelectCampaignCommand { get; set; }
        public ICommand ClearCampaignCommand { get; set; }
        public ICommand SelectAssignedToCommand { get; set; }
        public ICommand ClearAssignedToCommand { get; set; }
        public ICommand CopyToRightCommand { get; set; }
        public ICommand CopyToLeftCommand { get; set; }

        /// <summary>
        /// Id of the record to load, read from navigation. A blank id makes LoadItem stop before
        /// querying, which leaves webItem as SetupForm left it; in Add mode that is null.
        /// </summary>
        public string LeadID { get; set; }

        public string Caption
        {
            get
            {
                return this.caption;
            }
            set
            {
                this.caption = value;
                OnPropertyChanged(() => this.Caption);
            }
        }

        public Visibility MessageVisibility
        {
            get
            {
                return this.messageVisibility;
            }
            set
            {
                this.messageVisibility = value;
                OnPropertyChanged(() => this.MessageVisibility);
            }
        }

        public bool GridVisibility1
        {
            get
            {
                return this.gridVisibility1;
            }
            set
            {
                this.gridVisibility1 = value;
                OnPropertyChanged(() => this.GridVisibility1);
            }
        }

        public bool GridVisibility2
        {
            get
            {
                return this.gridVisibility2;
            }
            set
            {
                this.gridVisibility2 = value;
                OnPropertyChanged(() => this.GridVisibility2);
            }
        }

        public bool GridVisibility3
        {
            get
            {
                return this.gridVisibility3;
            }
            set
            {
                this.gridVisibility3 = value;
                OnPropertyChanged(() => this.GridVisibility3);
            }
        }

        public bool GridVisibility4
        {
            get
            {
                return this.gridVisibility4;
            }
            set
            {
                this.gridVisibility4 = value;
                OnPropertyChanged(() => this.GridVisibility4);
            }
        }

        public bool GridVisibility5
        {
            get
            {
                return this.gridVisibility5;
            }
            set
            {
                this.gridVisibility5 = value;
                OnPropertyChanged(() => this.GridVisibility5);
            }
        }

        public Visibility HistoryVisibility
        {
            get
            {
                return this.historyVisibility;
            }
            set
            {
                this.historyVisibility = value;
                OnPropertyChanged(() => this.HistoryVisibility);
            }
        }

        public Visibility OKButtonVisibility
        {
            get
            {
                return this.okButtonVisibility;
            }
            set
            {
                this.okButtonVisibility = value;
                OnPropertyChanged(() => this.OKButtonVisibility);
            }
        }

        public string CancelButtonContent
        {
            get
            {
                return this.cancelButtonContent;
            }
            set
            {
                this.cancelButtonContent = value;
                OnPropertyChanged(() => this.CancelButtonContent);
            }
        }

        public IEnumerable<string> LeadSources
        {
            get
            {
                return this.leadSources;
            }
            set
            {
                this.leadSources = value;
                OnPropertyChanged(() => this.LeadSources);
            }
        }

        /// <summary>
        /// Null, empty or whitespace input is replaced by the first entry of LeadSources. So after
        /// Clear, or after loading a record with no lead source, the combo shows that entry.
        /// MapToEntity turns that same entry back into null. An empty list leaves the value null.
        /// </summary>
        public string LeadSource
        {
            get
            {
                return this.leadSource;
            }
            set
            {
                this.leadSource = value;
                // LeadSources must already be assigned here, since FirstOrDefault on a null
                // sequence throws ArgumentNullException.
                if (string.IsNullOrWhiteSpace(this.leadSource))
                    this.leadSource = this.LeadSources.FirstOrDefault<string>();

                OnPropertyChanged(() => this.LeadSource);
            }
        }

        public IEnumerable<string> Statuses
        {
            get
            {
                return this.statuses;
            }
            set
            {
                this.statuses = value;
                OnPropertyChanged(() => this.Statuses);
            }
        }

        /// <summary>
        /// Same blank-to-first-entry rule as LeadSource, using Statuses.
        /// </summary>
        public string Status
        {
            get
            {
                return this.status;
            }
            set
            {
                this.status = value;
                if (string.IsNullOrWhiteSpace(this.status))
                    this.status = this.Statuses.FirstOrDefault<string>();

                OnPropertyChanged(() => this.Status);
            }
        }

        /// <summary>
        /// Holds the campaign id rather than a display name. GetItem copies webItem.CampaignId in,
        /// MapToEntity copies it back out, and the campaign picker's reply lands here through
        /// GetMessage. A value longer than 50 characters fails validation.
        /// </summary>
        [Display(Name = "CampaignName", ResourceType = typeof(Properties.AppStrings))]
        [StringLength(50, ErrorMessageResourceName = "CampaignNameErrorMessage", ErrorMessageResourceType = typeof(Properties.AppStrings))]
        public string CampaignName
        {
            get
            {
                return this.campaignName;
            }
            set
            {
                this.campaignName = value;
                OnPropertyChanged(() => this.CampaignName);
            }
        }

        public string LeadSourceDescription
        {
            get
            {
                return this.leadSourceDescription;
            }
            set
            {
                this.leadSourceDescription = value;
                OnPropertyChanged(() => this.LeadSourceDescription);
            }
        }

        public string StatusDescription
        {
            get
            {
                return this.statusDescription;
            }
            set
            {
                this.statusDescription = value;
                OnPropertyChanged(() => this.StatusDescription);
            }
        }

        [Display(Name = "ReferedBy", ResourceType = typeof(Properties.AppStrings))]
        [StringLength(100, ErrorMessageResourceName = "ReferedByErrorMessage", ErrorMessageResourceType = typeof(Properties.AppStrings))]
        public string ReferedBy
        {
            get
            {
                return this.referedBy;
            }
            set
            {
                this.referedBy = value;
                OnPropertyChanged(() => this.ReferedBy);
            }
        }

        public IEnumerable<string> Salutations
        {
            get
            {
                return this.salutations;
            }
            set
            {
                this.salutations = value;
                OnPropertyChanged(() => this.Salutations);
            }
        }

        /// <summary>
        /// Same blank-to-first-entry rule as LeadSource, using Salutations. MapToEntity stores the
        /// first entry as null.
        /// </summary>
        public string Salutation
        {
            get
            {
                return this.salutation;
            }
            set
            {
                this.salutation = value;
                if (string.IsNullOrWhiteSpace(this.salutation))
                    this.salutation = this.Salutations.FirstOrDefault<string>();

                OnPropertyChanged(() => this.Salutation);
            }
        }

        [Display(Name = "FirstName", ResourceType = typeof(Properties.AppStrings))]
        [StringLength(100, ErrorMessageResourceName = "FirstNameErrorMessage1", ErrorMessageResourceType = typeof(Properties.AppStrings))]
        public string FirstName
        {
            get
            {
                return this.firstName;
            }
            set
            {
                this.firstName = value;
                OnPropertyChanged(() => this.FirstName);
            }
        }

        /// <summary>
        /// The only Required property. ClickOK therefore stops on a missing last name in every mode
        /// except Delete, which skips validation.
        /// </summary>
        [Display(Name = "LastName", ResourceType = typeof(Properties.AppStrings))]
        [StringLength(100, ErrorMessageResourceName = "LastNameErrorMessage1", ErrorMessageResourceType = typeof(Properties.AppStrings))]
        [Required]
        public string LastName
        {
            get
            {
                return this.lastName;
            }
            set
            {
                this.lastName = value;
                OnPropertyChanged(() => this.LastName);
            }
        }

        [Display(Name = "AccountName", ResourceType = typeof(Properties.AppStrings))]
        [StringLength(255, ErrorMessageResourceName = "AccountNameErrorMessage", ErrorMessageResourceType = typeof(Properties.AppStrings))]
        public string AccountName
        {
            get
            {
                return this.accountName;
            }
            set
            {
                this.accountName = value;
                OnPropertyChanged(() => this.AccountName);
            }
        }

        [Display(Name = "Title", ResourceType = typeof(Properties.AppStrings))]
        [StringLength(100, ErrorMessageResourceName = "TitleErrorMessage", ErrorMessageResourceType = typeof(Properties.AppStrings))]
        public string Title
        {
            get
            {
                return this.title;
            }
            set
            {
                this.title = value;
                OnPropertyChanged(() => this.Title);
            }
        }

        [Display(Name = "Department", ResourceType = typeof(Properties.AppStrings))]
        [StringLength(100, ErrorMessageResourceName = "DepartmentErrorMessage", ErrorMessageResourceType = typeof(Properties.AppStrings))]
        public string Department
        {
            get
            {
                return this.department;
            }
            set
            {
                this.department = value;
                OnPropertyChanged(() => this.Department);
            }
        }

        /// <summary>
        /// All four phone fields share the Phone label and a 25-character limit. Among them, only
        /// PhoneWork changes produce an audit row in CheckAudit.
        /// </summary>
        [Display(Name = "Phone", ResourceType = typeof(Properties.AppStrings))]
        [StringLength(25, ErrorMessageResourceName = "PhoneErrorMessage", ErrorMessageResourceType = typeof(Properties.AppStrings))]
        public string PhoneWork
        {
            get
            {
                return this.phoneWork;
            }
            set
            {
                this.phoneWork = value;
                OnPropertyChanged(() => this.PhoneWork);
            }
        }

        [Display(Name = "Phone", ResourceType = typeof(Properties.AppStrings))]
        [StringLength(25, ErrorMessageResourceName = "PhoneErrorMessage", ErrorMessageResourceType = typeof(Properties.AppStrings))]
        public string PhoneMobile
        {
            get
            {
                return this.phoneMobile;
            }
            set
            {
                this.phoneMobile = value;
                OnPropertyChanged(() => this.PhoneMobile);
            }
        }

        [Display(Name = "Phone", ResourceType = typeof(Properties.AppStrings))]
        [StringLength(25, ErrorMessageResourceName = "PhoneErrorMessage", ErrorMessageResourceType = typeof(Properties.AppStrings))]
        public string PhoneHome
        {
            get
            {
                return this.phoneHome;
            }
            set
            {
                this.phoneHome = value;
                OnPropertyChanged(() => this.PhoneHome);
            }
        }

        [Display(Name = "Phone", ResourceType = typeof(Properties.AppStrings))]
        [StringLength(25, ErrorMessageResourceName = "PhoneErrorMessage", ErrorMessageResourceType = typeof(Properties.AppStrings))]
        public string PhoneOther
        {
            get
            {
                return this.phoneOther;
            }
            set
            {
                this.phoneOther = value;
                OnPropertyChanged(() => this.PhoneOther);
            }
        }

        [Display(Name = "PhoneFax", ResourceType = typeof(Properties.AppStrings))]
        [StringLength(25, ErrorMessageResourceName = "PhoneFaxErrorMessage", ErrorMessageResourceType = typeof(Properties.AppStrings))]
        public string PhoneFax
        {
            get
            {
                return this.phoneFax;
            }
            set
            {
                this.phoneFax = value;
                OnPropertyChanged(() => this.PhoneFax);
            }
        }

        /// <summary>
        /// GetItem turns a null stored flag into false. CheckAudit records the flag as "1" or "0"
        /// when it changes.
        /// </summary>
        public bool DoNotCall
        {
            get
            {
                return this.doNotCall;
            }
            set
            {
                this.doNotCall = value;
                OnPropertyChanged(() => this.DoNotCall);
            }
        }

        /// <summary>
        /// Filled by the user picker's reply through GetMessage. A change against the loaded record
        /// queues an assigned_user_id audit row. Values over 25 characters fail validation.
        /// </summary>
        [Display(Name = "AssignedTo", ResourceType = typeof(Properties.AppStrings))]
        [StringLength(25, ErrorMessageResourceName = "AssignedToErrorMessage", ErrorMessageResourceType = typeof(Properties.AppStrings))]
        public string AssignedTo
        {
            get
            {
                return this.assignedTo;
            }
            set
            {
                this.assignedTo = value;
                OnPropertyChanged(() => this.AssignedTo);
            }
        }

        /// <summary>
        /// Each primary field pairs with one Alt field, and ClickCopyToRight and ClickCopyToLeft
        /// copy along those pairs. Both sets share the same limits: street 150, city and state 100,
        /// postal code 20, country 255.
        /// </summary>
        [Display(Name = "Street", ResourceType = typeof(Properties.AppStrings))]
        [StringLength(150, ErrorMessageResourceName = "StreetErrorMessage", ErrorMessageResourceType = typeof(Properties.AppStrings))]
        public string PrimaryStreet
        {
            get
            {
                return this.primaryStreet;
            }
            set
            {
                this.primaryStreet = value;
                OnPropertyChanged(() => this.PrimaryStreet);
            }
        }

        [Display(Name = "City", ResourceType = typeof(Properties.AppStrings))]
        [StringLength(100, ErrorMessageResourceName = "CityErrorMessage", ErrorMessageResourceType = typeof(Properties.AppStrings))]
        public string PrimaryCity
        {
            get
            {
                return this.primaryCity;
            }
            set
            {
                this.primaryCity = value;
                OnPropertyChanged(() => this.PrimaryCity);
            }
        }

        [Display(Name = "State", ResourceType = typeof(Properties.AppStrings))]
        [StringLength(100, ErrorMessageResourceName = "StateErrorMessage", ErrorMessageResourceType = typeof(Properties.AppStrings))]
        public string PrimaryState
        {
            get
            {
                return this.primaryState;
            }
            set
            {
                this.primaryState = value;
                OnPropertyChanged(() => this.PrimaryState);
            }
        }

        [Display(Name = "PostalCode", ResourceType = typeof(Properties.AppStrings))]
        [StringLength(20, ErrorMessageResourceName = "PostalCodeErrorMessage", ErrorMessageResourceType = typeof(Properties.AppStrings))]
        public string PrimaryPostalCode
        {
            get
            {
                return this.primaryPostalCode;
            }
            set
            {
                this.primaryPostalCode = value;
                OnPropertyChanged(() => this.PrimaryPostalCode);
            }
        }

        [Display(Name = "Country", ResourceType = typeof(Properties.AppStrings))]
        [StringLength(255, ErrorMessageResourceName = "CountryErrorMessage", ErrorMessageResourceType = typeof(Properties.AppStrings))]
        public string PrimaryCountry
        {
            get
            {
                return this.primaryCountry;
            }
            set
            {
                this.primaryCountry = value;
                OnPropertyChanged(() => this.PrimaryCountry);
            }
        }

        [Display(Name = "Street", ResourceType = typeof(Properties.AppStrings))]
        [StringLength(150, ErrorMessageResourceName = "StreetErrorMessage", ErrorMessageResourceType = typeof(Properties.AppStrings))]
        public string AltStreet
        {
            get
            {
                return this.altStreet;
            }
            set
            {
                this.altStreet = value;
                OnPropertyChanged(() => this.AltStreet);
            }
        }

        [Display(Name = "City", ResourceType = typeof(Properties.AppStrings))]
        [StringLength(100, ErrorMessageResourceName = "CityErrorMessage", ErrorMessageResourceType = typeof(Properties.AppStrings))]
        public string AltCity
        {
            get
            {
                return this.altCity;
            }
            set
            {
                this.altCity = value;
                OnPropertyChanged(() => this.AltCity);
            }
        }

        [Display(Name = "State", ResourceType = typeof(Properties.AppStrings))]
        [StringLength(100, ErrorMessageResourceName = "StateErrorMessage", ErrorMessageResourceType = typeof(Properties.AppStrings))]
        public string AltState
        {
            get
            {
                return this.altState;
            }
            set
            {
                this.altState = value;
                OnPropertyChanged(() => this.AltState);
            }
        }

        [Display(Name = "PostalCode", ResourceType = typeof(Properties.AppStrings))]
        [StringLength(20, ErrorMessageResourceName = "PostalCodeErrorMessage", ErrorMessageResourceType = typeof(Properties.AppStrings))]
        public string AltPostalCode
        {
            get
            {
                return this.altPostalCode;
            }
            set
            {
                this.altPostalCode = value;
                OnPropertyChanged(() => this.AltPostalCode);
            }
        }

        [Display(Name = "Country", ResourceType = typeof(Properties.AppStrings))]
        [StringLength(255, ErrorMessageResourceName = "CountryErrorMessage", ErrorMessageResourceType = typeof(Properties.AppStrings))]
        public string AltCountry
        {
            get
            {
                return this.altCountry;
            }
            set
            {
                this.altCountry = value;
                OnPropertyChanged(() => this.AltCountry);
            }
        }

        /// <summary>
        /// First of two e-mail slots. GetItem fills it from the first address of bean 0.
        /// MapToEmailAddress saves it into bean 0 when it is not blank. Besides the 255-character
        /// limit, the constructor adds a Globals.IsEmailInvalid rule.
        /// </summary>
        [Display(Name = "Email", ResourceType = typeof(Properties.AppStrings))]
        [StringLength(255, ErrorMessageResourceName = "EmailErrorMessage", ErrorMessageResourceType = typeof(Properties.AppStrings))]
        public string EmailAddress1
        {
            get
            {
                return this.emailAddress1;
            }
            set
            {
                this.emailAddress1 = value;
                OnPropertyChanged(() => this.EmailAddress1);
            }
        }

        /// <summary>
        /// Per-slot flags. Primary belongs to the address bean, while OptedOut and Invalid belong
        /// to the address item inside it. Clear marks slot 1 primary and slot 2 not.
        /// </summary>
        public bool Primary1
        {
            get
            {
                return this.primary1;
            }
            set
            {
                this.primary1 = value;
                OnPropertyChanged(() => this.Primary1);
            }
        }

        public bool OptedOut1
        {
            get
            {
                return this.optedOut1;
            }
            set
            {
                this.optedOut1 = value;
                OnPropertyChanged(() => this.OptedOut1);
            }
        }

        public bool Invalid1
        {
            get
            {
                return this.invalid1;
            }
            set
            {
                this.invalid1 = value;
                OnPropertyChanged(() => this.Invalid1);
            }
        }

        /// <summary>
        /// Second slot, filled only when the record has a second bean. When EmailAddress1 is blank,
        /// MapToEmailAddress saves this address into bean 0 instead of bean 1.
        /// </summary>
        [Display(Name = "Email", ResourceType = typeof(Properties.AppStrings))]
        [StringLength(255, ErrorMessageResourceName = "EmailErrorMessage", ErrorMessageResourceType = typeof(Properties.AppStrings))]
        public string EmailAddress2
        {
            get
            {
                return this.emailAddress2;
            }
            set
            {
                this.emailAddress2 = value;
                OnPropertyChanged(() => this.EmailAddress2);
            }
        }

        public bool Primary2
        {
            get
            {
                return this.primary2;
            }
            set
            {
                this.primary2 = value;
                OnPropertyChanged(() => this.Primary2);
            }
        }

        public bool OptedOut2
        {
            get
            {
                return this.optedOut2;
            }
            set
            {
                this.optedOut2 = value;
                OnPropertyChanged(() => this.OptedOut2);
            }
        }

        public bool Invalid2
        {
            get
            {
                return this.invalid2;
            }
            set
            {
                this.invalid2 = value;
                OnPropertyChanged(() => this.Invalid2);
            }
        }

        public string Description
        {
            get
            {
                return this.description;
            }
            set
            {
                this.description = value;
                OnPropertyChanged(() => this.Description);
            }
        }

        public string DateEntered
        {
            get
            {
                return this.dateEntered;
            }
            set
            {
                this.dateEntered = value;
                OnPropertyChanged(() => this.DateEntered);
            }
        }

        public string DateModified
        {
            get
            {
                return this.dateModified;
            }
            set
            {
                this.dateModified = value;
                OnPropertyChanged(() => this.DateModified);
            }
        }

        /// <summary>
        /// Resets every editable field for a blank form. Assigning empty strings to LeadSource,
        /// Status and Salutation selects each list's first entry through their setters. The two
        /// date display strings are not touched.
        /// </summary>
        private void Clear()
        {
            this.LeadSource = string.Empty;
            this.Status = string.Empty;
            this.CampaignName = string.Empty;
            this.LeadSourceDescription = string.Empty;
            this.StatusDescription = string.Empty;
            this.ReferedBy = string.Empty;
            this.Salutation = string.Empty;
            this.FirstName = string.Empty;
            this.LastName = string.Empty;
            this.AccountName = string.Empty;
            this.Title = string.Empty;
            this.Department = string.Empty;
            this.PhoneWork = string.Empty;
            this.PhoneMobile = string.Empty;
            this.PhoneHome = string.Empty;
            this.PhoneOther = string.Empty;
            this.PhoneFax = string.Empty;
            this.DoNotCall = false;
            this.AssignedTo = string.Empty;
            this.PrimaryStreet = string.Empty;
            this.PrimaryCity = string.Empty;
            this.PrimaryState = string.Empty;
            this.PrimaryPostalCode = string.Empty;
            this.PrimaryCountry = string.Empty;
            this.AltStreet = string.Empty;
            this.AltCity = string.Empty;
            this.AltState = string.Empty;
            this.AltPostalCode = string.Empty;
            this.AltCountry = string.Empty;
            this.EmailAddress1 = string.Empty;
            // A fresh form starts with the first e-mail slot marked primary.
            this.Primary1 = true;
            this.OptedOut1 = false;
            this.Invalid1 = false;
            this.EmailAddress2 = string.Empty;
            this.Primary2 = false;
            this.OptedOut2 = false;
            this.Invalid2 = false;
            this.Description = string.Empty;
        }

        #region Action Method
        /// <summary>
        /// Leaves without saving. Nothing has been queued on DataContext at this point, because
        /// audit rows and record changes are only queued inside Update and Submit.
        /// </summary>
        private void ClickCancel()
        {
            CloseView("LeadsView", false);
        }

        /// <summary>
        /// Delete skips validation and submits the delete directly, because the form's values are
        /// not saved in that mode. Other modes validate first and save only when something changed,
        /// so an untouched Edit closes without a submit. HasOpError is reset by SetupForm and set
        /// by Submit's SubmitChanges callback; the view stays open while it is true.
        /// </summary>
        private void ClickOK()
        {
            if (this.formMode == "Delete")
            {
                Submit();
                if (!HasOpError)
                    CloseView("LeadsView");
            }
            else
            {
                // Runs the attribute and e-mail rules over every property. Any error sets
                // HasErrors, which skips both the save and the close.
                ValidateAll();
                if (!HasErrors)
                {
                    // LoadItem clears IsDirty after copying the record in, so the copying itself
                    // does not count as an edit.
                    if (IsDirty)
                        Update();
                    if (!HasOpError)
                        CloseView("LeadsView");
                }
            }
        }

        /// <summary>
        /// Opens the campaign picker. Its choice comes back through NavigatedTo and GetMessage,
        /// which set CampaignName.
        /// </summary>
        private void ClickSelectCampaign()
        {
            ExecuteCommand("SelectCampaignView");
        }

        /// <summary>
        /// Empties only the form value. The record's campaign id changes on the next save.
        /// </summary>
        private void ClickClearCampaign()
        {
            CampaignName = string.Empty;
        }

        /// <summary>
        /// Opens the user picker. Its reply is routed by GetMessage into AssignedTo.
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
        /// Overwrites all five alternate address fields with the primary ones, blank values
        /// included. ClickCopyToLeft is the mirror image.
        /// </summary>
        private void ClickCopyToRight()
        {
            AltStreet = PrimaryStreet;
            AltCity = PrimaryCity;
            AltState = PrimaryState;
            AltPostalCode = PrimaryPostalCode;
            AltCountry = PrimaryCountry;
        }

        private void ClickCopyToLeft()
        {
            PrimaryStreet = AltStreet;
            PrimaryCity = AltCity;
            PrimaryState = AltState;
            PrimaryPostalCode = AltPostalCode;
            PrimaryCountry = AltCountry;
        }
        #endregion

        #region UI
        /// <summary>
        /// Prepares the layout for formMode before any record is loaded. The caption is formatted
        /// with the raw mode string. HasOpError is cleared so a failure from an earlier submit
        /// cannot stop this session from closing. Delete keeps both webItem and the field values,
        /// View clears the fields but keeps webItem, and every other mode clears both.
        /// </summary>
        private void SetupForm()
        {
            this.Caption = string.Format(Properties.AppStrings.LeadCaptionFormat, this.formMode);
            this.HasOpError = false;

            switch (this.formMode)
            {
                case "Delete":
                    // Delete shows only the confirmation message. The fields are not cleared
                    // because GetItem overwrites them from the record.
                    this.MessageVisibility = Visibility.Visible;
                    this.GridVisibility1 = this.GridVisibility2 = this.GridVisibility3 = this.GridVisibility4 = this.GridVisibility5 = false;
                    this.HistoryVisibility = Visibility.Collapsed;
                    this.OKButtonVisibility = Visibility.Visible;
                    this.CancelButtonContent = Properties.AppStrings.CancelButton;
                    break;

                case "View":
                    // Read-only layout: history is shown, OK is hidden, and the cancel button
                    // takes a different caption resource.
                    this.MessageVisibility = Visibility.Collapsed;
                    this.GridVisibility1 = this.GridVisibility2 = this.GridVisibility3 = this.GridVisibility4 = this.GridVisibility5 = false;
                    this.HistoryVisibility = Visibility.Visible;
                    this.OKButtonVisibility = Visibility.Collapsed;
                    this.CancelButtonContent = Properties.AppStrings.CancelButtonContent;
                    // GetEmail fills only the addresses the record has, so an earlier record's are cleared.
                    Clear();
                    break;

                default:
                    // Add, Edit and any other mode get the editable layout with a blank form.
                    this.MessageVisibility = Visibility.Collapsed;
                    this.GridVisibility1 = this.GridVisibility2 = this.GridVisibility3 = this.GridVisibility4 = this.GridVisibility5 = true;
                    this.HistoryVisibility = Visibility.Collapsed;
                    this.OKButtonVisibility = Visibility.Visible;
                    this.CancelButtonContent = Properties.AppStrings.CancelButton;
                    // Dropping the previous record means an Add navigation starts with no record,
                    // and MapToEntity later creates a new one.
                    this.webItem = null;
                    Clear();
                    break;
            }
        }

        /// <summary>
        /// The order matters. SetupForm resets the layout first, then the record, if there is one,
        /// is fetched and copied in, and IsDirty is cleared last. A new CrmDomainContext is created
        /// even without an id, because Update and Submit need it in add mode.
        /// </summary>
        private void LoadItem()
        {
            SetupForm();

            DataContext = new CrmDomainContext();
            // No id means nothing to fetch. The form stays as SetupForm prepared it.
            if (string.IsNullOrWhiteSpace(this.LeadID))
                return;

            var query = DataContext.GetLeadItem(this.LeadID);
            // A null query also leaves the form as SetupForm prepared it, with IsDirty untouched.
            if (query == null)
                return;

            // Only the first match is used. With no match, webItem becomes null and GetItem
            // returns without copying anything.
            this.webItem = query.FirstOrDefault<FenleRex.Web.Models.LeadItem>();

            GetItem();

            IsDirty = false;
        }

        /// <summary>
        /// Copies the loaded record into the bound properties. A null lead source, status or
        /// salutation becomes the first list entry through the setters. Outside Delete mode, the
        /// record is then marked as open in the tracker, and isTracker lets OnViewClosing undo that
        /// mark.
        /// </summary>
        private void GetItem()
        {
            if (this.webItem == null)
                return;

            this.LeadSource = this.webItem.LeadSource;
            this.Status = this.webItem.Status;
            // The form's CampaignName carries the campaign id unchanged.
            this.CampaignName = this.webItem.CampaignId;
            this.LeadSourceDescription = this.webItem.LeadSourceDescription;
            this.StatusDescription = this.webItem.StatusDescription;
            this.ReferedBy = this.webItem.ReferedBy;
            this.Salutation = this.webItem.Salutation;
            this.FirstName = this.webItem.FirstName;
            this.LastName = this.webItem.LastName;
            this.AccountName = this.webItem.AccountName;
            this.Title = this.webItem.Title;
            this.Department = this.webItem.Department;
            this.PhoneWork = this.webItem.PhoneWork;
            this.PhoneOther = this.webItem.PhoneOther;
            this.PhoneMobile = this.webItem.PhoneMobile;
            this.PhoneHome = this.webItem.PhoneHome;
            this.PhoneFax = this.webItem.PhoneFax;
            // A null DoNotCall (the column allows it) reads as unchecked.
            this.DoNotCall = this.webItem.DoNotCall == true;
            this.AssignedTo = this.webItem.AssignedTo;
            this.PrimaryStreet = this.webItem.PrimaryStreet;
            this.PrimaryCity = this.webItem.PrimaryCity;
            this.PrimaryState = this.webItem.PrimaryState;
            this.PrimaryPostalCode = this.webItem.PrimaryPostalCode;
            this.PrimaryCountry = this.webItem.PrimaryCountry;
            this.AltStreet = this.webItem.AltStreet;
            this.AltCity = this.webItem.AltCity;
            this.AltState = this.webItem.AltState;
            this.AltPostalCode = this.webItem.AltPostalCode;
            this.AltCountry = this.webItem.AltCountry;
            this.Description = this.webItem.Description;

            // Display-only strings that pair each timestamp with the creating or modifying user.
            // MapToEntity sets the real DateModified itself on save.
            this.DateEntered = AppHelper.GetFormatDate(this.webItem.DateEntered, this.webItem.CreatedByUser);
            this.DateModified = AppHelper.GetFormatDate(this.webItem.DateModified, this.webItem.ModifiedByUser);

            // Runs after the guard above, so webItem is known to be non-null inside GetEmail.
            GetEmail();

            // Delete shows no editable form, so the record is not marked in the tracker and
            // OnViewClosing has nothing to undo.
            if (this.formMode != "Delete")
            {
                this.isTracker = true;
                TrackerHelper.UpdateTracker(Properties.AppStrings.Leads, this.webItem.Id, GetItemSummary(), Properties.AppStrings.editview, true);
            }
        }

        /// <summary>
        /// Reads at most two addresses: the first address of bean 0 into slot 1 and the first
        /// address of bean 1 into slot 2. Further beans, and further addresses within a bean, are
        /// ignored. Example: two beans where the second has no addresses fill slot 1 only, and slot
        /// 2 keeps its current value.
        /// </summary>
        private void GetEmail()
        {
            // With no beans, both slots keep their current values, which in View and Edit mode are
            // the ones Clear set.
            if (this.webItem.EmailAddressBeans.Count() == 0)
                return;

            EmailAddressBeanItem eb;
            EmailAddressItem ea;

            if (this.webItem.EmailAddressBeans.Count() > 0)
            {
                eb = this.webItem.EmailAddressBeans.ElementAt<EmailAddressBeanItem>(0);
                if (eb.EmailAddresses.Count() > 0)
                {
                    // Only the bean's first address is shown. Primary comes from the bean, and the
                    // other two flags come from the address item.
                    ea = eb.EmailAddresses.ElementAt<EmailAddressItem>(0);
                    this.EmailAddress1 = ea.EmailAddress;
                    this.Primary1 = eb.Primary;
                    this.OptedOut1 = ea.OptedOut;
                    this.Invalid1 = ea.Invalid;
                }
            }

            if (this.webItem.EmailAddressBeans.Count() > 1)
            {
                eb = this.webItem.EmailAddressBeans.ElementAt<EmailAddressBeanItem>(1);
                if (eb.EmailAddresses.Count() > 0)
                {
                    ea = eb.EmailAddresses.ElementAt<EmailAddressItem>(0);
                    this.EmailAddress2 = ea.EmailAddress;
                    this.Primary2 = eb.Primary;
                    this.OptedOut2 = ea.OptedOut;
                    this.Invalid2 = ea.Invalid;
                }
            }
        }

        /// <summary>
        /// Sets the three option lists from Globals, then assigns empty selections, which the
        /// setters turn into each list's first entry. The chained assignment sets Salutation first,
        /// then Status, then LeadSource, each with the empty string.
        /// </summary>
        private void PopulateCombos()
        {
            this.LeadSources = Globals.LeadSources;
            this.Statuses = Globals.LeadStatuses;
            this.Salutations = Globals.Salutations;

            this.LeadSource = this.Status = this.Salutation = string.Empty;
        }
        #endregion

        #region Update
        /// <summary>
        /// Save path for Add and Edit. CheckAudit must run before MapToEntity because it reads the
        /// old values still held in webItem; after mapping, webItem holds the form values and no
        /// change would show. The tracker call and Submit then use the mapped webItem, so
        /// GetItemSummary reflects the newly entered name.
        /// </summary>
        private void Update()
        {
            // Without a context nothing is audited, mapped or submitted.
            if (DataContext == null)
                return;

            var userId = AppHelper.CurrentUser.UserId;
            // A single UTC instant taken here is used for every audit row and for both record
            // dates written in this save.
            var dtUTC = DateTime.Now.ToUniversalTime();

            CheckAudit(userId, dtUTC);
            MapToEntity(userId, dtUTC);
            TrackerHelper.SetTracker(DataContext, Properties.AppStrings.Leads, this.webItem.Id, GetItemSummary(), Properties.AppStrings.save);
            Submit();
        }

        /// <summary>
        /// Queues one leads_audit row for each audited field whose form value differs from the
        /// loaded record: assigned user, do-not-call, work phone, lead source and status. The rows
        /// are only inserted into DataContext and travel with the next SubmitChanges in Submit. In
        /// add mode webItem is still null here, so nothing is audited.
        /// </summary>
        private void CheckAudit(string userId, DateTime dtUTC)
        {
            if (this.webItem == null) return;

            // Ordinal string inequality, so a stored null and an empty form value count as
            // different.
            if (this.webItem.AssignedTo != AssignedTo)
            {
                // Each row gets a fresh GUID id and points back to the lead through parent_id.
                // field_name and data_type name the column and its kind.
                leads_audit a = new leads_audit();
                a.id = Guid.NewGuid().ToString();
                a.parent_id = this.webItem.Id;
                a.field_name = "assigned_user_id";
                a.data_type = "relate";
                a.before_value_string = this.webItem.AssignedTo;
                a.after_value_string = this.AssignedTo;
                a.date_created = dtUTC;
                a.created_by = userId;
                DataContext.InsertLeads_audit(a);
            }

            if (this.webItem.DoNotCall != DoNotCall)
            {
                leads_audit a = new leads_audit();
                a.id = Guid.NewGuid().ToString();
                a.parent_id = this.webItem.Id;
                a.field_name = "do_not_call";
                a.data_type = "bool";
                // Booleans are stored as "1" or "0". A null stored flag is written as "0".
                a.before_value_string = this.webItem.DoNotCall == true ? "1" : "0";
                a.after_value_string = this.DoNotCall == true ? "1" : "0";
                a.date_created = dtUTC;
                a.created_by = userId;
                DataContext.InsertLeads_audit(a);
            }

            if (this.webItem.PhoneWork != PhoneWork)
            {
                leads_audit a = new leads_audit();
                a.id = Guid.NewGuid().ToString();
                a.parent_id = this.webItem.Id;
                a.field_name = "phone_work";
                a.data_type = "phone";
                a.before_value_string = this.webItem.PhoneWork;
                a.after_value_string = this.PhoneWork;
                a.date_created = dtUTC;
                a.created_by = userId;
                DataContext.InsertLeads_audit(a);
            }

            // webItem holds null for the placeholder choice while the form holds the first list
            // entry, so the form's values are compared as MapToEntity stores them.
            string leadSource = LeadSource.Equals(this.LeadSources.FirstOrDefault<string>(), StringComparison.OrdinalIgnoreCase) ? null : LeadSource;
            // Same first-entry-to-null rule for status.
            string status = Status.Equals(this.Statuses.FirstOrDefault<string>(), StringComparison.OrdinalIgnoreCase) ? null : Status;
            // Example: if the form shows the first LeadSources entry and the record holds null,
            // leadSource is null and no row is queued. Any other selection that differs from the
            // stored value queues one.
            if (this.webItem.LeadSource != leadSource)
            {
                leads_audit a = new leads_audit();
                a.id = Guid.NewGuid().ToString();
                a.parent_id = this.webItem.Id;
                a.field_name = "lead_source";
                a.data_type = "enum";
                a.before_value_string = this.webItem.LeadSource;
                a.after_value_string = leadSource;
                a.date_created = dtUTC;
                a.created_by = userId;
                DataContext.InsertLeads_audit(a);
            }

            if (this.webItem.Status != status)
            {
                leads_audit a = new leads_audit();
                a.id = Guid.NewGuid().ToString();
                a.parent_id = this.webItem.Id;
                a.field_name = "status";
                a.data_type = "enum";
                a.before_value_string = this.webItem.Status;
                a.after_value_string = status;
                a.date_created = dtUTC;
                a.created_by = userId;
                DataContext.InsertLeads_audit(a);
            }
        }

        /// <summary>
        /// Writes the form into webItem. When no record was loaded, it first creates one with a
        /// fresh GUID id, the creator and the entry date. The modifier and modified date are set on
        /// every save. E-mail slots are merged last by MapToEmailAddress.
        /// </summary>
        private void MapToEntity(string userId, DateTime dtUTC)
        {
            if (this.webItem == null)
            {
                this.webItem = new LeadItem();
                this.webItem.Id = Guid.NewGuid().ToString();
                this.webItem.CreatedBy = userId;
                this.webItem.DateEntered = dtUTC;
            }
            // Set for both new and existing records, using the same instant as the audit rows.
            this.webItem.ModifiedUserId = userId;
            this.webItem.DateModified = dtUTC;
            // Case-insensitive match against the first list entry. Example: with the first
            // LeadSources entry selected, null is stored; any other entry is stored as shown.
            // Status and Salutation follow the same rule.
            this.webItem.LeadSource = LeadSource.Equals(this.LeadSources.FirstOrDefault<string>(), StringComparison.OrdinalIgnoreCase) ? null : LeadSource;
            this.webItem.Status = Status.Equals(this.Statuses.FirstOrDefault<string>(), StringComparison.OrdinalIgnoreCase) ? null : Status;
            this.webItem.CampaignId = CampaignName;
            this.webItem.LeadSourceDescription = LeadSourceDescription;
            this.webItem.StatusDescription = StatusDescription;
            this.webItem.ReferedBy = ReferedBy;
            this.webItem.Salutation = Salutation.Equals(this.Salutations.FirstOrDefault<string>(), StringComparison.OrdinalIgnoreCase) ? null : Salutation;
            this.webItem.FirstName = FirstName;
            this.webItem.LastName = LastName;
            this.webItem.AccountName = AccountName;
            this.webItem.Title = Title;
            this.webItem.Department = Department;
            this.webItem.PhoneWork = PhoneWork;
            this.webItem.PhoneOther = PhoneOther;
            this.webItem.PhoneMobile = PhoneMobile;
            this.webItem.PhoneHome = PhoneHome;
            this.webItem.PhoneFax = PhoneFax;
            // The form holds a plain bool, so a stored null becomes false once the record is
            // saved.
            this.webItem.DoNotCall = DoNotCall;
            this.webItem.AssignedTo = AssignedTo;
            this.webItem.PrimaryStreet = PrimaryStreet;
            this.webItem.PrimaryCity = PrimaryCity;
            this.webItem.PrimaryState = PrimaryState;
            this.webItem.PrimaryPostalCode = PrimaryPostalCode;
            this.webItem.PrimaryCountry = PrimaryCountry;
            this.webItem.AltStreet = AltStreet;
            this.webItem.AltCity = AltCity;
            this.webItem.AltState = AltState;
            this.webItem.AltPostalCode = AltPostalCode;
            this.webItem.AltCountry = AltCountry;
            this.webItem.Description = Description;
            MapToEmailAddress();
        }

        /// <summary>
        /// Blanks the first address of every existing bean, then writes the non-blank form slots
        /// into beans from index 0 upward, so a blank first slot leaves no gap. Example: slot 1
        /// empty and slot 2 set puts slot 2's address and flags into bean 0, while bean 1, if
        /// present, keeps an empty address. No bean is removed here.
        /// </summary>
        private void MapToEmailAddress()
        {
            EmailAddressBeanItem eb;
            EmailAddressItem ea;
            // The count is taken once, so this loop edits only the beans that existed before any
            // are appended below.
            int j = this.webItem.EmailAddressBeans.Count();
            for (int i = 0; i < j; i++)
            {
                eb = this.webItem.EmailAddressBeans.ElementAt<EmailAddressBeanItem>(i);
                if (eb.EmailAddresses.Count() > 0)
                {
                    ea = eb.EmailAddresses.ElementAt<EmailAddressItem>(0);
                    ea.EmailAddress = string.Empty;
                }
            }

            // m is the next bean index to fill. It moves on only when slot 1 was written.
            int m = 0;
            if (!string.IsNullOrWhiteSpace(EmailAddress1))
            {
                AddUpdateEmailAddress(m, EmailAddress1, Primary1, OptedOut1, Invalid1);
                m++;
            }
            if (!string.IsNullOrWhiteSpace(EmailAddress2))
            {
                AddUpdateEmailAddress(m, EmailAddress2, Primary2, OptedOut2, Invalid2);
            }
        }

        /// <summary>
        /// Writes one address into the bean at index. An existing bean gets its Primary flag and
        /// its first address updated. A bean with no addresses gets a new address item with a fresh
        /// id, linked through EmailAddressId. With no bean at index, a new bean holding a new
        /// address is appended and linked to the lead through BeanId.
        /// </summary>
        private void AddUpdateEmailAddress(int index, string emailAddress, bool primary, bool optedOut, bool invalid)
        {
            EmailAddressBeanItem eb;
            EmailAddressItem ea;
            if (this.webItem.EmailAddressBeans.Count() > index)
            {
                eb = this.webItem.EmailAddressBeans.ElementAt<EmailAddressBeanItem>(index);
                eb.Primary = primary;
                if (eb.EmailAddresses.Count() > 0)
                {
                    ea = eb.EmailAddresses.ElementAt<EmailAddressItem>(0);
                    ea.EmailAddress = emailAddress;
                    ea.OptedOut = optedOut;
                    ea.Invalid = invalid;
                }
                else
                {
                    // Adding goes through a List cast, so it is attempted only when the collection
                    // is a List at run time; otherwise the bean stays without an address.
                    if (eb.EmailAddresses is List<EmailAddressItem>)
                    {
                        ea = new EmailAddressItem();
                        ea.Id = Guid.NewGuid().ToString();
                        eb.EmailAddressId = ea.Id;
                        ea.EmailAddress = emailAddress;
                        ea.OptedOut = optedOut;
                        ea.Invalid = invalid;
                        ((List<EmailAddressItem>)eb.EmailAddresses).Add(ea);
                    }
                }
            }
            else
            {
                // Past the end of the beans. When each earlier call has appended its bean, index
                // equals the current count here, so the new bean takes exactly this slot.
                if (this.webItem.EmailAddressBeans is List<EmailAddressBeanItem>)
                {
                    ea = new EmailAddressItem();
                    ea.Id = Guid.NewGuid().ToString();
                    ea.EmailAddress = emailAddress;
                    ea.OptedOut = optedOut;
                    ea.Invalid = invalid;
                    eb = new EmailAddressBeanItem();
                    // The new address is attached only if the new bean's own collection is a List.
                    // The bean is appended in either case.
                    if (eb.EmailAddresses is List<EmailAddressItem>)
                    {
                        eb.Id = Guid.NewGuid().ToString();
                        eb.BeanId = this.webItem.Id;
                        eb.EmailAddressId = ea.Id;
                        eb.Primary = primary;
                        ((List<EmailAddressItem>)eb.EmailAddresses).Add(ea);
                    }
                    ((List<EmailAddressBeanItem>)this.webItem.EmailAddressBeans).Add(eb);
                }
            }
        }

        /// <summary>
        /// Queues an insert, update or delete of webItem according to the mode, then sends all
        /// pending changes on the context, including the audit rows queued by CheckAudit. View and
        /// any other mode return without sending. The callback copies the operation's error state
        /// into HasOpError and reports any error through Globals.SendErrorMessage.
        /// </summary>
        internal void Submit()
        {
            // Both are required: the context comes from LoadItem, and in add mode the record
            // exists only once MapToEntity has run.
            if ((DataContext == null) || (this.webItem == null))
                return;

            if (this.formMode == "Add")
                DataContext.InsertLeadItem(this.webItem);
            else if (this.formMode == "Edit")
                DataContext.UpdateLeadItem(this.webItem);
            else if (this.formMode == "Delete")
                DataContext.DeleteLeadItem(this.webItem);
            else
                return;

            // HasOpError is assigned inside this callback, when the submit operation completes.
            DataContext.SubmitChanges(
                submitOp =>
                {
                    this.HasOpError = submitOp.HasError;
                    if (this.HasOpError)
                        Globals.SendErrorMessage(submitOp.Error);
                });
        }
        #endregion

        #region Command
        /// <summary>
        /// Starts a picker view with a fresh parameter set whose caller is "LeadView". The picker's
        /// answer later arrives in NavigatedTo carrying a messageInfoType.
        /// </summary>
        private void ExecuteCommand(string viewSource)
        {
            ClearParameters();
            AddParameter(Properties.AppStrings.caller, "LeadView");
            Redirect(viewSource);
        }

        /// <summary>
        /// Applies a picker's reply: a Campaign reply sets CampaignName, a User reply sets
        /// AssignedTo, and any other type is ignored. A blank message changes nothing, so the
        /// current value stays.
        /// </summary>
        private void GetMessage(string messageInfoType, string message)
        {
            if (string.IsNullOrWhiteSpace(message))
                return;

            if (messageInfoType == Properties.AppStrings.Campaign)
            {
                CampaignName = message;
            }
            else if (messageInfoType == Properties.AppStrings.User)
            {
                AssignedTo = message;
            }
        }

        /// <summary>
        /// Builds the tracker label from the record rather than the form: salutation, first name
        /// and last name joined by spaces, then trimmed. Example: a null salutation with "Ann" and
        /// "Lee" gives " Ann Lee", which trims to "Ann Lee". webItem must not be null.
        /// </summary>
        private string GetItemSummary()
        {
            var salutation = this.webItem.Salutation ?? string.Empty;
            var firstName = this.webItem.FirstName ?? string.Empty;
            return (salutation + " " + firstName + " " + this.webItem.LastName).Trim();
        }
        #endregion

        #region Events
        /// <summary>
        /// Undoes GetItem's tracker mark using the same module, id and summary, but with false as
        /// the last argument. isTracker is then reset so a second close does not repeat the call.
        /// </summary>
        protected override void OnViewClosing()
        {
            if (this.isTracker)
            {
                TrackerHelper.UpdateTracker(Properties.AppStrings.Leads, this.webItem.Id, GetItemSummary(), Properties.AppStrings.editview, false);
                this.isTracker = false;
            }
        }

        /// <summary>
        /// Two kinds of arrival share this entry point. A picker reply carries messageInfoType and
        /// updates one field while keeping the rest of the form. Any other arrival reads the mode
        /// and id and reloads everything through LoadItem. A reload parameter of "0" leaves the
        /// current state untouched.
        /// </summary>
        protected override void NavigatedTo(NavigationContext navigationContext)
        {
            if (navigationContext.Parameters[Properties.AppStrings.reload] == "0")
                return;

            string messageInfoType = navigationContext.Parameters[Properties.AppStrings.messageInfoType];
            if (string.IsNullOrWhiteSpace(messageInfoType))
            {
                // The mode must be set before LoadItem, because SetupForm, GetItem and later
                // Submit all branch on it.
                this.formMode = navigationContext.Parameters[Properties.AppStrings.mode];
                this.LeadID = navigationContext.Parameters[Properties.AppStrings.id];

                LoadItem();
            }
            else
            {
                string message = navigationContext.Parameters[Properties.AppStrings.msg];

                GetMessage(messageInfoType, message);
            }
        }
        #endregion
    }
}
