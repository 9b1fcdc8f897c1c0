/*
 * Backs a lead search screen. Two sets of criteria fields, chosen by SelectedIndex, are validated
 * through data annotation attributes, serialized into an XML string and handed as the
 * searchCriteria parameter to a paged GetLeadInfo query whose results are exposed as Data.
 * Selecting a grid row enables commands that redirect to a lead detail view or to the change log
 * with navigation parameters, and the report command passes the same XML criteria to a report
 * viewer. Lists for the combos must be filled before any selection setter runs, because those
 * setters fall back to the list's first entry. NavigatedTo decides on each arrival whether to run
 * a user-filtered search or reload the last criteria.
 */
namespace FenleRex.ViewModels
{
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel.DataAnnotations;
    using System.Linq;
    using System.Linq.Expressions;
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

    public class LeadsViewModel : ViewModelBase<LeadsViewModel>
    {
        #region members

        /// <summary>
        /// The single query parameter registered on the paged view; search and navigation replace
        /// its Value with serialized criteria before loading, so the next query picks up the change
        /// without re-adding it.
        /// </summary>
        private System.Windows.Data.Parameter param;
        /// <summary>
        /// Stays null in design mode, which is why LoadData checks it before loading.
        /// </summary>
        private System.Windows.Data.PagedCollectionView data;
        /// <summary>
        /// Set only in NavigatedTo and read by CanClickReport; being a plain field, changing it
        /// does not refresh the Report button until RaiseCanExecuteChanged is called.
        /// </summary>
        private bool enableReport;
        private FenleRex.Web.Models.LeadInfo selectedRow;
        /// <summary>
        /// Fields ending in 1 feed the criteria when SelectedIndex is 0; those ending in 2,
        /// together with the address, phone, status and assignment fields, are used for any other
        /// index.
        /// </summary>
        private string firstName1;
        private string lastName1;
        private bool onlyMyItems;
        private IEnumerable<string> leadSources;
        private string leadSource1;

        private string firstName2;
        private string lastName2;
        private string accountName;
        private string anyAddress;
        private string city;
        private string state;
        private string country;
        private IEnumerable<string> doNotCalls;
        private string doNotCall;
        private string anyPhone;
        private string anyEmail;
        private string postalCode;
        private string leadSource2;
        private IEnumerable<string> statuses;
        private string status;
        private IEnumerable<SelectUserInfo> assignedTos;
        private string assignedTo;
        #endregion

        #region constructor

        /// <summary>
        /// Commands that act on a grid row share CanClick, so they are disabled until SelectedRow
        /// is set. Report uses its own predicate tied to enableReport.
        /// </summary>
        public LeadsViewModel()
            : base()
        {
            SearchCommand = new DelegateCommand(ClickSearch);
            ClearCommand = new DelegateCommand(ClickClear);

            AddCommand = new DelegateCommand(ClickAdd);
            EditCommand = new DelegateCommand(ClickEdit, CanClick);
            DeleteCommand = new DelegateCommand(ClickDelete, CanClick);
            ViewCommand = new DelegateCommand(ClickView, CanClick);
            LogCommand = new DelegateCommand(ClickLog, CanClick);
            ReportCommand = new DelegateCommand(ClickReport, CanClickReport);

            // The paged view and its domain context are only built at run time, so the designer
            // never creates a context or issues a query.
            if (!AppHelper.IsInDesignMode)
            {
                data = new System.Windows.Data.PagedCollectionView();
                data.DomainContext = new CrmDomainContext();
                // Re-raises Data whenever the paged collection changes, so a grid bound to Data
                // refreshes after each load or page change.
                data.CollectionChanged += delegate { base.OnPropertyChanged("Data"); };
                data.QueryName = "GetLeadInfo";

                // Starts with an empty criteria string; ClickSearch or NavigatedTo overwrite it
                // before a filtered load.
                param = new System.Windows.Data.Parameter() { ParameterName = "searchCriteria", Value = string.Empty };
                data.QueryParameters.Add(param);
                // Results are fetched ten rows per page.
                data.PageSize = 10;

                data.LoadedData += delegate
                {
                    TrackerHelper.UpdateTracker(AppStrings.Leads, AppStrings.index);
                };
            }

            // Must run before validators are attached and before any selection setter is used,
            // since LeadSource1, LeadSource2, Status and DoNotCall read their lists when assigned.
            this.PopulateCombos();
            this.AddAllAttributeValidators();
        }

