/*
 * Runs an advanced contact search for a picker: the search fields are written as one XML string
 * into the searchCriteria parameter of a paged GetContactInfo query, loaded ten rows at a time.
 * NavigatedTo stores the caller and target, rebuilds the assigned-to list and loads, unless its
 * reload parameter is "0". ClickSearch rebuilds the criteria before each load. Select and Cancel
 * both return to the caller by Redirect with message type Contact and the caller's target; Select
 * also adds the chosen row's full name as msg and its id. The select command is enabled only while
 * a row is selected.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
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
    /// <summary>
    /// Contact picker (SelectContactView). It pages GetContactInfo with the advanced contact
    /// criteria and hands back the contact's full name as msg (the name GetParentId resolves), its
    /// id as id and the caller's target unchanged.
    /// </summary>
    public class SelectContactViewModel : ViewModelBase<SelectContactViewModel>
    {
        /// <summary>
        /// The one query parameter; ClickSearch overwrites its Value with new XML before each
        /// search load. It stays null in design mode.
        /// </summary>
        private Parameter param;
        /// <summary>
        /// Paged source behind Data. It is null in design mode, which is why LoadData checks it.
        /// </summary>
        private PagedCollectionView data;
        /// <summary>
        /// Navigation name taken from NavigatedTo; both Select and Cancel redirect to it.
        /// </summary>
        private string caller;
        /// <summary>
        /// Handed back unchanged on Select and Cancel. This picker never reads it.
        /// </summary>
        private string target;

        public SelectContactViewModel()
        {
            SearchCommand = new DelegateCommand(ClickSearch);
            ClearCommand = new DelegateCommand(ClickClear);
            SelectCommand = new DelegateCommand(ClickSelect, CanClick);
            CancelCommand = new DelegateCommand(ClickCancel);
            if (!AppHelper.IsInDesignMode)
            {
                data = new PagedCollectionView();
                data.DomainContext = new CrmDomainContext();
                // Data always returns the same object, so a PropertyChanged for "Data" on each
                // collection change makes bindings re-read it after every load.
                data.CollectionChanged += (s, e) => OnPropertyChanged("Data");
                data.QueryName = "GetContactInfo";
                param = new Parameter { ParameterName = "searchCriteria", Value = "" };
                data.QueryParameters.Add(param);
                data.PageSize = 10;
                // Runs after each load, including the loads from navigation, not only those from
                // searches.
                data.LoadedData += (s, e) => TrackerHelper.UpdateTracker(AppStrings.Contacts, AppStrings.popup);
            }
            // The lists must be set before the next line, because the DoNotCall and LeadSource
            // setters call FirstOrDefault on them.
            DoNotCalls = Globals.DoNotCalls;
            LeadSources = Globals.LeadSources;
            // The chained assignment gives both properties string.Empty. Each setter then replaces
            // the blank with the first entry of its list, or with null when the list is empty; the
            // getter shows null as "".
            DoNotCall = LeadSource = string.Empty;
        }

        public ICommand SearchCommand { get; private set; }
        public ICommand ClearCommand { get; private set; }
        public ICommand SelectCommand { get; private set; }
        public ICommand CancelCommand { get; private set; }

        public System.Collections.IEnumerable Data
        {
            get { return data; }
        }

        private ContactInfo selectedRow;
        public ContactInfo SelectedRow
        {
            get { return selectedRow; }
            // Calls RaiseCanExecuteChanged so the select button follows the selection. CanClick is
            // true only for a non-null row.
            set
            {
                selectedRow = value;
                OnPropertyChanged(() => SelectedRow);
                (SelectCommand as DelegateCommand).RaiseCanExecuteChanged();
            }
        }

        private string firstName;
        /// <summary>
        /// Like every string field here, a null is returned as "". XAttribute throws on a null
        /// value, so GetSearchCriteria depends on this.
        /// </summary>
        public string FirstName
        {
            get { return firstName ?? string.Empty; }
            set
            {
                firstName = value;
                OnPropertyChanged(() => FirstName);
            }
        }

        private string lastName;
        public string LastName
        {
            get { return lastName ?? string.Empty; }
            set
            {
                lastName = value;
                OnPropertyChanged(() => LastName);
            }
        }

        private string accountName;
        public string AccountName
        {
            get { return accountName ?? string.Empty; }
            set
            {
                accountName = value;
                OnPropertyChanged(() => AccountName);
            }
        }

        private string assistant;
        public string Assistant
        {
            get { return assistant ?? string.Empty; }
            set
            {
                assistant = value;
                OnPropertyChanged(() => Assistant);
            }
        }

        private string anyAddress;
        public string AnyAddress
        {
            get { return anyAddress ?? string.Empty; }
            set
            {
                anyAddress = value;
                OnPropertyChanged(() => AnyAddress);
            }
        }

        private string city;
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
        public string AnyEmail
        {
            get { return anyEmail ?? string.Empty; }
            set
            {
                anyEmail = value;
                OnPropertyChanged(() => AnyEmail);
            }
        }

        public IEnumerable<string> DoNotCalls { get; private set; }

        private string doNotCall;
        /// <summary>
        /// A blank or whitespace value is replaced by the first entry of DoNotCalls. ClickClear
        /// setting "" therefore selects that entry and does not leave the field empty.
        /// </summary>
        public string DoNotCall
        {
            get { return doNotCall ?? string.Empty; }
            set
            {
                doNotCall = value;
                if (string.IsNullOrWhiteSpace(doNotCall))
                    doNotCall = DoNotCalls.FirstOrDefault();
                OnPropertyChanged(() => DoNotCall);
            }
        }

        public IEnumerable<string> LeadSources { get; private set; }

        private string leadSource;
        /// <summary>
        /// Blank input falls back to the first entry of LeadSources, as DoNotCall does.
        /// </summary>
        public string LeadSource
        {
            get { return leadSource ?? string.Empty; }
            set
            {
                leadSource = value;
                if (string.IsNullOrWhiteSpace(leadSource))
                    leadSource = LeadSources.FirstOrDefault();
                OnPropertyChanged(() => LeadSource);
            }
        }

        private IEnumerable<SelectUserInfo> assignedTos;
        /// <summary>
        /// Filled by PopulateCombo on each full navigation: a "---None---" entry with Id "" comes
        /// first, then the users from GetSelectUserInfo.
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

        private string assignedTo;
        /// <summary>
        /// Sent as the UserID attribute. "" matches the Id of the "---None---" entry.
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

        private void ClickSearch()
        {
            // The criteria must be written before LoadData, since the load sends whatever param
            // holds.
            param.Value = GetSearchCriteria();
            LoadData();
        }

        /// <summary>
        /// This resets the fields only and does not reload. param keeps the last search, so the
        /// grid, and any later LoadData from NavigatedTo, still use the old criteria until Search
        /// is pressed.
        /// </summary>
        private void ClickClear()
        {
            FirstName = LastName = AccountName = Assistant = string.Empty;
            AnyAddress = City = State = PostalCode = Country = AnyPhone = AnyEmail = string.Empty;
            // DoNotCall and LeadSource end up at their lists' first entries through their setters,
            // not at "".
            DoNotCall = LeadSource = AssignedTo = string.Empty;
        }

        private bool CanClick()
        {
            return selectedRow != null;
        }

        /// <summary>
        /// Needs a selected row: SelectedRow is read directly, and CanClick keeps the command
        /// disabled without one.
        /// </summary>
        private void ClickSelect()
        {
            // Parameters are cleared first, so only the four added here go with Redirect.
            ClearParameters();
            AddParameter(AppStrings.messageInfoType, AppStrings.Contact);
            AddParameter(AppStrings.msg, SelectedRow.FullName);
            AddParameter(AppStrings.id, SelectedRow.Id);
            AddParameter(AppStrings.target, target);
            Redirect(caller);
        }

        /// <summary>
        /// Sends the message type and target but no msg or id.
        /// </summary>
        private void ClickCancel()
        {
            ClearParameters();
            AddParameter(AppStrings.messageInfoType, AppStrings.Contact);
            AddParameter(AppStrings.target, target);
            Redirect(caller);
        }

        /// <summary>
        /// Every attribute is always present and empty when unset. For example, FirstName "Ann"
        /// with nothing else filled gives &lt;Criteria&gt;&lt;Data FirstName="Ann" LastName="" ...
        /// UserID="" /&gt;&lt;/Criteria&gt;. XDocument.ToString writes no XML declaration.
        /// </summary>
        private string GetSearchCriteria()
        {
            return new XDocument(new XElement("Criteria", new XElement("Data",
                new XAttribute("FirstName", FirstName),
                new XAttribute("LastName", LastName),
                new XAttribute("AccountName", AccountName),
                new XAttribute("Assistant", Assistant),
                new XAttribute("AnyAddress", AnyAddress),
                new XAttribute("City", City),
                new XAttribute("State", State),
                new XAttribute("PostalCode", PostalCode),
                new XAttribute("Country", Country),
                new XAttribute("AnyPhone", AnyPhone),
                new XAttribute("AnyEmail", AnyEmail),
                new XAttribute("DoNotCall", DoNotCall == "---None---" ? "" : DoNotCall),
                new XAttribute("LeadSource", LeadSource == "---None---" ? "" : LeadSource),
                new XAttribute("UserID", AssignedTo)))).ToString();
        }

        /// <summary>
        /// Loads the page from the current param value. It does nothing in design mode, where data
        /// is null.
        /// </summary>
        public void LoadData()
        {
            if (data != null)
                data.Load();
        }

        private void PopulateCombo()
        {
            // Rebuilt on every full navigation, so earlier users are dropped. The "---None---"
            // entry with an empty Id always comes first.
            var users = new ObservableCollection<SelectUserInfo>();
            users.Add(new SelectUserInfo { Id = "", FullName = "---None---" });
            var cxt = data.DomainContext as CrmDomainContext;
            if (cxt != null)
            {
                // The query result is enumerated right away, and each returned item is appended
                // after "---None---".
                var query = cxt.GetSelectUserInfo("");
                if (query != null)
                    foreach (var item in query) users.Add(item);
            }
            AssignedTos = users;
            // Resets the choice to "", the Id of the "---None---" entry.
            AssignedTo = string.Empty;
        }

        protected override void NavigatedTo(NavigationContext navigationContext)
        {
            // A reload value of "0" keeps the stored caller and target, the user list and the
            // loaded page as they were.
            if (navigationContext.Parameters[AppStrings.reload] == "0")
                return;
            caller = navigationContext.Parameters[AppStrings.caller];
            target = navigationContext.Parameters[AppStrings.target];
            // The list is built before the load, and both use the same domain context.
            PopulateCombo();
            LoadData();
        }
    }
}
