/*
 * Backs an employee list screen that pages employee records from the `GetEmployeeInfo` domain
 * query, ten at a time. A search serializes the filter fields of one of two tabs into an XML
 * criteria document and stores it in the query's single parameter. The fields are validated first,
 * and the list is then reloaded. The Add, Edit and View commands redirect to `EmployeeView` with
 * an id and a mode. Their availability depends on the selected row and on the current user's id
 * and admin flag, which are refreshed only when the screen is navigated to.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Windows.Data;
using System.Windows.Input;
using System.Xml.Linq;
using FenleRex.Base;
using FenleRex.Context;
using FenleRex.Helpers;
using FenleRex.Properties;
using FenleRex.Web.Models;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Regions;

namespace FenleRex.ViewModels
{
    public class EmployeesViewModel : ViewModelBase<EmployeesViewModel>
    {
        #region Constructor

        /// <summary>
        /// Commands are created before the design-mode check, so they exist even in the designer.
        /// There, `data` and `param` stay null, and `LoadData` skips loading because of its null
        /// check on `data`.
        /// </summary>
        public EmployeesViewModel()
        {
            SearchCommand = new DelegateCommand(ClickSearch);
            ClearCommand = new DelegateCommand(ClickClear);
            // `CanClickAdd` reads `isAdmin`, which stays false until `NavigatedTo` runs. Add
            // therefore starts disabled and is re-queried there.
            AddCommand = new DelegateCommand(ClickAdd, CanClickAdd);
            EditCommand = new DelegateCommand(ClickEdit, CanClickEdit);
            ViewCommand = new DelegateCommand(ClickView, CanClickView);

            if (!AppHelper.IsInDesignMode)
            {
                data = new PagedCollectionView();
                data.DomainContext = new CrmDomainContext();
                // Re-raises `Data` whenever the paged collection changes, so bindings re-read the
                // same collection object after each load.
                data.CollectionChanged += (s, e) =>
                {
                    OnPropertyChanged("Data");
                };
                // The `Parameter` added below is the one kept in `param`. `ClickSearch` changes
                // its `Value` in place instead of adding another, and the empty initial value
                // makes the first load run with no criteria.
                data.QueryName = "GetEmployeeInfo";

                param = new Parameter
                {
                    ParameterName = "searchCriteria",
                    Value = ""
                };

                data.QueryParameters.Add(param);
                // Each load fetches one page of 10 rows.
                data.PageSize = 10;
                data.LoadedData += (s, e) =>
                {
                    // Runs after every completed load, including page changes, not only after a
                    // search.
                    TrackerHelper.UpdateTracker(
                        AppStrings.Employees,
                        AppStrings.index);
                };
            }

            // Populate the combos
            PopulateCombos();

            // Add the ViewModel to the list of validators to run when validation occurs.
            AddAllAttributeValidators();

        }

        #endregion

        /// <summary>
        /// Shared between the constructor, which registers it with the query, and `ClickSearch`,
        /// which rewrites its value. It keeps the last search's XML between loads.
        /// </summary>
        Parameter param;
        PagedCollectionView data;
        /// <summary>
        /// Set only in `NavigatedTo`. While `userId` is still null, the screen has had no full
        /// navigation, and `NavigatedTo` treats that as a list that was never loaded.
        /// </summary>
        string userId;
        bool isAdmin;

        #region Commands

        /// <summary>
        /// Gets the SearchCommand.
        /// </summary>
        public ICommand SearchCommand { get; private set; }

        /// <summary>
        /// Gets the ClearCommand.
        /// </summary>
        public ICommand ClearCommand { get; private set; }

        /// <summary>
        /// Gets the AddCommand.
        /// </summary>
        public ICommand AddCommand { get; private set; }

        /// <summary>
        /// Gets the EditCommand.
        /// </summary>
        public ICommand EditCommand { get; private set; }

        /// <summary>
        /// Gets the ViewCommand.
        /// </summary>
        public ICommand ViewCommand { get; private set; }

        #endregion

        /// <summary>
        /// Chooses which tab's fields go into the criteria: 0 uses the basic text tab, and any
        /// other value uses the details tab. It raises no change notification.
        /// </summary>
        public int SelectedIndex { get; set; }

        /// <summary>
        /// Exposes the paged view as a plain sequence for binding. In design mode it returns null.
        /// </summary>
        public System.Collections.IEnumerable Data
        {
            get
            {
                return data;
            }
        }

        EmployeeInfo selectedRow;
        public EmployeeInfo SelectedRow
        {
            get
            {
                return selectedRow;
            }
            set
            {
                // Edit and View depend on the row, so their availability is re-queried on every
                // selection change. Add is re-queried as well even though it only reads `isAdmin`.
                selectedRow = value;
                OnPropertyChanged(() => SelectedRow);
                ((DelegateCommand)AddCommand).RaiseCanExecuteChanged();
                ((DelegateCommand)EditCommand).RaiseCanExecuteChanged();
                ((DelegateCommand)ViewCommand).RaiseCanExecuteChanged();
            }
        }

        #region Search

        // Advance Search TEXT TAB
        string firstName1;
        /// <summary>
        /// `ValidateAll` in `ClickSearch` checks these attributes, and a value over 30 characters
        /// blocks the search with the resource message.
        /// </summary>
        [StringLength(30, ErrorMessageResourceName = "FirstNameErrorMessage", ErrorMessageResourceType = typeof(AppStrings))]
        [Display(Name = "FirstName", ResourceType = typeof(AppStrings))]
        public string FirstName1
        {
            get
            {
                // Null is read back as an empty string. `XAttribute` does not accept a null value,
                // so this lets `ClickSearch` always build its attributes.
                return firstName1 ?? string.Empty;
            }
            set
            {
                firstName1 = value;
                OnPropertyChanged(() => FirstName1);
            }
        }

        string lastName1;
        [StringLength(30, ErrorMessageResourceName = "LastNameErrorMessage", ErrorMessageResourceType = typeof(AppStrings))]
        [Display(Name = "LastName", ResourceType = typeof(AppStrings))]
        public string LastName1
        {
            get
            {
                return lastName1 ?? string.Empty;
            }
            set
            {
                lastName1 = value;
                OnPropertyChanged(() => LastName1);
            }
        }

        string department1;
        [StringLength(50, ErrorMessageResourceName = "DepartmentErrorMessage2", ErrorMessageResourceType = typeof(AppStrings))]
        [Display(Name = "Department", ResourceType = typeof(AppStrings))]
        public string Department1
        {
            get
            {
                return department1 ?? string.Empty;
            }
            set
            {
                department1 = value;
                OnPropertyChanged(() => Department1);
            }
        }

        /// <summary>
        /// Filled by `PopulateCombos` with the placeholder first, followed by the global statuses.
        /// Both status setters read it, so it must be set before either status is assigned.
        /// </summary>
        IEnumerable<string> employeeStatuses;
        public IEnumerable<string> EmployeeStatuses
        {
            get
            {
                return employeeStatuses;
            }
            set
            {
                employeeStatuses = value;
                OnPropertyChanged(() => EmployeeStatuses);
            }
        }

        string employeeStatus1;
        public string EmployeeStatus1
        {
            get
            {
                return employeeStatus1;
            }
            set
            {
                // A blank or whitespace value is replaced with the first list item, which is the
                // placeholder. For example, `ClickClear` assigns `string.Empty`, and the property
                // ends up holding `"---None---"`. If the list is empty, `FirstOrDefault` yields
                // null.
                employeeStatus1 = value;
                if (string.IsNullOrWhiteSpace(employeeStatus1))
                {
                    employeeStatus1 = EmployeeStatuses.FirstOrDefault();
                }
                OnPropertyChanged(() => EmployeeStatus1);
            }
        }

        // Advance Search DETAILS TAB

        string firstName2;
        /// <summary>
        /// Details-tab copy of the first name with the same 30-character limit. It is kept separate
        /// from `FirstName1`, so the two tabs hold independent values.
        /// </summary>
        [StringLength(30, ErrorMessageResourceName = "FirstNameErrorMessage", ErrorMessageResourceType = typeof(AppStrings))]
        [Display(Name = "FirstName", ResourceType = typeof(AppStrings))]
        public string FirstName2
        {
            get
            {
                return firstName2 ?? string.Empty;
            }
            set
            {
                firstName2 = value;
                OnPropertyChanged(() => FirstName2);
            }
        }

        string lastName2;
        [StringLength(30, ErrorMessageResourceName = "LastNameErrorMessage", ErrorMessageResourceType = typeof(AppStrings))]
        [Display(Name = "LastName", ResourceType = typeof(AppStrings))]
        public string LastName2
        {
            get
            {
                return lastName2 ?? string.Empty;
            }
            set
            {
                lastName2 = value;
                OnPropertyChanged(() => LastName2);
            }
        }

        string title;
        [Display(Name = "Title", ResourceType = typeof(AppStrings))]
        [StringLength(50, ErrorMessageResourceName = "TitleErrorMessage1", ErrorMessageResourceType = typeof(AppStrings))]
        public string Title
        {
            get
            {
                return title ?? string.Empty;
            }
            set
            {
                title = value;
                OnPropertyChanged(() => Title);
            }
        }

        string department2;
        [Display(Name = "Department", ResourceType = typeof(AppStrings))]
        [StringLength(50, ErrorMessageResourceName = "DepartmentErrorMessage2", ErrorMessageResourceType = typeof(AppStrings))]
        public string Department2
        {
            get
            {
                return department2 ?? string.Empty;
            }
            set
            {
                department2 = value;
                OnPropertyChanged(() => Department2);
            }
        }

        string userName;
        [Display(Name = "UserName", ResourceType = typeof(AppStrings))]
        [StringLength(60, ErrorMessageResourceName = "UserNameErrorMessage", ErrorMessageResourceType = typeof(AppStrings))]
        public string UserName
        {
            get
            {
                return userName ?? string.Empty;
            }
            set
            {
                userName = value;
                OnPropertyChanged(() => UserName);
            }
        }

        string employeeStatus2;
        public string EmployeeStatus2
        {
            get
            {
                return employeeStatus2;
            }
            set
            {
                // Same fallback as `EmployeeStatus1`: a blank value becomes the first entry of
                // `EmployeeStatuses`.
                employeeStatus2 = value;
                if (string.IsNullOrWhiteSpace(employeeStatus2))
                {
                    employeeStatus2 = EmployeeStatuses.FirstOrDefault();
                }
                OnPropertyChanged(() => EmployeeStatus2);
            }
        }

        string address;
        [Display(Name = "Address", ResourceType = typeof(AppStrings))]
        [StringLength(150, ErrorMessageResourceName = "AddressErrorMessage", ErrorMessageResourceType = typeof(AppStrings))]
        public string Address
        {
            get
            {
                return address ?? string.Empty;
            }
            set
            {
                address = value;
                OnPropertyChanged(() => Address);
            }
        }

        string city;
        [StringLength(100, ErrorMessageResourceName = "CityErrorMessage", ErrorMessageResourceType = typeof(AppStrings))]
        [Display(Name = "City", ResourceType = typeof(AppStrings))]
        public string City
        {
            get
            {
                return city ?? string.Empty;
            }
            set
            {
                city = value;
                OnPropertyChanged(() => City);
            }
        }

        string state;
        [StringLength(100, ErrorMessageResourceName = "StateErrorMessage", ErrorMessageResourceType = typeof(AppStrings))]
        [Display(Name = "State", ResourceType = typeof(AppStrings))]
        public string State
        {
            get
            {
                return state ?? string.Empty;
            }
            set
            {
                state = value;
                OnPropertyChanged(() => State);
            }
        }

        string postalCode;
        /// <summary>
        /// Limits the postal code filter to 9 characters.
        /// </summary>
        [Display(Name = "PostalCode", ResourceType = typeof(AppStrings))]
        [StringLength(9, ErrorMessageResourceName = "PostalCodeErrorMessage1", ErrorMessageResourceType = typeof(AppStrings))]
        public string PostalCode
        {
            get
            {
                return postalCode ?? string.Empty;
            }
            set
            {
                postalCode = value;
                OnPropertyChanged(() => PostalCode);
            }
        }

        string country;
        [Display(Name = "Country", ResourceType = typeof(AppStrings))]
        [StringLength(25, ErrorMessageResourceName = "CountryErrorMessage1", ErrorMessageResourceType = typeof(AppStrings))]
        public string Country
        {
            get
            {
                return country ?? string.Empty;
            }
            set
            {
                country = value;
                OnPropertyChanged(() => Country);
            }
        }

        string anyPhone;
        [Display(Name = "AnyPhone", ResourceType = typeof(AppStrings))]
        [StringLength(50, ErrorMessageResourceName = "AnyPhoneErrorMessage1", ErrorMessageResourceType = typeof(AppStrings))]
        public string AnyPhone
        {
            get
            {
                return anyPhone ?? string.Empty;
            }
            set
            {
                anyPhone = value;
                OnPropertyChanged(() => AnyPhone);
            }
        }

        string anyEmail;
        [StringLength(255, ErrorMessageResourceName = "AnyEmailErrorMessage", ErrorMessageResourceType = typeof(AppStrings))]
        [Display(Name = "AnyEmail", ResourceType = typeof(AppStrings))]
        public string AnyEmail
        {
            get
            {
                return anyEmail ?? string.Empty;
            }
            set
            {
                anyEmail = value;
                OnPropertyChanged(() => AnyEmail);
            }
        }

        #endregion

        /// <summary>
        /// If validation reports errors, the method returns before touching `param`. The previous
        /// criteria and the loaded page stay as they were.
        /// </summary>
        void ClickSearch()
        {
            ValidateAll();

            if (HasErrors)
            {
                return;
            }

            XDocument doc;

            // Advance seach basic
            if (SelectedIndex == 0)
            {
                // The basic tab yields, for a first name of Ann and nothing else, `<Criteria><Data
                // SelectedIndex="0" FirstName="Ann" LastName="" Department="" Status=""
                // /></Criteria>`. The `"---None---"` placeholder is sent as an empty `Status`.
                doc = new XDocument(
                    new XElement("Criteria",
                        new XElement("Data",
                            new XAttribute("SelectedIndex", SelectedIndex),
                            new XAttribute("FirstName", FirstName1),
                            new XAttribute("LastName", LastName1),
                            new XAttribute("Department", Department1),
                            new XAttribute("Status", EmployeeStatus1 == "---None---" ? "" : EmployeeStatus1)
                            )));
            }
            // Advanced Search Details
            else
            {
                // The details tab sends 14 attributes, with empty strings for unfilled fields.
                // `SelectedIndex` carries whatever non-zero value was set, so the receiver can
                // tell the two layouts apart.
                doc = new XDocument(
                    new XElement("Criteria",
                        new XElement("Data",
                            new XAttribute("SelectedIndex", SelectedIndex),
                            new XAttribute("FirstName", FirstName2),
                            new XAttribute("LastName", LastName2),
                            new XAttribute("Title", Title),
                            new XAttribute("Department", Department2),
                            new XAttribute("UserName", UserName),
                            new XAttribute("Status", EmployeeStatus2 == "---None---" ? "" : EmployeeStatus2),
                            new XAttribute("Address", Address),
                            new XAttribute("City", City),
                            new XAttribute("State", State),
                            new XAttribute("PostalCode", PostalCode),
                            new XAttribute("Country", Country),
                            new XAttribute("AnyPhone", AnyPhone),
                            new XAttribute("AnyEmail", AnyEmail)
                            )));
            }
            // Set the Xml filter criteria
            param.Value = doc.ToString();

            // The reload uses the updated parameter value and is skipped when `data` is null.
            LoadData();
        }

        /// <summary>
        /// Only the fields are reset. `param` keeps the last criteria and nothing is reloaded, so
        /// the list stays filtered until the next search.
        /// </summary>
        void ClickClear()
        {
            // A chained assignment passes `string.Empty` to each setter from right to left. Every
            // property raises its own change notification.
            FirstName1 = LastName1 = Department1 = string.Empty;

            FirstName2 = LastName2 = Department2 = string.Empty;
            Title = UserName = string.Empty;
            Address = City = State = PostalCode = Country = string.Empty;
            AnyPhone = AnyEmail = string.Empty;

            // Assigning empty strings triggers the status setters' fallback, so both statuses
            // return to the placeholder.
            EmployeeStatus1 = EmployeeStatus2 = string.Empty;
        }

        void ClickAdd()
        {
            // Add has no existing record, so an empty id is passed with the `"Add"` mode.
            ExecuteCommand(string.Empty, "Add");
        }

        bool CanClickAdd()
        {
            return isAdmin;
        }

        void ClickEdit()
        {
            // Runs only while `CanClickEdit` is true, which guarantees `selectedRow` is not null
            // here.
            ExecuteCommand(selectedRow.Id, "Edit");
        }

        bool CanClickEdit()
        {
            // Admins may edit any selected row, while other users may edit only the row whose `Id`
            // equals their own `userId`. For a non-admin with `userId` "u1", a row with `Id` "u1"
            // enables Edit and a row with "u2" disables it.
            return selectedRow != null && (isAdmin || selectedRow.Id == userId);
        }

        void ClickView()
        {
            ExecuteCommand(selectedRow.Id, "View");
        }

        /// <summary>
        /// Viewing needs only a selected row and does not depend on the user's role.
        /// </summary>
        bool CanClickView()
        {
            return selectedRow != null;
        }

        /// <summary>
        /// Clearing first keeps parameters from an earlier command out of the redirect.
        /// `EmployeeView` then receives exactly the id and mode of this call.
        /// </summary>
        void ExecuteCommand(string itemID, string mode)
        {
            this.ClearParameters();
            this.AddParameter(AppStrings.id, itemID);
            this.AddParameter(AppStrings.mode, mode);
            this.Redirect("EmployeeView");
        }

        /// <summary>
        /// Public so other code can refresh the list. The null check makes it a no-op in design
        /// mode, where no paged view exists.
        /// </summary>
        public void LoadData()
        {
            if (data != null)
            {
                data.Load();
            }
        }

        #region Methods

        /// <summary>
        /// The placeholder goes first because the status setters fall back to the first entry. The
        /// list must be assigned before the statuses are set.
        /// </summary>
        void PopulateCombos()
        {
            List<string> list = new List<string>();
            list.Add("---None---");

            foreach (var empStatus in Globals.EmployeeStatuses)
            {
                list.Add(empStatus);
            }

            EmployeeStatuses = list;

            // Select the first in the list
            EmployeeStatus1 = EmployeeStatus2 = string.Empty;
        }

        #endregion

        #region Events

        protected override void NavigatedTo(NavigationContext navigationContext)
        {
            // Any value other than `"0"` leads to a full refresh of the user data and the list.
            var reload = navigationContext.Parameters[AppStrings.reload];

            // A reload value of "0" keeps the current page and filter as they are. It also skips
            // refreshing userId and isAdmin, so they keep the values from the last full
            // navigation; a list never loaded yet (entered back from My Account) loads in full.
            if (reload == "0" && userId != null)
            {
                return;
            }

            // These values are only set here, so Add and Edit are re-checked once isAdmin and
            // userId are known.
            userId = AppHelper.CurrentUser.UserId;
            // Both values come from the current user at navigation time, so a change of signed-in
            // user is picked up on the next full navigation.
            isAdmin = AppHelper.CurrentUser.IsAdmin;
            ((DelegateCommand)AddCommand).RaiseCanExecuteChanged();
            ((DelegateCommand)EditCommand).RaiseCanExecuteChanged();

            // Reloads with whatever criteria `param` holds. That is empty on the first navigation,
            // and on later full navigations it is the XML of the last successful search.
            LoadData();
        }
        #endregion
    }
}
