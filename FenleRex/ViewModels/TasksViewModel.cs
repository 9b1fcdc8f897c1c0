/*
 * Backs a paged task list that has two search tabs, per-row commands and a report link. The
 * constructor binds a paged collection to the "GetTaskInfo" query through one criteria parameter.
 * GetSearchCriteria builds that parameter's XML from the fields of the tab named by SelectedIndex,
 * and both the search and the report use it. Add, Edit, Delete and View redirect to a single task
 * view with an id and a mode. Close instead updates the selected task's status on the server and
 * reloads. NavigatedTo refreshes the user list and decides whether the list is limited to the
 * current user and whether the report is offered.
 */
using System;
using System.Collections.Generic;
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

namespace FenleRex.ViewModels
{
    public class TasksViewModel : ViewModelBase<TasksViewModel>
    {
        /// <summary>
        /// Query parameter shared with the paged view. Its Value is replaced before each load to
        /// change the filter.
        /// </summary>
        private Parameter param;
        private PagedCollectionView data;
        /// <summary>
        /// Set only in NavigatedTo and read by CanClickReport. The report button follows it once
        /// RaiseCanExecuteChanged is called.
        /// </summary>
        private bool enableReport;

        private TaskInfo selectedRow;

        public TasksViewModel()
        {
            SearchCommand = new DelegateCommand(ClickSearch);
            ClearCommand = new DelegateCommand(ClickClear);
            AddCommand = new DelegateCommand(ClickAdd);
            EditCommand = new DelegateCommand(ClickEdit, CanClick);
            DeleteCommand = new DelegateCommand(ClickDelete, CanClick);
            ViewCommand = new DelegateCommand(ClickView, CanClick);
            CloseCommand = new DelegateCommand(ClickClose, CanClick);
            // Edit, Delete, View and Close need a selected row. Report depends on enableReport
            // instead, and Add has no condition at all.
            ReportCommand = new DelegateCommand(ClickReport, CanClickReport);

            if (!AppHelper.IsInDesignMode)
            {
                data = new PagedCollectionView();
                data.DomainContext = new CrmDomainContext();

                // Raising Data on every collection change makes the bound grid re-read the view
                // after each load or page move.
                data.CollectionChanged += (s, e) => OnPropertyChanged(() => Data);
                data.QueryName = "GetTaskInfo";
                param = new Parameter() { ParameterName = "searchCriteria", Value = "" };
                data.QueryParameters.Add(param);
                data.PageSize = 10;
                data.LoadedData += (s, e) => TrackerHelper.UpdateTracker(AppStrings.Tasks, AppStrings.index);
            }

            // Statuses must be set before Status, because the Status setter falls back to the
            // first entry of that list.
            PopulateCombos();
            AddAllAttributeValidators();
        }

        public ICommand SearchCommand { get; private set; }
        public ICommand ClearCommand { get; private set; }
        public ICommand AddCommand { get; private set; }
        public ICommand EditCommand { get; private set; }
        public ICommand DeleteCommand { get; private set; }
        public ICommand ViewCommand { get; private set; }
        public ICommand CloseCommand { get; private set; }
        public ICommand ReportCommand { get; private set; }

        /// <summary>
        /// Index of the active search tab. A value of 0 selects the Subject1/Contact1/OnlyMyItems1
        /// set, and any other value selects the second set together with AssignedTo and Status.
        /// Setting it raises no change notification.
        /// </summary>
        public int SelectedIndex { get; set; }

        public System.Collections.IEnumerable Data
        {
            get
            {
                return data;
            }
        }

        public TaskInfo SelectedRow
        {
            get
            {
                return selectedRow;
            }
            set
            {
                selectedRow = value;
                // Re-evaluating the four row commands keeps their buttons in step with CanClick
                // whenever the selection changes.
                OnPropertyChanged(() => SelectedRow);
                ((DelegateCommand)EditCommand).RaiseCanExecuteChanged();
                ((DelegateCommand)DeleteCommand).RaiseCanExecuteChanged();
                ((DelegateCommand)ViewCommand).RaiseCanExecuteChanged();
                ((DelegateCommand)CloseCommand).RaiseCanExecuteChanged();
            }
        }

        /// <summary>
        /// The fields ending in "1" belong to the first tab and those ending in "2" to the second.
        /// Each subject is limited to 50 characters by the attribute validators.
        /// </summary>
        private string subject1;
        [Display(Name = "Subject", ResourceType = typeof(AppStrings))]
        [StringLength(50, ErrorMessageResourceName = "SubjectErrorMessage50", ErrorMessageResourceType = typeof(AppStrings))]
        public string Subject1 { get { return subject1 == null ? string.Empty : subject1; } set { subject1 = value; OnPropertyChanged(() => Subject1); } }

