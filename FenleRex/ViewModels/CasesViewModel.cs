/*
 * Runs a case search screen. A paged list of cases is loaded from the server, and two search forms
 * feed it: the simple form when SelectedIndex is 0 and the advanced form otherwise. The active
 * form's fields become an XML criteria string, which is stored in the shared param object that the
 * collection sends as "searchCriteria", so param.Value must be set before LoadData for a search to
 * take effect. Row, log, report and account-picker commands clear the navigation parameters, add
 * their own and redirect to another view. NavigatedTo decides on each arrival whether to search,
 * reload, or take a name returned by the account selector.
 */
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Windows.Data;
using System.Windows.Input;

using FenleRex.Base;
using Microsoft.Practices.Prism.Commands;
using FenleRex.Context;
using FenleRex.Web.Models;
using System.Collections.ObjectModel;
using FenleRex.Properties;
using FenleRex.Helpers;
using System.Xml.Linq;

namespace FenleRex.ViewModels
{
    public class CasesViewModel : ViewModelBase<CasesViewModel>
    {
        /// <summary>
        /// The one query parameter registered with data; search code changes its Value instead of
        /// replacing it, so the next Load sends the new criteria.
        /// </summary>
        private Parameter param;

        /// <summary>
        /// Stays null in design mode, which is why LoadData checks it before loading.
        /// </summary>
        private PagedCollectionView data;
        /// <summary>
        /// Written only in NavigatedTo; CanClickReport reads it, and the report button updates only
        /// when NavigatedTo raises CanExecuteChanged.
        /// </summary>
        private bool enableReport;

        private CaseInfo selectedRow;

        /// <summary>
        /// Fields ending in 1 back the simple form and those ending in 2 the advanced form;
        /// GetSearchCriteria reads only the set chosen by SelectedIndex.
        /// </summary>
        private string caseNumber1;
        private string subject1;
        private string accountName1;
        private bool onlyMyItems;
        private string caseNumber2;
        private string subject2;
        private string accountName2;
        private IEnumerable<string> statuses;
        private string status;
        private IEnumerable<SelectUserInfo> assignedTos;
        private string assignedTo;
        private IEnumerable<KeyValueInfo> priorities;
        private string priority;

        public CasesViewModel()
        {
            SearchCommand = new DelegateCommand(ClickSearch);
            ClearCommand = new DelegateCommand(ClickClear);
            SelectAccountNameCommand1 = new DelegateCommand(ClickSelectAccountName1);
            ClearAccountNameCommand1 = new DelegateCommand(ClickClearAccountName1);
            SelectAccountNameCommand2 = new DelegateCommand(ClickSelectAccountName2);
            ClearAccountNameCommand2 = new DelegateCommand(ClickClearAccountName2);

            AddCommand = new DelegateCommand(ClickAdd);
            // Edit, Delete, View and Log share CanClick, so they are enabled only while a row is
            // selected; the SelectedRow setter re-raises their CanExecuteChanged.
            EditCommand = new DelegateCommand(ClickEdit, CanClick);
            DeleteCommand = new DelegateCommand(ClickDelete, CanClick);
            ViewCommand = new DelegateCommand(ClickView, CanClick);
            LogCommand = new DelegateCommand(ClickLog, CanClick);

            ReportCommand = new DelegateCommand(ClickReport, CanClickReport);

            // In the designer no domain context or collection is built, leaving data and param
            // null.
            if (!AppHelper.IsInDesignMode)
            {
                data = new PagedCollectionView();
                data.DomainContext = new CrmDomainContext();
                // Collection changes are reported as a change of Data so bindings re-read the
                // list.
                data.CollectionChanged += (s, e) => { OnPropertyChanged("Data"); };
                data.QueryName = "GetCaseInfo";
                // Starts with empty criteria; ClickSearch and NavigatedTo overwrite Value before
                // real searches.
                param = new Parameter() { ParameterName = "searchCriteria", Value = "" };
                data.QueryParameters.Add(param);
                data.PageSize = 10;
                data.LoadedData += (s, e) => { TrackerHelper.UpdateTracker(AppStrings.Cases, AppStrings.index); };
            }

            // Statuses must be assigned before Status, because the Status setter falls back to
            // Statuses.FirstOrDefault() when given an empty value.
            PopulateCombos();

            AddAllAttributeValidators();

            // Case numbers are typed as text; these rules add an integer check on top of the
            // attribute validators, so "12" passes and "12a" shows InvalidValue.
            AddValidationFor(() => CaseNumber1).When(x => Globals.IsIntegerInvalid(x.CaseNumber1)).Show(AppStrings.InvalidValue);
            AddValidationFor(() => CaseNumber2).When(x => Globals.IsIntegerInvalid(x.CaseNumber2)).Show(AppStrings.InvalidValue);
        }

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

