/*
 * Backs the employee form: loads one employee record into bindable properties, lets the user edit
 * it, and writes the edits back to the entity and submits them. Navigation drives everything.
 * NavigatedTo either loads a record (LoadItem, SetupForm, GetItem, GetEmail) or takes a value sent
 * back from a view this form redirected to (GetMessage). ClickOK runs validation, then Update,
 * which maps fields onto the entity (MapToEntity, MapToEmailAddress, AddUpdateEmailAddress) and
 * calls Submit. The form mode, the loaded entity and the tracker flag are shared state across
 * these steps, and GetItem opens a tracker entry that OnViewClosing releases.
 */
using FenleRex.Base;
using FenleRex.Context;
using FenleRex.Helpers;
using FenleRex.Web.Models;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Regions;

namespace FenleRex.ViewModels
{
    /// <summary>
    /// One view model per form instance. The fields are kept in plain properties that raise change
    /// notifications, and they are copied to and from the private entity only at load and save.
    /// </summary>
    public class EmployeeViewModel : ViewModelBase<EmployeeViewModel>
    {
        #region Fields

        /// <summary>
        /// Mode string from the navigation parameters. "Add" and "Edit" are the only values Submit
        /// acts on, and "View" gives the read-only layout. Any other value gets the editable layout
        /// but is never saved.
        /// </summary>
        private string formMode;
        /// <summary>
        /// Entity being edited. It is set to null for Add and for the default mode, filled by
        /// LoadItem, and created by MapToEntity when it is still null at save time.
        /// </summary>
        private EmployeeItem webItem;
        /// <summary>
        /// Refreshed from the current user on every SetupForm call. It decides whether the status
        /// field is shown.
        /// </summary>
        private bool isAdmin;
        /// <summary>
        /// Set only after GetItem opens a tracker entry for a loaded record, so OnViewClosing
        /// releases the entry just once and never for a new record.
        /// </summary>
        private bool isTracker;

        #endregion

        #region Constructor