        #endregion

        #region interface

        public ICommand SearchCommand { get; private set; }
        public ICommand ClearCommand { get; private set; }

        public ICommand AddCommand { get; private set; }
        public ICommand EditCommand { get; private set; }
        public ICommand DeleteCommand { get; private set; }
        public ICommand ViewCommand { get; private set; }
        public ICommand LogCommand { get; private set; }
        public ICommand ReportCommand { get; private set; }

        /// <summary>
        /// Plain property without change notification; 0 chooses the first criteria set in
        /// GetSearchCriteria and any other value chooses the second.
        /// </summary>
        public int SelectedIndex { get; set; }

        /// <summary>
        /// Gets the datastore containing data, for DataGrid UI binding
        /// </summary>
        public IEnumerable Data
        {
            get { return this.data; }
        }

        /// <summary>
        /// Gets or sets the selected row to be used by Add/Remove Button UI bindings
        /// </summary>
        public FenleRex.Web.Models.LeadInfo SelectedRow
        {
            get
            {
                return selectedRow;
            }
            set
            {
                // Each of the four raises below re-evaluates CanClick. ReportCommand is left out
                // because it does not depend on the selection.
                selectedRow = value;
                base.OnPropertyChanged(() => this.SelectedRow);

                // ensure the command buttons are updated relative to selection
                (EditCommand as DelegateCommand).RaiseCanExecuteChanged();
                (DeleteCommand as DelegateCommand).RaiseCanExecuteChanged();
                (ViewCommand as DelegateCommand).RaiseCanExecuteChanged();
                (LogCommand as DelegateCommand).RaiseCanExecuteChanged();
            }
        }

        [StringLength(100, ErrorMessageResourceName = "FirstNameErrorMessage1", ErrorMessageResourceType = typeof(AppStrings))]
        [Display(Name = "FirstName", ResourceType = typeof(AppStrings))]
        public string FirstName1
        {
            // Returning an empty string instead of null keeps the value usable as an XAttribute
            // value in GetSearchCriteria, since XAttribute rejects null content.
            get { return firstName1 ?? string.Empty; }
            set { firstName1 = value; OnPropertyChanged(() => this.FirstName1); }
        }

        [Display(Name = "LastName", ResourceType = typeof(AppStrings))]
        [StringLength(100, ErrorMessageResourceName = "LastNameErrorMessage1", ErrorMessageResourceType = typeof(AppStrings))]
        public string LastName1
        {
            get { return lastName1 ?? string.Empty; }
            set { lastName1 = value; OnPropertyChanged(() => this.LastName1); }
        }
        public bool OnlyMyItems
        {
            get { return onlyMyItems; }
            set { onlyMyItems = value; OnPropertyChanged(() => this.OnlyMyItems); }
        }
        public IEnumerable<string> LeadSources
        {
            get { return leadSources; }
            set { leadSources = value; OnPropertyChanged(() => this.LeadSources); }
        }
        public string LeadSource1
        {
            get { return leadSource1; }
            // A blank or whitespace value is replaced by the first lead source, so clearing the
            // field selects the list's first entry. If LeadSources is null the call throws, and if
            // the list is empty the field becomes null.
            set
            {
                leadSource1 = value;
                if (string.IsNullOrWhiteSpace(leadSource1))
                    leadSource1 = this.LeadSources.FirstOrDefault();
                OnPropertyChanged(() => this.LeadSource1);
            }
        }

        [StringLength(100, ErrorMessageResourceName = "FirstNameErrorMessage1", ErrorMessageResourceType = typeof(AppStrings))]
        [Display(Name = "FirstName", ResourceType = typeof(AppStrings))]
        public string FirstName2
        {
            get { return firstName2 ?? string.Empty; }
            set { firstName2 = value; OnPropertyChanged(() => this.FirstName2); }
        }

        [Display(Name = "LastName", ResourceType = typeof(AppStrings))]
        [StringLength(100, ErrorMessageResourceName = "LastNameErrorMessage1", ErrorMessageResourceType = typeof(AppStrings))]
        public string LastName2
        {
            get { return lastName2 ?? string.Empty; }
            set { lastName2 = value; OnPropertyChanged(() => this.LastName2); }
        }

