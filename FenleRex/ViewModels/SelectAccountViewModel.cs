/*
 * Lets the user pick an account from a paged, searchable list and hands the choice back to the
 * view that opened it. NavigatedTo stores the caller and a target value, fetches the user list
 * again and loads rows. Search writes XML criteria into the single query parameter and reloads.
 * Select returns the account name and id with the target. Cancel returns only the message type and
 * the target, so the caller gets its target back either way.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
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
    /// Account picker (SelectAccountView). It pages GetAccountInfo and hands back to its caller
    /// the account name as msg, the account id as id and the caller's target unchanged.
    /// </summary>
    public class SelectAccountViewModel : ViewModelBase<SelectAccountViewModel>
    {
        /// <summary>
        /// The single searchCriteria parameter of the paged view; Search changes its Value in
        /// place.
        /// </summary>
        private Parameter param;
        private PagedCollectionView data;
        private string caller;
        /// <summary>
        /// Received from the caller and handed back unchanged on Select and Cancel.
        /// </summary>
        private string target;

        public SelectAccountViewModel()
        {
            SearchCommand = new DelegateCommand(ClickSearch);
            ClearCommand = new DelegateCommand(ClickClear);
            SelectCommand = new DelegateCommand(ClickSelect, CanClick);
            CancelCommand = new DelegateCommand(ClickCancel);
            // Skipped in the designer, leaving data and param null; LoadData checks for that.
            if (!AppHelper.IsInDesignMode)
            {
                data = new PagedCollectionView();
                data.DomainContext = new CrmDomainContext();
                data.CollectionChanged += (s, e) => OnPropertyChanged("Data");
                data.QueryName = "GetAccountInfo";
                param = new Parameter { ParameterName = "searchCriteria", Value = "" };
                data.QueryParameters.Add(param);
                // Ten accounts per page.
                data.PageSize = 10;
                data.LoadedData += (s, e) => TrackerHelper.UpdateTracker(AppStrings.Accounts, AppStrings.popup);
            }
        }

        public ICommand SearchCommand { get; private set; }
        public ICommand ClearCommand { get; private set; }
        public ICommand SelectCommand { get; private set; }
        public ICommand CancelCommand { get; private set; }

        public System.Collections.IEnumerable Data
        {
            get { return data; }
        }

        private AccountInfo selectedRow;
        public AccountInfo SelectedRow
        {
            get { return selectedRow; }
            set
            {
                selectedRow = value;
                // Select is enabled only while a row is chosen, because ClickSelect reads
                // SelectedRow.
                OnPropertyChanged(() => SelectedRow);
                (SelectCommand as DelegateCommand).RaiseCanExecuteChanged();
            }
        }

        private string accountName;
        public string AccountName
        {
            // Null becomes empty, so GetSearchCriteria never hands XAttribute a null value, which
            // its constructor rejects.
            get { return accountName ?? string.Empty; }
            set
            {
                accountName = value;
                OnPropertyChanged(() => AccountName);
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

        private IEnumerable<SelectUserInfo> assignedTos;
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
            // There is no validation step here; the criteria are rebuilt from the current fields
            // each time.
            param.Value = GetSearchCriteria();
            LoadData();
        }

        private void ClickClear()
        {
            // Chained assignment sets all three to string.Empty; rows reload only on the next
            // Search.
            AccountName = City = AssignedTo = string.Empty;
        }

        private bool CanClick()
        {
            return selectedRow != null;
        }

        private void ClickSelect()
        {
            ClearParameters();
            AddParameter(AppStrings.messageInfoType, AppStrings.Account);
            // The name goes back as msg and the id as id.
            AddParameter(AppStrings.msg, SelectedRow.AccountName);
            AddParameter(AppStrings.id, SelectedRow.Id);
            AddParameter(AppStrings.target, target);
            Redirect(caller);
        }

        private void ClickCancel()
        {
            ClearParameters();
            // Without msg or id, this reply differs from Select's.
            AddParameter(AppStrings.messageInfoType, AppStrings.Account);
            AddParameter(AppStrings.target, target);
            Redirect(caller);
        }

        private string GetSearchCriteria()
        {
            // Example: AccountName "North", City "Paris" and no user chosen give a Criteria
            // element holding Data with AccountName="North" City="Paris" UserID="".
            return new XDocument(new XElement("Criteria", new XElement("Data",
                new XAttribute("AccountName", AccountName),
                new XAttribute("City", City),
                new XAttribute("UserID", AssignedTo)))).ToString();
        }

        public void LoadData()
        {
            if (data != null)
                data.Load();
        }

        private void PopulateCombo()
        {
            // A ---None--- entry with empty Id comes first, so picking it sends an empty UserID;
            // the rest come from GetSelectUserInfo("").
            var users = new ObservableCollection<SelectUserInfo>();
            users.Add(new SelectUserInfo { Id = "", FullName = "---None---" });
            var cxt = data.DomainContext as CrmDomainContext;
            if (cxt != null)
            {
                var query = cxt.GetSelectUserInfo("");
                if (query != null)
                    foreach (var item in query) users.Add(item);
            }
            AssignedTos = users;
            AssignedTo = string.Empty;
        }

        protected override void NavigatedTo(NavigationContext navigationContext)
        {
            // With reload "0" the method returns before reading caller and target. Both keep their
            // earlier values, and nothing reloads.
            if (navigationContext.Parameters[AppStrings.reload] == "0")
                return;
            caller = navigationContext.Parameters[AppStrings.caller];
            target = navigationContext.Parameters[AppStrings.target];
            // The user list is fetched again and AssignedTo reset before the rows load.
            PopulateCombo();
            LoadData();
        }
    }
}
