/*
 * Drives a popup for searching and picking a case. Search turns the filter fields into an XML
 * criteria string, stores it in the shared query parameter, and reloads the paged
 * "GetSelectCaseInfo" query at 10 rows per page. NavigatedTo does one of two things: without a
 * message type it records the caller, fills the assigned-to list and loads data; with a message
 * type it takes the value sent back from the account picker. Select and Cancel both send a Case
 * message type back to the recorded caller, and Select also sends the chosen row's subject.
 */
using System;
using System.Collections;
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
    public class SelectCaseViewModel : ViewModelBase<SelectCaseViewModel>
    {
        #region Declaration
        /// <summary>
        /// This same instance sits in data.QueryParameters, so ClickSearch only changes its Value
        /// and the next Load sends the new criteria; a new Parameter object would not reach the
        /// query.
        /// </summary>
        Parameter param;
        PagedCollectionView data;
        /// <summary>
        /// Set only when navigation arrives without a message type; ClickSelect and ClickCancel
        /// redirect to whatever it holds.
        /// </summary>
        string caller;
        SelectCaseInfo selectedRow;
        string caseNumber, subject, accountName;
        IEnumerable<string> statuses;
        string status;
        IEnumerable<SelectUserInfo> assignedTos;
        string assignedTo;
        IEnumerable<KeyValueInfo> priorities;
        string priority;
        #endregion

        #region Constructor
        public SelectCaseViewModel()
        {
            SearchCommand = new DelegateCommand(ClickSearch);
            ClearCommand = new DelegateCommand(ClickClear);
            SelectAccountNameCommand = new DelegateCommand(ClickSelectAccountName);
            ClearAccountNameCommand = new DelegateCommand(ClickClearAccountName);
            // CanClick enables Select only while a row is selected; the SelectedRow setter
            // re-queries it.
            SelectCommand = new DelegateCommand(ClickSelect, CanClick);
            CancelCommand = new DelegateCommand(ClickCancel);

            // In design mode data and param stay null, so LoadData does nothing there.
            if (!AppHelper.IsInDesignMode)
            {
                data = new PagedCollectionView();
                data.DomainContext = new CrmDomainContext();
                // Raising "Data" on every collection change makes bindings re-read the paged view
                // after loads and page moves.
                data.CollectionChanged += (s, e) => OnPropertyChanged("Data");
                data.QueryName = "GetSelectCaseInfo";
                //Bind object parameter.
                param = new Parameter() { ParameterName = "searchCriteria", Value = "" };
                data.QueryParameters.Add(param);
                data.PageSize = 10;
                // Each finished load reports the Cases/popup pair to the tracker.
                data.LoadedData += (s, e) => TrackerHelper.UpdateTracker(AppStrings.Cases, AppStrings.popup);
            }

            // Runs before validation setup so Statuses exists before the Status setter reads it.
            PopulateCombos();
            AddAllAttributeValidators();

            // ValidateAll in ClickSearch checks this rule, so a case number that
            // Globals.IsIntegerInvalid rejects blocks the search.
            this.AddValidationFor(() => CaseNumber)
                .When(x => Globals.IsIntegerInvalid(x.CaseNumber))
                .Show(AppStrings.InvalidValue);
        }

        #endregion

        #region Commands
        public ICommand SearchCommand { get; private set; }
        public ICommand ClearCommand { get; private set; }
        public ICommand SelectAccountNameCommand { get; set; }
        public ICommand ClearAccountNameCommand { get; set; }
        public ICommand SelectCommand { get; private set; }
        public ICommand CancelCommand { get; private set; }

        #endregion

        #region Public Properties
        public IEnumerable Data
        {
            get { return data; }
        }

        public SelectCaseInfo SelectedRow
        {
            get { return selectedRow; }
            set
            {
                selectedRow = value;
                OnPropertyChanged(() => SelectedRow);
                ((DelegateCommand)SelectCommand).RaiseCanExecuteChanged();
            }
        }

        public string CaseNumber
        {
            // Falls back to an empty string so the XAttribute built in ClickSearch never gets a
            // null value, which XAttribute would reject.
            get { return caseNumber ?? string.Empty; }
            set
            {
                caseNumber = value;
                OnPropertyChanged(() => CaseNumber);
            }
        }

        [Display(Name = "Subject", ResourceType = typeof(AppStrings))]
        [StringLength(255, ErrorMessageResourceName = "SubjectErrorMessage", ErrorMessageResourceType = typeof(AppStrings))]
        public string Subject
        {
            get { return subject ?? string.Empty; }
            set
            {
                subject = value;
                OnPropertyChanged(() => Subject);
            }
        }

        [Display(Name = "AccountName", ResourceType = typeof(AppStrings))]
        [StringLength(150, ErrorMessageResourceName = "AccountNameErrorMessage", ErrorMessageResourceType = typeof(AppStrings))]
        public string AccountName
        {
            get { return accountName ?? string.Empty; }
            set
            {
                accountName = value;
                OnPropertyChanged(() => AccountName);
            }
        }

        public IEnumerable<string> Statuses
        {
            get { return statuses; }
            set
            {
                statuses = value;
                OnPropertyChanged(() => Statuses);
            }
        }

        public string Status
        {
            get { return status ?? string.Empty; }
            set
            {
                status = value;
                // A blank or whitespace value falls back to the first entry of Statuses, so
                // clearing the field selects the first status instead of leaving it empty.
                if (string.IsNullOrWhiteSpace(status))
                {
                    status = Statuses.FirstOrDefault();
                }
                OnPropertyChanged(() => Status);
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

        public string AssignedTo
        {
            get { return assignedTo ?? string.Empty; }
            set
            {
                assignedTo = value;
                OnPropertyChanged(() => AssignedTo);
            }
        }

        public IEnumerable<KeyValueInfo> Priorities
        {
            get { return priorities; }
            set
            {
                priorities = value;
                OnPropertyChanged(() => Priorities);
            }
        }

        public string Priority
        {
            get { return priority ?? string.Empty; }
            set
            {
                priority = value;
                OnPropertyChanged(() => Priority);
            }
        }
        #endregion

        #region Private Methods
        private void ClickSearch()
        {
            // Runs the attribute rules (StringLength) and the CaseNumber rule, and stops before
            // the query parameter is touched if any fails.
            ValidateAll();
            if (HasErrors) return;

            //Bind object parameter.
            XDocument doc = new XDocument(
                new XElement("Criteria",
                    new XElement("Data",
                        new XAttribute("CaseNumber", CaseNumber),
                        new XAttribute("Subject", Subject),
                        new XAttribute("AccountName", AccountName),
                        new XAttribute("Status", Status == "---None---" ? "" : Status),
                        new XAttribute("Priority", Priority == "---None---" ? "" : Priority),
                        new XAttribute("UserID", AssignedTo))));
            // Loading reads the query parameter, so the criteria must be stored here before
            // LoadData runs.
            param.Value = doc.ToString();
            
            LoadData();
        }

        private void ClickClear()
        {
            CaseNumber = Subject = AccountName = string.Empty;
            // Setting Status to empty routes through its setter and ends on the first status
            // entry, not blank.
            Status = Priority = AssignedTo = string.Empty;
        }

        private void ClickSelectAccountName()
        {
            // The account picker receives "SelectCaseView" as its caller and later comes back
            // through NavigatedTo with an Account message type.
            ExecuteCommand("SelectAccountView");
        }

        private void ClickClearAccountName()
        {
            AccountName = string.Empty;
        }

        private void ClickSelect()
        {
            ClearParameters();
            AddParameter(AppStrings.messageInfoType,AppStrings.Case);
            // SelectedRow is non-null here because CanClick keeps the command disabled otherwise.
            AddParameter(AppStrings.msg,SelectedRow.Subject);
            Redirect(caller);
        }

        private bool CanClick()
        {
            return !(selectedRow == null);
        }

        private void ClickCancel()
        {
            ClearParameters();
            AddParameter(AppStrings.messageInfoType,AppStrings.Case);
            // Same message type as Select but with no msg, so the caller can tell a cancel from a
            // pick.
            Redirect(caller);
        }

        public void LoadData()
        {
            if (data != null)
            {
                data.Load();
            }
        }

        private void PopulateCombos()
        {
            Priorities = Globals.CasePriorities;
            Statuses = Globals.CaseStatuses;

            Priority = Status = string.Empty;
        }

        /// <summary>
        /// Builds the assigned-to list with a leading "---None---" entry whose Id is empty, then
        /// appends the users from GetSelectUserInfo(string.Empty).
        /// </summary>
        private void PopulateCombo()
        {
            ObservableCollection<SelectUserInfo> users = new ObservableCollection<SelectUserInfo>();
            users.Add(new SelectUserInfo() { Id = "", FullName = "---None---" });

            CrmDomainContext context = data.DomainContext as CrmDomainContext;
            if (context != null)
            {
                IQueryable<SelectUserInfo> infos = context.GetSelectUserInfo(string.Empty);
                if (infos != null)
                {
                    foreach (SelectUserInfo info in infos)
                    {
                        users.Add(info);
                    }
                }
            }

            // The current selection is saved and restored so that replacing the item source does
            // not lose the chosen user.
            string assignedTo = AssignedTo;
            AssignedTos = users;
            AssignedTo = assignedTo;
        }

        /// <summary>
        /// Clears earlier parameters and names this view as the caller, so the target view
        /// redirects back here.
        /// </summary>
        private void ExecuteCommand(string viewSource)
        {
            ClearParameters();
            AddParameter(AppStrings.caller, "SelectCaseView");
            Redirect(viewSource);
        }

        private void GetMessage(string messageInfoType, string message)
        {
            // An empty return message, such as a cancelled account pick, leaves the fields as they
            // are.
            if (string.IsNullOrWhiteSpace(message))
            {
                return;
            }
            // Only Account messages are handled; any other type is ignored.
            if (messageInfoType == AppStrings.Account)
            {
                AccountName = message;
            }
        }

        #endregion

        #region Overriden Methods/Functions
        protected override void NavigatedTo(NavigationContext navigationContext)
        {
            // A reload flag of "0" skips all work, so the current search, results and caller stay
            // as they were.
            if (navigationContext.Parameters[AppStrings.reload] == "0")
            {
                return;
            }

            string messageType = navigationContext.Parameters[AppStrings.messageInfoType];
            //For just redirecting.
            if (String.IsNullOrWhiteSpace(messageType))
            {
                // Only a plain redirect carries the caller; returning from the account picker
                // keeps the caller stored earlier.
                caller = navigationContext.Parameters[AppStrings.caller];
                PopulateCombo();
                LoadData();
                return;
            }

            // A return from the account picker: no reload and no combo refresh, only the message
            // is applied.
            string message = navigationContext.Parameters[AppStrings.msg];
            GetMessage(messageType, message);
        }
        #endregion
    }
}