        [StringLength(255, ErrorMessageResourceName = "AccountNameErrorMessage", ErrorMessageResourceType = typeof(AppStrings))]
        [Display(Name = "AccountName", ResourceType = typeof(AppStrings))]
        public string AccountName
        {
            get { return accountName ?? string.Empty; }
            set { accountName = value; OnPropertyChanged(() => this.AccountName); }
        }

        [Display(Name = "AnyAddress", ResourceType = typeof(AppStrings))]
        [StringLength(150, ErrorMessageResourceName = "AnyAddressErrorMessage", ErrorMessageResourceType = typeof(AppStrings))]
        public string AnyAddress
        {
            get { return anyAddress ?? string.Empty; }
            set { anyAddress = value; OnPropertyChanged(() => this.AnyAddress); }
        }

        [Display(Name = "City", ResourceType = typeof(AppStrings))]
        [StringLength(100, ErrorMessageResourceName = "CityErrorMessage", ErrorMessageResourceType = typeof(AppStrings))]
        public string City
        {
            get { return city ?? string.Empty; }
            set { city = value; OnPropertyChanged(() => this.City); }
        }

        [Display(Name = "State", ResourceType = typeof(AppStrings))]
        [StringLength(100, ErrorMessageResourceName = "StateErrorMessage", ErrorMessageResourceType = typeof(AppStrings))]
        public string State
        {
            get { return state ?? string.Empty; }
            set { state = value; OnPropertyChanged(() => this.State); }
        }

        [Display(Name = "Country", ResourceType = typeof(AppStrings))]
        [StringLength(255, ErrorMessageResourceName = "CountryErrorMessage", ErrorMessageResourceType = typeof(AppStrings))]
        public string Country
        {
            get { return country ?? string.Empty; }
            set { country = value; OnPropertyChanged(() => this.Country); }
        }

        public IEnumerable<string> DoNotCalls
        {
            get { return doNotCalls; }
            set { doNotCalls = value; OnPropertyChanged(() => this.DoNotCalls); }
        }
        public string DoNotCall
        {
            get { return doNotCall; }
            // Same fallback as LeadSource1: blank becomes the first DoNotCalls entry, so
            // DoNotCalls must be assigned first.
            set
            {
                doNotCall = value;
                if (string.IsNullOrWhiteSpace(doNotCall))
                    doNotCall = this.DoNotCalls.FirstOrDefault();

                OnPropertyChanged(() => this.DoNotCall);
            }
        }

        [Display(Name = "AnyPhone", ResourceType = typeof(AppStrings))]
        [StringLength(25, ErrorMessageResourceName = "AnyPhoneErrorMessage", ErrorMessageResourceType = typeof(AppStrings))]
        public string AnyPhone
        {
            get { return anyPhone ?? string.Empty; }
            set { anyPhone = value; OnPropertyChanged(() => this.AnyPhone); }
        }

        [StringLength(255, ErrorMessageResourceName = "AnyEmailErrorMessage", ErrorMessageResourceType = typeof(AppStrings))]
        [Display(Name = "AnyEmail", ResourceType = typeof(AppStrings))]
        public string AnyEmail
        {
            get { return anyEmail ?? string.Empty; }
            set { anyEmail = value; OnPropertyChanged(() => this.AnyEmail); }
        }

        [StringLength(20, ErrorMessageResourceName = "PostalCodeErrorMessage", ErrorMessageResourceType = typeof(AppStrings))]
        [Display(Name = "PostalCode", ResourceType = typeof(AppStrings))]
        public string PostalCode
        {
            get { return postalCode ?? string.Empty; }
            set { postalCode = value; OnPropertyChanged(() => this.PostalCode); }
        }
        public string LeadSource2
        {
            get { return leadSource2; }
            // Shares the LeadSources list with LeadSource1 and falls back to its first entry in
            // the same way.
            set
            {
                leadSource2 = value;
                if (string.IsNullOrWhiteSpace(leadSource2))
                    leadSource2 = this.LeadSources.FirstOrDefault();

                OnPropertyChanged(() => this.LeadSource2);
            }
        }