        public int SelectedIndex { get; set; }
        public IEnumerable Data { get { return data; } }
        /// <summary>
        /// Besides notifying, setting a row re-evaluates the four row commands that depend on
        /// CanClick.
        /// </summary>
        public CaseInfo SelectedRow
        {
            get { return selectedRow; }
            set
            {
                selectedRow = value;
                OnPropertyChanged(() => SelectedRow);
                (EditCommand as DelegateCommand).RaiseCanExecuteChanged();
                (DeleteCommand as DelegateCommand).RaiseCanExecuteChanged();
                (ViewCommand as DelegateCommand).RaiseCanExecuteChanged();
                (LogCommand as DelegateCommand).RaiseCanExecuteChanged();
            }
        }
        /// <summary>
        /// Text getters return an empty string for null, which GetSearchCriteria relies on because
        /// XAttribute does not accept a null value.
        /// </summary>
        public string CaseNumber1 { get { return caseNumber1 ?? string.Empty; } set { caseNumber1 = value; OnPropertyChanged(() => CaseNumber1); } }
        [StringLength(255, ErrorMessageResourceName = "SubjectErrorMessage", ErrorMessageResourceType = typeof(AppStrings))]
        [Display(Name = "Subject", ResourceType = typeof(AppStrings))]
        public string Subject1 { get { return subject1 ?? string.Empty; } set { subject1 = value; OnPropertyChanged(() => Subject1); } }
        [StringLength(150, ErrorMessageResourceName = "AccountNameErrorMessage", ErrorMessageResourceType = typeof(AppStrings))]
        [Display(Name = "AccountName", ResourceType = typeof(AppStrings))]
        public string AccountName1 { get { return accountName1 ?? string.Empty; } set { accountName1 = value; OnPropertyChanged(() => AccountName1); } }
        public bool OnlyMyItems { get { return onlyMyItems; } set { onlyMyItems = value; OnPropertyChanged(() => OnlyMyItems); } }
        public string CaseNumber2 { get { return caseNumber2 ?? string.Empty; } set { caseNumber2 = value; OnPropertyChanged(() => CaseNumber2); } }
        [StringLength(255, ErrorMessageResourceName = "SubjectErrorMessage", ErrorMessageResourceType = typeof(AppStrings))]
        [Display(Name = "Subject", ResourceType = typeof(AppStrings))]
        public string Subject2 { get { return subject2 ?? string.Empty; } set { subject2 = value; OnPropertyChanged(() => Subject2); } }
        [StringLength(255, ErrorMessageResourceName = "AccountNameErrorMessage1", ErrorMessageResourceType = typeof(AppStrings))]
        [Display(Name = "AccountName", ResourceType = typeof(AppStrings))]
        public string AccountName2 { get { return accountName2 ?? string.Empty; } set { accountName2 = value; OnPropertyChanged(() => AccountName2); } }
        public IEnumerable<string> Statuses { get { return statuses; } set { statuses = value; OnPropertyChanged(() => Statuses); } }
        public string Status
        {
            get
            {
                return status ?? string.Empty;
            }
            set
            {
                status = value;

                // A blank or whitespace value is replaced by the first entry of Statuses, so
                // clearing Status selects that entry instead of leaving it empty.
                if (string.IsNullOrWhiteSpace(status))
                {
                    status = Statuses.FirstOrDefault();
                }

                OnPropertyChanged(() => Status);
            }
        }
        public IEnumerable<SelectUserInfo> AssignedTos { get { return assignedTos; } set { assignedTos = value; OnPropertyChanged(() => AssignedTos); } }
        public string AssignedTo { get { return assignedTo ?? string.Empty; } set { assignedTo = value; OnPropertyChanged(() => AssignedTo); } }
        public IEnumerable<KeyValueInfo> Priorities { get { return priorities; } set { priorities = value; OnPropertyChanged(() => Priorities); } }
        public string Priority { get { return priority ?? string.Empty; } set { priority = value; OnPropertyChanged(() => Priority); } }

