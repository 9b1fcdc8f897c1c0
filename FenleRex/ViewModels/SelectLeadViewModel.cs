/*
 * A view model for a lead-search popup. It validates the typed criteria, packs them into one XML
 * string and loads matching leads ten per page from the "GetSelectLeadInfo" query. When the view
 * is first opened, NavigatedTo records the calling view, fills the assigned-user list and loads
 * results. When it is reached again from a child picker, it only copies the returned account name
 * into the criteria. The shared Parameter object carries the current criteria into every load, and
 * the stored caller is where Select and Cancel send the user back.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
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
    public class SelectLeadViewModel : ViewModelBase<SelectLeadViewModel>
    {
        /// <summary>
        /// Same instance that is added to data.QueryParameters, so changing its Value alters what
        /// the next Load sends. It stays null in design mode.
        /// </summary>
        Parameter param;
        /// <summary>
        /// Stays null in design mode, which is why LoadData checks for null before loading.
        /// </summary>
        PagedCollectionView data;

        public SelectLeadViewModel()
        {
            SelectAccountNameCommand = new DelegateCommand(ClickSelectAccountName);
            ClearAccountNameCommand = new DelegateCommand(ClickClearAccountName);
            SearchCommand = new DelegateCommand(ClickSearch);
            ClearCommand = new DelegateCommand(ClickClear);
            // Select is enabled only while CanClick sees a selected row; the SelectedRow setter
            // re-raises this check.
            SelectCommand = new DelegateCommand(ClickSelect, CanClick);
            CancelCommand = new DelegateCommand(ClickCancel);

            // The domain context, query and paging are built only at run time, not in the
            // designer.
            if (!AppHelper.IsInDesignMode)
            {
                data = new PagedCollectionView();
                data.DomainContext = new CrmDomainContext();
                // Any change to the paged view is reported as a change of Data, so bindings to
                // Data refresh after each load or page change.
                data.CollectionChanged += (s, e) => { OnPropertyChanged("Data"); };
                data.QueryName = "GetSelectLeadInfo";

                // Starts with empty criteria until ClickSearch writes the XML into Value.
                param = new Parameter { ParameterName = "searchCriteria", Value = "" };
                data.QueryParameters.Add(param);

                data.PageSize = 10;
                // Runs after each completed load, including paging.
                data.LoadedData += (s, e) =>
                {
                    TrackerHelper.UpdateTracker(AppStrings.Leads, AppStrings.popup);
                };
            }
            // Fills the combo lists before their selections are set, which the blank-value
            // fallback in those setters needs.
            PopulateCombos();
            AddAllAttributeValidators();
        }

        #region ICommand's

        public ICommand SelectAccountNameCommand { get; set; }
        public ICommand ClearAccountNameCommand { get; set; }
        public ICommand SearchCommand { get; private set; }
        public ICommand ClearCommand { get; private set; }
        public ICommand SelectCommand { get; private set; }
        public ICommand CancelCommand { get; private set; }

        #endregion

        #region Properties

        public System.Collections.IEnumerable Data
        {
            get { return this.data; }
        }

        SelectLeadInfo selectedRow;
        /// <summary>
        /// Changing the row re-evaluates SelectCommand, so the Select button turns on or off at
        /// once.
        /// </summary>
        public SelectLeadInfo SelectedRow
        {
            get { return selectedRow; }
            set
            {
                selectedRow = value;
                OnPropertyChanged(() => SelectedRow);
                (SelectCommand as DelegateCommand).RaiseCanExecuteChanged();
            }
        }

        string firstName;
        [Display(Name = "FirstName", ResourceType = typeof(AppStrings))]
        [StringLength(100, ErrorMessageResourceName = "FirstNameErrorMessage1", ErrorMessageResourceType = typeof(AppStrings))]
        public string FirstName
        {
            // A null field reads as an empty string. The XAttribute constructor rejects a null
            // value, so without this ClickSearch would throw for a field the user never touched.
            get { return firstName ?? string.Empty; }
            set
            {
                firstName = value;
                OnPropertyChanged(() => FirstName);
            }
        }

        string lastName;
        [StringLength(100, ErrorMessageResourceName = "LastNameErrorMessage1", ErrorMessageResourceType = typeof(AppStrings))]

        [Display(Name = "LastName", ResourceType = typeof(AppStrings))]
        public string LastName
        {
            get { return lastName ?? string.Empty; }
            set
            {
                lastName = value;
                OnPropertyChanged(() => LastName);
            }
        }

        bool onlyMyItems;
        public bool OnlyMyItems
        {
            get { return onlyMyItems; }
            set
            {
                onlyMyItems = value;
                OnPropertyChanged(() => OnlyMyItems);
            }
        }

        IEnumerable<string> leadSources;
        public IEnumerable<string> LeadSources
        {
            get { return leadSources; }
            set
            {
                leadSources = value;
                OnPropertyChanged(() => LeadSources);
            }
        }

        string leadSource;
        /// <summary>
        /// A blank value falls back to the first item of LeadSources, so LeadSources must be set
        /// before a blank is assigned. For example, ClickClear sets "" and the property becomes the
        /// first entry; if that entry is "---None---", ClickSearch sends "".
        /// </summary>
        public string LeadSource
        {
            get { return leadSource; }
            set
            {
                leadSource = value;
                if (string.IsNullOrWhiteSpace(leadSource))
                {
                    leadSource = this.LeadSources.FirstOrDefault();
                }

                OnPropertyChanged(() => LeadSource);
            }
        }

        string accountName;
        [Display(Name = "AccountName", ResourceType = typeof(AppStrings))]
        [StringLength(255, ErrorMessageResourceName = "AccountNameErrorMessage", ErrorMessageResourceType = typeof(AppStrings))]
        public string AccountName
        {
            get { return accountName ?? string.Empty; }
            set
            {
                accountName = value;
                OnPropertyChanged(() => AccountName);
            }
        }

        string anyAddress;
        [StringLength(150, ErrorMessageResourceName = "AnyAddressErrorMessage", ErrorMessageResourceType = typeof(AppStrings))]

        [Display(Name = "AnyAddress", ResourceType = typeof(AppStrings))]
        public string AnyAddress
        {
            get { return anyAddress ?? string.Empty; }
            set
            {
                anyAddress = value;
                OnPropertyChanged(() => AnyAddress);
            }
        }

        string city;
        [Display(Name = "City", ResourceType = typeof(AppStrings))]
        [StringLength(100, ErrorMessageResourceName = "CityErrorMessage", ErrorMessageResourceType = typeof(AppStrings))]
        public string City
        {
            get { return city ?? string.Empty; }
            set
            {
                city = value;
                OnPropertyChanged(() => City);
            }
        }

        string state;
        [Display(Name = "State", ResourceType = typeof(AppStrings))]
        [StringLength(100, ErrorMessageResourceName = "StateErrorMessage", ErrorMessageResourceType = typeof(AppStrings))]
        public string State
        {
            get { return state ?? string.Empty; }
            set
            {
                state = value;
                OnPropertyChanged(() => State);
            }
        }

        string country;
        [Display(Name = "Country", ResourceType = typeof(AppStrings))]
        [StringLength(255, ErrorMessageResourceName = "CountryErrorMessage", ErrorMessageResourceType = typeof(AppStrings))]
        public string Country
        {
            get { return country ?? string.Empty; }
            set
            {
                country = value;
                OnPropertyChanged(() => Country);
            }
        }

        IEnumerable<string> doNotCalls;
        public IEnumerable<string> DoNotCalls
        {
            get { return doNotCalls; }
            set
            {
                doNotCalls = value;
                OnPropertyChanged(() => DoNotCalls);
            }
        }

        string doNotCall;
        /// <summary>
        /// Same blank-to-first-item fallback as LeadSource, using DoNotCalls, which must already be
        /// set.
        /// </summary>
        public string DoNotCall
        {
            get { return doNotCall; }
            set
            {
                doNotCall = value;
                if (string.IsNullOrWhiteSpace(doNotCall))
                {
                    doNotCall = this.DoNotCalls.FirstOrDefault();
                }

                OnPropertyChanged(() => DoNotCall);
            }
        }

        string anyPhone;
        [StringLength(25, ErrorMessageResourceName = "AnyPhoneErrorMessage", ErrorMessageResourceType = typeof(AppStrings))]

        [Display(Name = "AnyPhone", ResourceType = typeof(AppStrings))]
        public string AnyPhone
        {
            get { return anyPhone ?? string.Empty; }
            set
            {
                anyPhone = value;
                OnPropertyChanged(() => AnyPhone);
            }
        }

        string anyEmail;
        [Display(Name = "AnyEmail", ResourceType = typeof(AppStrings))]
        [StringLength(255, ErrorMessageResourceName = "AnyEmailErrorMessage", ErrorMessageResourceType = typeof(AppStrings))]
        public string AnyEmail
        {
            get { return anyEmail ?? string.Empty; }
            set
            {
                anyEmail = value;
                OnPropertyChanged(() => AnyEmail);
            }
        }

        string postalCode;
        [Display(Name = "PostalCode", ResourceType = typeof(AppStrings))]
        [StringLength(20, ErrorMessageResourceName = "PostalCodeErrorMessage", ErrorMessageResourceType = typeof(AppStrings))]
        public string PostalCode
        {
            get { return postalCode ?? string.Empty; }
            set
            {
                postalCode = value;
                OnPropertyChanged(() => PostalCode);
            }
        }

        IEnumerable<string> statuses;
        public IEnumerable<string> Statuses
        {
            get { return statuses; }
            set
            {
                statuses = value;
                OnPropertyChanged(() => Statuses);
            }
        }

        string status;
        /// <summary>
        /// Same blank-to-first-item fallback as LeadSource, using Statuses, which must already be
        /// set.
        /// </summary>
        public string Status
        {
            get { return status; }
            set
            {
                status = value;
                if (string.IsNullOrWhiteSpace(status))
                {
                    status = this.Statuses.FirstOrDefault();
                }

                OnPropertyChanged(() => Status);
            }
        }

        IEnumerable<SelectUserInfo> assignedTos;
        /// <summary>
        /// PopulateCombo fills this with a leading "---None---" entry whose Id is empty, followed
        /// by the users from the domain context.
        /// </summary>
        public IEnumerable<SelectUserInfo> AssignedTos
        {
            get { return assignedTos; }
            set
            {
                assignedTos = value;
                OnPropertyChanged(() => AssignedTos);
            }
        }

        string assignedTo;
        /// <summary>
        /// Written unchanged into the UserID attribute of the search XML, so an empty value reaches
        /// the query as "".
        /// </summary>
        public string AssignedTo
        {
            get { return assignedTo ?? string.Empty; }
            set
            {
                assignedTo = value;
                OnPropertyChanged(() => AssignedTo);
            }
        }

        #endregion

        #region ICommand's Implementation

        /// <summary>
        /// Search for the matching Lead based on the given search criteria
        ///  and show in the datagrid
        /// </summary>
        private void ClickSearch()
        {
            // Every length rule from the StringLength attributes is checked first. One failure,
            // such as a 26-character AnyPhone against its limit of 25, stops the search before any
            // query is sent.
            ValidateAll();
            if (HasErrors)
                return;

            // Produces one element of the form <Criteria><Data FirstName="..." LastName="..." ...
            // UserID="..." /></Criteria>. Every field is always present, and an unfilled field
            // appears as an empty attribute.
            XDocument xDoc = new XDocument(new XElement("Criteria",
                new XElement("Data",
                new XAttribute("FirstName", FirstName),
                new XAttribute("LastName", LastName),
                new XAttribute("AccountName", AccountName),
                new XAttribute("AnyAddress", AnyAddress),
                new XAttribute("City", City),
                new XAttribute("State", State),
                new XAttribute("Country", Country),
                new XAttribute("DoNotCall", DoNotCall == "---None---" ? "" : DoNotCall),
                new XAttribute("AnyPhone", AnyPhone),
                new XAttribute("AnyEmail", AnyEmail),
                new XAttribute("PostalCode", PostalCode),
                new XAttribute("LeadSource", LeadSource == "---None---" ? "" : LeadSource),
                new XAttribute("Status", Status == "---None---" ? "" : Status),
                new XAttribute("UserID", AssignedTo))));

            // The parameter is already in the view's QueryParameters, so replacing its Value is
            // enough before reloading.
            param.Value = xDoc.ToString();
            LoadData();
        }

        /// <summary>
        /// Clear the values entered in the fields to search 
        /// and clear the matching values in 
        /// the datagrid
        /// </summary>
        private void ClickClear()
        {
            // Text fields are set to empty strings, while the three combo selections go through
            // their setters' fallback and end up on the first entry of each list.
            this.FirstName = this.LastName = string.Empty;
            this.LeadSource = string.Empty;
            this.OnlyMyItems = false;
            this.AccountName = string.Empty;
            this.AnyAddress = this.City = this.State = this.Country = this.PostalCode = string.Empty;
            this.DoNotCall = string.Empty;
            this.AnyPhone = this.AnyEmail = string.Empty;
            this.Status = string.Empty;
            this.AssignedTo = string.Empty;

        }

        /// <summary>
        /// Opens the account picker. Its result comes back through NavigatedTo and GetMessage as
        /// the AccountName.
        /// </summary>
        private void ClickSelectAccountName()
        {
            ExecuteCommand("SelectAccountView");
        }

        private void ClickClearAccountName()
        {
            this.AccountName = string.Empty;
        }

        /// <summary>
        /// Reached only when CanClick has allowed it, so SelectedRow is non-null here. The caller
        /// receives the Lead type plus the chosen lead's FullName.
        /// </summary>
        private void ClickSelect()
        {
            this.ClearParameters();

            AddParameter(AppStrings.messageInfoType, AppStrings.Lead);
            // Sent under msg, the key that NavigatedTo reads on the receiving side.
            AddParameter(AppStrings.msg, SelectedRow.FullName);

            this.Redirect(caller);
        }

        private bool CanClick()
        {
            return !object.ReferenceEquals(selectedRow, null);
        }

        /// <summary>
        /// Replies with the Lead type but no msg. A receiver that, like GetMessage here, ignores a
        /// blank message therefore keeps its current value.
        /// </summary>
        private void ClickCancel()
        {
            this.ClearParameters();
            AddParameter(AppStrings.messageInfoType, AppStrings.Lead);
            this.Redirect(caller);
        }

        #endregion

        #region Helper Methods

        /// <summary>
        /// Method that performs the actual operation of 
        /// reloading the collection view.
        /// </summary>
        public void LoadData()
        {
            // Skips loading when the view was never built, as in design mode.
            if (this.data != null)
                this.data.Load();
        }

        /// <summary>
        /// Populate the values to be shown in the combo box's dropdown.
        /// </summary>
        private void PopulateCombos()
        {
            // Lists are assigned first because the following blank assignments make each setter
            // call FirstOrDefault on its list.
            LeadSources = Globals.LeadSources;
            Statuses = Globals.LeadStatuses;
            DoNotCalls = Globals.DoNotCalls;

            // The chained assignment hands "" to each setter, so every selection lands on its
            // list's first entry.
            LeadSource = Status = DoNotCall = string.Empty;
        }

        /// <summary>
        /// Builds the assigned-user list from the domain context of the paged view, with an
        /// empty-Id "---None---" entry always first. If there is no context or no query, only that
        /// entry remains.
        /// </summary>
        private void PopulateCombo()
        {
            var data = new ObservableCollection<SelectUserInfo>();
            data.Add(new SelectUserInfo { Id = "", FullName = "---None---" });
            // The local data list shadows the field, so this.data is needed to reach the paged
            // view.
            var domainContext = this.data.DomainContext as CrmDomainContext;
            IQueryable<SelectUserInfo> userQuery;
            if (domainContext != null)
            {
                userQuery = domainContext.GetSelectUserInfo(string.Empty);

                if (userQuery != null)
                    foreach (var r in userQuery)
                        data.Add(r);
            }

            // The current choice is saved, and after the list is replaced it is assigned and
            // raised again against the new items.
            var s = AssignedTo;
            AssignedTos = data;
            AssignedTo = s;
        }

        /// <summary>
        /// Clears earlier parameters and names this view as caller so the target view knows where
        /// to send its answer.
        /// </summary>
        private void ExecuteCommand(string viewSource)
        {
            ClearParameters();
            AddParameter(AppStrings.caller, "SelectLeadView");
            this.Redirect(viewSource);
        }

        /// <summary>
        /// Only an answer of type Account is used, and it fills AccountName. A blank message or any
        /// other type leaves the criteria as they are.
        /// </summary>
        private void GetMessage(string messageInfoType, string message)
        {
            if (string.IsNullOrWhiteSpace(message))
                return;

            if (messageInfoType == AppStrings.Account)
            {
                AccountName = message;
            }
        }

        #endregion

        #region Overridden Methods

        /// <summary>
        /// Set only when the view is opened fresh, then used by ClickSelect and ClickCancel to
        /// return to that view. A return from the account picker leaves it unchanged.
        /// </summary>
        string caller;
        protected override void NavigatedTo(NavigationContext navigationContext)
        {
            // A reload value of "0" leaves the view exactly as it was: criteria, caller and
            // results all stay.
            if (navigationContext.Parameters[AppStrings.reload] == "0")
                return;

            string lastModel = navigationContext.Parameters[AppStrings.messageInfoType];

            // No message type means a fresh open from a caller. The caller is recorded, the user
            // list is refreshed and results load with the current criteria.
            if (string.IsNullOrWhiteSpace(lastModel))
            {
                this.caller = navigationContext.Parameters[AppStrings.caller];
                this.PopulateCombo();

                this.LoadData();
            }
            else
            {
                // Otherwise the navigation is a reply from a child view, handled by GetMessage
                // without reloading.
                string message = navigationContext.Parameters[AppStrings.msg];
                GetMessage(lastModel, message);
            }
        }

        #endregion
    }
}
