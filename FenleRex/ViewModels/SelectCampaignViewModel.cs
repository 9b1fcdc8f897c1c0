/*
 * Lets the user pick a campaign from a paged list filtered by name, status, type and assigned
 * user, and returns the chosen campaign's name to the view that opened it. NavigatedTo stores the
 * caller, fetches the user list again and loads rows. Search writes XML criteria into the shared
 * query parameter and reloads. Select returns the name as msg with no id, and Cancel returns only
 * the message type, so the two replies differ only by msg.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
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
    /// Campaign picker (SelectCampaignView). It pages GetCampaignInfo and hands back the campaign
    /// name as msg, the name the contact, lead and opportunity mappers resolve.
    /// </summary>
    public class SelectCampaignViewModel : ViewModelBase<SelectCampaignViewModel>
    {
        /// <summary>
        /// The single searchCriteria parameter; its Value is replaced on each Search.
        /// </summary>
        private Parameter param;
        private PagedCollectionView data;
        private string caller;

        public SelectCampaignViewModel()
        {
            SearchCommand = new DelegateCommand(ClickSearch);
            ClearCommand = new DelegateCommand(ClickClear);
            SelectCommand = new DelegateCommand(ClickSelect, CanClick);
            CancelCommand = new DelegateCommand(ClickCancel);
            // Skipped in the designer, leaving data and param null; LoadData checks for that.
            if (!AppHelper.IsInDesignMode)
            {
                data = new PagedCollectionView();
                data.DomainContext = new CrmDomainContext();
                data.CollectionChanged += (s, e) => OnPropertyChanged("Data");
                data.QueryName = "GetCampaignInfo";
                param = new Parameter { ParameterName = "searchCriteria", Value = "" };
                data.QueryParameters.Add(param);
                // Ten campaigns per page.
                data.PageSize = 10;
                data.LoadedData += (s, e) => TrackerHelper.UpdateTracker(AppStrings.Campaigns, AppStrings.popup);
            }
            // The lists must be set before Status and CampaignType, whose setters read the lists'
            // first entries.
            Statuses = Globals.CampaignStatuses;
            CampaignTypes = Globals.CampaignTypes;
            // Setting empty values triggers that fallback, so both start on the first entry of
            // their lists.
            Status = CampaignType = string.Empty;
        }

        public ICommand SearchCommand { get; private set; }
        public ICommand ClearCommand { get; private set; }
        public ICommand SelectCommand { get; private set; }
        public ICommand CancelCommand { get; private set; }

        public System.Collections.IEnumerable Data
        {
            get { return data; }
        }

        private CampaignInfo selectedRow;
        public CampaignInfo SelectedRow
        {
            get { return selectedRow; }
            set
            {
                selectedRow = value;
                // Refreshes the Select command, which must stay off without a row because
                // ClickSelect reads SelectedRow.
                OnPropertyChanged(() => SelectedRow);
                (SelectCommand as DelegateCommand).RaiseCanExecuteChanged();
            }
        }

        private string campaignName;
        public string CampaignName
        {
            get { return campaignName ?? string.Empty; }
            set
            {
                campaignName = value;
                OnPropertyChanged(() => CampaignName);
            }
        }

        /// <summary>
        /// Only the constructor sets the two lists, and they do not change afterwards.
        /// </summary>
        public IEnumerable<string> Statuses { get; private set; }

        private string status;
        public string Status
        {
            get { return status ?? string.Empty; }
            set
            {
                status = value;
                // A blank value falls back to the first status. If the list is empty,
                // FirstOrDefault gives null and the getter shows an empty string.
                if (string.IsNullOrWhiteSpace(status))
                    status = Statuses.FirstOrDefault();
                OnPropertyChanged(() => Status);
            }
        }

        public IEnumerable<string> CampaignTypes { get; private set; }

        private string campaignType;
        public string CampaignType
        {
            get { return campaignType ?? string.Empty; }
            set
            {
                campaignType = value;
                // Same fallback, taken from CampaignTypes.
                if (string.IsNullOrWhiteSpace(campaignType))
                    campaignType = CampaignTypes.FirstOrDefault();
                OnPropertyChanged(() => CampaignType);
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
            // Holds a user's Id. The ---None--- entry has Id "", so picking it or clearing both
            // send an empty UserID.
            get { return assignedTo ?? string.Empty; }
            set
            {
                assignedTo = value;
                OnPropertyChanged(() => AssignedTo);
            }
        }

        private void ClickSearch()
        {
            param.Value = GetSearchCriteria();
            LoadData();
        }

        private void ClickClear()
        {
            // Each property receives string.Empty through the chain, and Status and CampaignType
            // then move to their first list entries.
            CampaignName = Status = CampaignType = AssignedTo = string.Empty;
        }

        private bool CanClick()
        {
            return selectedRow != null;
        }

        private void ClickSelect()
        {
            ClearParameters();
            AddParameter(AppStrings.messageInfoType, AppStrings.Campaign);
            // Only the campaign name goes back; no id is added.
            AddParameter(AppStrings.msg, SelectedRow.CampaignName);
            Redirect(caller);
        }

        private void ClickCancel()
        {
            ClearParameters();
            AddParameter(AppStrings.messageInfoType, AppStrings.Campaign);
            Redirect(caller);
        }

        private string GetSearchCriteria()
        {
            // A "---None---" status or type is sent as "". Example: name "Spring", Status
            // "---None---", CampaignType "Email" and no user give CampaignName="Spring" Status=""
            // CampaignType="Email" UserID="".
            return new XDocument(new XElement("Criteria", new XElement("Data",
                new XAttribute("CampaignName", CampaignName),
                new XAttribute("Status", Status == "---None---" ? "" : Status),
                new XAttribute("CampaignType", CampaignType == "---None---" ? "" : CampaignType),
                new XAttribute("UserID", AssignedTo)))).ToString();
        }

        public void LoadData()
        {
            // Does nothing in design mode, where data was never created.
            if (data != null)
                data.Load();
        }

        private void PopulateCombo()
        {
            var users = new ObservableCollection<SelectUserInfo>();
            // The ---None--- entry with empty Id comes first, followed by the users from
            // GetSelectUserInfo("").
            users.Add(new SelectUserInfo { Id = "", FullName = "---None---" });
            // Reuses the paged view's domain context, so data must exist when this runs.
            var cxt = data.DomainContext as CrmDomainContext;
            if (cxt != null)
            {
                var query = cxt.GetSelectUserInfo("");
                if (query != null)
                    foreach (var item in query) users.Add(item);
            }
            AssignedTos = users;
            AssignedTo = string.Empty;
        }

        protected override void NavigatedTo(NavigationContext navigationContext)
        {
            // Reload "0" returns before caller is read, leaving the earlier caller, user list and
            // rows in place.
            if (navigationContext.Parameters[AppStrings.reload] == "0")
                return;
            caller = navigationContext.Parameters[AppStrings.caller];
            PopulateCombo();
            // Loads with the current param, so the last search made in this view is repeated.
            LoadData();
        }
    }
}
