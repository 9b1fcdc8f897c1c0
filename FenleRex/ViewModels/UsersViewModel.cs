/*
 * Drives a user search screen with two filter forms: a basic set of fields (the "1" properties)
 * and a fuller set (the "2" properties plus address, contact and admin fields). SelectedIndex
 * picks which set is written into the XML criteria string. That string is stored in the single
 * query parameter of a paged server collection and then loaded. The selected row and the current
 * user's admin flag decide which of the Add, Edit and View commands are enabled. Each of those
 * three commands redirects to the same user view, passing an id and a mode.
 */
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Windows.Data;
using System.Windows.Input;

using FenleRex.Context;
using FenleRex.Base;
using FenleRex.Helpers;
using FenleRex.Properties;
using FenleRex.Web.Models;

using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Regions;

using System.Xml.Linq;
using Blacklight.Controls;

namespace FenleRex.ViewModels
{
    public class UsersViewModel : ViewModelBase<UsersViewModel>
    {
        #region Constructors
        /// <summary>
        /// Builds the commands. Outside design mode it also builds the paged query; the status
        /// lists are filled in either case.
        /// </summary>
        public UsersViewModel()
        {
            SearchCommand = new DelegateCommand(ClickSearch);
            ClearCommand = new DelegateCommand(ClickClear);
            AddCommand = new DelegateCommand(ClickAdd, CanClickAdd);
            EditCommand = new DelegateCommand(ClickEdit, CanClickEdit);
            ViewCommand = new DelegateCommand(ClickView, CanClickView);
            if (!AppHelper.IsInDesignMode)
            {
                // The admin flag is read once here, so a later change to the current user does not
                // reach CanClickAdd or CanClickEdit.
                isAdmin = AppHelper.CurrentUser.IsAdmin;

                data = new PagedCollectionView() { DomainContext = new CrmDomainContext() };
                data.CollectionChanged += (s, e) => { OnPropertyChanged(@"Data"); };
                data.QueryName = @"GetUserInfo";

                // This Parameter stays in QueryParameters. ClickSearch replaces its Value, so each
                // later Load uses the latest criteria. Before any search it is an empty string.
                param = new Parameter() { ParameterName = "searchCriteria", Value = "" };
                data.QueryParameters.Add(param);
                data.PageSize = 10;
                data.LoadedData += (s, e) => { TrackerHelper.UpdateTracker(AppStrings.Users, AppStrings.index); };
            }
            PopulateCombos();
            base.AddAllAttributeValidators();
        }

        #endregion

        #region Properties

        public ICommand SearchCommand { get; private set; }
        public ICommand ClearCommand { get; private set; }
        public ICommand AddCommand { get; private set; }
        public ICommand EditCommand { get; private set; }
        public ICommand ViewCommand { get; private set; }

        /// <summary>
        /// 0 selects the basic filter fields in ClickSearch; any other value selects the full set.
        /// Setting it raises no change notification.
        /// </summary>
        public int SelectedIndex { get; set; }

        public IEnumerable Data { get { return data; } }

        private UserInfo selectedRow;
        /// <summary>
        /// Setting the row re-evaluates all three row-dependent commands, so Edit and View become
        /// enabled or disabled as the selection changes.
        /// </summary>
        public UserInfo SelectedRow
        {
            get { return selectedRow; }
            set
            {
                selectedRow = value;
                OnPropertyChanged(() => SelectedRow);

                ((DelegateCommand)AddCommand).RaiseCanExecuteChanged();
                ((DelegateCommand)EditCommand).RaiseCanExecuteChanged();
                ((DelegateCommand)ViewCommand).RaiseCanExecuteChanged();
            }
        }

        /// <summary>
        /// The "1" fields feed the basic search and the "2" fields feed the full search. Both forms
        /// share the same length limits and display names.
        /// </summary>
        private string firstName1;

        [StringLength(30, ErrorMessageResourceName = @"FirstNameErrorMessage", ErrorMessageResourceType = typeof(AppStrings))]
        [Display(Name = @"FirstName", ResourceType = typeof(AppStrings))]
        public string FirstName1
        {
            get { return firstName1 ?? string.Empty; }
            set
            {
                firstName1 = value;
                OnPropertyChanged(() => FirstName1);
            }
        }

        private string lastName1;

