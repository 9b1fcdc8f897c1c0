/*
 * Drives a search-and-pick screen for opportunities, returning the chosen one to whichever view
 * opened it. Outside design mode, the constructor sets up a paged collection over the named server
 * query "GetSelectOpportunityInfo", with a single "searchCriteria" parameter. Before each load,
 * ClickSearch overwrites that parameter with an XML document built from the filter fields.
 * Navigation sets the flow: arriving without a message type records the caller, fills the
 * assigned-to list and loads the first page, while arriving with an Account message fills
 * AccountName from the account picker. Select and Cancel both clear the parameters and redirect to
 * the recorded caller with an Opportunity message type, and Select also sends the chosen
 * opportunity's name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using System.Windows.Data;
using System.ComponentModel.DataAnnotations;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Regions;
using FenleRex.Base;
using FenleRex.Helpers;
using FenleRex.Context;
using FenleRex.Web.Models;
using System.Xml.Linq;
using FenleRex.Properties;
using System.Collections.ObjectModel;
using System.Collections;

namespace FenleRex.ViewModels
{
    public class SelectOpportunityViewModel : ViewModelBase<SelectOpportunityViewModel>
    {
        /// <summary>
        /// The query parameter held by data; ClickSearch changes its Value in place, so the next
        /// Load sends the new criteria without re-adding it. It stays null in design mode.
        /// </summary>
        Parameter param;
        PagedCollectionView data;
        /// <summary>
        /// Set in NavigatedTo from the incoming caller parameter, and used as the redirect target
        /// by ClickSelect and ClickCancel.
        /// </summary>
        string caller;
        public SelectOpportunityViewModel()
        {
            this.SelectAccountNameCommand = new DelegateCommand(ClickSelectAccountName);
            this.ClearAccountNameCommand = new DelegateCommand(ClickClearAccountName);
            this.SearchCommand = new DelegateCommand(ClickSearch);
            this.ClearCommand = new DelegateCommand(ClickClear);
            this.SelectCommand = new DelegateCommand(ClickSelect, CanClick);
            this.CancelCommand = new DelegateCommand(ClickCancel);

            if (!AppHelper.IsInDesignMode)
            {
                data = new PagedCollectionView();
                data.DomainContext = new CrmDomainContext();
                // Re-raises Data on every collection change so bindings to the Data property pick
                // up newly loaded pages.
                data.CollectionChanged += (s, e) => { OnPropertyChanged("Data"); };
                data.QueryName = "GetSelectOpportunityInfo";
                param = new Parameter();
                param.ParameterName = "searchCriteria";
                // Starts as an empty string until the first search replaces it with XML.
                param.Value = "";
                data.QueryParameters.Add(param);
                // Each load requests pages of 10 rows.
                data.PageSize = 10;
                data.LoadedData += (s, e) => { TrackerHelper.UpdateTracker(AppStrings.Opportunities, AppStrings.popup); };
            }
            PopulateCombos();
            AddAllAttributeValidators();
        }

        #region "Properties"

        public ICommand SelectAccountNameCommand { get; set; }
        public ICommand ClearAccountNameCommand { get; set; }
        public ICommand SearchCommand { get; private set; }
        public ICommand ClearCommand { get; private set; }
        public ICommand SelectCommand { get; private set; }
        public ICommand CancelCommand { get; private set; }

        public IEnumerable Data
        {
            get { return data; }
        }

        SelectOpportunityInfo selectedRow;
        public SelectOpportunityInfo SelectedRow
        {
            get { return selectedRow; }
            // Notifying the command makes the Select button re-check CanClick, so it is enabled
            // only while a row is selected.
            set { selectedRow = value; OnPropertyChanged(() => SelectedRow); ((DelegateCommand)SelectCommand).RaiseCanExecuteChanged(); }
        }


        string opportunityName;
        [StringLength(50, ErrorMessageResourceName = "OpportunityNameErrorMessage", ErrorMessageResourceType = typeof(AppStrings))]
        [Display(Name = "OpportunityName", ResourceType = typeof(AppStrings))]
        public string OpportunityName
        {
            // Null is returned as an empty string, which lets ClickSearch pass this value straight
            // into an XAttribute without a null check.
            get { return opportunityName ?? string.Empty; }
            set { opportunityName = value; OnPropertyChanged(() => OpportunityName); }
        }

        string accountName;
        [StringLength(150, ErrorMessageResourceName = "AccountNameErrorMessage", ErrorMessageResourceType = typeof(AppStrings))]
        [Display(Name = "AccountName", ResourceType = typeof(AppStrings))]
        public string AccountName
        {
            get { return accountName ?? string.Empty; }
            set { accountName = value; OnPropertyChanged(() => AccountName); }
        }
        string amount;
        [Display(Name = "Amount", ResourceType = typeof(AppStrings))]
        public string Amount
        {
            get { return amount ?? string.Empty; }
            set { amount = value; OnPropertyChanged(() => Amount); }
        }
        string closeDate;
        [Display(Name = "CloseDate", ResourceType = typeof(AppStrings))]
        public string CloseDate
        {
            get { return closeDate; }
            set { closeDate = value; OnPropertyChanged(() => CloseDate); }
        }
        string probability;
        [Display(Name = "Probability", ResourceType = typeof(AppStrings))]
        public string Probability
        {
            get { return probability ?? string.Empty; }
            set { probability = value; OnPropertyChanged(() => Probability); }
        }

        string nextStep;
        [Display(Name = "NextStep", ResourceType = typeof(AppStrings))]
        [StringLength(100, ErrorMessageResourceName = "NextStepErrorMessage", ErrorMessageResourceType = typeof(AppStrings))]
        public string NextStep
        {
            get { return nextStep ?? string.Empty; }
            set { nextStep = value; OnPropertyChanged(() => NextStep); }
        }

        IEnumerable<string> leadSources;
        public IEnumerable<string> LeadSources
        {
            get { return leadSources; }

            set { leadSources = value; OnPropertyChanged(() => LeadSources); }
        }
        string leadSource;
        [Display(Name = "LeadSource", ResourceType = typeof(AppStrings))]
        public string LeadSource
        {
            get { return leadSource; }
            set
            {
                leadSource = value;
                // A null or blank value falls back to the first LeadSources entry; clearing the
                // field therefore reselects the list head. LeadSources must already be assigned,
                // or FirstOrDefault is called on null.
                if (string.IsNullOrWhiteSpace(leadSource))
                {
                    leadSource = LeadSources.FirstOrDefault();
                }

                OnPropertyChanged(() => LeadSource);
            }
        }
        private IEnumerable<string> salesStages;
        public IEnumerable<string> SalesStages
        {
            get { return salesStages; }

            set
            {
                salesStages = value;
                OnPropertyChanged(() => SalesStages);
            }
        }

        string salesStage;
        [Display(Name = "SalesStage", ResourceType = typeof(AppStrings))]
        public string SalesStage
        {
            get { return salesStage; }
            set
            {
                salesStage = value;

                // Same fallback as LeadSource: blank selects the first SalesStages entry, so
                // SalesStages must be set first.
                if (string.IsNullOrWhiteSpace(salesStage))
                {
                    salesStage = SalesStages.FirstOrDefault();
                }

                OnPropertyChanged(() => SalesStage);
            }
        }

        IEnumerable<SelectUserInfo> assignedTos;
        public IEnumerable<SelectUserInfo> AssignedTos
        {
            get { return assignedTos; }

            set { assignedTos = value; OnPropertyChanged(() => AssignedTos); }
        }

        string assignedTo;
        [Display(Name = "AssignedTo", ResourceType = typeof(AppStrings))]
        [StringLength(25, ErrorMessageResourceName = "AssignedToErrorMessage", ErrorMessageResourceType = typeof(AppStrings))]
        public string AssignedTo
        {
            get { return assignedTo ?? string.Empty; }
            set { assignedTo = value; OnPropertyChanged(() => AssignedTo); }
        }
        #endregion

        #region "Functions"

        static EventHandler<LoadedDataEventArgs> er;

        void ClickSearch()
        {
            // Runs the attribute validators; an OpportunityName of 51 characters, for example,
            // breaks the 50-character StringLength limit and stops the search before any query.
            this.ValidateAll();
            if (HasErrors)
            {
                return;
            }

            // Builds a single Criteria/Data element whose attributes carry every filter field,
            // empty strings included.
            var searchCriteria = new XDocument
                      (
                          new XElement("Criteria",
                              new XElement("Data",
                                  new XAttribute("OpportunityName", OpportunityName),
                                  new XAttribute("Amount", Amount),
                                  new XAttribute("CloseDate", AppHelper.GetFormatDate(CloseDate)),
                                  new XAttribute("Probability", Probability),
                                  new XAttribute("NextStep", NextStep),
                                  new XAttribute("LeadSource", LeadSource == "---None---" ? "" : LeadSource),
                                  new XAttribute("SalesStage", SalesStage == "---None---" ? "" : SalesStage),
                                  new XAttribute("UserID", AssignedTo),
                                  new XAttribute("AccountName", AccountName)
                                  )
                              )
                      );
            // The XML text replaces the shared parameter's value, and the following load uses it.
            param.Value = searchCriteria.ToString();
            LoadData();
        }

        void ClickClear()
        {
            OpportunityName = string.Empty;
            AccountName = string.Empty;
            Amount = string.Empty;
            CloseDate = string.Empty;
            Probability = string.Empty;
            NextStep = string.Empty;
            // Through their setters, these two do not stay empty: each resets to the first entry
            // of its list.
            LeadSource = string.Empty;
            SalesStage = string.Empty;
            AssignedTo = string.Empty;
        }

        void ClickSelectAccountName()
        {
            // Opens the account picker; its answer returns through NavigatedTo and GetMessage.
            ExecuteCommand("SelectAccountView");
        }

        void ClickClearAccountName()
        {
            AccountName = string.Empty;
        }
        void ClickSelect()
        {
            ClearParameters();
            AddParameter(AppStrings.messageInfoType, AppStrings.Opportunity);
            // SelectedRow is non-null here because CanClick disables the command while nothing is
            // selected.
            AddParameter(AppStrings.msg, SelectedRow.OpportunityName);
            Redirect(caller);
        }

        bool CanClick()
        {
            return selectedRow != null;
        }

        void ClickCancel()
        {
            // Cancel returns to the caller with the Opportunity type but no msg parameter.
            ClearParameters();
            AddParameter(AppStrings.messageInfoType, AppStrings.Opportunity);
            Redirect(caller);
        }

        public void LoadData()
        {
            // data is null in design mode, so loading is skipped there.
            if (data != null)
                data.Load();
        }

        private void PopulateCombos()
        {
            LeadSources = Globals.LeadSources;
            SalesStages = Globals.SalesStages;
            // The chained assignment passes an empty string to both setters, which then pick the
            // first entry of each list; the two lists are assigned just above, and that order
            // keeps FirstOrDefault off null.
            LeadSource = SalesStage = string.Empty;
        }

        private void PopulateCombo()
        {
            ObservableCollection<SelectUserInfo> users = new ObservableCollection<SelectUserInfo>();
            // A "---None---" entry with an empty Id heads the list ahead of the users returned by
            // the context.
            users.Add(new SelectUserInfo() { Id = "", FullName = "---None---" });

            var context = data.DomainContext as CrmDomainContext;
            if (context != null)
            {
                // Users are fetched with an empty filter and copied in order behind the
                // placeholder.
                var items = context.GetSelectUserInfo(string.Empty);
                if (items != null)
                {
                    foreach (var item in items)
                    {
                        users.Add(item);
                    }
                }
            }
            // The current AssignedTo is saved before the list is swapped and written back
            // afterwards, so its change notification fires after the new AssignedTos is in place.
            var v = AssignedTo;

            AssignedTos = users;
            AssignedTo = v;
        }

        void ExecuteCommand(string viewSource)
        {
            ClearParameters();
            // Passes this view's name as caller so the account view knows where to redirect back.
            AddParameter(AppStrings.caller, "SelectOpportunityView");
            Redirect(viewSource);
        }

        void GetMessage(string messageInfoType, string message)
        {
            // A blank message, such as a cancelled account pick, leaves the fields as they are.
            if (string.IsNullOrWhiteSpace(message))
                return;


            // Only Account messages are handled; any other type is ignored.
            if (messageInfoType == AppStrings.Account)
                AccountName = message;
        }
        #endregion

        #region NavigationAware Members

        protected override void NavigatedTo(NavigationContext navigationContext)
        {
            // A reload value of "0" skips everything and keeps the current results and filters.
            if (navigationContext.Parameters[AppStrings.reload] == "0")
                return;

            var messageInfoType = navigationContext.Parameters[AppStrings.messageInfoType];

            // No message type means a fresh open from a calling view rather than a return from the
            // account picker.
            if (string.IsNullOrWhiteSpace(messageInfoType))
            {
                caller = navigationContext.Parameters[AppStrings.caller];
                PopulateCombo();
                LoadData();
                return;
            }

            var message = navigationContext.Parameters[AppStrings.msg];

            GetMessage(messageInfoType, message);
        }
        #endregion
    }
}