        /// <summary>
        /// Starts the form with an empty mode and the editable button layout. The real layout is
        /// chosen later by SetupForm, once NavigatedTo supplies the mode.
        /// </summary>
        public EmployeeViewModel()
        {
            formMode = string.Empty;

            // Each command maps a button to a private handler. None of them has a can-execute
            // condition, so the buttons are always enabled.
            ChangePasswordCommand = new DelegateCommand(ClickChangePassword);
            OKCommand = new DelegateCommand(ClickOK);
            CancelCommand = new DelegateCommand(ClickCancel);
            SelectReportsToCommand = new DelegateCommand(ClickSelectReportsTo);
            ClearReportsToCommand = new DelegateCommand(ClickClearReportsTo);

            Caption = Properties.AppStrings.EmployeeCaption;
            HistoryVisibility = Visibility.Collapsed;
            ChangePasswordButtonVisibility = Visibility.Visible;
            OKButtonVisibility = Visibility.Visible;
            CancelButtonContent = Properties.AppStrings.CancelButton;

            // Must run before anything assigns EmployeeStatus or MessengerType, because those
            // setters fall back to the first entry of these lists.
            PopulateCombos();
            AddAllAttributeValidators();

            // Extra rules on top of the attribute validators. A null address is turned into an
            // empty string before the check, so Globals.IsEmailInvalid never receives null.
            AddValidationFor(() => EmailAddress1)
                .When(x => Globals.IsEmailInvalid(x.EmailAddress1 ?? string.Empty))
                .Show(Properties.AppStrings.EmailInvalid);
            AddValidationFor(() => EmailAddress2)
                .When(x => Globals.IsEmailInvalid(x.EmailAddress2 ?? string.Empty))
                .Show(Properties.AppStrings.EmailInvalid);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Created fresh by each LoadItem call. Update and Submit do nothing while it is null.
        /// </summary>
        internal CrmDomainContext DataContext { get; set; }

        #endregion

        #region ICommand Properties

        public ICommand ChangePasswordCommand { get; set; }
        public ICommand OKCommand { get; set; }
        public ICommand CancelCommand { get; set; }
        public ICommand SelectReportsToCommand { get; set; }
        public ICommand ClearReportsToCommand { get; set; }

        #endregion

        #region Public Properties

        /// <summary>
        /// Record key from the navigation parameters. A blank value means a new record, so LoadItem
        /// stops after SetupForm.
        /// </summary>
        public string EmployeeID { get; set; }

        #endregion

        #region View Properties

        private string caption;

        public string Caption
        {
            get { return caption; }
            set
            {
                caption = value;
                OnPropertyChanged(() => Caption);
            }
        }

        /// <summary>
        /// Bound to the status field. SetupForm sets it to isAdmin in the View and default modes
        /// only.
        /// </summary>
        private bool statusVisibility;

        public bool StatusVisibility
        {
            get { return statusVisibility; }
            set
            {
                statusVisibility = value;
                OnPropertyChanged(() => StatusVisibility);
            }
        }

        // Grid Visibilities
        private bool gridVisibility1;

        /// <summary>
        /// The five grid flags are always set together. They are true in the editable modes and
        /// false in View.
        /// </summary>
        public bool GridVisibility1
        {
            get { return gridVisibility1; }
            set
            {
                gridVisibility1 = value;
                OnPropertyChanged(() => GridVisibility1);
            }
        }
        private bool gridVisibility2;

        public bool GridVisibility2
        {
            get { return gridVisibility2; }
            set
            {
                gridVisibility2 = value;
                OnPropertyChanged(() => GridVisibility2);
            }
        }
        private bool gridVisibility3;

        public bool GridVisibility3
        {
            get { return gridVisibility3; }
            set
            {
                gridVisibility3 = value;
                OnPropertyChanged(() => GridVisibility3);
            }
        }
        private bool gridVisibility4;

        public bool GridVisibility4
        {
            get { return gridVisibility4; }
            set
            {
                gridVisibility4 = value;
                OnPropertyChanged(() => GridVisibility4);
            }
        }
        private bool gridVisibility5;

        public bool GridVisibility5
        {
            get { return gridVisibility5; }
            set
            {
                gridVisibility5 = value;
                OnPropertyChanged(() => GridVisibility5);
            }
        }

        /// <summary>
        /// Visible only in View mode, where the created and modified lines from GetItem are meant
        /// to be read.
        /// </summary>
        private Visibility historyVisibility;

        public Visibility HistoryVisibility
        {
            get { return historyVisibility; }
            set
            {
                historyVisibility = value;
                OnPropertyChanged(() => HistoryVisibility);
            }
        }

        private Visibility changePasswordButtonVisibility;

        public Visibility ChangePasswordButtonVisibility
        {
            get { return changePasswordButtonVisibility; }
            set
            {
                changePasswordButtonVisibility = value;
                OnPropertyChanged(() => ChangePasswordButtonVisibility);
            }
        }

        private Visibility okButtonVisibility;

        public Visibility OKButtonVisibility
        {
            get { return okButtonVisibility; }
            set
            {
                okButtonVisibility = value;
                OnPropertyChanged(() => OKButtonVisibility);
            }
        }

        private string cancelButtonContent;

        public string CancelButtonContent
        {
            get { return cancelButtonContent; }
            set
            {
                cancelButtonContent = value;
                OnPropertyChanged(() => CancelButtonContent);
            }
        }

        #endregion

        #region Model Properties

        #region Status

        // User Status
        //
        private IEnumerable<string> employeeStatuses;

        /// <summary>
        /// Option list for the status combo. The first entry doubles as the default value for a
        /// blank status.
        /// </summary>
        public IEnumerable<string> EmployeeStatuses
        {
            get { return employeeStatuses; }
            set
            {
                employeeStatuses = value;
                OnPropertyChanged(() => EmployeeStatuses);
            }
        }
        private string employeeStatus;

        // User Status
        public string EmployeeStatus
        {
            get { return employeeStatus; }
            set
            {
                employeeStatus = value;
                // A blank status, including the empty string Clear assigns, is replaced by the
                // first status option. The property therefore only holds null when the option list
                // is empty.
                if (string.IsNullOrWhiteSpace(employeeStatus))
                    employeeStatus = EmployeeStatuses.FirstOrDefault();
                OnPropertyChanged(() => EmployeeStatus);
            }
        }

        #endregion

        #region Bean

        // FirstName
        //
        private string firstName;

        /// <summary>
        /// Optional (no Required attribute), with at most 30 characters. The display name and the
        /// error text come from the string resources.
        /// </summary>
        [Display(Name = "FirstName", ResourceType = typeof(Properties.AppStrings))]
        [StringLength(30, ErrorMessageResourceName = "FirstNameErrorMessage", ErrorMessageResourceType = typeof(Properties.AppStrings))]
        public string FirstName
        {
            get { return firstName; }
            set
            {
                firstName = value;
                OnPropertyChanged(() => FirstName);
            }
        }

        // LastName
        //
        private string lastName;

        /// <summary>
        /// One of the two fields marked Required, along with UserName. Validation fails for an
        /// empty value and for more than 30 characters.
        /// </summary>
        [Display(Name = "LastName", ResourceType = typeof(Properties.AppStrings))]
        [Required]
        [StringLength(30, ErrorMessageResourceName = "LastNameErrorMessage", ErrorMessageResourceType = typeof(Properties.AppStrings))]
        public string LastName
        {
            get { return lastName; }
            set
            {
                lastName = value;
                OnPropertyChanged(() => LastName);
            }
        }

        // Title
        //
        private string title;

        [StringLength(50, ErrorMessageResourceName = "TitleErrorMessage1", ErrorMessageResourceType = typeof(Properties.AppStrings))]
        [Display(Name = "Title", ResourceType = typeof(Properties.AppStrings))]
        public string Title
        {
            get { return title; }
            set
            {
                title = value;
                OnPropertyChanged(() => Title);
            }
        }

        // Department
        //
        private string department;

        [StringLength(50, ErrorMessageResourceName = "DepartmentErrorMessage2", ErrorMessageResourceType = typeof(Properties.AppStrings))]
        [Display(Name = "Department", ResourceType = typeof(Properties.AppStrings))]
        public string Department
        {
            get { return department; }
            set
            {
                department = value;
                OnPropertyChanged(() => Department);
            }
        }

        // Reports To
        //
        private string reportsTo;

        [StringLength(100, ErrorMessageResourceName = "ReportsToErrorMessage", ErrorMessageResourceType = typeof(Properties.AppStrings))]
        [Display(Name = "ReportsTo", ResourceType = typeof(Properties.AppStrings))]
        public string ReportsTo
        {
            get { return reportsTo; }
            set
            {
                reportsTo = value;
                OnPropertyChanged(() => ReportsTo);
            }
        }

        // User Name
        //
        private string userName;

        [Display(Name = "UserName", ResourceType = typeof(Properties.AppStrings))]
        [Required]
        [StringLength(60, ErrorMessageResourceName = "UserNameErrorMessage", ErrorMessageResourceType = typeof(Properties.AppStrings))]
        public string UserName
        {
            get { return userName; }
            set
            {
                userName = value;
                OnPropertyChanged(() => UserName);
            }
        }

        #endregion

        #region Phone and Messenger

        // Phone Work
        //
        private string phoneWork;

        /// <summary>
        /// The four general phone fields share one display name and one error resource, each with a
        /// 50-character limit. The fax field has its own resources.
        /// </summary>
        [StringLength(50, ErrorMessageResourceName = "PhoneErrorMessage1", ErrorMessageResourceType = typeof(Properties.AppStrings))]
        [Display(Name = "Phone", ResourceType = typeof(Properties.AppStrings))]
        public string PhoneWork
        {
            get { return phoneWork; }
            set
            {
                phoneWork = value;
                OnPropertyChanged(() => PhoneWork);
            }
        }

        // Phone Mobile
        //
        private string phoneMobile;

        [StringLength(50, ErrorMessageResourceName = "PhoneErrorMessage1", ErrorMessageResourceType = typeof(Properties.AppStrings))]
        [Display(Name = "Phone", ResourceType = typeof(Properties.AppStrings))]
        public string PhoneMobile
        {
            get { return phoneMobile; }
            set
            {
                phoneMobile = value;
                OnPropertyChanged(() => PhoneMobile);
            }
        }

        // Phone Home
        //
        private string phoneHome;

        [StringLength(50, ErrorMessageResourceName = "PhoneErrorMessage1", ErrorMessageResourceType = typeof(Properties.AppStrings))]
        [Display(Name = "Phone", ResourceType = typeof(Properties.AppStrings))]
        public string PhoneHome
        {
            get { return phoneHome; }
            set
            {
                phoneHome = value;
                OnPropertyChanged(() => PhoneHome);
            }
        }

        // Phone Other
        //
        private string phoneOther;

        [StringLength(50, ErrorMessageResourceName = "PhoneErrorMessage1", ErrorMessageResourceType = typeof(Properties.AppStrings))]
        [Display(Name = "Phone", ResourceType = typeof(Properties.AppStrings))]
        public string PhoneOther
        {
            get { return phoneOther; }
            set
            {
                phoneOther = value;
                OnPropertyChanged(() => PhoneOther);
            }
        }

        // Phone Fax
        //
        private string phoneFax;

        [Display(Name = "PhoneFax", ResourceType = typeof(Properties.AppStrings))]
        [StringLength(50, ErrorMessageResourceName = "PhoneFaxErrorMessage1", ErrorMessageResourceType = typeof(Properties.AppStrings))]
        public string PhoneFax
        {
            get { return phoneFax; }
            set
            {
                phoneFax = value;
                OnPropertyChanged(() => PhoneFax);
            }
        }

        // MessengerTypes
        //
        private IEnumerable<string> messengerTypes;

        /// <summary>
        /// Option list for the messenger combo. Its first entry is the fallback for a blank type,
        /// and MapToEntity saves that same entry as null.
        /// </summary>
        public IEnumerable<string> MessengerTypes
        {
            get { return messengerTypes; }
            set
            {
                messengerTypes = value;
                OnPropertyChanged(() => MessengerTypes);
            }
        }
        private string messengerType;

        public string MessengerType
        {
            get { return messengerType; }
            set
            {
                messengerType = value;
                // A blank type is replaced by the first messenger option, so a cleared form shows
                // the combo's first item instead of an empty one.
                if (string.IsNullOrWhiteSpace(messengerType))
                    messengerType = MessengerTypes.FirstOrDefault();
                OnPropertyChanged(() => MessengerType);
            }
        }

        // Messenger Id
        //
        private string messengerId;

        [Display(Name = "MessengerId", ResourceType = typeof(Properties.AppStrings))]
        [StringLength(25, ErrorMessageResourceName = "MessengerIdErrorMessage", ErrorMessageResourceType = typeof(Properties.AppStrings))]
        public string MessengerId
        {
            get { return messengerId; }
            set
            {
                messengerId = value;
                OnPropertyChanged(() => MessengerId);
            }
        }

        #endregion

        #region Address

        // Address Street
        //
        private string addressStreet;

        [StringLength(150, ErrorMessageResourceName = "StreetErrorMessage", ErrorMessageResourceType = typeof(Properties.AppStrings))]
        [Display(Name = "Street", ResourceType = typeof(Properties.AppStrings))]
        public string AddressStreet
        {
            get { return addressStreet; }
            set
            {
                addressStreet = value;
                OnPropertyChanged(() => AddressStreet);
            }
        }

        // Address City
        //
        private string addressCity;

        [Display(Name = "City", ResourceType = typeof(Properties.AppStrings))]
        [StringLength(100, ErrorMessageResourceName = "CityErrorMessage", ErrorMessageResourceType = typeof(Properties.AppStrings))]
        public string AddressCity
        {
            get { return addressCity; }
            set
            {
                addressCity = value;
                OnPropertyChanged(() => AddressCity);
            }
        }

        // Address State
        //
        private string addressState;

        [StringLength(100, ErrorMessageResourceName = "StateErrorMessage", ErrorMessageResourceType = typeof(Properties.AppStrings))]
        [Display(Name = "State", ResourceType = typeof(Properties.AppStrings))]
        public string AddressState
        {
            get { return addressState; }
            set
            {
                addressState = value;
                OnPropertyChanged(() => AddressState);
            }
        }

        // Address Postal Code
        //
        private string addressPostalCode;

        /// <summary>
        /// The postal code is limited to 9 characters. That is the shortest length limit on the
        /// form.
        /// </summary>
        [Display(Name = "PostalCode", ResourceType = typeof(Properties.AppStrings))]
        [StringLength(9, ErrorMessageResourceName = "PostalCodeErrorMessage1", ErrorMessageResourceType = typeof(Properties.AppStrings))]
        public string AddressPostalCode
        {
            get { return addressPostalCode; }
            set
            {
                addressPostalCode = value;
                OnPropertyChanged(() => AddressPostalCode);
            }
        }

        // Address Country
        //
        private string addressCountry;

        [StringLength(25, ErrorMessageResourceName = "CountryErrorMessage1", ErrorMessageResourceType = typeof(Properties.AppStrings))]
        [Display(Name = "Country", ResourceType = typeof(Properties.AppStrings))]
        public string AddressCountry
        {
            get { return addressCountry; }
            set
            {
                addressCountry = value;
                OnPropertyChanged(() => AddressCountry);
            }
        }

        #endregion

        #region Email

        // Email Address
        //
        private string emailAddress1;

        /// <summary>
        /// Besides the 255-character limit, the constructor adds the IsEmailInvalid rule to this
        /// field and to EmailAddress2.
        /// </summary>
        [Display(Name = "Email", ResourceType = typeof(Properties.AppStrings))]
        [StringLength(255, ErrorMessageResourceName = "EmailErrorMessage", ErrorMessageResourceType = typeof(Properties.AppStrings))]
        public string EmailAddress1
        {
            get { return emailAddress1; }
            set
            {
                emailAddress1 = value;
                OnPropertyChanged(() => EmailAddress1);
            }
        }
        /// <summary>
        /// Slot 1 is marked primary by default (Clear sets it to true). GetEmail overwrites it with
        /// the stored bean's flag.
        /// </summary>
        private bool primary1;

        public bool Primary1
        {
            get { return primary1; }
            set
            {
                primary1 = value;
                OnPropertyChanged(() => Primary1);
            }
        }
        private bool optedOut1;

        // Opted Out
        public bool OptedOut1
        {
            get { return optedOut1; }
            set
            {
                optedOut1 = value;
                OnPropertyChanged(() => OptedOut1);
            }
        }
        private bool invalid1;

        public bool Invalid1
        {
            get { return invalid1; }
            set
            {
                invalid1 = value;
                OnPropertyChanged(() => Invalid1);
            }
        }

        // Email Address
        //
        private string emailAddress2;

        [StringLength(255, ErrorMessageResourceName = "EmailErrorMessage", ErrorMessageResourceType = typeof(Properties.AppStrings))]
        [Display(Name = "Email", ResourceType = typeof(Properties.AppStrings))]
        public string EmailAddress2
        {
            get { return emailAddress2; }
            set
            {
                emailAddress2 = value;
                OnPropertyChanged(() => EmailAddress2);
            }
        }
        private bool primary2;

        public bool Primary2
        {
            get { return primary2; }
            set
            {
                primary2 = value;
                OnPropertyChanged(() => Primary2);
            }
        }
        private bool optedOut2;

        // Opted Out
        public bool OptedOut2
        {
            get { return optedOut2; }
            set
            {
                optedOut2 = value;
                OnPropertyChanged(() => OptedOut2);
            }
        }
        private bool invalid2;

        public bool Invalid2
        {
            get { return invalid2; }
            set
            {
                invalid2 = value;
                OnPropertyChanged(() => Invalid2);
            }
        }

        #endregion

        #region Record Info

        // Description
        //
        private string description;

        public string Description
        {
            get { return description; }
            set
            {
                description = value;
                OnPropertyChanged(() => Description);
            }
        }

        /// <summary>
        /// Display text built by AppHelper.GetFormatDate from the stored date and user. MapToEntity
        /// never copies it back, because the save stamps its own time.
        /// </summary>
        private string dateEntered;

        public string DateEntered
        {
            get { return dateEntered; }
            set
            {
                dateEntered = value;
                OnPropertyChanged(() => DateEntered);
            }
        }

        private string dateModified;

        public string DateModified
        {
            get { return dateModified; }
            set
            {
                dateModified = value;
                OnPropertyChanged(() => DateModified);
            }
        }

        #endregion

        #endregion

        #region Functions

        /// <summary>
        /// Resets every editable field to its new-record value. The status and messenger type end
        /// up on their first options through their setters, and slot 1 is primary while slot 2 is
        /// not.
        /// </summary>
        private void Clear()
        {
            // An empty string here is swapped for the first status option by the setter, so a
            // status is preselected.
            EmployeeStatus = string.Empty;

            FirstName = string.Empty;
            LastName = string.Empty;
            Title = string.Empty;
            Department = string.Empty;
            ReportsTo = string.Empty;
            UserName = string.Empty;

            PhoneWork = string.Empty;
            PhoneMobile = string.Empty;
            PhoneHome = string.Empty;
            PhoneOther = string.Empty;
            PhoneFax = string.Empty;

            MessengerType = string.Empty;
            MessengerId = string.Empty;

            AddressStreet = string.Empty;
            AddressCity = string.Empty;
            AddressState = string.Empty;
            AddressPostalCode = string.Empty;
            AddressCountry = string.Empty;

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

        #endregion

        #region Events

        // View
        //
        private void ClickCancel()
        {
            // Closes without saving and passes false, where a successful ClickOK passes true.
            CloseView("EmployeesView", false);
        }

        /// <summary>
        /// The caller name and the record id are sent along so that ChangePasswordView knows which
        /// employee and which view it came from.
        /// </summary>
        private void ClickChangePassword()
        {
            ClearParameters();
            AddParameter(Properties.AppStrings.caller, "EmployeeView");
            AddParameter(Properties.AppStrings.id, EmployeeID);
            Redirect("ChangePasswordView");
        }

        private void ClickOK()
        {
            // All validators run first, so an invalid form neither saves nor closes.
            ValidateAll();

            if (HasErrors)
                return;

            // Update saves at once, so HasOpError below holds its result. A clean form skips the
            // save entirely and closes.
            if (IsDirty)
                Update();

            // Close view if no error
            if (!HasOpError)
                CloseView("EmployeesView", true);
        }

        /// <summary>
        /// Only the caller is passed. The chosen user comes back later through NavigatedTo as a
        /// message, which GetMessage writes into ReportsTo.
        /// </summary>
        private void ClickSelectReportsTo()
        {
            ClearParameters();
            AddParameter(Properties.AppStrings.caller, "EmployeeView");
            Redirect("SelectUserView");
        }

        /// <summary>
        /// Clearing only blanks the field. The entity is changed at save time by MapToEntity.
        /// </summary>
        private void ClickClearReportsTo()
        {
            ReportsTo = string.Empty;
        }

        // Form
        //
        private void SetupForm()
        {
            // Caption
            Caption = string.Format(Properties.AppStrings.EmployeeCaptionFormat, formMode);

            // Reset
            HasOpError = false;

            // Read on every setup, so each load reflects the current user's admin flag.
            isAdmin = AppHelper.CurrentUser.IsAdmin;

            switch (formMode)
            {
                // New record: there is no history to show and no password to change yet. Clearing
                // webItem makes MapToEntity create a fresh entity on save.
                case "Add":
                    HistoryVisibility = Visibility.Collapsed;
                    GridVisibility1 = GridVisibility2 = GridVisibility3 = GridVisibility4 = GridVisibility5 = true;
                    // Hidden because ChangePasswordView is given the record id, and a new record
                    // does not have one until it is saved.
                    ChangePasswordButtonVisibility = Visibility.Collapsed;
                    OKButtonVisibility = Visibility.Visible;
                    CancelButtonContent = Properties.AppStrings.CancelButton;

                    Clear();
                    webItem = null;
                    break;

                // "View" clears the fields of an earlier record (GetEmail fills only the addresses
                // the record has); GridVisibility flags set to false give the read-only layout.
                case "View":
                    HistoryVisibility = Visibility.Visible;
                    GridVisibility1 = GridVisibility2 = GridVisibility3 = GridVisibility4 = GridVisibility5 = false;
                    ChangePasswordButtonVisibility = Visibility.Collapsed;
                    OKButtonVisibility = Visibility.Collapsed;
                    CancelButtonContent = Properties.AppStrings.CancelButtonContent;
                    StatusVisibility = isAdmin;
                    Clear();
                    break;

                // Editable layout for "Edit" and any other mode string. Only "Edit" is actually
                // submitted by Submit.
                default:
                    HistoryVisibility = Visibility.Collapsed;
                    GridVisibility1 = GridVisibility2 = GridVisibility3 = GridVisibility4 = GridVisibility5 = true;
                    ChangePasswordButtonVisibility = Visibility.Visible;
                    OKButtonVisibility = Visibility.Visible;
                    CancelButtonContent = Properties.AppStrings.CancelButton;
                    StatusVisibility = isAdmin;

                    Clear();
                    webItem = null;
                    break;
            }
        }

        // Initialize
        //
        private void LoadItem()
        {
            // Setup the form
            SetupForm();

            // DataContext
            DataContext = new CrmDomainContext();

            // EmployeeID is blank then bail out for Add
            if (string.IsNullOrWhiteSpace(EmployeeID))
                return;

            // Get item
            var list = DataContext.GetEmployeeItem(EmployeeID);
            // If the lookup returns null, the fields stay as SetupForm cleared them and webItem
            // keeps whatever SetupForm left in it.
            if (list == null)
                return;

            // Set item
            webItem = list.FirstOrDefault();

            // Does nothing when FirstOrDefault found no row, so an unknown id leaves a cleared
            // form.
            GetItem();
            // Reset after GetItem has set every field, so only edits made from now on make ClickOK
            // save.
            IsDirty = false;
        }

        /// <summary>
        /// Copies the loaded entity into the form fields, fills the email slots, and opens the edit
        /// tracker entry for this record.
        /// </summary>
        private void GetItem()
        {
            // Guards the path where the id matched no row. No tracker entry is opened, so
            // isTracker stays false.
            if (webItem == null)
                return;

            // Set controls
            EmployeeStatus = webItem.EmployeeStatus;

            FirstName = webItem.FirstName;
            LastName = webItem.LastName;
            Title = webItem.Title;
            Department = webItem.Department;
            ReportsTo = webItem.ReportsTo;
            UserName = webItem.UserName;

            PhoneWork = webItem.PhoneWork;
            PhoneOther = webItem.PhoneOther;
            PhoneMobile = webItem.PhoneMobile;
            PhoneHome = webItem.PhoneHome;
            PhoneFax = webItem.PhoneFax;

            MessengerType = webItem.MessengerType;
            MessengerId = webItem.MessengerId;

            AddressStreet = webItem.AddressStreet;
            AddressCity = webItem.AddressCity;
            AddressState = webItem.AddressState;
            AddressPostalCode = webItem.AddressPostalCode;
            AddressCountry = webItem.AddressCountry;

            Description = webItem.Description;

            // Each record-info line combines a date with the user who made the change.
            DateEntered = AppHelper.GetFormatDate(webItem.DateEntered, webItem.CreatedByUser);
            DateModified = AppHelper.GetFormatDate(webItem.DateModified, webItem.ModifiedByUser);

            // Must come after the other fields are set. Clear has already blanked the email slots,
            // so a record with fewer than two beans keeps its unused slots empty.
            GetEmail();

            // The flag is set just before the entry is opened, and OnViewClosing pairs it with a
            // closing call that passes false.
            isTracker = true;
            TrackerHelper.UpdateTracker(Properties.AppStrings.Employees, webItem.Id, GetItemSummary(), Properties.AppStrings.editview, true);
        }

        /// <summary>
        /// Fills the two email slots from the entity: bean 0 goes to slot 1 and bean 1 to slot 2.
        /// Only the first address of each bean is read, and any further beans are never shown.
        /// </summary>
        private void GetEmail()
        {
            // With no beans at all, the empty values that Clear set stay in place.
            if (webItem.EmailAddressBeans.Count() == 0)
                return;

            EmailAddressBeanItem emailAddressBeanItem;
            EmailAddressItem emailAddressItem;

            // Primary
            if (webItem.EmailAddressBeans.Count() > 0)
            {
                // The Primary flag is read from the bean, while OptedOut and Invalid are read from
                // the address inside it.
                emailAddressBeanItem = webItem.EmailAddressBeans.ElementAt(0);
                if (emailAddressBeanItem.EmailAddresses.Count() > 0)
                {
                    emailAddressItem = emailAddressBeanItem.EmailAddresses.ElementAt(0);
                    EmailAddress1 = emailAddressItem.EmailAddress;
                    Primary1 = emailAddressBeanItem.Primary;
                    OptedOut1 = emailAddressItem.OptedOut;
                    Invalid1 = emailAddressItem.Invalid;
                }
            }

            // Secondary
            if (webItem.EmailAddressBeans.Count() > 1)
            {
                // Reached only with at least two beans. A bean with no address leaves its slot as
                // Clear set it.
                emailAddressBeanItem = webItem.EmailAddressBeans.ElementAt(1);
                if (emailAddressBeanItem.EmailAddresses.Count() > 0)
                {
                    emailAddressItem = emailAddressBeanItem.EmailAddresses.ElementAt(0);
                    EmailAddress2 = emailAddressItem.EmailAddress;
                    Primary2 = emailAddressBeanItem.Primary;
                    OptedOut2 = emailAddressItem.OptedOut;
                    Invalid2 = emailAddressItem.Invalid;
                }
            }
        }

        /// <summary>
        /// Loads both option lists from Globals and then selects their first entries through the
        /// setters' blank fallback.
        /// </summary>
        private void PopulateCombos()
        {
            EmployeeStatuses = Globals.EmployeeStatuses;
            MessengerTypes = Globals.MessengerTypes;

            // The chained assignment passes string.Empty to both setters, and not the result of
            // MessengerType's getter, so each setter applies its own fallback.
            EmployeeStatus = MessengerType = string.Empty;
        }

        /// <summary>
        /// Stamps the user and the current UTC time, maps the form onto the entity, records a save
        /// in the tracker, and submits the entity. The order matters: for a new record, MapToEntity
        /// is what creates the entity whose Id the tracker reads.
        /// </summary>
        private void Update()
        {
            // With no DataContext there is nothing to submit to, so the save is skipped entirely.
            if (DataContext == null)
                return;

            // The same user and timestamp are passed down so that created and modified values
            // match on a new record.
            string userId = AppHelper.CurrentUser.UserId;
            DateTime dtUTC = DateTime.UtcNow;

            // Map to entity
            MapToEntity(userId, dtUTC);

            // Tracker
            TrackerHelper.SetTracker(DataContext, Properties.AppStrings.Employees, webItem.Id, GetItemSummary(), Properties.AppStrings.save);

            // Submit changes
            Submit();
        }

        /// <summary>
        /// Creates the entity for a new record, then overwrites every editable column with the form
        /// values. The modified stamp is updated on every save.
        /// </summary>
        private void MapToEntity(string userId, DateTime dtUTC)
        {
            // Add
            //
            if (webItem == null)
            {
                // Only on the first save of a new record. The client generates the GUID key, and
                // the created user and date are set once here.
                webItem = new EmployeeItem();

                webItem.Id = Guid.NewGuid().ToString();
                webItem.CreatedBy = userId;
                webItem.DateEntered = dtUTC;
            }

            webItem.ModifiedUserId = userId;
            webItem.DateModified = dtUTC;

            webItem.EmployeeStatus = EmployeeStatus;

            webItem.FirstName = FirstName;
            webItem.LastName = LastName;
            webItem.Title = Title;
            webItem.Department = Department;
            webItem.ReportsTo = ReportsTo;
            webItem.UserName = UserName;

            webItem.PhoneWork = PhoneWork;
            webItem.PhoneOther = PhoneOther;
            webItem.PhoneMobile = PhoneMobile;
            webItem.PhoneHome = PhoneHome;
            webItem.PhoneFax = PhoneFax;

            // The first messenger option is stored as null and every other option as it stands,
            // compared ignoring case. A form left on the combo's first item therefore saves no
            // messenger type.
            webItem.MessengerType = MessengerType.Equals(MessengerTypes.FirstOrDefault(), StringComparison.OrdinalIgnoreCase) ? null : MessengerType;
            webItem.MessengerId = MessengerId;

            webItem.AddressStreet = AddressStreet;
            webItem.AddressCity = AddressCity;
            webItem.AddressState = AddressState;
            webItem.AddressPostalCode = AddressPostalCode;
            webItem.AddressCountry = AddressCountry;

            webItem.Description = Description;

            // Runs last, after a new entity exists, because new beans take their BeanId from
            // webItem.Id.
            MapToEmailAddress();
        }

        /// <summary>
        /// Rewrites the entity's email beans from the two form slots. Every existing address is
        /// blanked first, and then the non-empty slots are written into beans 0 and 1 in order.
        /// </summary>
        private void MapToEmailAddress()
        {
            EmailAddressBeanItem emailAddressBeanItem;
            EmailAddressItem emailAddressItem;

            // Clear all email addresses. We will create the emails again below.
            int numEmailAddressBeans = webItem.EmailAddressBeans.Count();
            // Blanks the first address of every bean, so an address removed on the form is saved
            // as empty rather than kept. The beans themselves are not removed.
            for (int i = 0; i < numEmailAddressBeans; i++)
            {
                emailAddressBeanItem = webItem.EmailAddressBeans.ElementAt(i);
                if (emailAddressBeanItem.EmailAddresses.Count() > 0)
                {
                    emailAddressItem = emailAddressBeanItem.EmailAddresses.ElementAt(0);
                    emailAddressItem.EmailAddress = string.Empty;
                }
            }

            // Actual index we're updating
            int emailBeanIndex = 0;

            // Add or Update
            //
            if (!string.IsNullOrWhiteSpace(EmailAddress1))
            {
                // Update
                AddUpdateEmailAddress(emailBeanIndex, EmailAddress1, Primary1, OptedOut1, Invalid1);
                // The index advances only when slot 1 was written, so a lone second address is
                // stored in bean 0. For example, an empty slot 1 and a filled slot 2 update bean
                // 0, and bean 1 keeps the address blanked above.
                emailBeanIndex++;
            }

            // Written at index 0 or 1, depending on whether slot 1 was empty.
            if (!string.IsNullOrWhiteSpace(EmailAddress2))
            {
                // Update
                AddUpdateEmailAddress(emailBeanIndex, EmailAddress2, Primary2, OptedOut2, Invalid2);
            }
        }

        /// <summary>
        /// Writes one address into the bean at index. An existing bean is updated in place, and
        /// past the end a new bean and address are appended. Each insert depends on the collections
        /// being List instances, and nothing happens where they are not.
        /// </summary>
        private void AddUpdateEmailAddress(int index, string emailAddress, bool primary, bool optedOut, bool invalid)
        {
            EmailAddressBeanItem emailAddressBeanItem;
            EmailAddressItem emailAddressItem;

            // An index inside the current bean count means update. This is the case for every
            // address loaded by GetEmail.
            if (webItem.EmailAddressBeans.Count() > index)
            {
                // Update
                emailAddressBeanItem = webItem.EmailAddressBeans.ElementAt(index);
                // The primary flag lives on the bean, while opted-out and invalid live on the
                // address record.
                emailAddressBeanItem.Primary = primary;

                if (emailAddressBeanItem.EmailAddresses.Count() > 0)
                {
                    emailAddressItem = emailAddressBeanItem.EmailAddresses.ElementAt(0);
                    emailAddressItem.EmailAddress = emailAddress;
                    emailAddressItem.OptedOut = optedOut;
                    emailAddressItem.Invalid = invalid;
                }
                else
                {
                    // A bean with no address gets a new one, but only if its collection can be
                    // appended to as a List.
                    if (emailAddressBeanItem.EmailAddresses is List<EmailAddressItem>)
                    {
                        emailAddressItem = new EmailAddressItem();
                        emailAddressItem.Id = Guid.NewGuid().ToString();
                        // The bean is pointed at the new address through EmailAddressId, keeping
                        // the link between them consistent.
                        emailAddressBeanItem.EmailAddressId = emailAddressItem.Id;
                        emailAddressItem.EmailAddress = emailAddress;
                        emailAddressItem.OptedOut = optedOut;
                        emailAddressItem.Invalid = invalid;

                        (emailAddressBeanItem.EmailAddresses as List<EmailAddressItem>).Add(emailAddressItem);
                    }
                }
            }
            else if (webItem.EmailAddressBeans is List<EmailAddressBeanItem>)
            {
                // Insert
                emailAddressItem = new EmailAddressItem();
                emailAddressItem.Id = Guid.NewGuid().ToString();
                emailAddressItem.EmailAddress = emailAddress;
                emailAddressItem.OptedOut = optedOut;
                emailAddressItem.Invalid = invalid;

                // The new address is built first so that the new bean can take its Id as
                // EmailAddressId.
                emailAddressBeanItem = new EmailAddressBeanItem();

                // The bean's Id, owner and link are set only when its address collection is a
                // List. The bean is appended to the entity either way.
                if (emailAddressBeanItem.EmailAddresses is List<EmailAddressItem>)
                {
                    emailAddressBeanItem.Id = Guid.NewGuid().ToString();
                    // Links the bean to this employee. MapToEntity has already made sure webItem
                    // and its Id exist.
                    emailAddressBeanItem.BeanId = webItem.Id;
                    emailAddressBeanItem.EmailAddressId = emailAddressItem.Id;
                    emailAddressBeanItem.Primary = primary;

                    (emailAddressBeanItem.EmailAddresses as List<EmailAddressItem>).Add(emailAddressItem);
                }

                (webItem.EmailAddressBeans as List<EmailAddressBeanItem>).Add(emailAddressBeanItem);
            }
        }

        // Submit
        //
        internal void Submit()
        {
            // Check
            if (DataContext == null || webItem == null)
                return;

            // Only "Add" inserts and only "Edit" updates. View and any other mode return without
            // submitting.
            if (formMode == "Add")
                DataContext.InsertEmployeeItem(webItem);
            else if (formMode == "Edit")
                DataContext.UpdateEmployeeItem(webItem);
            else
                return;

            // SubmitChanges runs the callback before it returns, so HasOpError is already set when
            // Submit returns.
            DataContext.SubmitChanges(submitOp =>
            {
                // The form keeps the submit outcome in HasOpError, which ClickOK reads to decide
                // whether to close. Any error is also passed to Globals.SendErrorMessage.
                HasOpError = submitOp.HasError;
                if (HasOpError)
                    Globals.SendErrorMessage(submitOp.Error);
            });
        }

        // Functions
        //
        private void GetMessage(string messageInfoType, string message)
        {
            // An empty reply, such as a selection dialog closed without choosing, leaves ReportsTo
            // unchanged.
            if (string.IsNullOrWhiteSpace(message))
                return;

            // User
            if (messageInfoType == Properties.AppStrings.User)
                ReportsTo = message;
        }

        /// <summary>
        /// Short label for the tracker: first and last name joined by a space and trimmed. For
        /// example, a null first name with last name "X" gives " X", which becomes "X".
        /// </summary>
        private string GetItemSummary()
        {
            return ((webItem.FirstName ?? string.Empty) + " " + webItem.LastName).Trim();
        }

        #endregion

        #region Events

        /// <summary>
        /// Releases the edit tracker entry opened by GetItem and clears the flag, so a second close
        /// call does nothing.
        /// </summary>
        protected override void OnViewClosing()
        {
            // Tracker
            if (isTracker)
            {
                TrackerHelper.UpdateTracker(Properties.AppStrings.Employees, webItem.Id, GetItemSummary(), Properties.AppStrings.editview, false);
                isTracker = false;
            }
        }

        #region Prism

        /// <summary>
        /// The same view handles two kinds of navigation. A plain one carries a mode and an id and
        /// reloads the form, while a reply carries a message type and a message from a view this
        /// form redirected to.
        /// </summary>
        protected override void NavigatedTo(NavigationContext navigationContext)
        {
            var msgInfoType = navigationContext.Parameters[Properties.AppStrings.messageInfoType];
            // Replies skip LoadItem, so SetupForm and Clear do not run and edits made before the
            // redirect are kept.
            if (string.IsNullOrWhiteSpace(msgInfoType))
            {
                // Mode and id are stored before LoadItem, which depends on both.
                formMode = navigationContext.Parameters[Properties.AppStrings.mode];
                EmployeeID = navigationContext.Parameters[Properties.AppStrings.id];
                LoadItem();
            }
            else
            {
                // Message
                string msg = navigationContext.Parameters[Properties.AppStrings.msg];
                // The message is routed by its type. GetMessage acts only on the User type, which
                // it writes into ReportsTo.
                GetMessage(msgInfoType, msg);
            }
        }

        #endregion

        #endregion
    }
}