        [Display(Name = @"LastName", ResourceType = typeof(AppStrings))]
        [StringLength(30, ErrorMessageResourceName = @"LastNameErrorMessage", ErrorMessageResourceType = typeof(AppStrings))]
        public string LastName1
        {
            get { return lastName1 ?? string.Empty; }
            set
            {
                lastName1 = value;
                OnPropertyChanged(() => LastName1);
            }
        }

        private string department1;

        [StringLength(50, ErrorMessageResourceName = @"DepartmentErrorMessage2", ErrorMessageResourceType = typeof(AppStrings))]
        [Display(Name = @"Department", ResourceType = typeof(AppStrings))]
        public string Department1
        {
            get { return department1 ?? string.Empty; }
            set
            {
                department1 = value;
                OnPropertyChanged(() => Department1);
            }
        }

        private IEnumerable<string> userStatuses;

        public IEnumerable<string> UserStatuses
        {
            get { return userStatuses; }
            set
            {
                userStatuses = value;
                OnPropertyChanged(() => UserStatuses);
            }
        }

        private string userStatus1;

        /// <summary>
        /// A blank value becomes the first status entry, which PopulateCombos makes "---None---".
        /// After construction this property therefore never stays null.
        /// </summary>
        public string UserStatus1
        {
            get { return userStatus1; }
            set
            {
                userStatus1 = value;
                if (string.IsNullOrWhiteSpace(userStatus1))
                    userStatus1 = UserStatuses.FirstOrDefault();
                OnPropertyChanged(() => UserStatus1);
            }
        }

        private string firstName2;

        [Display(Name = @"FirstName", ResourceType = typeof(AppStrings))]
        [StringLength(30, ErrorMessageResourceName = @"FirstNameErrorMessage", ErrorMessageResourceType = typeof(AppStrings))]
        public string FirstName2
        {
            get { return firstName2 ?? string.Empty; }
            set
            {
                firstName2 = value;
                OnPropertyChanged(() => FirstName2);
            }
        }

        private string lastName2;

        [Display(Name = @"LastName", ResourceType = typeof(AppStrings))]
        [StringLength(30, ErrorMessageResourceName = @"LastNameErrorMessage", ErrorMessageResourceType = typeof(AppStrings))]
        public string LastName2
        {
            get { return lastName2 ?? string.Empty; }
            set
            {
                lastName2 = value;
                OnPropertyChanged(() => LastName2);
            }
        }

        private string title;

        [Display(Name = @"Title", ResourceType = typeof(AppStrings))]
        [StringLength(50, ErrorMessageResourceName = @"TitleErrorMessage1", ErrorMessageResourceType = typeof(AppStrings))]
        public string Title
        {
            get { return title ?? string.Empty; }
            set
            {
                title = value;
                OnPropertyChanged(() => Title);
            }
        }

        private string department2;

        [Display(Name = @"Department", ResourceType = typeof(AppStrings))]
        [StringLength(50, ErrorMessageResourceName = @"DepartmentErrorMessage2", ErrorMessageResourceType = typeof(AppStrings))]
        public string Department2
        {
            get { return department2 ?? string.Empty; }
            set
            {
                department2 = value;
                OnPropertyChanged(() => Department2);
            }
        }

        private string userName;

        [Display(Name = @"UserName", ResourceType = typeof(AppStrings))]
        [StringLength(60, ErrorMessageResourceName = @"UserNameErrorMessage", ErrorMessageResourceType = typeof(AppStrings))]
        public string UserName
        {
            get { return userName ?? string.Empty; }
            set
            {
                userName = value;
                OnPropertyChanged(() => UserName);
            }
        }

        private string userStatus2;

        /// <summary>
        /// Follows the same fallback as UserStatus1 but belongs to the full search form.
        /// </summary>
        public string UserStatus2
        {
            get { return userStatus2; }
            set
            {
                userStatus2 = value;
                if (string.IsNullOrWhiteSpace(userStatus2))
                    userStatus2 = UserStatuses.FirstOrDefault();
                OnPropertyChanged(() => UserStatus2);
            }
        }

        private string address;

