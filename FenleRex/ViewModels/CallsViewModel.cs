/*
 * Backs a paged, searchable list of calls. A paged view runs the server query "GetCallInfo" ten
 * rows at a time and passes one "searchCriteria" parameter, whose value is an XML string rebuilt
 * from one of two alternative filter sets chosen by SelectedIndex. Search and report both validate
 * first, and the report redirects with the same XML. The selected row gates edit, delete, view and
 * close, and edit, delete and view redirect with caller, id and mode parameters. Navigation
 * decides whether the list is searched for the current user only or reloaded with the last filter.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using FenleRex.Base;
using FenleRex.Properties;
using FenleRex.Context;
using FenleRex.Web.Models;
using FenleRex.Helpers;
using System.Windows.Input;
using Microsoft.Practices.Prism.Commands;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.ComponentModel.DataAnnotations;
using Microsoft.Practices.Prism.Regions;
using System.ComponentModel.Composition;
using CommonServiceLocator;
using System.Xml.Linq;

namespace FenleRex.ViewModels
{
    public class CallsViewModel : ViewModelBase<CallsViewModel>
    {
        /// <summary>
        /// Commands are created before any property setter runs, and PopulateCombos assigns
        /// Statuses before the Status setter needs its first entry.
        /// </summary>
        public CallsViewModel()
        {
            SearchCommand = new DelegateCommand(ClickSearch);
            ClearCommand = new DelegateCommand(ClickClear);
            AddCommand = new DelegateCommand(ClickAdd);
            // Edit, delete, view and close share CanClick, so they stay disabled until SelectedRow
            // is non-null.
            EditCommand = new DelegateCommand(ClickEdit, CanClick);
            DeleteCommand = new DelegateCommand(ClickDelete, CanClick);
            ViewCommand = new DelegateCommand(ClickView, CanClick);
            CloseCommand = new DelegateCommand(ClickClose, CanClick);
            ReportCommand = new DelegateCommand(ClickReport, CanClickReport);
            // In design mode data and param stay null, and LoadData then does nothing.
            if (!AppHelper.IsInDesignMode)
            {
                data = new PagedCollectionView();
                data.DomainContext = new CrmDomainContext();
                // Raising "Data" on every collection change makes bindings re-read the paged view
                // after each load.
                data.CollectionChanged += ((s, e) => { OnPropertyChanged("Data"); });
                data.QueryName = "GetCallInfo";
                // param is kept as a field and added by reference, so later writes to param.Value
                // change what the next Load sends without rebuilding the query; it starts empty
                // until a search or navigation writes criteria.
                param = new Parameter { ParameterName = "searchCriteria", Value = "" };
                data.QueryParameters.Add(param);
                data.PageSize = 10;
                data.LoadedData += ((s, e) => { TrackerHelper.UpdateTracker(AppStrings.Calls, AppStrings.index); });
            }
            // PopulateCombos runs outside the design-mode check, so the status list is filled in
            // the designer too.
            PopulateCombos();
            AddAllAttributeValidators();
        }

        #region "Commands"
        public ICommand SearchCommand { get; private set; }
        public ICommand ClearCommand { get; private set; }
        public ICommand AddCommand { get; private set; }
        public ICommand EditCommand { get; private set; }
        public ICommand DeleteCommand { get; private set; }
        public ICommand ViewCommand { get; private set; }
        public ICommand CloseCommand { get; private set; }
        public ICommand ReportCommand { get; private set; }
        #endregion
        #region "Command methods"
        void ClickSearch()
        {
            // ValidateAll applies the attribute validators; for example, a Subject longer than 50
            // characters sets HasErrors, and the search stops before param or the grid changes.
            ValidateAll();
            if (HasErrors) return;
            param.Value = GetSearchCriteria();
            LoadData();
        }
        void ClickClear()
        {
            // Clearing only resets the filters; the grid keeps its rows until the next search.
            Subject1 = Contact1 = string.Empty;
            OnlyMyItems1 = OnlyMyItems2 = false;
            Subject2 = Contact2 = string.Empty;
            // The chained assignment runs right to left: the Status setter receives the empty
            // string and swaps in the first status, while AssignedTo gets string.Empty itself,
            // because a chained assignment yields the assigned value, not Status's new value.
            AssignedTo = Status = string.Empty;
        }
        void ClickAdd()
        {
            // Add has no item yet, so the id parameter is the empty string.
            ExecuteCommand(string.Empty, "Add");
        }

        bool CanClick()
        {
            return !(selectedRow == null);
        }

        void ClickEdit()
        {
            ExecuteCommand(selectedRow.Id, "Edit");
        }

        void ClickDelete()
        {
            ExecuteCommand(selectedRow.Id, "Delete");
        }

        void ClickView()
        {
            ExecuteCommand(selectedRow.Id, "View");
        }

        void ClickClose()
        {
            // CanClick guarantees a row exists; a row without an Id is ignored.
            if (string.IsNullOrWhiteSpace(selectedRow.Id)) return;
            // A new context is used rather than the paged view's, and the grid only sees the
            // change when LoadData runs after a successful submit.
            var context = new CrmDomainContext();
            var query = context.GetCallItem(selectedRow.Id);
            if (query == null) return;
            var call = query.FirstOrDefault();
            if (call == null) return;
            // The modifier id and UTC time are set along with the status, so one submit carries
            // all three changes.
            call.ModifiedUserId = AppHelper.CurrentUser.UserId;
            call.DateModified = DateTime.UtcNow;
            call.Status = "Held";
            context.UpdateCallItem(call);
            // The callback runs when the submit finishes; HasOpError keeps the outcome, and only a
            // successful save reloads the current page.
            context.SubmitChanges(submitOp =>
            {
                HasOpError = submitOp.HasError;
                if (HasOpError)
                    Globals.SendErrorMessage(submitOp.Error);
                else
                    LoadData();
            });
        }

        void ClickReport()
        {
            ValidateAll();
            if (HasErrors) return;
            // Criteria are built before ClearParameters and sent under "sc" with the fixed id "8",
            // so the report gets the same XML a search would use.
            var searchCriteria = GetSearchCriteria();
            ClearParameters();
            AddParameter(AppStrings.caller, "CallsView");
            AddParameter(AppStrings.id, "8");
            AddParameter("sc", searchCriteria);
            Redirect("ReportViewer");
        }

        bool CanClickReport()
        {
            // enableReport is set only in NavigatedTo, so the report stays disabled until a
            // navigation that is not for the user's own items.
            return enableReport;
        }

        private void ExecuteCommand(string itemID, string mode)
        {
            // Clearing first keeps parameters from an earlier redirect out of the CallView
            // navigation.
            ClearParameters();
            AddParameter(AppStrings.caller, "CallsView");
            AddParameter(AppStrings.id, itemID);
            AddParameter(AppStrings.mode, mode);
            Redirect("CallView");
        }
        #endregion
        #region "Public"
        /// <summary>
        /// 0 selects the first filter set in GetSearchCriteria; any other value selects the second,
        /// which also sends assigned user and status. No change notification is raised.
        /// </summary>
        public int SelectedIndex { get; set; }
        public System.Collections.IEnumerable Data
        {
            get { return data; }
        }

        /// <summary>
        /// Setting the row re-raises CanExecuteChanged on the four row commands, so their buttons
        /// follow the grid selection.
        /// </summary>
        public CallInfo SelectedRow
        {
            get { return selectedRow; }
            set
            {
                selectedRow = value;
                OnPropertyChanged(() => SelectedRow);
                ((DelegateCommand)EditCommand).RaiseCanExecuteChanged();
                ((DelegateCommand)DeleteCommand).RaiseCanExecuteChanged();
                ((DelegateCommand)ViewCommand).RaiseCanExecuteChanged();
                ((DelegateCommand)CloseCommand).RaiseCanExecuteChanged();
            }
        }

        /// <summary>
        /// The 50-character limit is checked through the attribute validators and blocks both
        /// search and report.
        /// </summary>
        [Display(Name = "Subject", ResourceType = typeof(AppStrings))]
        [StringLength(50, ErrorMessageResourceType = typeof(AppStrings), ErrorMessageResourceName = "SubjectErrorMessage50")]
        public string Subject1
        {
            // Null is returned as empty because XAttribute rejects a null value, which would make
            // GetSearchCriteria throw.
            get { return subject1 ?? string.Empty; }
            set { subject1 = value; OnPropertyChanged(() => Subject1); }
        }

        public string Contact1
        {
            get { return contact1 ?? string.Empty; }
            set { contact1 = value; OnPropertyChanged(() => Contact1); }
        }

        /// <summary>
        /// When true, the first filter set sends the current user's id as UserID; otherwise UserID
        /// is empty.
        /// </summary>
        public bool OnlyMyItems1
        {
            get { return onlyMyItems1; }
            set { onlyMyItems1 = value; OnPropertyChanged(() => OnlyMyItems1); }
        }

        [Display(Name = "Subject", ResourceType = typeof(AppStrings))]
        [StringLength(50, ErrorMessageResourceType = typeof(AppStrings), ErrorMessageResourceName = "SubjectErrorMessage50")]
        public string Subject2
        {
            get { return subject2 ?? string.Empty; }
            set { subject2 = value; OnPropertyChanged(() => Subject2); }
        }

        public string Contact2
        {
            get { return contact2 ?? string.Empty; }
            set { contact2 = value; OnPropertyChanged(() => Contact2); }
        }

        public bool OnlyMyItems2
        {
            get { return onlyMyItems2; }
            set { onlyMyItems2 = value; OnPropertyChanged(() => OnlyMyItems2); }
        }
        /// <summary>
        /// Filled by PopulateCombo, with a placeholder entry first.
        /// </summary>
        public IEnumerable<SelectUserInfo> AssignedTos
        {
            get { return assignedTos; }
            set { assignedTos = value; OnPropertyChanged(() => AssignedTos); }
        }

        /// <summary>
        /// Sent unchanged as the AssignedTo attribute, but only by the second filter set.
        /// </summary>
        public string AssignedTo
        {
            get { return assignedTo ?? string.Empty; }
            set { assignedTo = value; OnPropertyChanged(() => AssignedTo); }
        }

        public IEnumerable<string> Statuses
        {
            get { return statuses; }
            set { statuses = value; OnPropertyChanged(() => Statuses); }
        }

        public string Status
        {
            get { return status ?? string.Empty; }
            set
            {
                // A null or blank value falls back to the first entry of Statuses, so Statuses
                // must already be assigned, and Status stays non-blank whenever Statuses has
                // entries.
                status = value;
                if (string.IsNullOrWhiteSpace(status))
                {
                    status = Statuses.FirstOrDefault();
                }
                OnPropertyChanged(() => Status);
            }
        }
        #endregion
        #region "Variables"
        /// <summary>
        /// This is the object held in the paged view's query parameters, so writing its Value is
        /// how a search changes the next load.
        /// </summary>
        private Parameter param;
        private PagedCollectionView data;
        /// <summary>
        /// Starts false, so the report is disabled before the first navigation.
        /// </summary>
        private bool enableReport = false;
        private CallInfo selectedRow;
        private string subject1, contact1;
        private bool onlyMyItems1;
        private string subject2, contact2;
        private bool onlyMyItems2;
        private IEnumerable<SelectUserInfo> assignedTos;
        private string assignedTo;
        private IEnumerable<string> statuses;
        private string status;
        #endregion

        #region "Methods"
        public void LoadData()
        {
            // data is null in design mode, so loading is skipped there.
            if (data != null)
                data.Load();
        }
        private void PopulateCombos()
        {
            Statuses = Globals.CallStatuses;
            // Assigning empty triggers the setter fallback and selects the first status.
            Status = string.Empty;
        }
        private void PopulateCombo()
        {
            var users = new ObservableCollection<SelectUserInfo>();
            // A placeholder with an empty Id heads the list, ahead of the users returned by
            // GetSelectUserInfo.
            users.Add(new SelectUserInfo { Id = "", FullName = "---None---" });
            // Reuses the paged view's context; if that is not a CrmDomainContext, only the
            // placeholder is offered.
            var context = data.DomainContext as CrmDomainContext;
            if (context != null)
            {
                var query = context.GetSelectUserInfo(string.Empty);
                if (query != null)
                {
                    foreach (var item in query)
                        users.Add(item);
                }
            }
            // AssignedTo is saved and reassigned after the list is replaced, so a selection
            // cleared by the list swap is restored and announced again.
            var assignedTo = AssignedTo;
            AssignedTos = users;
            AssignedTo = assignedTo;
        }
        private string GetSearchCriteria()
        {
            // Example: SelectedIndex 0, Subject1 "abc" and OnlyMyItems1 false give <Criteria><Data
            // SelectedIndex="0" Subject="abc" Contact="" UserID="" /></Criteria>; index 1 also
            // adds AssignedTo and Status, with "---None---" sent as an empty Status.
            var doc =
                (SelectedIndex == 0)
                ? new XDocument(
                    new XElement("Criteria",
                        new XElement("Data",
                            new XAttribute("SelectedIndex", SelectedIndex),
                            new XAttribute("Subject", Subject1),
                            new XAttribute("Contact", Contact1),
                            new XAttribute("UserID", ((OnlyMyItems1) ? AppHelper.CurrentUser.UserId : "")))))
                : new XDocument(
                    new XElement("Criteria",
                        new XElement("Data",
                            new XAttribute("SelectedIndex", SelectedIndex),
                            new XAttribute("Subject", Subject2),
                            new XAttribute("Contact", Contact2),
                            new XAttribute("UserID", ((OnlyMyItems2) ? AppHelper.CurrentUser.UserId : "")),
                            new XAttribute("AssignedTo", AssignedTo),
                            new XAttribute("Status", (Status == "---None---") ? "" : Status))));
            // ToString returns the indented XML text that both the query parameter and the report
            // carry.
            return doc.ToString();
        }
        protected override void NavigatedTo(Microsoft.Practices.Prism.Regions.NavigationContext navigationContext)
        {
            // A reload value of "0" leaves the user list, filters, report state and rows
            // untouched.
            if (navigationContext.Parameters[AppStrings.reload] == "0") return;
            // The user list is refetched before any search below reads AssignedTo.
            PopulateCombo();
            // When opened for the user's own items, both filter sets are restricted to the current
            // user and searched at once, and the report stays disabled. Otherwise the last filter
            // is reloaded without that user filter and the report is enabled.
            if (navigationContext.Parameters[AppStrings.OnlyMyItems1] == "1")
            {
                enableReport = false;
                OnlyMyItems1 = OnlyMyItems2 = true;
                ClickSearch();
            }
            else
            {
                enableReport = true;
                if (OnlyMyItems1 || OnlyMyItems2)
                {
                    OnlyMyItems1 = OnlyMyItems2 = false;
                    // Criteria are rebuilt after the flags are cleared, without ValidateAll, so
                    // the reload drops the user filter.
                    param.Value = GetSearchCriteria();
                }
                LoadData();
            }
            ((DelegateCommand)ReportCommand).RaiseCanExecuteChanged();            
        }
        #endregion
    }
}