        private void ClickSearch()
        {
            // Any failed rule stops the search and leaves param.Value and the loaded results as
            // they were.
            ValidateAll();

            if (HasErrors)
            {
                return;
            }

            param.Value = GetSearchCriteria();
            LoadData();
        }

        private void ClickClear()
        {
            // Chained assignments run right to left, and each setter raises its own change
            // notification.
            CaseNumber1 = Subject1 = AccountName1 = string.Empty;
            OnlyMyItems = false;
            CaseNumber2 = Subject2 = AccountName2 = string.Empty;
            // Through its setter, Status ends up as the first status entry, while Priority and
            // AssignedTo stay empty.
            Status = Priority = AssignedTo = string.Empty;
        }

        private void ClickSelectAccountName1()
        {
            // The target "1" or "2" goes to the account selector and comes back through
            // NavigatedTo, where GetMessage uses it to pick which account field to fill.
            ExecuteCommand("1");
        }

        private void ClickClearAccountName1()
        {
            AccountName1 = string.Empty;
        }

        private void ClickSelectAccountName2()
        {
            ExecuteCommand("2");
        }

        private void ClickClearAccountName2()
        {
            AccountName2 = string.Empty;
        }

        private void ClickAdd()
        {
            // An empty id with mode Add opens CaseView for a new case.
            ExecuteCommand(string.Empty, "Add");
        }

        private bool CanClick()
        {
            return selectedRow != null;
        }

        private void ClickEdit()
        {
            // Runs only when CanClick allowed it, so selectedRow is set here.
            ExecuteCommand(selectedRow.Id, "Edit");
        }

        private void ClickDelete()
        {
            ExecuteCommand(selectedRow.Id, "Delete");
        }

        private void ClickView()
        {
            ExecuteCommand(selectedRow.Id, "View");
        }

        private void ClickLog()
        {
            // The caller parameter names this view so ChangeLogView can return; the id and subject
            // identify which case's log to show.
            ClearParameters();
            AddParameter(AppStrings.caller, "CasesView");
            AddParameter(AppStrings.data, AppStrings.Case);
            AddParameter(AppStrings.id, selectedRow.Id);
            AddParameter(AppStrings.caption, selectedRow.Subject);
            AddParameter(AppStrings.comment, AppStrings.CaseLogComment);
            Redirect("ChangeLogView");
        }

        private void ClickReport()
        {
            ValidateAll();

            if (HasErrors)
            {
                return;
            }

            // Criteria are built into a local variable, so the grid's param and current results
            // are not changed by opening a report.
            var sc = GetSearchCriteria();

            ClearParameters();
            AddParameter(AppStrings.caller, "CasesView");
            AddParameter(AppStrings.id, "6");
            AddParameter("sc", sc);
            Redirect("ReportViewer");
        }

        private bool CanClickReport()
        {
            return enableReport;
        }

        /// <summary>
        /// Clearing first keeps parameters from an earlier navigation from reaching CaseView.
        /// </summary>
        private void ExecuteCommand(string itemID, string mode)
        {
            ClearParameters();

            AddParameter(AppStrings.id, itemID);
            AddParameter(AppStrings.mode, mode);

            Redirect("CaseView");
        }

        /// <summary>
        /// Opens the account selector; caller and target let the selector send the chosen name back
        /// to the right field here.
        /// </summary>
        private void ExecuteCommand(string target)
        {
            ClearParameters();

            AddParameter(AppStrings.caller, "CasesView");
            AddParameter(AppStrings.target, target);

            Redirect("SelectAccountView");
        }

        /// <summary>
        /// Reloads with whatever param.Value holds at the time; does nothing in design mode.
        /// </summary>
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
        /// Builds the assigned-to list with a "---None---" entry whose Id is empty, followed by the
        /// users returned by the domain context.
        /// </summary>
        private void PopulateCombo()
        {
            var items = new ObservableCollection<SelectUserInfo>();
            items.Add(new SelectUserInfo() { Id = "", FullName = "---None---" });

            var ctx = data.DomainContext as CrmDomainContext;

            if (ctx != null)
            {
                var lst = ctx.GetSelectUserInfo(string.Empty);

                if (lst != null)
                {
                    foreach (var item in lst)
                    {
                        items.Add(item);
                    }
                }
            }

            // The current AssignedTo is saved before the list is replaced and assigned again
            // afterwards, so the selection is announced again against the new list.
            var value = AssignedTo;
            AssignedTos = items;
            AssignedTo = value;
        }

