/*
 * Backs a popup for picking a task: the user enters filters, searches a paged server query, and
 * sends the chosen task's subject back to the view that opened the popup. The filters are written
 * into one XML string, which is stored in the single query parameter that the paged collection
 * sends on each load. Navigation stores the caller and fills the assigned-to list before the first
 * load. Select and Cancel both clear the navigation parameters and redirect to that stored caller.
 */
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Windows.Data;
using System.Windows.Input;

using FenleRex.Context;
using FenleRex.Base;
using FenleRex.Helpers;
using FenleRex.Properties;
using FenleRex.Web.Models;

using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Regions;

using System.Xml.Linq;
using System.Collections.ObjectModel;

namespace FenleRex.ViewModels
{
    public class SelectTaskViewModel : ViewModelBase<SelectTaskViewModel>
    {
        #region Constructors
        public SelectTaskViewModel()
        {
            SearchCommand = new DelegateCommand(ClickSearch);
            ClearCommand = new DelegateCommand(ClickClear);
            // Select is enabled only while a row is selected, so ClickSelect can read
            // SelectedRow.Subject without a null check.
            SelectCommand = new DelegateCommand(ClickSelect, CanClick);
            CancelCommand = new DelegateCommand(ClickCancel);
            // In design mode no data source is built and data stays null, which is why LoadData
            // checks for null.
            if (!AppHelper.IsInDesignMode)
            {
                data = new PagedCollectionView() { DomainContext = new CrmDomainContext() };
                // Raising a change for Data on every collection change makes bindings read the
                // current page again.
                data.CollectionChanged += (s, e) => { OnPropertyChanged(@"Data"); };
                data.QueryName = @"GetSelectTaskInfo";

                // The same Parameter object stays in the query's parameter list. ClickSearch
                // overwrites its Value, so the next Load sends the new criteria. Before any search
                // the value is an empty string.
                param = new Parameter() { ParameterName = "searchCriteria", Value = "" };
                data.QueryParameters.Add(param);
                data.PageSize = 10;
                data.LoadedData += (s, e) => { TrackerHelper.UpdateTracker(AppStrings.Tasks, AppStrings.popup); };
            }
            // PopulateCombos sets Status to the first call status, so the status filter starts
            // with a value.
            PopulateCombos();
            base.AddAllAttributeValidators();
        }
        #endregion

        #region Properties

        public ICommand SearchCommand { get; private set; }
        public ICommand ClearCommand { get; private set; }
        public ICommand SelectCommand { get; private set; }
        public ICommand CancelCommand { get; private set; }

        public IEnumerable Data { get { return data; } }

        private SelectTaskInfo selectedRow;
        /// <summary>
        /// Setting the row also refreshes the Select command's enabled state.
        /// </summary>
        public SelectTaskInfo SelectedRow
        {
            get { return selectedRow; }
            set
            {
                selectedRow = value;
                OnPropertyChanged(() => SelectedRow);
                ((DelegateCommand)SelectCommand).RaiseCanExecuteChanged();
            }
        }

        private string subject;

        [Display(Name = @"Subject", ResourceType = typeof(AppStrings))]
        [StringLength(50, ErrorMessageResourceName = @"SubjectErrorMessage50", ErrorMessageResourceType = typeof(AppStrings))]
        public string Subject
        {
            // Returning an empty string for null keeps every XAttribute in ClickSearch from
            // getting a null value.
            get { return subject ?? string.Empty; }
            set
            {
                subject = value;
                OnPropertyChanged(() => Subject);
            }
        }

        private string contact;

        public string Contact
        {
            get { return contact ?? string.Empty; }
            set
            {
                contact = value;
                OnPropertyChanged(() => Contact);
            }
        }

        private bool onlyMyItems;

