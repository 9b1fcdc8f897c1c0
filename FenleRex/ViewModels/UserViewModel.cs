/*
 * Drives a user record form that adds, edits or views one user. NavigatedTo reads the mode and id,
 * and LoadItem then runs SetupForm to set visibility and validation rules for that mode. LoadItem
 * then queries a new CrmDomainContext, and GetItem and GetEmail copy the entity into bindable
 * properties. On OK, ClickOK validates, and Update goes through MapToEntity and MapToEmailAddress
 * to copy the fields back onto webItem, sets the tracker and calls Submit to insert or update. A
 * navigation that carries messageInfoType skips the reload and only sets ReportsTo.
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
    /// Form view model for a single user. Its state lives in the private fields below, and webItem
    /// is the entity it edits. The same instance is reused across navigations, so each load resets
    /// fields and validators through SetupForm before new data arrives.
    /// </summary>
    public class UserViewModel : ViewModelBase<UserViewModel>, INavigationAware
    {
        #region Private Data Members

        /// <summary>
        /// Holds "Add", "View", "Edit" or whatever mode value the navigation passed. SetupForm and
        /// Submit branch on it, and GetItem checks it for "Delete". It stays empty until
        /// NavigatedTo sets it.
        /// </summary>
        string formMode = string.Empty;

        /// <summary>
        /// Entity behind the form. It is null after SetupForm, stays null in Add mode or when the
        /// query finds nothing, and MapToEntity creates it on the first save. GetItem, MapToEntity,
        /// Submit and the tracker calls all read it.
        /// </summary>
        UserItem webItem;

        /// <summary>
        /// Copied from the signed-in user in the constructor, except in design mode, where it stays
        /// false.
        /// </summary>
        bool isAdmin;
        /// <summary>
        /// Set when GetItem registers this record with the tracker, so OnViewClosing knows to
        /// unregister it exactly once.
        /// </summary>
        bool isTracker;

        string caption;

        Visibility confirmPswVisibility;
        Visibility pswVisibility;
        /// <summary>
        /// These five are plain bools, unlike the Visibility fields. All are true in Add and the
        /// default mode and false in View.
        /// </summary>
        bool gridVisibility1;
        bool gridVisibility2;
        bool gridVisibility3;
        bool gridVisibility4;
        bool gridVisibility5;
        Visibility historyVisibility;
        Visibility changePasswordButtonVisibility;
        Visibility okButtonVisibility;
        string cancelButtonContent;

        IEnumerable<string> userStatuses;
        string userStatus;
        string firstName;
        string lastName;
        string title;
        string department;
        string reportsTo;
        bool sysAdmin;

        string userName;
        string password;
        string confirmPassword;

        string phoneWork;
        string phoneMobile;
        string phoneHome;
        string phoneOther;
        string phoneFax;

        IEnumerable<string> messengerTypes;
        string messengerType;
        string messengerId;

        string addressStreet;
        string addressCity;
        string addressState;
        string addressPostalCode;
        string addressCountry;

        string emailAddress1;
        bool primary1;
        bool optedOut1;
        bool invalid1;

        string emailAddress2;
        bool primary2;
        bool optedOut2;
        bool invalid2;

        string description;

        string dateEntered;
        string dateModified;

        #endregion

        #region Constructors

        /// <summary>
        /// Wires the commands, sets Add-style defaults for the password and history areas and calls
        /// PopulateCombos last, after the visible state is in place.
        /// </summary>
        public UserViewModel() : base()
        {
            ChangePasswordCommand = new DelegateCommand(ClickChangePassword);
            OKCommand = new DelegateCommand(ClickOK);
            CancelCommand = new DelegateCommand(ClickCancel);
            SelectReportsToCommand = new DelegateCommand(ClickSelectReportsTo);
            ClearReportsToCommand = new DelegateCommand(ClickClearReportsTo);

            Caption = AppStrings.UserCaption;

            PswVisibility = Visibility.Collapsed;
            ConfirmPswVisibility = Visibility.Collapsed;
            HistoryVisibility = Visibility.Collapsed;
            ChangePasswordButtonVisibility = Visibility.Visible;
            OKButtonVisibility = Visibility.Visible;
            CancelButtonContent = AppStrings.CancelButton;

            // Skipped in design mode, so the designer never reads AppHelper.CurrentUser.
            if (!AppHelper.IsInDesignMode)
            {
                isAdmin = AppHelper.CurrentUser.IsAdmin;
            }

            // Must run before any code assigns UserStatus or MessengerType, because their setters
            // fall back to the first entry of the lists this call fills.
            PopulateCombos();
        }

        #endregion

        #region Data Context

        /// <summary>
        /// Replaced with a new context on every LoadItem. Update and Submit return without doing
        /// anything while it is null.
        /// </summary>
        internal CrmDomainContext DataContext { get; set; }

        #endregion

        #region Commands

        public ICommand ChangePasswordCommand { get; set; }
        public ICommand OKCommand { get; set; }
        public ICommand CancelCommand { get; set; }
        public ICommand SelectReportsToCommand { get; set; }
        public ICommand ClearReportsToCommand { get; set; }

        #endregion

        #region Properties

        /// <summary>
        /// Taken from the id navigation parameter and forwarded to the change password view. A
        /// blank value makes LoadItem stop after SetupForm, which leaves an empty form.
        /// </summary>
        public string UserID { get; set; }

        public string Caption
        {
            get { return caption; }
            set
            {
                caption = value;
                OnPropertyChanged(() => Caption);
            }
        }

        public Visibility ConfirmPswVisibility
        {
            get { return confirmPswVisibility; }
            set
            {
                confirmPswVisibility = value;
                OnPropertyChanged(() => ConfirmPswVisibility);
            }
        }

        public Visibility PswVisibility
        {
            get { return pswVisibility; }
            set
            {
                pswVisibility = value;
                OnPropertyChanged(() => PswVisibility);
            }
        }

        public bool GridVisibility1
        {
            get { return gridVisibility1; }
            set
            {
                gridVisibility1 = value;
                OnPropertyChanged(() => GridVisibility1);
            }
        }

        public bool GridVisibility2
        {
            get { return gridVisibility2; }
            set
            {
                gridVisibility2 = value;
                OnPropertyChanged(() => GridVisibility2);
            }
        }

        public bool GridVisibility3
        {
            get { return gridVisibility3; }
            set
            {
                gridVisibility3 = value;
                OnPropertyChanged(() => GridVisibility3);
            }
        }

        public bool GridVisibility4
        {
            get { return gridVisibility4; }
            set
            {
                gridVisibility4 = value;
                OnPropertyChanged(() => GridVisibility4);
            }
        }

        public bool GridVisibility5
        {
            get { return gridVisibility5; }
            set
            {
                gridVisibility5 = value;
                OnPropertyChanged(() => GridVisibility5);
            }
        }

        public Visibility HistoryVisibility
        {
            get { return historyVisibility; }
            set
            {
                historyVisibility = value;
                OnPropertyChanged(() => HistoryVisibility);
            }
        }

        public Visibility ChangePasswordButtonVisibility
        {
            get { return changePasswordButtonVisibility; }
            set
            {
                changePasswordButtonVisibility = value;
                OnPropertyChanged(() => ChangePasswordButtonVisibility);
            }
        }

        public Visibility OKButtonVisibility
        {
            get { return okButtonVisibility; }
            set
            {
                okButtonVisibility = value;
                OnPropertyChanged(() => OKButtonVisibility);
            }
        }

        public string CancelButtonContent
        {
            get { return cancelButtonContent; }
            set
            {
                cancelButtonContent = value;
                OnPropertyChanged(() => CancelButtonContent);
            }
        }

        public IEnumerable<string> UserStatuses
        {
            get { return userStatuses; }
            set
            {
                userStatuses = value;
                OnPropertyChanged(() => UserStatuses);
            }
        }

        /// <summary>
        /// A null or blank value is replaced by the first status. For example, Clear assigns "",
        /// and the property then holds the first entry of Globals.UserStatuses. UserStatuses has to
        /// be set before this setter runs.
        /// </summary>
        public string UserStatus
        {
            get { return userStatus; }
            set
            {
                userStatus = value;
                if (string.IsNullOrWhiteSpace(userStatus))
                {
                    userStatus = UserStatuses.FirstOrDefault();
                }
                OnPropertyChanged(() => UserStatus);
            }
        }

        [StringLength(30, ErrorMessageResourceType = typeof(AppStrings), ErrorMessageResourceName = "FirstNameErrorMessage")]
        [Display(Name = "FirstName", ResourceType = typeof(AppStrings))]
        public string FirstName
        {
            get { return firstName; }
            set
            {
                firstName = value;
                OnPropertyChanged(() => FirstName);
            }
        }

        /// <summary>
        /// Required and capped at 30 characters. GetItemSummary builds the tracker label from this
        /// field and FirstName, read from webItem.
        /// </summary>
        [Display(Name = "LastName", ResourceType = typeof(AppStrings))]
        [Required]
        [StringLength(30, ErrorMessageResourceType = typeof(AppStrings), ErrorMessageResourceName = "LastNameErrorMessage")]
        public string LastName
        {
            get { return lastName; }
            set
            {
                lastName = value;
                OnPropertyChanged(() => LastName);
            }
        }

        [StringLength(50, ErrorMessageResourceType = typeof(AppStrings), ErrorMessageResourceName = "TitleErrorMessage1")]
        [Display(Name = "Title", ResourceType = typeof(AppStrings))]
        public string Title
        {
            get { return title; }
            set
            {
                title = value;
                OnPropertyChanged(() => Title);
            }
        }

        [StringLength(50, ErrorMessageResourceType = typeof(AppStrings), ErrorMessageResourceName = "DepartmentErrorMessage2")]
        [Display(Name = "Department", ResourceType = typeof(AppStrings))]
        public string Department
        {
            get { return department; }
            set
            {
                department = value;
                OnPropertyChanged(() => Department);
            }
        }

        [StringLength(100, ErrorMessageResourceType = typeof(AppStrings), ErrorMessageResourceName = "ReportsToErrorMessage")]
        [Display(Name = "ReportsTo", ResourceType = typeof(AppStrings))]
        public string ReportsTo
        {
            get { return reportsTo; }
            set
            {
                reportsTo = value;
                OnPropertyChanged(() => ReportsTo);
            }
        }

        public bool SysAdmin
        {
            get { return sysAdmin; }
            set
            {
                sysAdmin = value;
                OnPropertyChanged(() => SysAdmin);
            }
        }

        /// <summary>
        /// Required and capped at 60 characters, like LastName the only other required text field.
        /// </summary>
        [Required]
        [StringLength(60, ErrorMessageResourceType = typeof(AppStrings), ErrorMessageResourceName = "UserNameErrorMessage")]
        [Display(Name = "UserName", ResourceType = typeof(AppStrings))]
        public string UserName
        {
            get { return userName; }
            set
            {
                userName = value;
                OnPropertyChanged(() => UserName);
            }
        }

        /// <summary>
        /// Has no attributes. Add mode alone adds explicit rules for it, and MapToEntity reads it
        /// only when it creates a new entity, storing a hash from AppHelper.GetPasswordHash rather
        /// than the text.
        /// </summary>
        public string Password
        {
            get { return password; }
            set
            {
                password = value;
                OnPropertyChanged(() => Password);
            }
        }

        public string ConfirmPassword
        {
            get { return confirmPassword; }
            set
            {
                confirmPassword = value;
                OnPropertyChanged(() => ConfirmPassword);
            }
        }

        [StringLength(50, ErrorMessageResourceType = typeof(AppStrings), ErrorMessageResourceName = "PhoneErrorMessage1")]
        [Display(Name = "Phone", ResourceType = typeof(AppStrings))]
        public string PhoneWork
        {
            get { return phoneWork; }
            set
            {
                phoneWork = value;
                OnPropertyChanged(() => PhoneWork);
            }
        }

        [StringLength(50, ErrorMessageResourceType = typeof(AppStrings), ErrorMessageResourceName = "PhoneErrorMessage1")]
        [Display(Name = "Phone", ResourceType = typeof(AppStrings))]
        public string PhoneMobile
        {
            get { return phoneMobile; }
            set
            {
                phoneMobile = value;
                OnPropertyChanged(() => PhoneMobile);
            }
        }

        [StringLength(50, ErrorMessageResourceType = typeof(AppStrings), ErrorMessageResourceName = "PhoneErrorMessage1")]
        [Display(Name = "Phone", ResourceType = typeof(AppStrings))]
        public string PhoneHome
        {
            get { return phoneHome; }
            set
            {
                phoneHome = value;
                OnPropertyChanged(() => PhoneHome);
            }
        }

        [StringLength(50, ErrorMessageResourceType = typeof(AppStrings), ErrorMessageResourceName = "PhoneErrorMessage1")]
        [Display(Name = "Phone", ResourceType = typeof(AppStrings))]
        public string PhoneOther
        {
            get { return phoneOther; }
            set
            {
                phoneOther = value;
                OnPropertyChanged(() => PhoneOther);
            }
        }

        [StringLength(50, ErrorMessageResourceType = typeof(AppStrings), ErrorMessageResourceName = "PhoneFaxErrorMessage1")]
        [Display(Name = "PhoneFax", ResourceType = typeof(AppStrings))]
        public string PhoneFax
        {
            get { return phoneFax; }
            set
            {
                phoneFax = value;
                OnPropertyChanged(() => PhoneFax);
            }
        }

        public IEnumerable<string> MessengerTypes
        {
            get { return messengerTypes; }
            set
            {
                messengerTypes = value;
                OnPropertyChanged(() => MessengerTypes);
            }
        }

        /// <summary>
        /// Falls back to the first messenger type on null or blank, like UserStatus. MapToEntity
        /// turns that first entry back into null when saving.
        /// </summary>
        public string MessengerType
        {
            get { return messengerType; }
            set
            {
                messengerType = value;
                if (string.IsNullOrWhiteSpace(messengerType))
                {
                    messengerType = MessengerTypes.FirstOrDefault();
                }
                OnPropertyChanged(() => MessengerType);
            }
        }

        [StringLength(25, ErrorMessageResourceType = typeof(AppStrings), ErrorMessageResourceName = "MessengerIdErrorMessage")]
        [Display(Name = "MessengerId", ResourceType = typeof(AppStrings))]
        public string MessengerId
        {
            get { return messengerId; }
            set
            {
                messengerId = value;
                OnPropertyChanged(() => MessengerId);
            }
        }

        [StringLength(150, ErrorMessageResourceType = typeof(AppStrings), ErrorMessageResourceName = "StreetErrorMessage")]
        [Display(Name = "Street", ResourceType = typeof(AppStrings))]
        public string AddressStreet
        {
            get { return addressStreet; }
            set
            {
                addressStreet = value;
                OnPropertyChanged(() => AddressStreet);
            }
        }

        [Display(Name = "City", ResourceType = typeof(AppStrings))]
        [StringLength(100, ErrorMessageResourceType = typeof(AppStrings), ErrorMessageResourceName = "CityErrorMessage")]
        public string AddressCity
        {
            get { return addressCity; }
            set
            {
                addressCity = value;
                OnPropertyChanged(() => AddressCity);
            }
        }

        [StringLength(100, ErrorMessageResourceType = typeof(AppStrings), ErrorMessageResourceName = "StateErrorMessage")]
        [Display(Name = "State", ResourceType = typeof(AppStrings))]
        public string AddressState
        {
            get { return addressState; }
            set
            {
                addressState = value;
                OnPropertyChanged(() => AddressState);
            }
        }

        /// <summary>
        /// Postal codes are capped at 9 characters, the shortest limit among the address fields.
        /// </summary>
        [Display(Name = "PostalCode", ResourceType = typeof(AppStrings))]
        [StringLength(9, ErrorMessageResourceType = typeof(AppStrings), ErrorMessageResourceName = "PostalCodeErrorMessage1")]
        public string AddressPostalCode
        {
            get { return addressPostalCode; }
            set
            {
                addressPostalCode = value;
                OnPropertyChanged(() => AddressPostalCode);
            }
        }

        [StringLength(25, ErrorMessageResourceType = typeof(AppStrings), ErrorMessageResourceName = "CountryErrorMessage1")]
        [Display(Name = "Country", ResourceType = typeof(AppStrings))]
        public string AddressCountry
        {
            get { return addressCountry; }
            set
            {
                addressCountry = value;
                OnPropertyChanged(() => AddressCountry);
            }
        }

        [StringLength(255, ErrorMessageResourceType = typeof(AppStrings), ErrorMessageResourceName = "EmailErrorMessage")]
        [Display(Name = "Email", ResourceType = typeof(AppStrings))]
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
        /// Clear sets this to true and Primary2 to false, so a new user's first address starts as
        /// the primary one.
        /// </summary>
        public bool Primary1
        {
            get { return primary1; }
            set
            {
                primary1 = value;
                OnPropertyChanged(() => Primary1);
            }
        }

        public bool OptedOut1
        {
            get { return optedOut1; }
            set
            {
                optedOut1 = value;
                OnPropertyChanged(() => OptedOut1);
            }
        }

        public bool Invalid1
        {
            get { return invalid1; }
            set
            {
                invalid1 = value;
                OnPropertyChanged(() => Invalid1);
            }
        }

        [Display(Name = "Email", ResourceType = typeof(AppStrings))]
        [StringLength(255, ErrorMessageResourceType = typeof(AppStrings), ErrorMessageResourceName = "EmailErrorMessage")]
        public string EmailAddress2
        {
            get { return emailAddress2; }
            set
            {
                emailAddress2 = value;
                OnPropertyChanged(() => EmailAddress2);
            }
        }

        public bool Primary2
        {
            get { return primary2; }
            set
            {
                primary2 = value;
                OnPropertyChanged(() => Primary2);
            }
        }

        public bool OptedOut2
        {
            get { return optedOut2; }
            set
            {
                optedOut2 = value;
                OnPropertyChanged(() => OptedOut2);
            }
        }

        public bool Invalid2
        {
            get { return invalid2; }
            set
            {
                invalid2 = value;
                OnPropertyChanged(() => Invalid2);
            }
        }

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
        /// never writes it back, and Clear does not reset it.
        /// </summary>
        public string DateEntered
        {
            get { return dateEntered; }
            set
            {
                dateEntered = value;
                OnPropertyChanged(() => DateEntered);
            }
        }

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

        #region Clear

        /// <summary>
        /// Resets every editable field. UserStatus and MessengerType end up on their first list
        /// entries through their setters rather than staying empty. DateEntered, DateModified and
        /// UserID are left untouched.
        /// </summary>
        private void Clear()
        {
            UserStatus = string.Empty;
            FirstName = string.Empty;
            LastName = string.Empty;
            Title = string.Empty;
            Department = string.Empty;
            ReportsTo = string.Empty;
            SysAdmin = false;

            UserName = string.Empty;
            Password = string.Empty;
            ConfirmPassword = string.Empty;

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

        #region Actions

        /// <summary>
        /// Closes the view with false, so nothing is saved, whatever the fields hold.
        /// </summary>
        private void ClickCancel()
        {
            CloseView("UsersView", false);
        }

        /// <summary>
        /// Sends the caller name and the current UserID to the change password view. The button is
        /// hidden in Add and View modes.
        /// </summary>
        private void ClickChangePassword()
        {
            ClearParameters();
            AddParameter(AppStrings.caller, "UserView");
            AddParameter(AppStrings.id, UserID);

            Redirect("ChangePasswordView");
        }

        /// <summary>
        /// The order matters. Validation runs first, a save runs only when something changed, and
        /// the view closes only when the save reported no error. An unchanged form closes without
        /// saving.
        /// </summary>
        private void ClickOK()
        {
            ValidateAll();
            if (!HasErrors)
            {
                if (IsDirty)
                {
                    Update();
                }
                // only close the view if there are no operation errors
                if (!HasOpError)
                {
                    CloseView("UsersView", true);
                }
            }
        }

        /// <summary>
        /// Opens the user picker with this view as caller. When navigation comes back here with a
        /// messageInfoType, NavigatedTo routes it to GetMessage, which fills ReportsTo without
        /// reloading the form.
        /// </summary>
        private void ClickSelectReportsTo()
        {
            ClearParameters();
            AddParameter(AppStrings.caller, "UserView");
            Redirect("SelectUserView");
        }

        /// <summary>
        /// Blanks the manager link only. MapToEntity saves the empty string on the next OK.
        /// </summary>
        private void ClickClearReportsTo()
        {
            ReportsTo = string.Empty;
        }

        #endregion

        #region Database Operations

        /// <summary>
        /// Sets the caption, clears HasOpError left from an earlier save, and shows or hides parts
        /// of the form for the mode. For Add and the default mode it also rebuilds validation and
        /// resets webItem and the fields.
        /// </summary>
        private void SetupForm()
        {
            Caption = string.Format(AppStrings.UserCaptionFormat, formMode);
            HasOpError = false;

            switch (formMode)
            {
                case "Add":
                    PswVisibility = Visibility.Visible;
                    ConfirmPswVisibility = Visibility.Visible;
                    GridVisibility5 = GridVisibility4 = GridVisibility3 = GridVisibility2 = GridVisibility1 = true;
                    HistoryVisibility = Visibility.Collapsed;
                    ChangePasswordButtonVisibility = Visibility.Collapsed;
                    OKButtonVisibility = Visibility.Visible;
                    CancelButtonContent = AppStrings.CancelButton;

                    // Old rules are removed and the fields reset before the attribute rules and
                    // the explicit rules are added for the new record.
                    ClearValidations();
                    Clear();
                    AddAllAttributeValidators();
                    // Null addresses are passed to Globals.IsEmailInvalid as "". The same two
                    // email rules are added in the default branch.
                    AddValidationFor(() => EmailAddress1)
                        .When(x => Globals.IsEmailInvalid(x.EmailAddress1 ?? string.Empty))
                        .Show(AppStrings.EmailInvalid);
                    AddValidationFor(() => EmailAddress2)
                        .When(x => Globals.IsEmailInvalid(x.EmailAddress2 ?? string.Empty))
                        .Show(AppStrings.EmailInvalid);
                    // Password rules exist only in Add mode, because an existing user changes the
                    // password through the change password view.
                    AddValidationFor(() => Password)
                        .When(x => string.IsNullOrWhiteSpace(x.Password))
                        .Show(AppStrings.RequiredMessage);
                    AddValidationFor(() => ConfirmPassword)
                        .When(x => string.IsNullOrWhiteSpace(x.ConfirmPassword))
                        .Show(AppStrings.RequiredMessage);
                    // ConfirmPassword gets two rules. A blank value fails the first, and a value
                    // that differs from Password fails the second. For example, Password "abc"
                    // with ConfirmPassword "abd" shows PasswordErrorMessage.
                    AddValidationFor(() => ConfirmPassword)
                        .When(x => x.Password != x.ConfirmPassword)
                        .Show(AppStrings.PasswordErrorMessage);
                    // A null webItem makes MapToEntity build a new entity with a fresh Id and the
                    // password hash on save.
                    webItem = null;
                    break;
                // View mode keeps the current validators, clears the fields of an earlier record
                // (GetEmail fills only the addresses the record has), hides OK and shows history.
                case "View":
                    PswVisibility = Visibility.Collapsed;
                    ConfirmPswVisibility = Visibility.Collapsed;
                    GridVisibility1 = GridVisibility2 = GridVisibility3 = GridVisibility4 = GridVisibility5 = false;
                    HistoryVisibility = Visibility.Visible;
                    ChangePasswordButtonVisibility = Visibility.Collapsed;
                    OKButtonVisibility = Visibility.Collapsed;
                    CancelButtonContent = AppStrings.CancelButtonContent;
                    Clear();
                    break;
                // Covers "Edit" and any other mode value. It shows all grids and the change
                // password button, adds only the attribute and email rules, and clears the fields
                // so LoadItem can fill them.
                default:
                    PswVisibility = Visibility.Collapsed;
                    ConfirmPswVisibility = Visibility.Collapsed;
                    GridVisibility1 = GridVisibility2 = GridVisibility3 = GridVisibility4 = GridVisibility5 = true;
                    HistoryVisibility = Visibility.Collapsed;
                    ChangePasswordButtonVisibility = Visibility.Visible;
                    OKButtonVisibility = Visibility.Visible;
                    CancelButtonContent = AppStrings.CancelButton;

                    ClearValidations();
                    AddAllAttributeValidators();
                    AddValidationFor(() => EmailAddress1)
                        .When(x => Globals.IsEmailInvalid(x.EmailAddress1 ?? string.Empty))
                        .Show(AppStrings.EmailInvalid);
                    AddValidationFor(() => EmailAddress2)
                        .When(x => Globals.IsEmailInvalid(x.EmailAddress2 ?? string.Empty))
                        .Show(AppStrings.EmailInvalid);
                    webItem = null;
                    Clear();
                    break;
            }
        }

        /// <summary>
        /// SetupForm runs first so fields and rules from the previous record are gone before the
        /// query. A blank UserID or a null query ends the load after that reset.
        /// </summary>
        private void LoadItem()
        {
            SetupForm();

            DataContext = new CrmDomainContext();
            if (string.IsNullOrWhiteSpace(UserID))
            {
                return;
            }

            IQueryable<UserItem> query = DataContext.GetUserItem(UserID);
            if (query == null)
            {
                return;
            }

            // FirstOrDefault gives null when no user matches. GetItem then returns at once and the
            // cleared fields stay.
            webItem = query.FirstOrDefault();
            GetItem();
            // Reset after the copy so ClickOK's IsDirty check starts clean once loading is done.
            IsDirty = false;
        }

        /// <summary>
        /// Copies webItem into the bound properties. Null strings for status and messenger type
        /// become first list entries through their setters.
        /// </summary>
        private void GetItem()
        {
            if (webItem == null)
            {
                return;
            }

            UserStatus = webItem.UserStatus;
            FirstName = webItem.FirstName;
            LastName = webItem.LastName;
            Title = webItem.Title;
            Department = webItem.Department;
            ReportsTo = webItem.ReportsTo;
            // A null IsAdmin is shown as false. Saving then writes false, not null, back.
            SysAdmin = webItem.IsAdmin.HasValue ? webItem.IsAdmin.Value : false;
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

            DateEntered = AppHelper.GetFormatDate(webItem.DateEntered, webItem.CreatedByUser);
            DateModified = AppHelper.GetFormatDate(webItem.DateModified, webItem.ModifiedByUser);

            // Runs only after the null check above, because GetEmail reads
            // webItem.EmailAddressBeans directly.
            GetEmail();
            
            // Every mode except "Delete" registers the record as open for editing. isTracker lets
            // OnViewClosing send the matching false update.
            if (formMode != "Delete")
            {
                isTracker = true;
                TrackerHelper.UpdateTracker(AppStrings.Users, webItem.Id, GetItemSummary(), AppStrings.editview, true);
            }
        }

        /// <summary>
        /// Only the first two beans are read, and from each only its first address. The first bean
        /// fills the "1" fields and the second the "2" fields, and any beans past two are ignored.
        /// </summary>
        private void GetEmail()
        {
            if (webItem.EmailAddressBeans.Count() == 0)
            {
                return;
            }

            EmailAddressBeanItem eBean;
            EmailAddressItem eAddress;

            if (webItem.EmailAddressBeans.Count() > 0)
            {
                eBean = webItem.EmailAddressBeans.ElementAt(0);
                if (eBean.EmailAddresses.Count() > 0)
                {
                    eAddress = eBean.EmailAddresses.ElementAt(0);
                    EmailAddress1 = eAddress.EmailAddress;
                    Primary1 = eBean.Primary;
                    OptedOut1 = eAddress.OptedOut;
                    Invalid1 = eAddress.Invalid;
                }
            }

            if (webItem.EmailAddressBeans.Count() > 1)
            {
                eBean = webItem.EmailAddressBeans.ElementAt(1);
                if (eBean.EmailAddresses.Count() > 0)
                {
                    eAddress = eBean.EmailAddresses.ElementAt(0);
                    EmailAddress2 = eAddress.EmailAddress;
                    Primary2 = eBean.Primary;
                    OptedOut2 = eAddress.OptedOut;
                    Invalid2 = eAddress.Invalid;
                }
            }
        }

        /// <summary>
        /// Fills both lists before the selections. The chained assignment hands "" to each setter,
        /// so both end up on the first list entry.
        /// </summary>
        private void PopulateCombos()
        {
            UserStatuses = Globals.UserStatuses;
            MessengerTypes = Globals.MessengerTypes;

            UserStatus = MessengerType = string.Empty;
        }

        /// <summary>
        /// Needs the DataContext created by LoadItem. One user id and one UTC time are used for
        /// both the creation stamp and the modification stamp, so a new record gets equal
        /// DateEntered and DateModified.
        /// </summary>
        private void Update()
        {
            if (this.DataContext == null)
            {
                return;
            }

            string userId = AppHelper.CurrentUser.UserId;
            DateTime dtUTC = DateTime.UtcNow;

            MapToEntity(userId, dtUTC);

            // webItem is non-null here because MapToEntity creates it when missing. The tracker
            // save is queued on the same context before Submit.
            TrackerHelper.SetTracker(DataContext, AppStrings.Users, webItem.Id, GetItemSummary(), AppStrings.save);
            Submit();
        }

        /// <summary>
        /// A null webItem means a new user, so the Id, password hash, creator and entry date are
        /// set only then. The modifier and modification date are refreshed on every save.
        /// </summary>
        private void MapToEntity(string userId, DateTime dtUTC)
        {
            if (webItem == null)
            {
                webItem = new UserItem();
                webItem.Id = Guid.NewGuid().ToString();
                webItem.UserHash = AppHelper.GetPasswordHash(Password);
                webItem.CreatedBy = userId;
                webItem.DateEntered = dtUTC;
            }
            webItem.ModifiedUserId = userId;
            webItem.DateModified = dtUTC;

            webItem.UserStatus = UserStatus;
            webItem.FirstName = FirstName;
            webItem.LastName = LastName;
            webItem.Title = Title;
            webItem.Department = Department;
            webItem.ReportsTo = ReportsTo;
            webItem.IsAdmin = SysAdmin;
            webItem.UserName = UserName;
            webItem.PhoneWork = PhoneWork;
            webItem.PhoneOther = PhoneOther;
            webItem.PhoneMobile = PhoneMobile;
            webItem.PhoneHome = PhoneHome;
            webItem.PhoneFax = PhoneFax;
            // The first messenger type is stored as null, with case ignored in the compare. For
            // example, choosing the first entry, or leaving the default the setter picked, saves
            // no messenger type.
            webItem.MessengerType = (MessengerType.Equals(MessengerTypes.FirstOrDefault(), StringComparison.OrdinalIgnoreCase)) ? null : MessengerType;
            webItem.MessengerId = MessengerId;
            webItem.AddressStreet = AddressStreet;
            webItem.AddressCity = AddressCity;
            webItem.AddressState = AddressState;
            webItem.AddressPostalCode = AddressPostalCode;
            webItem.AddressCountry = AddressCountry;
            webItem.Description = Description;

            MapToEmailAddress();
        }

        /// <summary>
        /// First blanks the first address of every existing bean, then writes the non-blank form
        /// addresses in order from index 0. For example, with EmailAddress1 blank and EmailAddress2
        /// set, bean 0 gets the second address and bean 1 keeps an empty address.
        /// </summary>
        private void MapToEmailAddress()
        {
            EmailAddressBeanItem eBean;
            EmailAddressItem eAddress;

            int count = webItem.EmailAddressBeans.Count();
            for (int i = 0; i < count; i++)
            {
                eBean = webItem.EmailAddressBeans.ElementAt(i);
                if (eBean.EmailAddresses.Count() > 0)
                {
                    eAddress = eBean.EmailAddresses.ElementAt(0);
                    eAddress.EmailAddress = string.Empty;
                }
            }

            // index moves on only when the first address was written, which closes the gap when
            // the first field is blank.
            int index = 0;
            if (!string.IsNullOrWhiteSpace(EmailAddress1))
            {
                AddUpdateEmailAddress(index, EmailAddress1, Primary1, OptedOut1, Invalid1);
                index++;
            }

            if (!string.IsNullOrWhiteSpace(EmailAddress2))
            {
                AddUpdateEmailAddress(index, EmailAddress2, Primary2, OptedOut2, Invalid2);
            }
        }

        /// <summary>
        /// Updates the bean at index if it exists, and otherwise appends a new bean holding one new
        /// address. New items are added only when the collections are List instances, and for other
        /// collection types nothing is added.
        /// </summary>
        private void AddUpdateEmailAddress(int index, string emailAddress, bool primary, bool optedOut, bool invalid)
        {
            EmailAddressBeanItem eBean;
            EmailAddressItem eAddress;

            // bean exists, update items!
            if (webItem.EmailAddressBeans.Count() > index)
            {
                eBean = webItem.EmailAddressBeans.ElementAt(index);
                eBean.Primary = primary;
                if (eBean.EmailAddresses.Count() > 0)
                {
                    eAddress = eBean.EmailAddresses.ElementAt(0);
                    eAddress.EmailAddress = emailAddress;
                    eAddress.OptedOut = optedOut;
                    eAddress.Invalid = invalid;
                }
                else if (eBean.EmailAddresses is List<EmailAddressItem>)
                {
                    // the bean has no email address yet, so create one and attach it to the bean's email addresses
                    eAddress = new EmailAddressItem();
                    eAddress.Id = Guid.NewGuid().ToString();
                    // Links the bean to the address just created, which is added to the bean's
                    // list below.
                    eBean.EmailAddressId = eAddress.Id;
                    eAddress.EmailAddress = emailAddress;
                    eAddress.OptedOut = optedOut;
                    eAddress.Invalid = invalid;
                    (eBean.EmailAddresses as List<EmailAddressItem>).Add(eAddress);
                }
            }
            // need to add new ones!
            else if (webItem.EmailAddressBeans is List<EmailAddressBeanItem>)
            {
                eAddress = new EmailAddressItem();
                eAddress.Id = Guid.NewGuid().ToString();
                eAddress.EmailAddress = emailAddress;
                eAddress.OptedOut = optedOut;
                eAddress.Invalid = invalid;

                eBean = new EmailAddressBeanItem();
                // The new bean's Id, owner and address link are set only when its EmailAddresses
                // is a List.
                if (eBean.EmailAddresses is List<EmailAddressItem>)
                {
                    eBean.Id = Guid.NewGuid().ToString();
                    // Ties the new bean to this user through the user's Id, which MapToEntity has
                    // already set.
                    eBean.BeanId = webItem.Id;
                    eBean.EmailAddressId = eAddress.Id;
                    eBean.Primary = primary;
                    (eBean.EmailAddresses as List<EmailAddressItem>).Add(eAddress);
                }

                (webItem.EmailAddressBeans as List<EmailAddressBeanItem>).Add(eBean);
            }
        }

        /// <summary>
        /// Inserts in Add mode and updates in Edit mode. Any other mode, View included, returns
        /// without calling SubmitChanges, so HasOpError keeps the false SetupForm gave it.
        /// </summary>
        internal void Submit()
        {
            if (this.DataContext == null || webItem == null)
            {
                return;
            }

            switch (formMode)
            {
                case "Add":
                    this.DataContext.InsertUserItem(webItem);
                    break;
                case "Edit":
                    this.DataContext.UpdateUserItem(webItem);
                    break;
                default:
                    return;
            }

            // SubmitChanges saves and runs this callback before it returns, so HasOpError is set
            // when ClickOK reads it; errors are passed to Globals.SendErrorMessage.
            DataContext.SubmitChanges(submitOp =>
            {
                HasOpError = submitOp.HasError;
                if (HasOpError)
                {
                    Globals.SendErrorMessage(submitOp.Error);
                }
            });
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Handles results sent back by a picker view. Blank messages are ignored, and only a
        /// message type equal to AppStrings.User is used, as the new ReportsTo value.
        /// </summary>
        private void GetMessage(string messageInfoType, string message)
        {
            if (string.IsNullOrWhiteSpace(message))
            {
                return;
            }

            if (messageInfoType == AppStrings.User)
            {
                ReportsTo = message;
            }
        }

        /// <summary>
        /// Reads webItem, not the form, so it shows the last loaded or mapped names. For example,
        /// FirstName null and LastName "B" give " B", which is trimmed to "B". The caller must make
        /// sure webItem is not null.
        /// </summary>
        private string GetItemSummary()
        {
            return ((webItem.FirstName ?? string.Empty) + " " + webItem.LastName).Trim();
        }

        /// <summary>
        /// Sends the closing tracker update with false only if GetItem registered one. Clearing
        /// isTracker stops a second close from repeating it.
        /// </summary>
        protected override void OnViewClosing()
        {
            if (isTracker)
            {
                TrackerHelper.UpdateTracker(AppStrings.Users, webItem.Id, GetItemSummary(), AppStrings.editview, false);
                isTracker = false;
            }
        }

        #endregion

        #region INavigationAware

        /// <summary>
        /// With no messageInfoType this is a fresh open, so mode and id are read and the record is
        /// loaded. With one, it is a return from a picker, and only GetMessage runs, so edits in
        /// progress stay.
        /// </summary>
        protected override void NavigatedTo(NavigationContext navigationContext)
        {
            string messageInfoType = navigationContext.Parameters[AppStrings.messageInfoType];
            if (string.IsNullOrWhiteSpace(messageInfoType))
            {
                formMode = navigationContext.Parameters[AppStrings.mode];
                UserID = navigationContext.Parameters[AppStrings.id];
                LoadItem();
            }
            else
            {
                string message = navigationContext.Parameters[AppStrings.msg];
                GetMessage(messageInfoType, message);
            }
        }

        #endregion
    }
}
