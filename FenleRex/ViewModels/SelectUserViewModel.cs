/*
 * Runs a user search for a picker: first name, last name, user name and the GroupUser flag are
 * written as XML into the searchCriteria parameter of a paged GetSelectUserInfo query, loaded ten
 * rows at a time. NavigatedTo stores the caller and loads, unless reload is "0". Select returns
 * the chosen row's UserName as msg with message type User. Cancel returns only the message type.
 * Unlike the contact picker, it passes back no id or target.
 */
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
    /// User picker (SelectUserView). It pages GetSelectUserInfo and hands back the user name as
    /// msg, the value every mapper resolves AssignedTo and ReportsTo by.
    /// </summary>
    public class SelectUserViewModel : ViewModelBase<SelectUserViewModel>
    {
        /// <summary>
        /// Replaced with new XML by ClickSearch. It is null in design mode.
        /// </summary>
        private Parameter param;
        private PagedCollectionView data;
        /// <summary>
        /// The only navigation value this picker keeps; both Select and Cancel redirect to it.
        /// </summary>
        private string caller;

        public SelectUserViewModel()
        {
            SearchCommand = new DelegateCommand(ClickSearch);
            ClearCommand = new DelegateCommand(ClickClear);
            SelectCommand = new DelegateCommand(ClickSelect, CanClick);
            CancelCommand = new DelegateCommand(ClickCancel);
            if (!AppHelper.IsInDesignMode)
            {
                data = new PagedCollectionView();
                data.DomainContext = new CrmDomainContext();
                data.CollectionChanged += (s, e) => OnPropertyChanged("Data");
                data.QueryName = "GetSelectUserInfo";
                param = new Parameter { ParameterName = "searchCriteria", Value = "" };
                data.QueryParameters.Add(param);
                data.PageSize = 10;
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

        /// <summary>
        /// The setter re-raises CanExecuteChanged so Select is enabled only while a row is
        /// selected.
        /// </summary>
        private SelectUserInfo selectedRow;
        public SelectUserInfo SelectedRow
        {
            get { return selectedRow; }
            set
            {
                selectedRow = value;
                OnPropertyChanged(() => SelectedRow);
                (SelectCommand as DelegateCommand).RaiseCanExecuteChanged();
            }
        }

        private string firstName;
        /// <summary>
        /// A null is returned as "", because XAttribute rejects null values.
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

        private string userName;
        public string UserName
        {
            get { return userName ?? string.Empty; }
            set
            {
                userName = value;
                OnPropertyChanged(() => UserName);
            }
        }

        private bool groupUser;
        /// <summary>
        /// Written as the GroupUser attribute. XAttribute converts a bool to "true" or "false".
        /// </summary>
        public bool GroupUser
        {
            get { return groupUser; }
            set
            {
                groupUser = value;
                OnPropertyChanged(() => GroupUser);
            }
        }

        private void ClickSearch()
        {
            // For example, UserName "jo" with GroupUser checked gives <Criteria><Data FirstName=""
            // LastName="" UserName="jo" GroupUser="true" /></Criteria>. This must be set before
            // LoadData.
            param.Value = new XDocument(new XElement("Criteria", new XElement("Data",
                new XAttribute("FirstName", FirstName),
                new XAttribute("LastName", LastName),
                new XAttribute("UserName", UserName),
                new XAttribute("GroupUser", GroupUser)))).ToString();
            LoadData();
        }

        /// <summary>
        /// This does not reload. param keeps the last criteria until the next search.
        /// </summary>
        private void ClickClear()
        {
            FirstName = LastName = UserName = string.Empty;
            GroupUser = false;
        }

        private bool CanClick()
        {
            return selectedRow != null;
        }

        /// <summary>
        /// UserName, not the full name, is sent as msg, and no id goes with it.
        /// </summary>
        private void ClickSelect()
        {
            ClearParameters();
            AddParameter(AppStrings.messageInfoType, AppStrings.User);
            AddParameter(AppStrings.msg, SelectedRow.UserName);
            Redirect(caller);
        }

        private void ClickCancel()
        {
            ClearParameters();
            AddParameter(AppStrings.messageInfoType, AppStrings.User);
            Redirect(caller);
        }

        /// <summary>
        /// Loads with the current param value. It does nothing in design mode.
        /// </summary>
        public void LoadData()
        {
            if (data != null)
                data.Load();
        }

        protected override void NavigatedTo(NavigationContext navigationContext)
        {
            // A reload value of "0" keeps the caller and the loaded page.
            if (navigationContext.Parameters[AppStrings.reload] == "0")
                return;
            caller = navigationContext.Parameters[AppStrings.caller];
            LoadData();
        }
    }
}