        public bool OnlyMyItems
        {
            get { return onlyMyItems; }
            set
            {
                onlyMyItems = value;
                OnPropertyChanged(() => OnlyMyItems);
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

        private IEnumerable<string> statuses;

        public IEnumerable<string> Statuses
        {
            get { return statuses; }
            set
            {
                statuses = value;
                OnPropertyChanged(() => Statuses);
            }
        }

        private string status;

        public string Status
        {
            get { return status ?? string.Empty; }
            set
            {
                status = value;
                // A blank or null value falls back to the first entry of Statuses, so Statuses
                // must be set before Status is assigned.
                if (string.IsNullOrWhiteSpace(status))
                    status = Statuses.FirstOrDefault();
                OnPropertyChanged(() => Status);
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Validation errors from the attribute validators stop the search before the query
        /// parameter changes.
        /// </summary>
        void ClickSearch()
        {
            ValidateAll();
            if (HasErrors)
                return;

            // With Subject "Call", OnlyMyItems off and Status "---None---", the criteria become
            // Criteria/Data with Subject="Call" and empty Contact, UserID, AssignedTo and Status
            // attributes. When OnlyMyItems is on, UserID carries the current user's id.
            XDocument xDoc = new XDocument(
                new XElement(@"Criteria",
                    new XElement(@"Data",
                        new XAttribute(@"Subject", Subject),
                        new XAttribute(@"Contact", Contact),
                        new XAttribute(@"UserID", OnlyMyItems ? AppHelper.CurrentUser.UserId : ""),
                        new XAttribute(@"AssignedTo", AssignedTo),
                        new XAttribute(@"Status", Status == @"---None---" ? "" : Status)))
                );

            param.Value = xDoc.ToString();
            LoadData();
        }

        void ClickClear()
        {
            Subject = Contact = string.Empty;
            OnlyMyItems = false;
            // Assigning an empty Status goes through its setter and resets it to the first status
            // entry, not to an empty string.
            AssignedTo = Status = string.Empty;
        }

        /// <summary>
        /// Returns the selected task's subject to the caller as the message, along with the task
        /// message type.
        /// </summary>
        void ClickSelect()
        {
            ClearParameters();
            AddParameter(AppStrings.messageInfoType, AppStrings.Task);
            AddParameter(AppStrings.msg, SelectedRow.Subject);
            Redirect(caller);
        }

        bool CanClick()
        {
            return selectedRow != null;
        }

        /// <summary>
        /// Returns to the caller with only the message type and no message, unlike Select.
        /// </summary>
        void ClickCancel()
        {
            ClearParameters();
            AddParameter(AppStrings.messageInfoType, AppStrings.Task);
            Redirect(caller);
        }

        /// <summary>
        /// Reloads the current query with whatever criteria param holds at that moment.
        /// </summary>
        public void LoadData()
        {
            if (data != null)
                data.Load();
        }

        /// <summary>
        /// Statuses is assigned first because the Status setter reads it to replace the blank
        /// value.
        /// </summary>
        private void PopulateCombos()
        {
            Statuses = Globals.CallStatuses;
            Status = string.Empty;
        }
        
        /// <summary>
        /// Builds the assigned-to choices from a "---None---" entry with an empty Id, followed by
        /// the users the domain context returns for an empty filter.
        /// </summary>
        private void PopulateCombo()
        {
            var names = new ObservableCollection<SelectUserInfo>();
            names.Add(new SelectUserInfo { Id = "", FullName = "---None---" });

            CrmDomainContext db = data.DomainContext as CrmDomainContext;
            if (db != null)
            {
                var query = db.GetSelectUserInfo(string.Empty);
                if (query != null)
                    foreach (var item in query)
                        names.Add(item);
            }

            // The current AssignedTo is saved and assigned again after the list is replaced, so a
            // change notification for it follows the new list.
            var value = AssignedTo;
            AssignedTos = names;
            AssignedTo = value;
        }
        #endregion

        #region Overrides
        protected override void NavigatedTo(NavigationContext navigationContext)
        {
            // A reload parameter of "0" leaves the caller, the lists and the loaded data as they
            // were.
            if (navigationContext.Parameters[AppStrings.reload] == @"0")
                return;

            // The caller is kept so that Select and Cancel can redirect back to it.
            caller = navigationContext.Parameters[AppStrings.caller];
            PopulateCombo();
            LoadData();
        }
        #endregion

        #region Fields
        Parameter param;
        PagedCollectionView data;
        string caller;
        #endregion
    }
}
