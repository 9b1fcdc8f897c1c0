/*
 * Drives a paged, filterable bug picker that is opened from another view and sends the chosen bug
 * back to it. The constructor ties a paged collection to the server query "GetSelectBugInfo"
 * through one shared criteria parameter and fills the static choice lists. Each navigation in
 * records the caller, rebuilds the user and release lists and reruns the query. A search turns the
 * filter properties into an XML criteria string, writes it into that parameter and reloads. Select
 * or Cancel put the result into navigation parameters and redirect to the caller.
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
    public class SelectBugViewModel : ViewModelBase<SelectBugViewModel>
    {
        /// <summary>
        /// The single query parameter held by the paged view. ClickSearch changes its Value in
        /// place, so the next Load sends the latest criteria without re-registering the parameter.
        /// </summary>
        private Parameter param;
        /// <summary>
        /// Server-backed paged view of matching bugs. It stays null in design mode, which is why
        /// LoadData checks it before loading.
        /// </summary>
        private PagedCollectionView data;
        /// <summary>
        /// View name read from the navigation parameters in NavigatedTo and used as the redirect
        /// target when the picker closes.
        /// </summary>
        private string caller;

        private SelectBugInfo selectedRow;

        public SelectBugViewModel()
        {
            SearchCommand = new DelegateCommand(ClickSearch);
            ClearCommand = new DelegateCommand(ClickClear);
            SelectCommand = new DelegateCommand(ClickSelect, CanClick);
            CancelCommand = new DelegateCommand(ClickCancel);

            if (!AppHelper.IsInDesignMode)
            {
                data = new PagedCollectionView();
                data.DomainContext = new CrmDomainContext();

                // Raising Data on every collection change makes the bound grid re-read the view
                // after each load or page move.
                data.CollectionChanged += (s, e) => OnPropertyChanged(() => Data);
                data.QueryName = "GetSelectBugInfo";
                param = new Parameter() { ParameterName = "searchCriteria", Value = "" };
                data.QueryParameters.Add(param);
                data.PageSize = 10;
                data.LoadedData += (s, e) => TrackerHelper.UpdateTracker(AppStrings.Bugs, AppStrings.popup);
            }

            // The static lists must be set before their selections, because the Resolution,
            // BugType, Status and Priority setters fall back to the first list entry.
            PopulateCombos();
            AddAllAttributeValidators();

            // Besides the attribute rules (Subject is limited to 255 characters), BugNumber fails
            // validation with InvalidValue whenever Globals.IsIntegerInvalid reports it. That
            // makes ClickSearch stop before it queries.
            AddValidationFor(() => BugNumber)
                .When(x => Globals.IsIntegerInvalid(x.BugNumber))
                .Show(AppStrings.InvalidValue);
        }

        public ICommand SearchCommand { get; private set; }
        public ICommand ClearCommand { get; private set; }
        public ICommand SelectCommand { get; private set; }
        public ICommand CancelCommand { get; private set; }

        public System.Collections.IEnumerable Data
        {
            get
            {
                return data;
            }
        }

        public SelectBugInfo SelectedRow
        {
            get
            {
                return selectedRow;
            }
            set
            {
                selectedRow = value;
                // Notifying SelectCommand re-evaluates CanClick, so Select is offered only while a
                // row is chosen.
                OnPropertyChanged(() => SelectedRow);
                ((DelegateCommand)SelectCommand).RaiseCanExecuteChanged();
            }
        }


        private string bugNumber;
        /// <summary>
        /// The filter getters map null to empty because the XAttribute constructor in ClickSearch
        /// rejects a null value.
        /// </summary>
        public string BugNumber { get { return bugNumber == null ? string.Empty : bugNumber; } set { bugNumber = value; OnPropertyChanged(() => BugNumber); } }

        private string subject;
        [StringLength(255, ErrorMessageResourceName = "SubjectErrorMessage", ErrorMessageResourceType = typeof(AppStrings))]
        [Display(Name = "Subject", ResourceType = typeof(AppStrings))]
        public string Subject { get { return subject == null ? string.Empty : subject; } set { subject = value; OnPropertyChanged(() => Subject); } }

        private IEnumerable<string> resolutions;
        public IEnumerable<string> Resolutions { get { return resolutions; } set { resolutions = value; OnPropertyChanged(() => Resolutions); } }

        private string resolution;
        public string Resolution
        {
            get
            {
                return resolution == null ? string.Empty : resolution;
            }
            set
            {
                resolution = value;
                // A blank or whitespace selection is replaced by the first entry of Resolutions,
                // or by empty if that list has none. BugType, Status and Priority follow the same
                // rule.
                if (string.IsNullOrWhiteSpace(resolution))
                {
                    resolution = Resolutions.FirstOrDefault();
                }
                OnPropertyChanged(() => Resolution);
            }
        }

        private IEnumerable<KeyValueInfo> releases;
        public IEnumerable<KeyValueInfo> Releases { get { return releases; } set { releases = value; OnPropertyChanged(() => Releases); } }

        private string foundInRelease;
        public string FoundInRelease { get { return foundInRelease == null ? string.Empty : foundInRelease; } set { foundInRelease = value; OnPropertyChanged(() => FoundInRelease); } }

        private string fixedInRelease;
        public string FixedInRelease { get { return fixedInRelease == null ? string.Empty : fixedInRelease; } set { fixedInRelease = value; OnPropertyChanged(() => FixedInRelease); } }

        private IEnumerable<string> bugTypes;
        public IEnumerable<string> BugTypes { get { return bugTypes; } set { bugTypes = value; OnPropertyChanged(() => BugTypes); } }

        private string bugType;
        [Display(Name = "Type", ResourceType = typeof(AppStrings))]
        public string BugType
        {
            get
            {
                return bugType == null ? string.Empty : bugType;
            }
            set
            {
                bugType = value;
                if (string.IsNullOrWhiteSpace(bugType))
                {
                    bugType = BugTypes.FirstOrDefault();
                }
                OnPropertyChanged(() => BugType);
            }
        }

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
                if (string.IsNullOrWhiteSpace(status))
                {
                    status = Statuses.FirstOrDefault();
                }
                OnPropertyChanged(() => Status);
            }
        }

        private IEnumerable<SelectUserInfo> assignedTos;
        public IEnumerable<SelectUserInfo> AssignedTos { get { return assignedTos; } set { assignedTos = value; OnPropertyChanged(() => AssignedTos); } }

        private string assignedTo;
        public string AssignedTo { get { return assignedTo == null ? string.Empty : assignedTo; } set { assignedTo = value; OnPropertyChanged(() => AssignedTo); } }

        private IEnumerable<string> priorities;
        public IEnumerable<string> Priorities { get { return priorities; } set { priorities = value; OnPropertyChanged(() => Priorities); } }

        private string priority;
        public string Priority
        {
            get
            {
                return priority == null ? string.Empty : priority;
            }
            set
            {
                priority = value;
                if (string.IsNullOrWhiteSpace(priority))
                {
                    priority = Priorities.FirstOrDefault();
                }
                OnPropertyChanged(() => Priority);
            }
        }

        private void ClickSearch()
        {
            ValidateAll();
            if (HasErrors) return;

            // A selection equal to "---None---" is sent as an empty attribute. AssignedTo and the
            // release fields already hold empty keys for their "---None---" entries, so they are
            // passed as they are.
            var doc = new XDocument(
            new XElement("Criteria",
                         new XElement("Data",
                                      new XAttribute("BugNumber", BugNumber),
                                      new XAttribute("Subject", Subject),
                                      new XAttribute("Resolution", Resolution == "---None---" ? "" : Resolution),
                                      new XAttribute("FoundInRelease", FoundInRelease),
                                      new XAttribute("FixedInRelease", FixedInRelease),
                                      new XAttribute("BugType", BugType == "---None---" ? "" : BugType),
                                      new XAttribute("Status", Status == "---None---" ? "" : Status),
                                      new XAttribute("Priority", Priority == "---None---" ? "" : Priority),
                                      new XAttribute("UserID", AssignedTo)
                         )
            ));
            // XDocument.ToString writes the indented XML without a declaration. Storing it in the
            // shared parameter before LoadData is what makes the reload use these filters.
            param.Value = doc.ToString();
            LoadData();
        }

        private void ClickClear()
        {
            // The chained assignments pass string.Empty to every setter. Resolution, BugType,
            // Status and Priority then switch to their lists' first entries, while the other
            // fields stay empty and so match the empty-key "---None---" entries built in
            // PopulateCombos2.
            BugNumber = Subject = string.Empty;
            Resolution = BugType = Status = Priority = AssignedTo = string.Empty;
            FoundInRelease = FixedInRelease = string.Empty;
        }

        private void ClickSelect()
        {
            // Parameters are cleared first so that values from earlier navigations don't reach the
            // caller. The caller then receives the Bug info type and the selected bug's Subject as
            // the message.
            ClearParameters();
            AddParameter(AppStrings.messageInfoType, AppStrings.Bug);
            AddParameter(AppStrings.msg, SelectedRow.Subject);
            Redirect(caller);
        }

        private bool CanClick()
        {
            return selectedRow != null;
        }

        private void ClickCancel()
        {
            // Cancel returns the same info type as Select but adds no message parameter.
            ClearParameters();
            AddParameter(AppStrings.messageInfoType, AppStrings.Bug);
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
            Resolutions = Globals.BugResolutions;
            BugTypes = Globals.BugTypes;
            Statuses = Globals.BugStatuses;
            Priorities = Globals.BugPriorities;

            Resolution = BugType = Status = Priority = string.Empty;
        }

        private void PopulateCombos2()
        {
            // Both lists start with a "---None---" entry whose key is empty, so an empty
            // AssignedTo, FoundInRelease or FixedInRelease matches that first entry.
            var plist = new System.Collections.ObjectModel.ObservableCollection<SelectUserInfo>();
            plist.Add(new SelectUserInfo { Id = "", FullName = "---None---" });

            var rlist = new System.Collections.ObjectModel.ObservableCollection<KeyValueInfo>();
            rlist.Add(new KeyValueInfo { Key = "", Value = "---None---" });

            var domainContext = data.DomainContext as CrmDomainContext;
            if (domainContext != null)
            {
                var queryOp = domainContext.GetSelectUserInfo(string.Empty);
                if (queryOp != null)
                {
                    foreach (var item in queryOp)
                    {
                        plist.Add(item);
                    }
                }

                var qop = domainContext.GetReleaseInfo();
                if (qop != null)
                {
                    foreach (var item in qop)
                    {
                        // Inactive releases are skipped. Each remaining release is reduced to its
                        // Id and ReleaseName, used as key and value.
                        if (item.Status == "Inactive") continue;
                        rlist.Add(new KeyValueInfo { Key = item.Id, Value = item.ReleaseName });
                    }
                }
            }

            AssignedTos = plist;
            Releases = rlist;
            // The selections are reset to empty after the lists are replaced, which points them at
            // the "---None---" entries.
            AssignedTo = FoundInRelease = FixedInRelease = string.Empty;
        }

        protected override void NavigatedTo(NavigationContext navigationContext)
        {
            // A reload value of "0" leaves the previous caller, lists and results untouched, so
            // returning to the picker keeps its state.
            if (navigationContext.Parameters[AppStrings.reload] == "0") return;
            caller = navigationContext.Parameters[AppStrings.caller];
            // The user and release lists are rebuilt on every other navigation. The grid then
            // reloads with whatever criteria the parameter last held.
            PopulateCombos2();
            LoadData();
        }
    }
}
