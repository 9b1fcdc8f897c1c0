/*
 * Drives an accounts search screen with two sets of filter fields. The simple set is used when
 * SelectedIndex is 0 and the advanced set for any other index. The constructor binds a
 * PagedCollectionView to the "GetAccountInfo" query with one "searchCriteria" parameter, held in
 * param. Search, report and export validate the fields and then serialize the active set into an
 * XML string through GetSearchCriteria; search stores it in param and reloads pages of 10 rows.
 * Edit, delete, view and log need a selected row and navigate away after setting parameters.
 * NavigatedTo refills the owner list, switches "only my items" mode, sets whether the report is
 * enabled, and reloads.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Navigation;
using System.Xml.Linq;
using FenleRex.Base;
using FenleRex.Context;
using FenleRex.Helpers;
using FenleRex.Properties;
using FenleRex.Web.Models;
using Microsoft.Practices.Prism;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Regions;

namespace FenleRex.ViewModels
{
    /// <summary>
    /// This view model handles all presentation logic for AccountsView
    /// </summary>
    public class AccountsViewModel : ViewModelBase<AccountsViewModel>
    {
        #region Constructor
        /// <summary>
        /// Instantiate and initialize a new instance of the AccountsViewModel class.
        /// </summary>
        public AccountsViewModel()
        {

            // Instantiate commands.
            this.SearchCommand = new DelegateCommand(this.ClickSearch);
            this.ClearCommand = new DelegateCommand(this.ClickClear);
            this.AddCommand = new DelegateCommand(this.ClickAdd);
            // Edit, Delete, View and Log share CanClick, so they are enabled only while
            // SelectedRow is non-null; the SelectedRow setter re-raises their CanExecuteChanged so
            // the buttons follow the selection.
            this.EditCommand = new DelegateCommand(this.ClickEdit, this.CanClick);
            this.DeleteCommand = new DelegateCommand(this.ClickDelete, this.CanClick);
            this.ViewCommand = new DelegateCommand(this.ClickView, this.CanClick);
            this.LogCommand = new DelegateCommand(this.ClickLog, this.CanClick);
            // Report availability comes from enableReport, which only NavigatedTo sets, so this
            // command needs an explicit RaiseCanExecuteChanged there.
            this.ReportCommand = new DelegateCommand(this.ClickReport, this.CanClickReport);
            this.ExportCommand = new DelegateCommand(this.ClickExport);
            // In design mode the view gets one fixed sample row and no domain context, so no query
            // is configured and nothing is loaded.
            if (AppHelper.IsInDesignMode)
            {
                // Code runs in Blend --> create design time data.
                List<AccountInfo> accLst = new List<AccountInfo>();
                accLst.Add(new AccountInfo { AccountName = "Account Name" });
                this.data = new PagedCollectionView(accLst);
            }
            else
            {
                // Code runs "for real"
                this.data = new PagedCollectionView();
                this.data.DomainContext = new CrmDomainContext();
                // Re-raising "Data" on every collection change makes bindings to the Data property
                // re-read the view after loads and page changes.
                this.data.CollectionChanged += (s, e) => OnPropertyChanged("Data");
                this.data.QueryName = "GetAccountInfo";
                // The parameter starts with an empty Value, so a load that runs before any search
                // sends empty criteria. The same object is added to QueryParameters, and later
                // searches change only its Value.
                this.param = new Parameter { ParameterName = "searchCriteria", Value = "" };
                this.data.QueryParameters.Add(this.param);
                // Each load fetches one page of 10 accounts, not the whole result set.
                this.data.PageSize = 10;
                // The tracker is updated after each completed load, not when the load starts.
                this.data.LoadedData += (s, e) =>
                {
                    TrackerHelper.UpdateTracker(AppStrings.Accounts, AppStrings.index);
                };
            }
            // PopulateCombos runs after the data view is set up, and it must assign the Industries
            // and AccountTypes lists before their selections, because those setters read the
            // lists.
            PopulateCombos();
            AddAllAttributeValidators();
        }
        #endregion

        #region Commands
        public ICommand SearchCommand { get; private set; }
        public ICommand ClearCommand { get; private set; }
        public ICommand AddCommand { get; private set; }
        public ICommand EditCommand { get; private set; }
        public ICommand DeleteCommand { get; private set; }
        public ICommand ViewCommand { get; private set; }
        public ICommand LogCommand { get; private set; }
        public ICommand ReportCommand { get; private set; }
        public ICommand ExportCommand { get; private set; }
        #endregion

        #region Properties

        #region Public
        /// <summary>
        /// Chooses which field set GetSearchCriteria serializes: 0 selects the simple fields and
        /// any other value selects the advanced ones. It raises no change notification, so it is
        /// only read when criteria are built.
        /// </summary>
        public int SelectedIndex { get; set; }
        /// <summary>
        /// Accounts
        /// </summary>
        public System.Collections.IEnumerable Data
        {
            // Exposes the paged view as a plain IEnumerable. It holds only the current page, not
            // every matching account.
            get { return this.data; }
        }


        private AccountInfo selectedRow;
        /// <summary>
        /// Setting this re-evaluates the four row commands. Without that step they would keep the
        /// enabled state they had before the selection changed.
        /// </summary>
        public AccountInfo SelectedRow
        {
            get
            {
                return this.selectedRow;
            }

            set
            {
                this.selectedRow = value;
                OnPropertyChanged(() => this.SelectedRow);
                (this.EditCommand as DelegateCommand).RaiseCanExecuteChanged();
                (this.DeleteCommand as DelegateCommand).RaiseCanExecuteChanged();
                (this.ViewCommand as DelegateCommand).RaiseCanExecuteChanged();
                (this.LogCommand as DelegateCommand).RaiseCanExecuteChanged();
            }
        }


        /// <summary>
        /// Account name for the simple search (SelectedIndex 0). AccountName2 plays the same part
        /// for the advanced search, and both are sent in the single AccountName attribute.
        /// </summary>
        private string accountName1;
        [Display(Name = "AccountName", ResourceType = typeof(AppStrings))]
        [StringLength(150, ErrorMessageResourceName = "AccountNameErrorMessage", ErrorMessageResourceType = typeof(AppStrings))]
        public string AccountName1
        {
            // Like the other text filters, the getter turns null into an empty string.
            // GetSearchCriteria can then pass it straight to XAttribute, which does not accept a
            // null value.
            get { return this.accountName1 ?? string.Empty; }
            set
            {
                this.accountName1 = value;
                OnPropertyChanged(() => this.AccountName1);
            }
        }


        /// <summary>
        /// Simple-search city. The advanced search uses City instead, sent as a different
        /// attribute.
        /// </summary>
        private string billingCity;
        [StringLength(100, ErrorMessageResourceName = "CityErrorMessage", ErrorMessageResourceType = typeof(AppStrings))]
        [Display(Name = "City", ResourceType = typeof(AppStrings))]
        public string BillingCity
        {
            get { return this.billingCity ?? string.Empty; }
            set
            {
                this.billingCity = value;
                OnPropertyChanged(() => this.BillingCity);
            }
        }


        /// <summary>
        /// The StringLength limit, here 25 characters, is checked with its message taken from
        /// AppStrings under the named resource.
        /// </summary>
        private string phoneOffice;
        [StringLength(25, ErrorMessageResourceName = "PhoneErrorMessage", ErrorMessageResourceType = typeof(AppStrings))]
        [Display(Name = "Phone", ResourceType = typeof(AppStrings))]
        public string PhoneOffice
        {
            get { return this.phoneOffice ?? string.Empty; }
            set
            {
                this.phoneOffice = value;
                OnPropertyChanged(() => this.PhoneOffice);
            }
        }



        private string billingStreet;
        [Display(Name = "Street", ResourceType = typeof(AppStrings))]
        [StringLength(150, ErrorMessageResourceName = "StreetErrorMessage", ErrorMessageResourceType = typeof(AppStrings))]
        public string BillingStreet
        {
            get { return this.billingStreet ?? string.Empty; }
            set
            {
                this.billingStreet = value;
                OnPropertyChanged(() => this.BillingStreet);
            }
        }


        /// <summary>
        /// Simple-search country, kept apart from the advanced-search Country field.
        /// </summary>
        private string billingCountry;
        [Display(Name = "Country", ResourceType = typeof(AppStrings))]
        [StringLength(255, ErrorMessageResourceName = "CountryErrorMessage", ErrorMessageResourceType = typeof(AppStrings))]
        public string BillingCountry
        {
            get { return this.billingCountry ?? string.Empty; }
            set
            {
                this.billingCountry = value;
                OnPropertyChanged(() => this.BillingCountry);
            }
        }


        /// <summary>
        /// Used only in the simple criteria: when true, the current user's id is sent as UserID,
        /// otherwise an empty string. NavigatedTo also sets and clears it from the navigation
        /// parameters.
        /// </summary>
        private bool onlyMyItems;
        public bool OnlyMyItems
        {
            get
            {
                return this.onlyMyItems;
            }
            set
            {
                this.onlyMyItems = value;
                OnPropertyChanged(() => this.OnlyMyItems);
            }
        }


        private string accountName2;
        [StringLength(150, ErrorMessageResourceName = "AccountNameErrorMessage", ErrorMessageResourceType = typeof(AppStrings))]
        [Display(Name = "AccountName", ResourceType = typeof(AppStrings))]
        public string AccountName2
        {
            get { return this.accountName2 ?? string.Empty; }
            set
            {
                this.accountName2 = value;
                OnPropertyChanged(() => this.AccountName2);
            }
        }



        /// <summary>
        /// The filters from here down to Ownership appear only in the advanced criteria
        /// (SelectedIndex not 0) and are ignored by the simple search.
        /// </summary>
        private string anyAddress;
        [StringLength(150, ErrorMessageResourceName = "AnyAddressErrorMessage", ErrorMessageResourceType = typeof(AppStrings))]
        [Display(Name = "AnyAddress", ResourceType = typeof(AppStrings))]
        public string AnyAddress
        {
            get { return this.anyAddress ?? string.Empty; }
            set
            {
                this.anyAddress = value;
                OnPropertyChanged(() => this.AnyAddress);
            }
        }


        private string anyPhone;
        [Display(Name = "AnyPhone", ResourceType = typeof(AppStrings))]
        [StringLength(25, ErrorMessageResourceName = "AnyPhoneErrorMessage", ErrorMessageResourceType = typeof(AppStrings))]
        public string AnyPhone
        {
            get { return this.anyPhone ?? string.Empty; }
            set
            {
                this.anyPhone = value;
                OnPropertyChanged(() => this.AnyPhone);
            }
        }



        private string website;
        [Display(Name = "Website", ResourceType = typeof(AppStrings))]
        [StringLength(255, ErrorMessageResourceName = "WebsiteErrorMessage", ErrorMessageResourceType = typeof(AppStrings))]
        public string Website
        {
            get { return this.website ?? string.Empty; }
            set
            {
                this.website = value;
                OnPropertyChanged(() => this.Website);
            }
        }



        private string city;
        [Display(Name = "City", ResourceType = typeof(AppStrings))]
        [StringLength(100, ErrorMessageResourceName = "CityErrorMessage", ErrorMessageResourceType = typeof(AppStrings))]
        public string City
        {
            get { return this.city ?? string.Empty; }
            set
            {
                this.city = value;
                OnPropertyChanged(() => this.City);
            }
        }



        private string anyEmail;
        [Display(Name = "AnyEmail", ResourceType = typeof(AppStrings))]
        [StringLength(255, ErrorMessageResourceName = "AnyEmailErrorMessage", ErrorMessageResourceType = typeof(AppStrings))]
        public string AnyEmail
        {
            get { return this.anyEmail ?? string.Empty; }
            set
            {
                this.anyEmail = value;
                OnPropertyChanged(() => this.AnyEmail);
            }
        }


        private string annualRevenue;
        [StringLength(25, ErrorMessageResourceName = "AnnualRevenueErrorMessage", ErrorMessageResourceType = typeof(AppStrings))]
        [Display(Name = "AnnualRevenue", ResourceType = typeof(AppStrings))]
        public string AnnualRevenue
        {
            get { return this.annualRevenue ?? string.Empty; }
            set
            {
                this.annualRevenue = value;
                OnPropertyChanged(() => this.AnnualRevenue);
            }
        }



        private string state;
        [Display(Name = "State", ResourceType = typeof(AppStrings))]
        [StringLength(100, ErrorMessageResourceName = "StateErrorMessage", ErrorMessageResourceType = typeof(AppStrings))]
        public string State
        {
            get { return this.state ?? string.Empty; }
            set
            {
                this.state = value;
                OnPropertyChanged(() => this.State);
            }
        }



        private string employees;
        [Display(Name = "Employees", ResourceType = typeof(AppStrings))]
        [StringLength(10, ErrorMessageResourceName = "EmployeesErrorMessage", ErrorMessageResourceType = typeof(AppStrings))]
        public string Employees
        {
            get { return this.employees ?? string.Empty; }
            set
            {
                this.employees = value;
                OnPropertyChanged(() => this.Employees);
            }
        }



        private string postalCode;
        [Display(Name = "PostalCode", ResourceType = typeof(AppStrings))]
        [StringLength(20, ErrorMessageResourceName = "PostalCodeErrorMessage", ErrorMessageResourceType = typeof(AppStrings))]
        public string PostalCode
        {
            get { return this.postalCode ?? string.Empty; }
            set
            {
                this.postalCode = value;
                OnPropertyChanged(() => this.PostalCode);
            }
        }



        private string country;
        [StringLength(255, ErrorMessageResourceName = "CountryErrorMessage", ErrorMessageResourceType = typeof(AppStrings))]
        [Display(Name = "Country", ResourceType = typeof(AppStrings))]
        public string Country
        {
            get { return this.country ?? string.Empty; }
            set
            {
                this.country = value;
                OnPropertyChanged(() => this.Country);
            }
        }



        private string tickerSymbol;
        [StringLength(10, ErrorMessageResourceName = "TickerSymbolErrorMessage", ErrorMessageResourceType = typeof(AppStrings))]
        [Display(Name = "TickerSymbol", ResourceType = typeof(AppStrings))]
        public string TickerSymbol
        {
            get { return this.tickerSymbol ?? string.Empty; }
            set
            {
                this.tickerSymbol = value;
                OnPropertyChanged(() => this.TickerSymbol);
            }
        }



        private string sICCode;
        [Display(Name = "SICCode", ResourceType = typeof(AppStrings))]
        [StringLength(10, ErrorMessageResourceName = "SICCodeErrorMessage", ErrorMessageResourceType = typeof(AppStrings))]
        public string SICCode
        {
            get { return this.sICCode ?? string.Empty; }
            set
            {
                this.sICCode = value;
                OnPropertyChanged(() => this.SICCode);
            }
        }


        private string rating;
        [Display(Name = "Rating", ResourceType = typeof(AppStrings))]
        [StringLength(25, ErrorMessageResourceName = "RatingErrorMessage", ErrorMessageResourceType = typeof(AppStrings))]
        public string Rating
        {
            get { return this.rating ?? string.Empty; }
            set
            {
                this.rating = value;
                OnPropertyChanged(() => this.Rating);
            }
        }


        private string ownership;
        [Display(Name = "Ownership", ResourceType = typeof(AppStrings))]
        [StringLength(100, ErrorMessageResourceName = "OwnershipErrorMessage", ErrorMessageResourceType = typeof(AppStrings))]
        public string Ownership
        {
            get { return this.ownership ?? string.Empty; }
            set
            {
                this.ownership = value;
                OnPropertyChanged(() => this.Ownership);
            }
        }


        /// <summary>
        /// Owner choices built by PopulateCombo: a "---None---" entry with an empty Id, followed by
        /// the users the domain context returns.
        /// </summary>
        private IEnumerable<SelectUserInfo> assignedTos;
        public IEnumerable<SelectUserInfo> AssignedTos
        {
            get
            {
                return this.assignedTos;
            }
            set
            {
                this.assignedTos = value;
                OnPropertyChanged(() => this.AssignedTos);
            }
        }

        /// <summary>
        /// Owner filter for the advanced search, sent as UserID; an empty string sends no owner.
        /// PopulateCombo resets it on every reloading navigation.
        /// </summary>
        private string assignedTo;
        public string AssignedTo
        {
            get
            {
                return this.assignedTo ?? string.Empty;
            }
            set
            {
                this.assignedTo = value;
                OnPropertyChanged(() => this.AssignedTo);
            }
        }

        private IEnumerable<string> accountTypes;
        public IEnumerable<string> AccountTypes
        {
            get
            {
                return this.accountTypes;
            }
            set
            {
                this.accountTypes = value;
                OnPropertyChanged(() => this.AccountTypes);
            }
        }

        /// <summary>
        /// Account type chosen for the advanced search. A blank value is never kept: the setter
        /// replaces it with the first entry of AccountTypes.
        /// </summary>
        private string accountType;
        public string AccountType
        {
            get
            {
                return this.accountType ?? string.Empty;
            }
            set
            {
                this.accountType = value;
                // Assigning null, "" or whitespace selects AccountTypes.FirstOrDefault().
                // ClickClear and PopulateCombos depend on this, so AccountTypes must already be
                // set when this setter runs.
                if (string.IsNullOrWhiteSpace(accountType))
                    accountType = AccountTypes.FirstOrDefault();
                OnPropertyChanged(() => this.AccountType);
            }
        }

        private IEnumerable<string> industries;
        public IEnumerable<string> Industries
        {
            get
            {
                return this.industries;
            }
            set
            {
                this.industries = value;
                OnPropertyChanged(() => this.Industries);
            }
        }

        /// <summary>
        /// Industry chosen for the advanced search, with the same fallback to the first list entry
        /// as AccountType.
        /// </summary>
        private string industry;
        public string Industry
        {
            get
            {
                return this.industry ?? string.Empty;
            }
            set
            {
                this.industry = value;

                // If the first entry of Industries is the "---None---" placeholder, clearing lands
                // on it, and GetSearchCriteria then sends an empty Industry filter.
                if (string.IsNullOrWhiteSpace(industry))
                    industry = Industries.FirstOrDefault();
                OnPropertyChanged(() => this.Industry);
            }
        }

        #endregion

        #region Private

        /// <summary>
        /// The one query parameter shared with the data view. Changing its Value is how new
        /// criteria reach the next Load.
        /// </summary>
        private Parameter param;
        private PagedCollectionView data;
        /// <summary>
        /// True only after a navigation without the only-my-items flag; read by CanClickReport.
        /// </summary>
        private bool enableReport;

        #endregion
        #endregion
        #region Private Methods
        /// <summary>
        /// Validation runs first; with errors, neither the stored criteria nor the current page
        /// changes. Otherwise the active field set is serialized into param and the first load is
        /// started.
        /// </summary>
        private void ClickSearch()
        {
            this.ValidateAll();
            if (this.HasErrors) return;
            param.Value = GetSearchCriteria();
            LoadData();
        }

        /// <summary>
        /// Resets every filter but does not reload, and it leaves SelectedIndex and the current
        /// results as they are. AccountType and Industry fall back to their list's first entry
        /// instead of staying empty.
        /// </summary>
        private void ClickClear()
        {
            AccountName1 = String.Empty;
            BillingCity = String.Empty;
            PhoneOffice = String.Empty;
            BillingStreet = String.Empty;
            BillingCountry = String.Empty;
            OnlyMyItems = false;
            AccountName2 = String.Empty;
            AnyAddress = String.Empty;
            AnyPhone = String.Empty;
            Website = String.Empty;
            City = String.Empty;
            AnyEmail = String.Empty;
            AnnualRevenue = String.Empty;
            State = String.Empty;
            Employees = String.Empty;
            PostalCode = String.Empty;
            Country = String.Empty;
            TickerSymbol = String.Empty;
            SICCode = String.Empty;
            Rating = String.Empty;
            Ownership = String.Empty;
            AssignedTo = String.Empty;
            AccountType = String.Empty;
            Industry = String.Empty;
        }

        /// <summary>
        /// An empty id together with mode "Add" tells AccountView that no existing account is
        /// meant.
        /// </summary>
        private void ClickAdd()
        {
            this.ExecuteCommand(string.Empty, "Add");
        }

        private bool CanClick()
        {
            return (selectedRow != null);
        }

        /// <summary>
        /// CanClick keeps this reachable only with a row selected, so selectedRow.Id is read from a
        /// non-null row; the same holds for Delete, View and Log.
        /// </summary>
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

        /// <summary>
        /// Sends the change log view the caller, the data kind, the account id, the account name as
        /// caption, and a comment text, after clearing any parameters left from earlier
        /// navigations.
        /// </summary>
        private void ClickLog()
        {
            this.ClearParameters();
            this.AddParameter(AppStrings.caller, "AccountsView");
            this.AddParameter(AppStrings.data, AppStrings.Account);
            this.AddParameter(AppStrings.id, selectedRow.Id);
            this.AddParameter(AppStrings.caption, selectedRow.AccountName);
            this.AddParameter(AppStrings.comment, AppStrings.AccountLogComment);
            this.Redirect("ChangeLogView");
        }

        /// <summary>
        /// The report receives the same criteria XML a search would build from the current fields,
        /// under "sc", with a fixed id of "1". This criteria may differ from what is shown if the
        /// fields were edited after the last search.
        /// </summary>
        private void ClickReport()
        {
            this.ValidateAll();
            if (this.HasErrors) return;
            string sc = GetSearchCriteria();

            this.ClearParameters();
            this.AddParameter(AppStrings.caller, "AccountsView");
            this.AddParameter(AppStrings.id, "1");
            this.AddParameter("sc", sc);
            this.Redirect("ReportViewer");
        }

        /// <summary>
        /// Export also builds fresh criteria from the current fields. It uses the data view's
        /// domain context, so outside design mode it goes through the same context as the grid.
        /// </summary>
        private void ClickExport()
        {
            this.ValidateAll();
            if (this.HasErrors) return;
            CrmDomainContext cxt = this.data.DomainContext as CrmDomainContext;
            string sc = GetSearchCriteria();
            Globals.ExportData(cxt, "Accounts", sc);
        }

        private bool CanClickReport()
        {
            return this.enableReport;
        }

        /// <summary>
        /// Shared by Add, Edit, Delete and View: parameters are cleared before the id and mode are
        /// added, so no value from an earlier navigation reaches AccountView.
        /// </summary>
        private void ExecuteCommand(string itemID, string mode)
        {
            this.ClearParameters();
            this.AddParameter(AppStrings.id, itemID);
            this.AddParameter(AppStrings.mode, mode);
            this.Redirect("AccountView");
        }
        #endregion
        #region Public Methods




        public void LoadData()
        {
            // The view is created in both constructor branches; the check only keeps a missing
            // view from failing here.
            if (this.data != null)
            {
                this.data.Load();
            }
        }

        /// <summary>
        /// The chained assignment sets AccountType and then Industry to an empty string, and each
        /// setter turns that into the first entry of its list.
        /// </summary>
        private void PopulateCombos()
        {
            Industries = Globals.Industries;
            AccountTypes = Globals.AccountTypes;
            Industry = AccountType = string.Empty;
        }

        /// <summary>
        /// If the domain context is not a CrmDomainContext, as in design mode where none is set,
        /// the list holds only the "---None---" entry. A null result from GetSelectUserInfo gives
        /// the same outcome.
        /// </summary>
        private void PopulateCombo()
        {
            ObservableCollection<FenleRex.Web.Models.SelectUserInfo> f = new ObservableCollection<FenleRex.Web.Models.SelectUserInfo>();
            f.Add(new FenleRex.Web.Models.SelectUserInfo { Id = "", FullName = "---None---" });
            var cxt = this.data.DomainContext as CrmDomainContext;
            if (cxt != null)
            {
                var v = cxt.GetSelectUserInfo("");
                if (v != null)
                {
                    foreach (var item in v)
                        f.Add(item);
                }

            }
            AssignedTos = f;
            AssignedTo = string.Empty;
        }

        /// <summary>
        /// The result is one Criteria/Data element whose attributes carry every field of the active
        /// set. For example, SelectedIndex 0 with AccountName1 "Acme", OnlyMyItems false and all
        /// else empty gives SelectedIndex="0" AccountName="Acme", with BillingCity through UserID
        /// all set to "".
        /// </summary>
        private string GetSearchCriteria()
        {
            XDocument doc;
            if (SelectedIndex == 0)
            {
                // In the simple set, OnlyMyItems is the only way to filter by user; AssignedTo
                // plays no part.
                doc = new XDocument(
                        new XElement("Criteria",
                            new XElement("Data",
                                new XAttribute("SelectedIndex", SelectedIndex),
                                new XAttribute("AccountName", AccountName1),
                                new XAttribute("BillingCity", BillingCity),
                                new XAttribute("PhoneOffice", PhoneOffice),
                                new XAttribute("BillingStreet", BillingStreet),
                                new XAttribute("BillingCountry", BillingCountry),
                                new XAttribute("UserID", OnlyMyItems ? AppHelper.CurrentUser.UserId : "")
                            )
                        )
                );
            }
            else
            {
                // In the advanced set, UserID comes from AssignedTo and OnlyMyItems is ignored.
                // The "---None---" placeholder for type and industry becomes an empty attribute,
                // so it acts as no filter.
                doc = new XDocument(
                       new XElement("Criteria",
                           new XElement("Data",
                               new XAttribute("SelectedIndex", SelectedIndex),
                               new XAttribute("AccountName", AccountName2),
                               new XAttribute("AnyAddress", AnyAddress),
                               new XAttribute("AnyPhone", AnyPhone),
                               new XAttribute("Website", Website),
                               new XAttribute("City", City),
                               new XAttribute("AnyEmail", AnyEmail),
                               new XAttribute("AnnualRevenue", AnnualRevenue),
                               new XAttribute("State", State),
                               new XAttribute("Employees", Employees),
                               new XAttribute("PostalCode", PostalCode),
                               new XAttribute("Country", Country),
                               new XAttribute("TickerSymbol", TickerSymbol),
                               new XAttribute("SICCode", SICCode),
                               new XAttribute("Rating", Rating),
                               new XAttribute("Ownership", Ownership),
                               new XAttribute("UserID", AssignedTo),
                               new XAttribute("AccountType", AccountType == "---None---" ? "" : AccountType),
                               new XAttribute("Industry", Industry == "---None---" ? "" : Industry)
                               )
                           )
               );
            }
            // XDocument.ToString returns the indented XML text without a declaration; that text
            // becomes the query parameter and the report and export argument.
            return doc.ToString();

        }
        #endregion

        #region INavigationAware members
        /// <summary>
        /// A reload value of "0" keeps the current list, filters and report state untouched. Every
        /// other navigation refills the owner list, which also clears AssignedTo, and reloads the
        /// data.
        /// </summary>
        protected override void NavigatedTo(NavigationContext navigationContext)
        {
            if (navigationContext.Parameters[AppStrings.reload] == "0")
                return;
            //Reload Account Info
            PopulateCombo();
            // With the only-my-items flag the report stays disabled, and the criteria are rebuilt
            // so the current user's id is included; this takes effect only while SelectedIndex is
            // 0.
            if (navigationContext.Parameters[AppStrings.OnlyMyItems1] == "1")
            {
                this.enableReport = false;
                OnlyMyItems = true;
                // The query parameter is refreshed here on the "only my items" path. On the other
                // path LoadData reuses whatever criteria the last search stored in param, or the
                // empty string set in the constructor, unless the user filter has to be dropped.
                param.Value = GetSearchCriteria();
            }
            else
            {
                // Without the flag the report is enabled. A filter left over from a previous
                // only-my-items visit is switched off and the criteria rebuilt, so the user filter
                // is not carried into this load.
                this.enableReport = true;
                if (OnlyMyItems)
                {
                    OnlyMyItems = false;
                    param.Value = GetSearchCriteria();
                }
            }
            (this.ReportCommand as DelegateCommand).RaiseCanExecuteChanged();
            // Runs on every reloading navigation, whichever branch was taken, with whatever
            // criteria param now holds.
            LoadData();
        }
        #endregion
    }
}
