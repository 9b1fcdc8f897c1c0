/*
 * View model for a popup that searches meetings and hands the chosen one back to the view that
 * opened it. The filter properties bound to the form are packed by ClickSearch into an XML
 * criteria string. That string goes into the single "searchCriteria" parameter of a paged view
 * over the GetSelectMeetingInfo query, which loads ten rows per page. NavigatedTo must run before
 * Select or Cancel, because it records the caller both of them redirect to, fills the assigned-to
 * list and starts the first load.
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
using FenleRex.Web.Models;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Regions;
using FenleRex.Properties;

namespace FenleRex.ViewModels
{
    public class SelectMeetingViewModel : ViewModelBase<SelectMeetingViewModel>
    {
        /// <summary>
        /// The paged view holds this parameter object, and ClickSearch rewrites its Value before
        /// reloading, so later loads send the latest criteria.
        /// </summary>
        private Parameter param;
        private PagedCollectionView data;
        /// <summary>
        /// The navigation target, set in NavigatedTo and used by both Select and Cancel to return.
        /// </summary>
        private string caller;
        private SelectMeetingInfo selectedRow;
        private string subject;
        private string contact;
        private bool onlyMyItems;
        private IEnumerable<SelectUserInfo> assignedTos;
        private string assignedTo;
        private IEnumerable<string> statuses;
        private string status;

        #region Constructors

        public SelectMeetingViewModel()
        {
            SearchCommand = new DelegateCommand(ClickSearch);
            ClearCommand = new DelegateCommand(ClickClear);
            SelectCommand = new DelegateCommand(ClickSelect, CanClick);
            CancelCommand = new DelegateCommand(ClickCancel);

            // In the designer no data source is created, so data stays null, which LoadData guards
            // against.
            if (!AppHelper.IsInDesignMode)
            {
                data = new PagedCollectionView();
                data.DomainContext = new CrmDomainContext();
                // Re-raising Data makes bindings to the Data property refresh when the loaded
                // items change.
                data.CollectionChanged += (s, e) =>
                {
                    OnPropertyChanged("Data");
                };
                data.QueryName = "GetSelectMeetingInfo";
                // Starts as an empty string, so a load before the first search sends no criteria
                // XML.
                param = new Parameter { ParameterName = "searchCriteria", Value = string.Empty };
                data.QueryParameters.Add(param);
                data.PageSize = 10;
                // After each completed load the tracker records the Meetings popup.
                data.LoadedData += (s, e) =>
                {
                    TrackerHelper.UpdateTracker(AppStrings.Meetings, AppStrings.popup);
                };
            }
            // This runs in design mode too, so the status list is filled even without a data
            // source.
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
        public IEnumerable Data { get { return data; } }
        //Selected Row
        public SelectMeetingInfo SelectedRow
        {
            get { return selectedRow; }
            set
            {
                selectedRow = value;
                // Raising CanExecuteChanged here lets the Select button follow CanClick, enabled
                // only while a row is selected.
                OnPropertyChanged(() => SelectedRow);
                ((DelegateCommand)SelectCommand).RaiseCanExecuteChanged();
            }
        }


        /// <summary>
        /// A Subject over 50 characters fails validation, and ClickSearch then stops before
        /// querying.
        /// </summary>
        [StringLength(50, ErrorMessageResourceName = "SubjectErrorMessage50", ErrorMessageResourceType = typeof(AppStrings))]
        [Display(Name = "Subject", ResourceType = typeof(AppStrings))]
        public string Subject
        {
            // These getters return an empty string instead of null, so the XAttribute values built
            // in ClickSearch always get a string.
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

        public string Status
        {
            get { return status ?? string.Empty; }
            set
            {
                status = value;
                // A blank value falls back to the first entry of Statuses, so Statuses must be set
                // before this setter runs; with an empty list the field becomes null and the
                // getter returns an empty string.
                if (string.IsNullOrWhiteSpace(status))
                    status = Statuses.FirstOrDefault();
                OnPropertyChanged(() => Status);
            }
        }

        #endregion

        #region Private methods

        private void ClickSearch()
        {
            // If validation reports errors, the parameter and the loaded page stay as they were.
            ValidateAll();
            if (HasErrors) return;
            //Parameters are built as XML.
            XDocument doc = new XDocument(
                            new XElement("Criteria",
                                new XElement("Data",
                                    new XAttribute("Subject", Subject),
                                    new XAttribute("Contact", Contact),
                                    new XAttribute("UserID", OnlyMyItems ? AppHelper.CurrentUser.UserId : ""),
                                    new XAttribute("AssignedTo", AssignedTo),
                                    new XAttribute("Status", Status == "---None---" ? "" : Status)
                                                    )));
            // Example: Subject "abc" with OnlyMyItems checked and all else empty gives
            // Criteria/Data with Subject "abc", UserID set to the current user's id, and empty
            // Contact, AssignedTo and Status; a Status of "---None---" is also sent as empty.
            param.Value = doc.ToString();
            LoadData();
        }

        private void ClickClear()
        {
            // The chained assignment gives both properties string.Empty, each raising its own
            // change notification.
            Subject = Contact  = string.Empty;
            OnlyMyItems  = false;
            // Status falls back to the first status through its setter, while AssignedTo gets
            // string.Empty itself (the value of the inner assignment) and not Status's getter.
            AssignedTo = Status  = string.Empty;
        }

        private void ClickSelect()
        {
            ClearParameters();
            // The caller receives the message type plus the selected meeting's subject under the
            // msg key.
            AddParameter(AppStrings.messageInfoType , AppStrings.Meeting);
            AddParameter(AppStrings.msg, SelectedRow.Subject);
            Redirect(caller);
        }

        private bool CanClick()
        {
            return !(selectedRow == null);
        }

        private void ClickCancel()
        {
            ClearParameters();
            // Cancel sends only the message type, with no msg entry.
            AddParameter(AppStrings.messageInfoType , AppStrings.Meeting);
            Redirect(caller);
        }

        public void LoadData()
        {
            if (data != null)
                data.Load();
        }

        private void PopulateCombos()
        {
            // Statuses is assigned first because the Status setter reads it when given a blank
            // value.
            Statuses = Globals.CallStatuses;
            Status = string.Empty;
        }

        private void PopulateCombo()
        {
            ObservableCollection<SelectUserInfo> dataSource = new ObservableCollection<SelectUserInfo>();
            // A "---None---" entry with an empty Id heads the list, ahead of the users.
            dataSource.Add(new SelectUserInfo { Id = "", FullName = "---None---" });
            var context = data.DomainContext as CrmDomainContext;

            if (context != null)
            {
                var userData = context.GetSelectUserInfo(string.Empty);

                if (userData != null)
                {
                    foreach (var info in userData)
                    {
                        dataSource.Add(info);
                    }
                }
            }
            // The current selection is saved and assigned back after the list is replaced, so it
            // survives the swap.
            var type = AssignedTo;
            AssignedTos = dataSource;
            AssignedTo = type;
        }
        #endregion

        #region Navigation
     
        protected override void NavigatedTo(NavigationContext navigationContext)
        {
            // A reload value of "0" returns at once, leaving the caller, filters, user list and
            // loaded page from the previous visit.
            if (navigationContext.Parameters[AppStrings.reload] == "0") return;
          
            caller = navigationContext.Parameters[AppStrings.caller];
            // The user list is rebuilt and the data reloaded on each navigation that passes the
            // reload check.
            PopulateCombo();
            LoadData();
        }

        #endregion

    }
}