        private string contact1;
        public string Contact1 { get { return contact1 == null ? string.Empty : contact1; } set { contact1 = value; OnPropertyChanged(() => Contact1); } }

        private bool onlyMyItems1;
        public bool OnlyMyItems1 { get { return onlyMyItems1; } set { onlyMyItems1 = value; OnPropertyChanged(() => OnlyMyItems1); } }

        private string subject2;
        [Display(Name = "Subject", ResourceType = typeof(AppStrings))]
        [StringLength(50, ErrorMessageResourceName = "SubjectErrorMessage50", ErrorMessageResourceType = typeof(AppStrings))]
        public string Subject2 { get { return subject2 == null ? string.Empty : subject2; } set { subject2 = value; OnPropertyChanged(() => Subject2); } }

        private string contact2;
        public string Contact2 { get { return contact2 == null ? string.Empty : contact2; } set { contact2 = value; OnPropertyChanged(() => Contact2); } }

        private bool onlyMyItems2;
        public bool OnlyMyItems2 { get { return onlyMyItems2; } set { onlyMyItems2 = value; OnPropertyChanged(() => OnlyMyItems2); } }

        private IEnumerable<SelectUserInfo> assignedTos;
        public IEnumerable<SelectUserInfo> AssignedTos { get { return assignedTos; } set { assignedTos = value; OnPropertyChanged(() => AssignedTos); } }

        private string assignedTo;
        public string AssignedTo { get { return assignedTo == null ? string.Empty : assignedTo; } set { assignedTo = value; OnPropertyChanged(() => AssignedTo); } }

        private IEnumerable<string> statuses;
        public IEnumerable<string> Statuses { get { return statuses; } set { statuses = value; OnPropertyChanged(() => Statuses); } }

        private string status;
        public string Status
        {
            get
            {
                return status == null ? string.Empty : status;
            }
            set
            {
                status = value;
                // A blank value becomes the first entry of Statuses, so clearing selects the
                // list's first item rather than nothing.
                if (string.IsNullOrWhiteSpace(status))
                {
                    status = Statuses.FirstOrDefault();
                }
                OnPropertyChanged(() => Status);
            }
        }

        private void ClickSearch()
        {
            ValidateAll();
            // If validation fails, the previous criteria stay in the parameter and nothing
            // reloads.
            if (HasErrors) return;
            param.Value = GetSearchCriteria();
            LoadData();
        }

        private void ClickClear()
        {
            // Both tabs are cleared together. Status goes through its setter and lands on the
            // first status entry, while AssignedTo stays empty and so matches the empty-Id
            // "---None---" user.
            Subject1 = Contact1 = string.Empty;
            OnlyMyItems1 = OnlyMyItems2 = false;
            Subject2 = Contact2 = string.Empty;
            AssignedTo = Status = string.Empty;
        }

        private void ClickAdd()
        {
            // Add passes an empty id together with the mode "Add".
            ExecuteCommand(string.Empty, "Add");
        }

        private bool CanClick()
        {
            return selectedRow != null;
        }

