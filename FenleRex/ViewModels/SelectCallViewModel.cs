/*
 * Drives a popup that searches logged calls and hands one back to the view that opened it.
 * NavigatedTo records the caller, fills the assignee list and loads the first page. ClickSearch
 * validates the fields, writes them as XML into the shared query parameter and reloads the paged
 * view. ClickSelect and ClickCancel clear the navigation parameters, add the reply and redirect to
 * the recorded caller. PopulateCombos must set Statuses before Status, and data and param exist
 * only outside design mode.
 */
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
    /// <summary>
    /// Picker for a logged call: builds XML search criteria, loads matches ten per page and sends
    /// the chosen subject back to the caller.
    /// </summary>
    public class SelectCallViewModel : ViewModelBase<SelectCallViewModel>
    {
        #region Declaration
        /// <summary>
        /// Single query parameter whose Value is replaced on each search before reloading.
        /// </summary>
        Parameter param;
        /// <summary>
        /// Paged view over the GetSelectCallInfo query; Data exposes it to the grid and it stays
        /// null in the designer.
        /// </summary>
        PagedCollectionView data;
        /// <summary>
        /// View name taken from the navigation parameters; ClickSelect and ClickCancel redirect to
        /// it, so it stays null until a navigation arrives without reload "0".
        /// </summary>
        string caller;
        SelectCallInfo selectedRow;
        string subject, contact;
        bool onlyMyItems;
        IEnumerable<SelectUserInfo> assignedTos;
        string assignedTo;
        IEnumerable<string> statuses;
        string status;
        #endregion

        #region Constructor
        public SelectCallViewModel()
        {
            SearchCommand = new DelegateCommand(ClickSearch);
            ClearCommand = new DelegateCommand(ClickClear);
            // Select is enabled only through CanClick, which the SelectedRow setter re-evaluates
            // on every change.
            SelectCommand = new DelegateCommand(ClickSelect, CanClick);
            CancelCommand = new DelegateCommand(ClickCancel);

            // Skipped in the designer, so data stays null there; PopulateCombo dereferences data
            // without checking.
            if (!AppHelper.IsInDesignMode)
            {
                data = new PagedCollectionView();
                data.DomainContext = new CrmDomainContext();
                // Re-raises Data so bound grids refresh whenever a page arrives.
                data.CollectionChanged += (s, e) => OnPropertyChanged("Data");
                data.QueryName = "GetSelectCallInfo";
                //Bind object parameter.
                param = new Parameter() { ParameterName = "searchCriteria", Value = "" };
                data.QueryParameters.Add(param);
                data.PageSize = 10;
                // After every load, records the calls popup with the tracker.
                data.LoadedData += (s, e) => TrackerHelper.UpdateTracker(AppStrings.Calls, AppStrings.popup);
            }

            // Sets Statuses before Status, because the Status setter reads Statuses.
            PopulateCombos();
            AddAllAttributeValidators();
        }

        #endregion

        #region Commands
        public ICommand SearchCommand { get; private set; }
        public ICommand ClearCommand { get; private set; }
        public ICommand SelectCommand { get; private set; }
        public ICommand CancelCommand { get; private set; }

        #endregion

        #region Public Properties
        public IEnumerable Data
        {
            get { return data; }
        }

        public SelectCallInfo SelectedRow
        {
            get { return selectedRow; }
            set
            {
                selectedRow = value;
                OnPropertyChanged(() => SelectedRow);
                ((DelegateCommand)SelectCommand).RaiseCanExecuteChanged();
            }
        }

        [Display(Name = "Subject", ResourceType = typeof(AppStrings))]
        [StringLength(50, ErrorMessageResourceName = "SubjectErrorMessage50", ErrorMessageResourceType = typeof(AppStrings))]
        public string Subject
        {
            // Null is returned as empty so the XAttribute built in ClickSearch never receives a
            // null value, which XAttribute rejects.
            get { return subject ?? string.Empty; }
            set
            {
                subject = value;
                OnPropertyChanged(() => Subject);
            }
        }

        public string Contact
        {
            get { return contact ?? string.Empty; }
            set
            {
                contact = value;
                OnPropertyChanged(() => Contact);
            }
        }

        public bool OnlyMyItems
        {
            get { return onlyMyItems; }
            set
            {
                onlyMyItems = value;
                OnPropertyChanged(() => OnlyMyItems);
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

        public IEnumerable<string> Statuses
        {
            get { return statuses; }
            set
            {
                statuses = value;
                OnPropertyChanged(() => Statuses);
            }
        }

        /// <summary>
        /// Blank input falls back to the first status, which keeps the combo from going empty.
        /// </summary>
        public string Status
        {
            get { return status ?? string.Empty; }
            set
            {
                status = value;
                if (string.IsNullOrWhiteSpace(status))
                {
                    // If Statuses is empty, FirstOrDefault gives null and the getter then returns
                    // an empty string; if Statuses is null, this line throws.
                    status = Statuses.FirstOrDefault();
                }
                OnPropertyChanged(() => Status);
            }
        }
        #endregion

        #region Private Methods
        private void ClickSearch()
        {
            ValidateAll();
            if (HasErrors) return;

            //Bind object parameter.
            XDocument doc = new XDocument(
                new XElement("Criteria",
                    new XElement("Data",
                        new XAttribute("Subject", Subject),
                        new XAttribute("Contact", Contact),
                        new XAttribute("UserID", OnlyMyItems ? AppHelper.CurrentUser.UserId : ""),
                        new XAttribute("AssignedTo", AssignedTo),
                        new XAttribute("Status", Status == "---None---" ? "" : Status))));
            // The same Parameter object is already in data.QueryParameters, so only its Value
            // changes. For example, Subject "Printer" with other fields blank and OnlyMyItems off
            // yields Subject="Printer", Contact, UserID and AssignedTo empty, and Status mapped to
            // empty when it is "---None---".
            param.Value = doc.ToString();

            // Reloads with the new criteria; the result replaces the current page.
            LoadData();
        }

        private void ClickClear()
        {
            // Chained assignment clears Contact first, then Subject.
            Subject = Contact = string.Empty;
            OnlyMyItems = false;
            // Empty Status is reset to the first status by its setter.
            AssignedTo = Status = string.Empty;
        }

        /// <summary>
        /// Returns the subject tagged as a Call for the caller.
        /// </summary>
        private void ClickSelect()
        {
            ClearParameters();
            AddParameter(AppStrings.messageInfoType,AppStrings.Call);
            // SelectedRow is non-null here because CanClick disables the command otherwise.
            AddParameter(AppStrings.msg,SelectedRow.Subject);
            // The reply travels as navigation parameters to the view recorded in caller.
            Redirect(caller);
        }

        private bool CanClick()
        {
            // True once any row is selected; null disables Select.
            return !(selectedRow == null);
        }

        /// <summary>
        /// Sends only the type, with no message, so the caller can tell a cancel apart.
        /// </summary>
        private void ClickCancel()
        {
            ClearParameters();
            AddParameter(AppStrings.messageInfoType,AppStrings.Call);
            Redirect(caller);
        }

        public void LoadData()
        {
            // Null only in design mode, where the constructor never creates the view.
            if (data != null)
            {
                data.Load();
            }
        }

        private void PopulateCombos()
        {
            // Statuses must be assigned first because the Status setter below reads it.
            Statuses = Globals.CallStatuses;
            // Empty input makes the setter pick the first status as the initial value.
            Status = string.Empty;
        }

        private void PopulateCombo()
        {
            ObservableCollection<SelectUserInfo> users = new ObservableCollection<SelectUserInfo>();
            // The leading entry has an empty Id, so an empty AssignedTo matches it.
            users.Add(new SelectUserInfo() { Id = "", FullName = "---None---" });

            CrmDomainContext context = data.DomainContext as CrmDomainContext;
            if (context != null)
            {
                // Empty argument requests the user list without a filter; each returned user
                // follows the None entry.
                IQueryable<SelectUserInfo> infos = context.GetSelectUserInfo(string.Empty);
                if (infos != null)
                {
                    foreach (SelectUserInfo info in infos)
                    {
                        users.Add(info);
                    }
                }
            }

            // Current choice is restored after the item source is replaced.
            string assignedTo = AssignedTo;
            // Replacing the source can reset the bound selection, so the saved value is written
            // back next.
            AssignedTos = users;
            AssignedTo = assignedTo;
        }
        #endregion

        #region Overriden Methods/Functions
        protected override void NavigatedTo(NavigationContext navigationContext)
        {
            // reload "0" means keep current state; any other value records the caller and reloads
            // assignees and results.
            if (navigationContext.Parameters[AppStrings.reload] == "0")
            {
                return;
            }

            // Recorded on every full navigation so replies go to the latest opener.
            caller = navigationContext.Parameters[AppStrings.caller];
            // Assignees are refreshed before results load so the combo can show the current
            // choice.
            PopulateCombo();
            LoadData();
        }
        #endregion
    }
}
