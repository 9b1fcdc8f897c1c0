/*
 * Drives the campaign list screen. It pages campaign rows from the GetCampaignInfo query ten at a
 * time and builds an XML search string from either a basic or an advanced set of criteria. It also
 * hands row actions to other views by navigation. The search string lives in one query parameter
 * object that ClickSearch and NavigatedTo rewrite before LoadData reloads the paged view. Row
 * commands are enabled only while SelectedRow is set, and the report command follows a flag that
 * NavigatedTo sets. Each navigation clears the parameters, adds new ones and then redirects.
 */
using System;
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
    /// This view model handles all presentation logic for CampaignsView, in the style of the other
    /// lists: search, clear, paging, add/edit/view/delete, log and report.
    /// </summary>
    public class CampaignsViewModel : ViewModelBase<CampaignsViewModel>
    {
        /// <summary>
        /// The single searchCriteria parameter registered with the paged view; changing its Value
        /// changes the next load without registering it again. It stays null in design mode.
        /// </summary>
        private Parameter param;
        /// <summary>
        /// Paged view over the query results; it stays null in design mode, which is why LoadData
        /// checks it.
        /// </summary>
        private PagedCollectionView data;
        /// <summary>
        /// Set by NavigatedTo: false when the list was opened for the current user's items only,
        /// true otherwise. CanClickReport returns it.
        /// </summary>
        private bool enableReport;

        public CampaignsViewModel()
        {
            this.SearchCommand = new DelegateCommand(this.ClickSearch);
            this.ClearCommand = new DelegateCommand(this.ClickClear);
            this.AddCommand = new DelegateCommand(this.ClickAdd);
            // Edit, Delete, View and Log need a selected row, because their handlers read
            // selectedRow.Id; the SelectedRow setter asks CanClick again for each of them.
            this.EditCommand = new DelegateCommand(this.ClickEdit, this.CanClick);
            this.DeleteCommand = new DelegateCommand(this.ClickDelete, this.CanClick);
            this.ViewCommand = new DelegateCommand(this.ClickView, this.CanClick);
            this.LogCommand = new DelegateCommand(this.ClickLog, this.CanClick);
            this.ReportCommand = new DelegateCommand(this.ClickReport, this.CanClickReport);
            // The data setup is skipped in the designer, leaving data and param null.
            if (!AppHelper.IsInDesignMode)
            {
                this.data = new PagedCollectionView();
                this.data.DomainContext = new CrmDomainContext();
                // Raises Data again so bindings pick up each change in the collection.
                this.data.CollectionChanged += (s, e) => OnPropertyChanged("Data");
                this.data.QueryName = "GetCampaignInfo";
                this.param = new Parameter { ParameterName = "searchCriteria", Value = "" };
                this.data.QueryParameters.Add(this.param);
                this.data.PageSize = 10;
                this.data.LoadedData += (s, e) => TrackerHelper.UpdateTracker(AppStrings.Campaigns, AppStrings.index);
            }
            // Fills only the two fixed lists; the user list is built in NavigatedTo, because it
            // needs the domain context held by data.
            PopulateCombos();
            // Registers the attribute rules, such as the 50-character StringLength limits on the
            // two name properties, so that ValidateAll can check them.
            AddAllAttributeValidators();
        }

        #region Commands
        public ICommand SearchCommand { get; private set; }
        public ICommand ClearCommand { get; private set; }
        public ICommand AddCommand { get; private set; }
        public ICommand EditCommand { get; private set; }
        public ICommand DeleteCommand { get; private set; }
        public ICommand ViewCommand { get; private set; }
        public ICommand LogCommand { get; private set; }
        public ICommand ReportCommand { get; private set; }
        #endregion

        #region Properties
        /// <summary>
        /// 0 selects the basic criteria (name, only my items), any other value the advanced set.
        /// </summary>
        public int SelectedIndex { get; set; }

        public System.Collections.IEnumerable Data
        {
            get { return this.data; }
        }

        private CampaignInfo selectedRow;
        public CampaignInfo SelectedRow
        {
            get { return this.selectedRow; }
            set
            {
                this.selectedRow = value;
                // After notifying, refreshes CanExecute of the four row commands so they turn on
                // or off with the selection; ReportCommand is not tied to the row.
                OnPropertyChanged(() => this.SelectedRow);
                (this.EditCommand as DelegateCommand).RaiseCanExecuteChanged();
                (this.DeleteCommand as DelegateCommand).RaiseCanExecuteChanged();
                (this.ViewCommand as DelegateCommand).RaiseCanExecuteChanged();
                (this.LogCommand as DelegateCommand).RaiseCanExecuteChanged();
            }
        }

        private string campaignName1;
        /// <summary>
        /// CampaignName1 feeds the basic criteria and CampaignName2 the advanced set.
        /// </summary>
        [Display(Name = "CampaignName", ResourceType = typeof(AppStrings))]
        [StringLength(50, ErrorMessageResourceName = "CampaignNameErrorMessage", ErrorMessageResourceType = typeof(AppStrings))]
        public string CampaignName1
        {
            // Never returns null. This matters because GetSearchCriteria passes the value to
            // XAttribute, whose constructor rejects null.
            get { return this.campaignName1 ?? string.Empty; }
            set
            {
                this.campaignName1 = value;
                OnPropertyChanged(() => this.CampaignName1);
            }
        }

        private bool onlyMyItems;
        public bool OnlyMyItems
        {
            get { return this.onlyMyItems; }
            set
            {
                this.onlyMyItems = value;
                OnPropertyChanged(() => this.OnlyMyItems);
            }
        }

        private string campaignName2;
        [Display(Name = "CampaignName", ResourceType = typeof(AppStrings))]
        [StringLength(50, ErrorMessageResourceName = "CampaignNameErrorMessage", ErrorMessageResourceType = typeof(AppStrings))]
        public string CampaignName2
        {
            get { return this.campaignName2 ?? string.Empty; }
            set
            {
                this.campaignName2 = value;
                OnPropertyChanged(() => this.CampaignName2);
            }
        }

        private IEnumerable<string> statuses;
        public IEnumerable<string> Statuses
        {
            get { return this.statuses; }
            set
            {
                this.statuses = value;
                OnPropertyChanged(() => this.Statuses);
            }
        }

        private string status;
        public string Status
        {
            get { return this.status ?? string.Empty; }
            set
            {
                this.status = value;
                // An empty or blank value falls back to the first entry of Statuses, so Statuses
                // must already be set. If the list is empty, FirstOrDefault gives null and the
                // getter shows an empty string.
                if (string.IsNullOrWhiteSpace(this.status))
                    this.status = Statuses.FirstOrDefault();
                OnPropertyChanged(() => this.Status);
            }
        }

        private IEnumerable<string> campaignTypes;
        public IEnumerable<string> CampaignTypes
        {
            get { return this.campaignTypes; }
            set
            {
                this.campaignTypes = value;
                OnPropertyChanged(() => this.CampaignTypes);
            }
        }

        private string campaignType;
        public string CampaignType
        {
            get { return this.campaignType ?? string.Empty; }
            set
            {
                this.campaignType = value;
                // Same fallback as Status, using the first entry of CampaignTypes.
                if (string.IsNullOrWhiteSpace(this.campaignType))
                    this.campaignType = CampaignTypes.FirstOrDefault();
                OnPropertyChanged(() => this.CampaignType);
            }
        }

        private IEnumerable<SelectUserInfo> assignedTos;
        public IEnumerable<SelectUserInfo> AssignedTos
        {
            get { return this.assignedTos; }
            set
            {
                this.assignedTos = value;
                OnPropertyChanged(() => this.AssignedTos);
            }
        }

        private string assignedTo;
        public string AssignedTo
        {
            // Holds the chosen user's Id. The ---None--- entry that PopulateCombo adds has Id "",
            // so picking it sends an empty UserID.
            get { return this.assignedTo ?? string.Empty; }
            set
            {
                this.assignedTo = value;
                OnPropertyChanged(() => this.AssignedTo);
            }
        }
        #endregion

        #region Private Methods
        private void ClickSearch()
        {
            // Validation runs first; on any error the criteria and the loaded rows stay as they
            // were.
            this.ValidateAll();
            if (this.HasErrors) return;
            // Storing the new XML in the shared parameter is what makes LoadData query with it.
            param.Value = GetSearchCriteria();
            LoadData();
        }

        private void ClickClear()
        {
            // Chained assignment gives each property string.Empty, and the Status and CampaignType
            // setters then move to their lists' first entries. SelectedIndex is left alone, and
            // nothing reloads until Search.
            CampaignName1 = CampaignName2 = string.Empty;
            OnlyMyItems = false;
            Status = CampaignType = string.Empty;
            AssignedTo = string.Empty;
        }

        private void ClickAdd()
        {
            // Opens CampaignView in Add mode with an empty id.
            this.ExecuteCommand(string.Empty, "Add");
        }

        private bool CanClick()
        {
            return this.selectedRow != null;
        }

        private void ClickEdit()
        {
            // Relies on CanClick keeping the command disabled while selectedRow is null.
            this.ExecuteCommand(selectedRow.Id, "Edit");
        }

        private void ClickDelete()
        {
            this.ExecuteCommand(selectedRow.Id, "Delete");
        }

        private void ClickView()
        {
            this.ExecuteCommand(selectedRow.Id, "View");
        }

        private void ClickLog()
        {
            // Sends ChangeLogView the caller, the entity kind, the row id, the campaign name as
            // caption and a comment text.
            this.ClearParameters();
            this.AddParameter(AppStrings.caller, "CampaignsView");
            this.AddParameter(AppStrings.data, AppStrings.Campaign);
            this.AddParameter(AppStrings.id, selectedRow.Id);
            this.AddParameter(AppStrings.caption, selectedRow.CampaignName);
            this.AddParameter(AppStrings.comment, AppStrings.CampaignLogComment);
            this.Redirect("ChangeLogView");
        }

        private void ClickReport()
        {
            // Validates like ClickSearch, but the criteria go only to ReportViewer under "sc" and
            // are not stored in param, so the list's own query is unchanged.
            this.ValidateAll();
            if (this.HasErrors) return;
            string sc = GetSearchCriteria();
            this.ClearParameters();
            this.AddParameter(AppStrings.caller, "CampaignsView");
            this.AddParameter(AppStrings.id, "5");
            this.AddParameter("sc", sc);
            this.Redirect("ReportViewer");
        }

        private bool CanClickReport()
        {
            return this.enableReport;
        }

        /// <summary>
        /// Shared by Add, Edit, Delete and View; only the id and the mode differ, and CampaignView
        /// is the target each time.
        /// </summary>
        private void ExecuteCommand(string itemID, string mode)
        {
            this.ClearParameters();
            this.AddParameter(AppStrings.id, itemID);
            this.AddParameter(AppStrings.mode, mode);
            this.Redirect("CampaignView");
        }

        private void PopulateCombos()
        {
            Statuses = Globals.CampaignStatuses;
            CampaignTypes = Globals.CampaignTypes;
            // Setting empty values triggers the setters' fallback, so both start on the first
            // entry of their lists.
            Status = CampaignType = string.Empty;
        }

        private void PopulateCombo()
        {
            // Rebuilt on each full navigation. A ---None--- entry with empty Id comes first, then
            // whatever GetSelectUserInfo("") yields; AssignedTo goes back to empty.
            var users = new ObservableCollection<SelectUserInfo>();
            users.Add(new SelectUserInfo { Id = "", FullName = "---None---" });
            // Reuses the paged view's domain context, so data must not be null here.
            var cxt = this.data.DomainContext as CrmDomainContext;
            if (cxt != null)
            {
                var query = cxt.GetSelectUserInfo("");
                if (query != null)
                    foreach (var item in query) users.Add(item);
            }
            AssignedTos = users;
            AssignedTo = string.Empty;
        }

        private string GetSearchCriteria()
        {
            XDocument doc;
            // SelectedIndex 0 builds the basic set: the name from CampaignName1, plus the current
            // user's id when OnlyMyItems is on. Example: index 0, name "Spring" and OnlyMyItems
            // off give a Data element inside Criteria with SelectedIndex="0" CampaignName="Spring"
            // UserID="".
            if (SelectedIndex == 0)
            {
                doc = new XDocument(new XElement("Criteria", new XElement("Data",
                    new XAttribute("SelectedIndex", SelectedIndex),
                    new XAttribute("CampaignName", CampaignName1),
                    new XAttribute("UserID", OnlyMyItems ? AppHelper.CurrentUser.UserId : ""))));
            }
            else
            {
                // Any other index builds the advanced set from CampaignName2, Status, CampaignType
                // and AssignedTo, and ignores OnlyMyItems. A "---None---" status or type is sent
                // as "". Example: Status "---None---" and CampaignType "Email" give Status=""
                // CampaignType="Email".
                doc = new XDocument(new XElement("Criteria", new XElement("Data",
                    new XAttribute("SelectedIndex", SelectedIndex),
                    new XAttribute("CampaignName", CampaignName2),
                    new XAttribute("Status", Status == "---None---" ? "" : Status),
                    new XAttribute("CampaignType", CampaignType == "---None---" ? "" : CampaignType),
                    new XAttribute("UserID", AssignedTo))));
            }
            return doc.ToString();
        }
        #endregion

        public void LoadData()
        {
            // Does nothing in design mode, where data was never created.
            if (this.data != null)
                this.data.Load();
        }

        protected override void NavigatedTo(NavigationContext navigationContext)
        {
            // A reload value of "0" keeps the list, the criteria and the user list exactly as they
            // were.
            if (navigationContext.Parameters[AppStrings.reload] == "0")
                return;
            PopulateCombo();
            // OnlyMyItems1 = "1" limits the list to the current user: the report is disabled and
            // the criteria are rebuilt with OnlyMyItems on. The user id enters the criteria only
            // when SelectedIndex is 0.
            if (navigationContext.Parameters[AppStrings.OnlyMyItems1] == "1")
            {
                this.enableReport = false;
                OnlyMyItems = true;
                param.Value = GetSearchCriteria();
            }
            else
            {
                // Any other value enables the report. The criteria are rebuilt only if OnlyMyItems
                // was left on; otherwise param keeps the last search.
                this.enableReport = true;
                if (OnlyMyItems)
                {
                    OnlyMyItems = false;
                    param.Value = GetSearchCriteria();
                }
            }
            (this.ReportCommand as DelegateCommand).RaiseCanExecuteChanged();
            // Loads with whatever param now holds, so returning with any reload value other than
            // "0" repeats the last search.
            LoadData();
        }
    }
}