        private void ClickEdit()
        {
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

        private void ClickClose()
        {
            // Close works on a copy loaded through a new domain context rather than on the grid
            // row. Inside this method the local data is that task item, not the paged view field.
            if (string.IsNullOrWhiteSpace(selectedRow.Id)) return;

            var crmDomainContext = new CrmDomainContext();
            var tasks = crmDomainContext.GetTaskItem(selectedRow.Id);
            if (tasks == null) return;
            var data = tasks.FirstOrDefault();
            if (data == null) return;

            data.ModifiedUserId = AppHelper.CurrentUser.UserId;
            data.DateModified = DateTime.UtcNow;
            // Before submitting, the task is stamped with the current user and the UTC time and
            // moved to the "Held" status.
            data.Status = "Held";

            crmDomainContext.UpdateTaskItem(data);
            // The submit callback records failure in HasOpError and reports the error. Only a
            // successful submit reloads the grid, so the closed task's new status then shows.
            crmDomainContext.SubmitChanges(submitOp =>
            {
                HasOpError = submitOp.HasError;
                if (HasOpError)
                {
                    Globals.SendErrorMessage(submitOp.Error);
                }
                else
                {
                    LoadData();
                }
            });
        }

        private void ClickReport()
        {
            ValidateAll();
            if (HasErrors) return;
            // The criteria are built the same way as for a search, so the report uses the active
            // tab's filters. They travel as the "sc" parameter, along with id "10", to
            // ReportViewer.
            var searchCriteria = GetSearchCriteria();
            ClearParameters();
            AddParameter(AppStrings.caller, "TasksView");
            AddParameter(AppStrings.id, "10");
            AddParameter("sc", searchCriteria);
            Redirect("ReportViewer");
        }

        private bool CanClickReport()
        {
            return enableReport;
        }

        /// <summary>
        /// Shared by Add, Edit, Delete and View. It clears old parameters, then passes the caller,
        /// the item id and the mode to TaskView.
        /// </summary>
        private void ExecuteCommand(string itemID, string mode)
        {
            ClearParameters();
            AddParameter(AppStrings.caller, "TasksView");
            AddParameter(AppStrings.id, itemID);
            AddParameter(AppStrings.mode, mode);
            Redirect("TaskView");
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
            Statuses = Globals.CallStatuses;
            Status = string.Empty;
        }

        /// <summary>
        /// Builds the AssignedTo choices: a "---None---" entry with an empty Id, followed by every
        /// user returned by GetSelectUserInfo.
        /// </summary>
        private void PopulateCombo()
        {
            var plist = new System.Collections.ObjectModel.ObservableCollection<SelectUserInfo>();
            plist.Add(new SelectUserInfo { Id = "", FullName = "---None---" });
            var domainContext = data.DomainContext as CrmDomainContext;
            if (domainContext != null)
            {
                var tasks = domainContext.GetSelectUserInfo(string.Empty);
                if (tasks != null)
                {
                    foreach (var task in tasks)
                    {
                        plist.Add(task);
                    }
                }
            }
            // AssignedTo is read before the list is swapped and written back afterwards. This
            // re-raises the change, so the earlier choice is applied against the new list.
            var aValue = AssignedTo;
            AssignedTos = plist;
            AssignedTo = aValue;
        }

        private string GetSearchCriteria()
        {
            XDocument doc;
            // Example: SelectedIndex 0, Subject1 "abc" and OnlyMyItems1 false give a Data element
            // with SelectedIndex "0", Subject "abc", Contact "" and UserID "". The second tab also
            // adds AssignedTo and Status, with "---None---" sent as empty.
            if (SelectedIndex == 0)
            {
                doc = new XDocument(
                                    new XElement("Criteria",
                                                 new XElement("Data",
                                                              new XAttribute("SelectedIndex", SelectedIndex),
                                                              new XAttribute("Subject", Subject1),
                                                              new XAttribute("Contact", Contact1),
                                                              new XAttribute("UserID", OnlyMyItems1 ? AppHelper.CurrentUser.UserId : "")
                                                 )
                                    ));
            }
            else
            {
                doc = new XDocument(
                                    new XElement("Criteria",
                                                 new XElement("Data",
                                                              new XAttribute("SelectedIndex", SelectedIndex),
                                                              new XAttribute("Subject", Subject2),
                                                              new XAttribute("Contact", Contact2),
                                                              new XAttribute("UserID", OnlyMyItems2 ? AppHelper.CurrentUser.UserId : ""),
                                                              new XAttribute("AssignedTo", AssignedTo),
                                                              new XAttribute("Status", Status == "---None---" ? "" : Status)
                                                 )
                                    ));
            }
            return doc.ToString();
        }

        protected override void NavigatedTo(NavigationContext navigationContext)
        {
            // A reload value of "0" keeps the current filters, results and report state untouched.
            if (navigationContext.Parameters[AppStrings.reload] == "0") return;
            // The user list is refreshed before any search or reload runs.
            PopulateCombo();

            // With OnlyMyItems1 = "1", both tabs are limited to the current user, the search runs
            // at once and the report stays disabled; otherwise the current filters are reloaded
            // without that user filter and the report is enabled.
            if (navigationContext.Parameters[AppStrings.OnlyMyItems1] == "1")
            {
                enableReport = false;
                OnlyMyItems1 = OnlyMyItems2 = true;
                ClickSearch();
            }
            else
            {
                enableReport = true;
                // Flags left on by an earlier limited visit are turned off and the criteria are
                // rebuilt without the user. If neither flag was on, the parameter keeps the last
                // search and LoadData reruns it.
                if (OnlyMyItems1 || OnlyMyItems2)
                {
                    OnlyMyItems1 = OnlyMyItems2 = false;
                    param.Value = GetSearchCriteria();
                }
                LoadData();
            }
            ((DelegateCommand)ReportCommand).RaiseCanExecuteChanged();
        }
    }
}