        [Display(Name = @"Address", ResourceType = typeof(AppStrings))]
        [StringLength(150, ErrorMessageResourceName = @"AddressErrorMessage", ErrorMessageResourceType = typeof(AppStrings))]
        public string Address
        {
            get { return address ?? string.Empty; }
            set
            {
                address = value;
                OnPropertyChanged(() => Address);
            }
        }

        private string city;

        [StringLength(100, ErrorMessageResourceName = @"CityErrorMessage", ErrorMessageResourceType = typeof(AppStrings))]
        [Display(Name = @"City", ResourceType = typeof(AppStrings))]
        public string City
        {
            get { return city ?? string.Empty; }
            set
            {
                city = value;
                OnPropertyChanged(() => City);
            }
        }

        private string state;

        [Display(Name = @"State", ResourceType = typeof(AppStrings))]
        [StringLength(100, ErrorMessageResourceName = @"StateErrorMessage", ErrorMessageResourceType = typeof(AppStrings))]
        public string State
        {
            get { return state ?? string.Empty; }
            set
            {
                state = value;
                OnPropertyChanged(() => State);
            }
        }

        private string postalCode;

        [Display(Name = @"PostalCode", ResourceType = typeof(AppStrings))]
        [StringLength(9, ErrorMessageResourceName = @"PostalCodeErrorMessage1", ErrorMessageResourceType = typeof(AppStrings))]
        public string PostalCode
        {
            get { return postalCode ?? string.Empty; }
            set
            {
                postalCode = value;
                OnPropertyChanged(() => PostalCode);
            }
        }

        private string country;

        [StringLength(25, ErrorMessageResourceName = @"CountryErrorMessage1", ErrorMessageResourceType = typeof(AppStrings))]
        [Display(Name = @"Country", ResourceType = typeof(AppStrings))]
        public string Country
        {
            get { return country ?? string.Empty; }
            set
            {
                country = value;
                OnPropertyChanged(() => Country);
            }
        }

        private string anyPhone;

        [StringLength(50, ErrorMessageResourceName = @"AnyPhoneErrorMessage1", ErrorMessageResourceType = typeof(AppStrings))]
        [Display(Name = @"AnyPhone", ResourceType = typeof(AppStrings))]
        public string AnyPhone
        {
            get { return anyPhone ?? string.Empty; }
            set
            {
                anyPhone = value;
                OnPropertyChanged(() => AnyPhone);
            }
        }

        private string anyEmail;

        [Display(Name = @"AnyEmail", ResourceType = typeof(AppStrings))]
        [StringLength(255, ErrorMessageResourceName = @"AnyEmailErrorMessage", ErrorMessageResourceType = typeof(AppStrings))]
        public string AnyEmail
        {
            get { return anyEmail ?? string.Empty; }
            set
            {
                anyEmail = value;
                OnPropertyChanged(() => AnyEmail);
            }
        }

        private bool isAdminValue;

        /// <summary>
        /// Written into the full search as an IsAdmin attribute, which XAttribute renders as "true"
        /// or "false".
        /// </summary>
        public bool IsAdminValue
        {
            get { return isAdminValue; }
            set
            {
                isAdminValue = value;
                OnPropertyChanged(() => IsAdminValue);
            }
        }

        #endregion

        #region Methods
        /// <summary>
        /// A search stops when any attribute validator reports an error, leaving the previous
        /// criteria in place.
        /// </summary>
        void ClickSearch()
        {
            ValidateAll();
            if (HasErrors)
                return;

            // With SelectedIndex 0, FirstName1 "Ann" and UserStatus1 "---None---", the result is
            // Criteria/Data with SelectedIndex="0", FirstName="Ann", empty LastName and
            // Department, and Status="". Any other index emits the full attribute set, again with
            // "---None---" mapped to an empty Status.
            XDocument xDoc;
            if (SelectedIndex == 0)
                xDoc = new XDocument(
                    new XElement(@"Criteria",
                        new XElement(@"Data",
                            new XAttribute(@"SelectedIndex", SelectedIndex),
                            new XAttribute(@"FirstName", FirstName1),
                            new XAttribute(@"LastName", LastName1),
                            new XAttribute(@"Department", Department1),
                            new XAttribute(@"Status", UserStatus1 == @"---None---" ? "" : UserStatus1)))
                    );
            else
                xDoc = new XDocument(
                    new XElement(@"Criteria",
                        new XElement(@"Data",
                            new XAttribute(@"SelectedIndex", SelectedIndex),
                            new XAttribute(@"FirstName", FirstName2),
                            new XAttribute(@"LastName", LastName2),
                            new XAttribute(@"Title", Title),
                            new XAttribute(@"Department", Department2),
                            new XAttribute(@"UserName", UserName),
                            new XAttribute(@"Status", UserStatus2 == @"---None---" ? "" : UserStatus2),
                            new XAttribute(@"Address", Address),
                            new XAttribute(@"City", City),
                            new XAttribute(@"State", State),
                            new XAttribute(@"PostalCode", PostalCode),
                            new XAttribute(@"Country", Country),
                            new XAttribute(@"AnyPhone", AnyPhone),
                            new XAttribute(@"AnyEmail", AnyEmail),
                            new XAttribute(@"IsAdmin", IsAdminValue)))
                    );

            // Storing the XML in the shared parameter is what changes the server query; LoadData
            // then fetches it.
            param.Value = xDoc.ToString();
            LoadData();
        }