        public IEnumerable<string> Statuses
        {
            get { return statuses; }
            set { statuses = value; OnPropertyChanged(() => this.Statuses); }
        }
        public string Status
        {
            get { return status; }
            // Blank becomes the first entry of Statuses, which PopulateCombos assigns before this
            // setter runs.
            set
            {
                status = value;
                if (string.IsNullOrWhiteSpace(status))
                    status = this.Statuses.FirstOrDefault();

                OnPropertyChanged(() => this.Status);
            }
        }
        public IEnumerable<SelectUserInfo> AssignedTos
        {
            get { return assignedTos; }
            set { assignedTos = value; OnPropertyChanged(() => this.AssignedTos); }
        }
        public string AssignedTo
        {
            // Unlike the list-backed selections above, this has no fallback. Empty matches the Id
            // of the placeholder entry added in PopulateCombo.
            get { return assignedTo ?? string.Empty; }
            set { assignedTo = value; OnPropertyChanged(() => this.AssignedTo); }
        }

        #endregion

        #region event handlers

        /// <summary>
        /// Validation runs on every annotated property first; any StringLength error stops the
        /// search before the query parameter is touched, so the grid keeps its previous criteria.
        /// </summary>
        private void ClickSearch()
        {
            base.ValidateAll();
            if (base.HasErrors) return;

            param.Value = GetSearchCriteria();
            this.LoadData();
        }

        private void ClickClear()
        {
            // Assigning empty to the list-backed selections triggers their setters' fallback, so
            // they end up on each list's first entry rather than blank.
            this.FirstName1 = this.LastName1 = string.Empty;
            this.LeadSource1 = this.LeadSource2 = string.Empty;
            this.OnlyMyItems = false;

            this.FirstName2 = this.LastName2 = string.Empty;
            this.AccountName = string.Empty;
            this.AnyAddress = this.City = this.State = this.Country = this.PostalCode = string.Empty;
            this.DoNotCall = string.Empty;
            this.AnyPhone = this.AnyEmail = string.Empty;
            this.Status = string.Empty;

            this.AssignedTo = string.Empty;
        }

        private void ClickAdd()
        {
            // Add passes an empty id, whereas the row commands below pass the selected lead's Id
            // and rely on CanClick to guarantee a selection.
            this.ExecuteCommand(string.Empty, "Add");
        }

        private bool CanClick()
        {
            return selectedRow != null;
        }

        private void ClickEdit()
        {
            this.ExecuteCommand(selectedRow.Id, "Edit");
        }

        private void ClickDelete()
        {
            this.ExecuteCommand(selectedRow.Id, "Delete");
        }

        private void ClickView()
        {
            this.ExecuteCommand(selectedRow.Id, "View");
        }

        private void ClickLog()
        {
            // Parameters are cleared first so values left over from an earlier redirect do not
            // leak into the change log view.
            this.ClearParameters();
            this.AddParameter(AppStrings.caller, "LeadsView");
            this.AddParameter(AppStrings.data, AppStrings.Lead);

            this.AddParameter(AppStrings.id, selectedRow.Id);
            this.AddParameter(AppStrings.caption, selectedRow.FullName);
            this.AddParameter(AppStrings.comment, AppStrings.LeadLogComment);

            this.Redirect("ChangeLogView");
        }

        private void ClickReport()
        {
            // The report uses the same validation and criteria XML as a search, but sends the XML
            // under the "sc" key with the id "4" instead of loading the grid.
            this.ValidateAll();
            if (this.HasErrors) return;

            var searchCriteria = this.GetSearchCriteria();

            this.ClearParameters();
            this.AddParameter(AppStrings.caller, "LeadsView");
            this.AddParameter(AppStrings.id, "4");

            this.AddParameter("sc", searchCriteria);
            this.Redirect("ReportViewer");
        }

        private bool CanClickReport()
        {
            return enableReport;
        }

        #endregion

        #region helpers

        /// <summary>
        /// Each of Add, Edit, Delete and View reaches the same LeadView target and differs only in
        /// the id and mode parameters.
        /// </summary>
        private void ExecuteCommand(string itemID, string mode)
        {
            this.ClearParameters();
            this.AddParameter(AppStrings.id, itemID);
            this.AddParameter(AppStrings.mode, mode);
            this.Redirect("LeadView");
        }

        public void LoadData()
        {
            // Loading reissues the GetLeadInfo query with whatever param.Value currently holds.
            if (data != null) data.Load();
        }

