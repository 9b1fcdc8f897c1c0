/*
 * Drives a contact search screen with two sets of search fields, a paged result grid and commands
 * that open other views. The constructor wires the commands and, outside design mode, a
 * PagedCollectionView that runs the GetContactInfo query with one shared Parameter whose Value
 * holds the search criteria. Search, report and export each validate the fields and then call
 * GetSearchCriteria, which turns the basic or the advanced field set, chosen by SelectedIndex,
 * into a Criteria XML string. Row commands and picker commands pass values to other views through
 * AddParameter and Redirect. NavigatedTo handles both a normal arrival, which reloads the grid,
 * and a return from the account picker, which fills an account name field.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Windows.Data;
using System.Windows.Input;
using System.Xml.Linq;

using FenleRex.Context;
using FenleRex.Base;
using FenleRex.Helpers;
using FenleRex.Properties;
using FenleRex.Web.Models;

using Microsoft.Practices.Prism.Commands;

namespace FenleRex.ViewModels
{
    #region ContactsViewModel class

    /// <summary>
    /// Holds two field sets: fields ending in 1, plus OnlyMyItems, feed the basic search, and the
    /// rest feed the advanced search. GetSearchCriteria picks the set by SelectedIndex.
    /// </summary>
    public class ContactsViewModel : ViewModelBase<ContactsViewModel>
    {
        #region Fields

        /// <summary>
        /// The only query parameter of data. The same instance stays in QueryParameters, so
        /// assigning its Value changes what the next Load sends. It is null in design mode.
        /// </summary>
        private Parameter param;
        /// <summary>
        /// Paged source behind Data. It is null in design mode, which is why LoadData checks it.
        /// </summary>
        private PagedCollectionView data;
        /// <summary>
        /// Backs CanClickReport. It is set only in NavigatedTo: false on the "only my items" entry
        /// and true otherwise.
        /// </summary>
        private bool enableReport;
        /// <summary>
        /// Current grid row. Edit, Delete, View and Log are enabled only while it is non-null.
        /// </summary>
        private ContactInfo selectedRow;

        /// <summary>
        /// Basic search fields, sent when SelectedIndex is 0.
        /// </summary>
        private string firstName1;
        private string lastName1;
        private string accountName1;
        private bool onlyMyItems;

        /// <summary>
        /// Advanced search fields, sent for any other SelectedIndex.
        /// </summary>
        private string firstName2;
        private string lastName2;
        private string accountName2;
        private string assistant;
        private string anyAddress;
        private string city;
        private string state;
        private string postalCode;
        private string country;
        /// <summary>
        /// Option lists for DoNotCall and LeadSource, taken from Globals in PopulateCombos.
        /// </summary>
        private IEnumerable<string> doNotCalls;
        private string doNotCall;
        private string anyPhone;
        private string anyEmail;
        private IEnumerable<string> leadSources;
        private string leadSource;
        /// <summary>
        /// Users offered for AssignedTo, rebuilt by PopulateCombo. assignedTo goes out as the
        /// advanced search's UserID, and its reset value "" matches the Id of the "---None---"
        /// entry.
        /// </summary>
        private IEnumerable<SelectUserInfo> assignedTos;
        private string assignedTo;

        #endregion Fields

        #region Constructors

        public ContactsViewModel()
        {
            #region Commands

            // These commands are built without a CanExecute delegate, so they are always enabled.
            SearchCommand = new DelegateCommand(ClickSearch);
            ClearCommand = new DelegateCommand(ClickClear);
            SelectAccountNameCommand1 = new DelegateCommand(ClickSelectAccountName1);
            ClearAccountNameCommand1 = new DelegateCommand(ClickClearAccountName1);
            SelectAccountNameCommand2 = new DelegateCommand(ClickSelectAccountName2);
            ClearAccountNameCommand2 = new DelegateCommand(ClickClearAccountName2);

            AddCommand = new DelegateCommand(ClickAdd);
            // The row commands share CanClick. SelectedRow's setter raises their CanExecuteChanged
            // so the view re-queries them.
            EditCommand = new DelegateCommand(ClickEdit, CanClick);
            DeleteCommand = new DelegateCommand(ClickDelete, CanClick);
            ViewCommand = new DelegateCommand(ClickView, CanClick);
            LogCommand = new DelegateCommand(ClickLog, CanClick);
            // Report depends on enableReport instead, and NavigatedTo raises its CanExecuteChanged
            // after changing that flag.
            ReportCommand = new DelegateCommand(ClickReport, CanClickReport);
            ExportCommand = new DelegateCommand(ClickExport);

            #endregion

            // In design mode no domain context or query is created, so data and param stay null.
            if (!AppHelper.IsInDesignMode)
            {
                data = new PagedCollectionView();
                data.DomainContext = new CrmDomainContext();
                // Forwards collection changes as a Data change, so bindings to the Data property
                // refresh when the loaded rows change.
                data.CollectionChanged += (s, e) => OnPropertyChanged("Data");
                data.QueryName = "GetContactInfo";
                // Starts empty. ClickSearch and NavigatedTo replace Value before later loads.
                param = new Parameter { ParameterName = "searchCriteria", Value = "" };
                data.QueryParameters.Add(param);
                // Ten rows per page.
                data.PageSize = 10;
                data.LoadedData += (s, e) => TrackerHelper.UpdateTracker(AppStrings.Contacts, AppStrings.index);
            }

            // Runs outside the design-mode check, so the DoNotCall and LeadSource lists are filled
            // in design mode too.
            PopulateCombos();
            AddAllAttributeValidators();
        }

        #endregion Constructors

        #region Properties

        #region Commands

        public ICommand SearchCommand { get; private set; }
        public ICommand ClearCommand { get; private set; }
        public ICommand SelectAccountNameCommand1 { get; set; }
        public ICommand ClearAccountNameCommand1 { get; set; }
        public ICommand SelectAccountNameCommand2 { get; set; }
        public ICommand ClearAccountNameCommand2 { get; set; }

        public ICommand AddCommand { get; private set; }
        public ICommand EditCommand { get; private set; }
        public ICommand DeleteCommand { get; private set; }
        public ICommand ViewCommand { get; private set; }
        public ICommand LogCommand { get; private set; }
        public ICommand ReportCommand { get; private set; }
        public ICommand ExportCommand { get; private set; }

        #endregion

        #region Search properties

        /// <summary>
        /// 0 selects the basic field set in GetSearchCriteria and any other value selects the
        /// advanced one. It raises no change notification and is read only when criteria are built.
        /// </summary>
        public int SelectedIndex { get; set; }
        public IEnumerable Data { get { return data; } }

        public ContactInfo SelectedRow
        {
            get { return selectedRow; }
            // Raising CanExecuteChanged on the four row commands makes the view re-run CanClick
            // against the new row. ReportCommand is not tied to the row.
            set
            {
                selectedRow = value;
                OnPropertyChanged(() => SelectedRow);
                ((DelegateCommand)EditCommand).RaiseCanExecuteChanged();
                ((DelegateCommand)DeleteCommand).RaiseCanExecuteChanged();
                ((DelegateCommand)ViewCommand).RaiseCanExecuteChanged();
                ((DelegateCommand)LogCommand).RaiseCanExecuteChanged();
            }
        }

        [Display(Name = "FirstName", ResourceType = typeof(AppStrings))]
        [StringLength(100, ErrorMessageResourceName = "FirstNameErrorMessage1", ErrorMessageResourceType = typeof(AppStrings))]
        public string FirstName1
        {
            // String properties return "" for null so each can go straight into an XAttribute in
            // GetSearchCriteria, which does not accept a null value.
            get { return this.firstName1 ?? ""; }
            set
            {
                this.firstName1 = value;
                OnPropertyChanged(() => FirstName1);
            }
        }

        [Display(Name = "LastName", ResourceType = typeof(AppStrings))]
        [StringLength(100, ErrorMessageResourceName = "LastNameErrorMessage1", ErrorMessageResourceType = typeof(AppStrings))]
        public string LastName1
        {
            get { return this.lastName1 ?? ""; }
            set
            {
                this.lastName1 = value;
                OnPropertyChanged(() => LastName1);
            }
        }

        /// <summary>
        /// The basic account name allows 150 characters, while AccountName2 allows 255.
        /// </summary>
        [Display(Name = "AccountName", ResourceType = typeof(AppStrings))]
        [StringLength(150, ErrorMessageResourceName = "AccountNameErrorMessage", ErrorMessageResourceType = typeof(AppStrings))]
        public string AccountName1
        {
            get { return this.accountName1 ?? ""; }
            set
            {
                this.accountName1 = value;
                OnPropertyChanged(() => AccountName1);
            }
        }

        /// <summary>
        /// When true, the basic search adds the current user's id as UserID. NavigatedTo also sets
        /// or clears it depending on how the view was reached.
        /// </summary>
        public bool OnlyMyItems
        {
            get { return this.onlyMyItems; }
            set
            {
                this.onlyMyItems = value;
                OnPropertyChanged(() => OnlyMyItems);
            }
        }

        [Display(Name = "FirstName", ResourceType = typeof(AppStrings))]
        [StringLength(100, ErrorMessageResourceName = "FirstNameErrorMessage1", ErrorMessageResourceType = typeof(AppStrings))]
        public string FirstName2
        {
            get { return this.firstName2 ?? ""; }
            set
            {
                this.firstName2 = value;
                OnPropertyChanged(() => FirstName2);
            }
        }

        [Display(Name = "LastName", ResourceType = typeof(AppStrings))]
        [StringLength(100, ErrorMessageResourceName = "LastNameErrorMessage1", ErrorMessageResourceType = typeof(AppStrings))]
        public string LastName2
        {
            get { return this.lastName2 ?? ""; }
            set
            {
                this.lastName2 = value;
                OnPropertyChanged(() => LastName2);
            }
        }

        [Display(Name = "AccountName", ResourceType = typeof(AppStrings))]
        [StringLength(255, ErrorMessageResourceName = "AccountNameErrorMessage1", ErrorMessageResourceType = typeof(AppStrings))]
        public string AccountName2
        {
            get { return this.accountName2 ?? ""; }
            set
            {
                this.accountName2 = value;
                OnPropertyChanged(() => AccountName2);
            }
        }

        [Display(Name = "Assistant", ResourceType = typeof(AppStrings))]
        [StringLength(75, ErrorMessageResourceName = "AssistantErrorMessage", ErrorMessageResourceType = typeof(AppStrings))]
        public string Assistant
        {
            get { return this.assistant ?? ""; }
            set
            {
                this.assistant = value;
                OnPropertyChanged(() => Assistant);
            }
        }

        [Display(Name = "AnyAddress", ResourceType = typeof(AppStrings))]
        [StringLength(150, ErrorMessageResourceName = "AnyAddressErrorMessage", ErrorMessageResourceType = typeof(AppStrings))]
        public string AnyAddress
        {
            get { return this.anyAddress ?? ""; }
            set
            {
                this.anyAddress = value;
                OnPropertyChanged(() => AnyAddress);
            }
        }

        [Display(Name = "City", ResourceType = typeof(AppStrings))]
        [StringLength(100, ErrorMessageResourceName = "CityErrorMessage", ErrorMessageResourceType = typeof(AppStrings))]
        public string City
        {
            get { return this.city ?? ""; }
            set
            {
                this.city = value;
                OnPropertyChanged(() => City);
            }
        }

        [Display(Name = "State", ResourceType = typeof(AppStrings))]
        [StringLength(100, ErrorMessageResourceName = "StateErrorMessage", ErrorMessageResourceType = typeof(AppStrings))]
        public string State
        {
            get { return this.state ?? ""; }
            set
            {
                this.state = value;
                OnPropertyChanged(() => State);
            }
        }

        [Display(Name = "PostalCode", ResourceType = typeof(AppStrings))]
        [StringLength(20, ErrorMessageResourceName = "PostalCodeErrorMessage", ErrorMessageResourceType = typeof(AppStrings))]
        public string PostalCode
        {
            get { return this.postalCode ?? ""; }
            set
            {
                this.postalCode = value;
                OnPropertyChanged(() => PostalCode);
            }
        }

        [Display(Name = "Country", ResourceType = typeof(AppStrings))]
        [StringLength(255, ErrorMessageResourceName = "CountryErrorMessage", ErrorMessageResourceType = typeof(AppStrings))]
        public string Country
        {
            get { return this.country ?? ""; }
            set
            {
                this.country = value;
                OnPropertyChanged(() => Country);
            }
        }

        public IEnumerable<string> DoNotCalls
        {
            get { return this.doNotCalls; }
            set
            {
                this.doNotCalls = value;
                OnPropertyChanged(() => DoNotCalls);
            }
        }

        /// <summary>
        /// An empty or whitespace value is replaced by the first DoNotCalls entry, so assigning ""
        /// selects that entry rather than leaving the value blank. DoNotCalls must therefore
        /// already be set, as PopulateCombos ensures.
        /// </summary>
        public string DoNotCall
        {
            get { return this.doNotCall; }
            set
            {
                doNotCall = value;
                if (string.IsNullOrWhiteSpace(doNotCall))
                    doNotCall = DoNotCalls.FirstOrDefault();
                OnPropertyChanged(() => DoNotCall);
            }
        }

        [Display(Name = "AnyPhone", ResourceType = typeof(AppStrings))]
        [StringLength(25, ErrorMessageResourceName = "AnyPhoneErrorMessage", ErrorMessageResourceType = typeof(AppStrings))]
        public string AnyPhone
        {
            get { return this.anyPhone ?? ""; }
            set
            {
                this.anyPhone = value;
                OnPropertyChanged(() => AnyPhone);
            }
        }

        [Display(Name = "AnyEmail", ResourceType = typeof(AppStrings))]
        [StringLength(255, ErrorMessageResourceName = "AnyEmailErrorMessage", ErrorMessageResourceType = typeof(AppStrings))]
        public string AnyEmail
        {
            get { return this.anyEmail ?? ""; }
            set
            {
                this.anyEmail = value;
                OnPropertyChanged(() => AnyEmail);
            }
        }

        public IEnumerable<string> LeadSources
        {
            get { return this.leadSources; }
            set
            {
                this.leadSources = value;
                OnPropertyChanged(() => LeadSources);
            }
        }

        /// <summary>
        /// Same fallback as DoNotCall, using the first LeadSources entry.
        /// </summary>
        public string LeadSource
        {
            get { return this.leadSource; }
            set
            {
                leadSource = value;
                if (string.IsNullOrWhiteSpace(leadSource))
                    leadSource = LeadSources.FirstOrDefault();
                OnPropertyChanged(() => LeadSource);
            }
        }

        public IEnumerable<SelectUserInfo> AssignedTos
        {
            get { return assignedTos; }
            set
            {
                assignedTos = value;
                OnPropertyChanged(() => AssignedTos);
            }
        }

        /// <summary>
        /// Unlike the DoNotCall and LeadSource setters, "" is kept as is, matching the Id of the
        /// "---None---" user entry.
        /// </summary>
        public string AssignedTo
        {
            get { return assignedTo ?? ""; }
            set
            {
                assignedTo = value;
                OnPropertyChanged(() => AssignedTo);
            }
        }

        #endregion

        #endregion Properties

        #region Methods

        #region Commands

        // Search, Clear methods

        private void ClickSearch()
        {
            // Validation runs first. On errors the method returns before param.Value changes, so
            // the grid keeps its last query.
            ValidateAll();
            if (HasErrors)
                return;

            // The criteria come from whichever field set SelectedIndex selects at the moment of
            // the click.
            param.Value = GetSearchCriteria();
            LoadData();
        }

        /// <summary>
        /// Resets the fields without reloading. param.Value keeps the last search until Search runs
        /// again.
        /// </summary>
        private void ClickClear()
        {
            FirstName1 = LastName1 = "";
            AccountName1 = "";
            OnlyMyItems = false;
            FirstName2 = LastName2 = "";
            AccountName2 = "";
            Assistant = "";
            AnyAddress = City = State = PostalCode = Country = "";
            // This assignment, and the LeadSource one below, fall back to the first list entry, so
            // after Clear these two hold that entry rather than an empty string.
            DoNotCall = "";
            AnyPhone = AnyEmail = "";
            LeadSource = "";
            AssignedTo = "";
        }

        // SelectAccountNameCommand, ClearAccountNameCommand methods

        private void ClickSelectAccountName1() { ExecuteCommand("1"); }
        /// <summary>
        /// Clearing only empties the field, so the next search, report or export sends an empty
        /// AccountName.
        /// </summary>
        private void ClickClearAccountName1() { AccountName1 = ""; }

        private void ClickSelectAccountName2() { ExecuteCommand("2"); }
        private void ClickClearAccountName2() { AccountName2 = ""; }

        // Add, Edit, Delete, View, Log, Report, Export methods

        private void ClickAdd() { ExecuteCommand("", "Add"); }

        /// <summary>
        /// Shared CanExecute for the row commands. Their handlers read selectedRow.Id and depend on
        /// this check keeping them disabled when no row is selected.
        /// </summary>
        private bool CanClick() { return selectedRow != null; }

        /// <summary>
        /// Edit, Delete and View differ only in the mode string passed to ContactView. Add passes
        /// an empty id instead of a row Id.
        /// </summary>
        private void ClickEdit() { ExecuteCommand(selectedRow.Id, "Edit"); }

        private void ClickDelete() { ExecuteCommand(selectedRow.Id, "Delete"); }

        private void ClickView() { ExecuteCommand(selectedRow.Id, "View"); }

        /// <summary>
        /// ClearParameters runs first so no earlier key carries over to ChangeLogView. The row's Id
        /// and FullName identify the contact there.
        /// </summary>
        private void ClickLog()
        {
            ClearParameters();
            AddParameter(AppStrings.caller, "ContactsView");
            AddParameter(AppStrings.data, AppStrings.Contact);
            AddParameter(AppStrings.id, selectedRow.Id);
            AddParameter(AppStrings.caption, selectedRow.FullName);
            AddParameter(AppStrings.comment, AppStrings.ContactLogComment);
            Redirect("ChangeLogView");
        }

        private void ClickReport()
        {
            // Same validation gate as Search, but the criteria come from the current fields rather
            // than from param.Value. A report can therefore differ from the grid if fields were
            // edited without searching.
            ValidateAll();
            if (HasErrors) return;

            // The criteria string is built before ClearParameters and passed to ReportViewer under
            // the key "sc".
            string criteria = GetSearchCriteria();
            ClearParameters();
            AddParameter(AppStrings.caller, "ContactsView");
            AddParameter(AppStrings.id, "2");
            AddParameter("sc", criteria);
            Redirect("ReportViewer");
        }

        private bool CanClickReport() { return enableReport; }

        private void ClickExport()
        {
            ValidateAll();
            if (HasErrors) return;

            // Uses the grid's domain context and the current field values, not the last search
            // sent in param.Value.
            var context = data.DomainContext as CrmDomainContext;
            string criteria = GetSearchCriteria();
            Globals.ExportData(context, "Contacts", criteria);
        }

        /// <summary>
        /// Opens ContactView. mode names the action, and itemID is the selected row's Id, or "" for
        /// Add.
        /// </summary>
        private void ExecuteCommand(string itemID, string mode)
        {
            ClearParameters();
            AddParameter(AppStrings.id, itemID);
            AddParameter(AppStrings.mode, mode);
            Redirect("ContactView");
        }

        /// <summary>
        /// Opens the account picker with caller and target. On return, NavigatedTo reads a target
        /// parameter, and GetMessage uses "1" or "2" to choose AccountName1 or AccountName2.
        /// </summary>
        private void ExecuteCommand(string target)
        {
            ClearParameters();
            AddParameter(AppStrings.caller, "ContactsView");
            AddParameter(AppStrings.target, target);
            Redirect("SelectAccountView");
        }

        #endregion

        /// <summary>
        /// Does nothing when data is null, as in design mode. Otherwise it loads with the current
        /// param.Value.
        /// </summary>
        public void LoadData() { if (data != null) data.Load(); }

        /// <summary>
        /// The lists go in before the selections because the setters read them. The chained
        /// assignment gives LeadSource "" and then DoNotCall "", and each setter replaces "" with
        /// its list's first entry.
        /// </summary>
        private void PopulateCombos()
        {
            DoNotCalls = Globals.DoNotCalls;
            LeadSources = Globals.LeadSources;
            DoNotCall = LeadSource = "";
        }

        /// <summary>
        /// Builds a new AssignedTos list on each call: a "---None---" entry with Id "" first, then
        /// the users from GetSelectUserInfo when the context is a CrmDomainContext. AssignedTo is
        /// then reset to "" to match the None entry.
        /// </summary>
        private void PopulateCombo()
        {
            var items = new ObservableCollection<SelectUserInfo>();
            items.Add(new SelectUserInfo { Id = "", FullName = "---None---" });
            var context = data.DomainContext as CrmDomainContext;
            if (context != null)
            {
                var query = context.GetSelectUserInfo("");
                if (query != null)
                {
                    foreach (SelectUserInfo item in query) items.Add(item);
                }
            }
            AssignedTos = items;
            AssignedTo = "";
        }

        /// <summary>
        /// Applies a value returned from a picker. Blank messages and any type other than
        /// AppStrings.Account are ignored. Target "1" or "2" chooses the field, and any other
        /// target changes nothing.
        /// </summary>
        private void GetMessage(string messageInfoType, string message, string target)
        {
            if (string.IsNullOrWhiteSpace(message))
                return;
            if (messageInfoType == AppStrings.Account)
            {
                if (target == "1")
                    AccountName1 = message;
                else if (target == "2")
                    AccountName2 = message;
            }
        }

        /// <summary>
        /// Turns one field set into XML. Example: SelectedIndex 0, FirstName1 "Ann", the other
        /// basic fields empty and OnlyMyItems false give a Criteria root with one Data element
        /// holding SelectedIndex="0", FirstName="Ann", LastName="", AccountName="" and UserID="".
        /// </summary>
        private string GetSearchCriteria()
        {
            XDocument xdoc;

            // The basic branch sends the current user's UserId only when OnlyMyItems is set.
            if (SelectedIndex == 0)
            {
                xdoc = new XDocument(
                    new XElement("Criteria",
                        new XElement("Data",
                            new XAttribute("SelectedIndex", SelectedIndex),
                            new XAttribute("FirstName", FirstName1),
                            new XAttribute("LastName", LastName1),
                            new XAttribute("AccountName", AccountName1),
                            new XAttribute("UserID", OnlyMyItems ? AppHelper.CurrentUser.UserId : "")
                        )));
            }
            else
            {
                // The advanced branch sends every advanced field. A "---None---" DoNotCall or
                // LeadSource becomes "", and UserID comes from AssignedTo instead of OnlyMyItems.
                xdoc = new XDocument(
                    new XElement("Criteria",
                        new XElement("Data",
                            new XAttribute("SelectedIndex", SelectedIndex),
                            new XAttribute("FirstName", FirstName2),
                            new XAttribute("LastName", LastName2),
                            new XAttribute("AccountName", AccountName2),
                            new XAttribute("Assistant", Assistant),
                            new XAttribute("AnyAddress", AnyAddress),
                            new XAttribute("City", City),
                            new XAttribute("State", State),
                            new XAttribute("PostalCode", PostalCode),
                            new XAttribute("Country", Country),
                            new XAttribute("DoNotCall", DoNotCall == "---None---" ? "" : DoNotCall),
                            new XAttribute("AnyPhone", AnyPhone),
                            new XAttribute("AnyEmail", AnyEmail),
                            new XAttribute("LeadSource", LeadSource == "---None---" ? "" : LeadSource),
                            new XAttribute("UserID", AssignedTo)
                        )));
            }
            // XDocument.ToString gives the XML text without a declaration. This string is what
            // param.Value, the report and the export receive.
            return xdoc.ToString();
        }

        #endregion Methods

        #region Navigation Methods

        protected override void NavigatedTo(Microsoft.Practices.Prism.Regions.NavigationContext navigationContext)
        {
            // A reload value of "0" leaves the fields, lists and grid as they are.
            if (navigationContext.Parameters[AppStrings.reload] == "0")
                return;

            // Without a messageInfoType this is a normal arrival that reloads the grid. With one,
            // the view is being returned to from a picker, and only the message is applied, with
            // no reload.
            string messageInfoType = navigationContext.Parameters[AppStrings.messageInfoType];
            if (string.IsNullOrWhiteSpace(messageInfoType) == true)
            {
                // The users list is rebuilt on each normal arrival, which also resets AssignedTo.
                PopulateCombo();
                if (navigationContext.Parameters[AppStrings.OnlyMyItems1] == "1")
                {
                    // The "only my items" entry disables the report. It builds the criteria
                    // straight away with OnlyMyItems set. The else branch drops that user filter and
                    // otherwise reuses the last criteria, or "" the first time.
                    enableReport = false;
                    OnlyMyItems = true;
                    param.Value = GetSearchCriteria();
                }
                else
                {
                    enableReport = true;
                    if (OnlyMyItems)
                    {
                        OnlyMyItems = false;
                        param.Value = GetSearchCriteria();
                    }
                }
                ((DelegateCommand)ReportCommand).RaiseCanExecuteChanged();
                // The grid reloads on every normal arrival, after ReportCommand has re-read
                // enableReport.
                LoadData();
            }
            else
            {
                // Message and target come from the returning view's navigation parameters and are
                // passed on unchanged.
                string message = navigationContext.Parameters[AppStrings.msg];
                string target = navigationContext.Parameters[AppStrings.target];
                GetMessage(messageInfoType, message, target);
            }
        }

        #endregion
    }

    #endregion
}