        /// <summary>
        /// Resets both forms and the admin filter but not SelectedIndex, so the form currently
        /// shown stays selected.
        /// </summary>
        void ClickClear()
        {
            FirstName1 = LastName1 = Department1 = string.Empty;
            FirstName2 = LastName2 = Department2 = string.Empty;
            Title = UserName = string.Empty;
            Address = City = State = PostalCode = Country = string.Empty;
            AnyPhone = AnyEmail = string.Empty;
            // The empty string passes through both status setters, so each status falls back to
            // "---None---".
            UserStatus1 = UserStatus2 = string.Empty;
            IsAdminValue = false;
        }

        /// <summary>
        /// Add passes an empty id, so the user view gets no existing user.
        /// </summary>
        void ClickAdd()
        {
            ExecuteCommand(string.Empty, @"Add");
        }

        /// <summary>
        /// Only admins may add; this does not depend on the selection.
        /// </summary>
        bool CanClickAdd()
        {
            return isAdmin;
        }

        /// <summary>
        /// Enabled only when a row is selected, which keeps selectedRow from being null here.
        /// </summary>
        void ClickEdit()
        {
            ExecuteCommand(selectedRow.Id, @"Edit");
        }

        /// <summary>
        /// Edit needs both a selected row and an admin user.
        /// </summary>
        bool CanClickEdit()
        {
            return (selectedRow != null) && isAdmin;
        }

        void ClickView()
        {
            ExecuteCommand(selectedRow.Id, @"View");
        }

        /// <summary>
        /// View needs only a selected row, so non-admins can still open a user read-only.
        /// </summary>
        bool CanClickView()
        {
            return selectedRow != null;
        }

        /// <summary>
        /// Clears the old navigation parameters, then passes the id and mode to the user view.
        /// </summary>
        void ExecuteCommand(string itemID, string mode)
        {
            ClearParameters();
            AddParameter(AppStrings.id, itemID);
            AddParameter(AppStrings.mode, mode);
            Redirect(@"UserView");
        }

        /// <summary>
        /// data is null in design mode, so the load is skipped there.
        /// </summary>
        public void LoadData()
        {
            if (data != null)
                data.Load();
        }

        /// <summary>
        /// "---None---" is placed ahead of the global statuses so it becomes the fallback value for
        /// both status setters and ClickSearch maps it to an empty filter.
        /// </summary>
        private void PopulateCombos()
        {
            var stats = new List<string> { @"---None---" };
            foreach (var item in Globals.UserStatuses)
                stats.Add(item);
            UserStatuses = stats;

            // UserStatuses must already be set here, because both setters read it when given a
            // blank value.
            UserStatus1 = UserStatus2 = string.Empty;
        }
        #endregion

        #region Overrides
        /// <summary>
        /// Unless reload is "0", returning to this view reruns the last search criteria.
        /// </summary>
        protected override void NavigatedTo(NavigationContext navigationContext)
        {
            if (navigationContext.Parameters[AppStrings.reload] == @"0")
                return;

            LoadData();
        }
        #endregion

        #region Fields
        Parameter param;
        /// <summary>
        /// Set only in the constructor and read by the Add and Edit checks.
        /// </summary>
        bool isAdmin;
        PagedCollectionView data;
        #endregion
    }
}