        private void PopulateCombos()
        {
            this.LeadSources = Globals.LeadSources;
            this.Statuses = Globals.LeadStatuses;
            this.DoNotCalls = Globals.DoNotCalls;

            // Runs through the setters, so each selection starts on the first entry of its freshly
            // assigned list.
            this.LeadSource1 = this.LeadSource2 = this.Status = this.DoNotCall = string.Empty;
        }
        private void PopulateCombo()
        {
            // The placeholder has an empty Id, so choosing it leaves AssignedTo empty and puts an
            // empty UserID into the criteria.
            ObservableCollection<SelectUserInfo> users = new ObservableCollection<SelectUserInfo>();
            users.Add(new SelectUserInfo() { Id = "", FullName = "---None---" });

            FenleRex.Context.CrmDomainContext domain = this.data.DomainContext as FenleRex.Context.CrmDomainContext;
            if (domain != null)
            {
                IQueryable<SelectUserInfo> queryuser = domain.GetSelectUserInfo(string.Empty);
                if (queryuser != null)
                {
                    // Entries returned by the domain context are appended after the placeholder,
                    // so the placeholder is always the first item.
                    foreach (var entity in queryuser)
                        users.Add(entity);
                }
            }

            this.AssignedTos = users;
            this.AssignedTo = string.Empty;
        }

        /// <summary>
        /// Builds one Data element under Criteria whose attributes are the active field set. For
        /// example, index 0 with first name Ann, no last name, the placeholder source and
        /// OnlyMyItems off gives SelectedIndex="0" FirstName="Ann" LastName="" LeadSource=""
        /// UserID="". The "---None---" placeholder is always sent as an empty string.
        /// </summary>
        private string GetSearchCriteria()
        {
            XDocument doc;
            if (SelectedIndex == 0)
            {
                doc = new XDocument(
                               new XElement("Criteria",
                               new XElement("Data",
                               new XAttribute("SelectedIndex", this.SelectedIndex),
                               new XAttribute("FirstName", this.FirstName1),
                               new XAttribute("LastName", this.LastName1),
                               new XAttribute("LeadSource", this.LeadSource1 == "---None---" ? "" : this.LeadSource1),
                               new XAttribute("UserID", this.OnlyMyItems ? AppHelper.CurrentUser.UserId : ""))));
            }
            else
            {
                doc = new XDocument(
                               new XElement("Criteria",
                               new XElement("Data",
                               new XAttribute("SelectedIndex", this.SelectedIndex),
                               new XAttribute("FirstName", this.FirstName2),
                               new XAttribute("LastName", this.LastName2),
                               new XAttribute("AccountName", this.AccountName),
                               new XAttribute("AnyAddress", this.AnyAddress),
                               new XAttribute("City", this.City),
                               new XAttribute("State", this.State),
                               new XAttribute("Country", this.Country),
                               new XAttribute("DoNotCall", this.DoNotCall == "---None---" ? "" : this.DoNotCall),
                               new XAttribute("AnyPhone", this.AnyPhone),
                               new XAttribute("AnyEmail", this.AnyEmail),
                               new XAttribute("PostalCode", this.PostalCode),
                               new XAttribute("LeadSource", this.LeadSource2 == "---None---" ? "" : this.LeadSource2),
                               new XAttribute("Status", this.Status == "---None---" ? "" : this.Status),
                               new XAttribute("UserID", this.AssignedTo))));
            }

            // The XML text, not the document, is what the query parameter and the report redirect
            // carry.
            return doc.ToString();
        }

        #endregion

        protected override
            void NavigatedTo(NavigationContext navigationContext)
        {
            // A reload value of "0" leaves the grid, criteria and user list exactly as they were.
            if (navigationContext.Parameters[AppStrings.reload] == "0") return;
            this.PopulateCombo();

            // A request limited to the user's own leads turns the report off and runs a full
            // validated search. Otherwise the report is enabled and the last criteria are reloaded
            // without that user filter.
            if (navigationContext.Parameters[AppStrings.OnlyMyItems1] == "1")
            {
                this.enableReport = false;
                this.OnlyMyItems = true;
                this.ClickSearch();
            }
            else
            {
                this.enableReport = true;
                // When the user filter was on, it is switched off and the criteria rebuilt so the
                // reload drops it; otherwise param keeps the last criteria unchanged.
                if (this.OnlyMyItems)
                {
                    this.OnlyMyItems = false;
                    param.Value = GetSearchCriteria();
                }
                this.LoadData();
            }

            (ReportCommand as DelegateCommand).RaiseCanExecuteChanged();
        }
    }
}