        /// <summary>
        /// For example, SelectedIndex 0, CaseNumber1 "12" and OnlyMyItems false produce a Criteria
        /// root holding one Data element with SelectedIndex="0" CaseNumber="12" Subject=""
        /// AccountName="" UserID="".
        /// </summary>
        private string GetSearchCriteria()
        {
            XDocument xDoc;

            if (SelectedIndex == 0)
            {
                // In the simple form, UserID holds the current user's id only when OnlyMyItems is
                // checked; otherwise it is empty.
                xDoc = new XDocument
                (
                    new XElement
                    (
                        "Criteria",
                        new XElement
                        (
                            "Data",
                            new XAttribute("SelectedIndex", SelectedIndex),
                            new XAttribute("CaseNumber", CaseNumber1),
                            new XAttribute("Subject", Subject1),
                            new XAttribute("AccountName", AccountName1),
                            new XAttribute("UserID", OnlyMyItems ? (AppHelper.CurrentUser.UserId) : "")
                        )
                    )
                );
            }

            else
            {
                // In the advanced form, a "---None---" status or priority is sent as an empty
                // string, while AssignedTo is sent unchanged as UserID.
                xDoc = new XDocument
                (
                    new XElement
                    (
                        "Criteria",
                        new XElement
                        (
                            "Data",
                            new XAttribute("SelectedIndex", SelectedIndex),
                            new XAttribute("CaseNumber", CaseNumber2),
                            new XAttribute("Subject", Subject2),
                            new XAttribute("AccountName", AccountName2),
                            new XAttribute("Status", Status == "---None---" ? "" : Status),
                            new XAttribute("Priority", Priority == "---None---" ? "" : Priority),
                            new XAttribute("UserID", AssignedTo)
                        )
                    )
                );
            }

            return xDoc.ToString();
        }

        /// <summary>
        /// Handles only messages of the Account type with a non-blank text; target "1" fills
        /// AccountName1, "2" fills AccountName2, and any other target is ignored.
        /// </summary>
        private void GetMessage(string messageInfoType, string message, string target)
        {
            if (string.IsNullOrWhiteSpace(message))
            {
                return;
            }

            if (messageInfoType == AppStrings.Account)
            {
                if (target == "1")
                {
                    AccountName1 = message;
                }

                else if (target == "2")
                {
                    AccountName2 = message;
                }
            }
        }

        protected override void NavigatedTo(Microsoft.Practices.Prism.Regions.NavigationContext navigationContext)
        {
            // A reload value of "0" leaves the form, criteria and loaded data exactly as they
            // were.
            if (navigationContext.Parameters[AppStrings.reload] == "0")
            {
                return;
            }

            var messageInfoType = navigationContext.Parameters[AppStrings.messageInfoType];

            // Having no messageInfoType marks an ordinary arrival, not a return from the account
            // selector.
            if (string.IsNullOrWhiteSpace(messageInfoType))
            {
                PopulateCombo();

                // In my-items mode the report is disabled and a search runs with OnlyMyItems set;
                // failed validation still blocks it.
                if (navigationContext.Parameters[AppStrings.OnlyMyItems1] == "1")
                {
                    enableReport = false;
                    OnlyMyItems = true;
                    ClickSearch();
                }

                else
                {
                    // Otherwise the report is enabled. If my-items mode was left on by an earlier
                    // visit, it is turned off and the criteria are rebuilt, so the reload stops
                    // filtering to the current user.
                    enableReport = true;
                    if (OnlyMyItems)
                    {
                        OnlyMyItems = false;
                        param.Value = GetSearchCriteria();
                    }
                    LoadData();
                }

                (ReportCommand as DelegateCommand).RaiseCanExecuteChanged();

                return;
            }

            // Returning from the account selector only fills a field; no data is reloaded on this
            // path.
            var message = navigationContext.Parameters[AppStrings.msg];
            var target = navigationContext.Parameters[AppStrings.target];

            GetMessage(messageInfoType, message, target);
        }
    }
}
