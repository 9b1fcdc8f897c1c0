/*
 * Backs a form that adds, edits, views or deletes one opportunity record. NavigatedTo reads the
 * mode and id from the navigation parameters, and LoadItem builds a new CrmDomainContext, fills
 * the currency list, shapes the form for the mode and copies the fetched entity into bindable
 * string properties. On OK, the attribute validators and the combo and number rules from the
 * constructor run first; when something changed, Update writes audit rows, copies the form back
 * onto the entity with MapToEntity and queues the insert, update or delete in Submit. The pick
 * buttons go to other views, and their answer comes back through NavigatedTo as a message that
 * fills one field. The fields formMode and webItem carry the state shared by all of these steps.
 */
using FenleRex.Context;
using FenleRex.Helpers;
using FenleRex.Properties;
using FenleRex.Web.Models;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Regions;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using FenleRex.Base;


namespace FenleRex.ViewModels
{
    /// <summary>
    /// Every editable value is held as a string, so bound text boxes accept any input; the
    /// constructor's validators decide what is acceptable, and MapToEntity does the conversions to
    /// numbers and dates.
    /// </summary>
    public class OpportunityViewModel : ViewModelBase<OpportunityViewModel>
    {
        #region Declaration

        /// <summary>
        /// Compared against "Add", "Edit", "Delete" and "View". It is set from the mode navigation
        /// parameter and is empty until the first navigation. Submit does nothing for any other
        /// value.
        /// </summary>
        private string formMode;
        /// <summary>
        /// The entity being edited. It is fetched for Edit, View or Delete, created by MapToEntity
        /// for Add, and set to null by SetupForm's default branch.
        /// </summary>
        private OpportunityItem webItem;
        /// <summary>
        /// True once GetItem has registered the record with TrackerHelper, so OnViewClosing
        /// releases it exactly once.
        /// </summary>
        private bool isTracker;

        #endregion

        #region Constructor

        public OpportunityViewModel()
        {
            formMode = string.Empty;

            #region Commands

            OKCommand = new DelegateCommand(ClickOK);
            CancelCommand = new DelegateCommand(ClickCancel);

            SelectAccountNameCommand = new DelegateCommand(ClickSelectAccountName);
            ClearAccountNameCommand = new DelegateCommand(ClickClearAccountName);
            SelectCampaignCommand = new DelegateCommand(ClickSelectCampaign);
            ClearCampaignCommand = new DelegateCommand(ClickClearCampaign);
            SelectAssignedToCommand = new DelegateCommand(ClickSelectAssignedTo);
            ClearAssignedToCommand = new DelegateCommand(ClickClearAssignedTo);

            #endregion

            // Starting presentation state before any navigation; SetupForm replaces it for each
            // mode.
            Caption = AppStrings.OpportunityCaption;
            MessageVisibility = Visibility.Collapsed;
            HistoryVisibility = Visibility.Collapsed;
            OKButtonVisibility = Visibility.Visible;
            CancelButtonContent = AppStrings.CancelButton;

            // PopulateCombos must run before anything assigns OpportunityType, LeadSource or
            // SalesStage, because those setters fall back to the first entry of their list and
            // that list must already be set.
            PopulateCombos();
            // The Required and StringLength attributes on the properties become validators here.
            // The rules below add checks from Globals on the three combo values and the two
            // numeric strings, each showing InvalidValue.
            AddAllAttributeValidators();
            AddValidationFor(() => OpportunityType).When(x => Globals.IsComboInvalid(x.OpportunityType)).Show(AppStrings.InvalidValue);
            AddValidationFor(() => LeadSource).When(x => Globals.IsComboInvalid(x.LeadSource)).Show(AppStrings.InvalidValue);
            AddValidationFor(() => SalesStage).When(x => Globals.IsComboInvalid(x.SalesStage)).Show(AppStrings.InvalidValue);
            AddValidationFor(() => Amount).When(x => Globals.IsDoubleInvalid(x.Amount)).Show(AppStrings.InvalidValue);
            AddValidationFor(() => Probability).When(x => Globals.IsDoubleInvalid(x.Probability)).Show(AppStrings.InvalidValue);
        }

        #endregion

        #region Data

        /// <summary>
        /// Taken from the id navigation parameter. When it is empty or whitespace, LoadItem stops
        /// after SetupForm, which is the Add case.
        /// </summary>
        public string OpportunityID { get; set; }
        /// <summary>
        /// LoadItem replaces it with a new context each time. Update and Submit return early while
        /// it is null.
        /// </summary>
        internal CrmDomainContext DataContext { get; set; }

        #endregion

        #region Commands

        public ICommand OKCommand { get; set; }
        public ICommand CancelCommand { get; set; }

        /// <summary>
        /// The Select commands navigate to a picker view, and the Clear commands only empty the
        /// matching field.
        /// </summary>
        public ICommand SelectAccountNameCommand { get; set; }
        public ICommand ClearAccountNameCommand { get; set; }
        public ICommand SelectCampaignCommand { get; set; }
        public ICommand ClearCampaignCommand { get; set; }
        public ICommand SelectAssignedToCommand { get; set; }
        public ICommand ClearAssignedToCommand { get; set; }

        #endregion

        #region Presentation Properties

        private string caption;
        public string Caption
        {
            get { return caption; }
            set
            {
                caption = value;
                OnPropertyChanged(() => Caption);
            }
        }

        private Visibility messageVisibility;
        public Visibility MessageVisibility
        {
            get { return messageVisibility; }
            set
            {
                messageVisibility = value;
                OnPropertyChanged(() => MessageVisibility);
            }
        }

        /// <summary>
        /// These three are bools rather than Visibility values. They are true only in SetupForm's
        /// default branch, the Add and Edit layout.
        /// </summary>
        private bool gridVisibility1;
        public bool GridVisibility1
        {
            get { return gridVisibility1; }
            set
            {
                gridVisibility1 = value;
                OnPropertyChanged(() => GridVisibility1);
            }
        }

        private bool gridVisibility2;
        public bool GridVisibility2
        {
            get { return gridVisibility2; }
            set
            {
                gridVisibility2 = value;
                OnPropertyChanged(() => GridVisibility2);
            }
        }

        private bool gridVisibility3;
        public bool GridVisibility3
        {
            get { return gridVisibility3; }
            set
            {
                gridVisibility3 = value;
                OnPropertyChanged(() => GridVisibility3);
            }
        }

        private Visibility historyVisibility;
        public Visibility HistoryVisibility
        {
            get { return historyVisibility; }
            set
            {
                historyVisibility = value;
                OnPropertyChanged(() => HistoryVisibility);
            }
        }

        private Visibility okButtonVisibility;
        public Visibility OKButtonVisibility
        {
            get { return okButtonVisibility; }
            set
            {
                okButtonVisibility = value;
                OnPropertyChanged(() => OKButtonVisibility);
            }
        }

        private string cancelButtonContent;
        public string CancelButtonContent
        {
            get { return cancelButtonContent; }
            set
            {
                cancelButtonContent = value;
                OnPropertyChanged(() => CancelButtonContent);
            }
        }

        private string opportunityName;
        [Display(Name = "OpportunityName", ResourceType = typeof(AppStrings))]
        [Required]
        [StringLength(50, ErrorMessageResourceName = "OpportunityNameErrorMessage",
                       ErrorMessageResourceType = typeof(AppStrings))]
        public string OpportunityName
        {
            get { return opportunityName; }
            set
            {
                opportunityName = value;
                OnPropertyChanged(() => OpportunityName);
            }
        }

        private string accountName;
        [Required]
        [StringLength(150, ErrorMessageResourceName = "AccountNameErrorMessage",
                          ErrorMessageResourceType = typeof(AppStrings))]
        [Display(Name = "AccountName", ResourceType = typeof(AppStrings))]
        public string AccountName
        {
            get { return accountName; }
            set
            {
                accountName = value;
                OnPropertyChanged(() => AccountName);
            }
        }

        private IEnumerable<string> opportunityTypes;
        public IEnumerable<string> OpportunityTypes
        {
            get { return opportunityTypes; }
            set
            {
                opportunityTypes = value;
                OnPropertyChanged(() => OpportunityTypes);
            }
        }
        /// <summary>
        /// Backs the type combo; an empty or whitespace value is replaced by the first entry of
        /// OpportunityTypes.
        /// </summary>
        private string opportunityType;
        [Display(Name = "Type", ResourceType = typeof(AppStrings))]
        public string OpportunityType
        {
            get { return opportunityType; }
            set
            {
                opportunityType = value;
                // Because of this fallback, Clear and PopulateCombos select the first list entry,
                // not a blank. MapToEntity later stores null when the chosen value equals that
                // first entry, ignoring case.
                if (string.IsNullOrWhiteSpace(opportunityType))
                {
                    opportunityType = OpportunityTypes.FirstOrDefault();
                }
                OnPropertyChanged(() => OpportunityType);
            }
        }

        private IEnumerable<string> leadSources;
        public IEnumerable<string> LeadSources
        {
            get { return leadSources; }
            set
            {
                leadSources = value;
                OnPropertyChanged(() => LeadSources);
            }
        }
        /// <summary>
        /// Same fallback as OpportunityType: empty input selects the first entry of LeadSources,
        /// and that entry is stored as null.
        /// </summary>
        private string leadSource;
        [Display(Name = "LeadSource", ResourceType = typeof(AppStrings))]
        public string LeadSource
        {
            get { return leadSource; }
            set
            {
                leadSource = value;
                if (string.IsNullOrWhiteSpace(leadSource))
                {
                    leadSource = LeadSources.FirstOrDefault();
                }
                OnPropertyChanged(() => LeadSource);
            }
        }

        private string campaignName;
        [StringLength(50, ErrorMessageResourceName = "CampaignNameErrorMessage",
                          ErrorMessageResourceType = typeof(AppStrings))]
        [Display(Name = "CampaignName", ResourceType = typeof(AppStrings))]
        public string CampaignName
        {
            get { return campaignName; }
            set
            {
                campaignName = value;
                OnPropertyChanged(() => CampaignName);
            }
        }

        private string assignedTo;
        [Display(Name = "AssignedTo", ResourceType = typeof(AppStrings))]
        [StringLength(25, ErrorMessageResourceName = "AssignedToErrorMessage",
                          ErrorMessageResourceType = typeof(AppStrings))]
        public string AssignedTo
        {
            get { return assignedTo; }
            set
            {
                assignedTo = value;
                OnPropertyChanged(() => AssignedTo);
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
        /// <summary>
        /// Same fallback as OpportunityType: empty input selects the first entry of SalesStages,
        /// and that entry is stored as null.
        /// </summary>
        private string salesStage;
        [Display(Name = "SalesStage", ResourceType = typeof(AppStrings))]
        public string SalesStage
        {
            get { return salesStage; }
            set
            {
                salesStage = value;
                if (string.IsNullOrWhiteSpace(salesStage))
                {
                    salesStage = SalesStages.FirstOrDefault();
                }
                OnPropertyChanged(() => SalesStage);
            }
        }

        private IEnumerable<CurrencyData> currencies;
        public IEnumerable<CurrencyData> Currencies
        {
            get { return currencies; }
            set
            {
                currencies = value;
                OnPropertyChanged(() => Currencies);
            }
        }

        /// <summary>
        /// Id of the selected entry in Currencies. Changing it also converts the displayed Amount
        /// into the new currency.
        /// </summary>
        private string currencyId;
        public string CurrencyId
        {
            get { return currencyId; }
            set
            {
                if (currencyId != value)
                {
                    // Amount is converted while currencyId still holds the old id, so this step
                    // must stay before the assignment below. Assigning the same id again skips the
                    // conversion.
                    Amount = AppHelper.ConvertCurrency(currencyId, value, Amount, currencies);
                    currencyId = value;
                    OnPropertyChanged(() => CurrencyId);
                }
            }
        }

        /// <summary>
        /// Entered amount in the selected currency. Required, and also checked by the
        /// IsDoubleInvalid rule; it is parsed with ConvertToDouble when saved.
        /// </summary>
        private string amount;
        [Required]
        [Display(Name = "Amount", ResourceType = typeof(AppStrings))]
        public string Amount
        {
            get { return amount; }
            set
            {
                amount = value;
                OnPropertyChanged(() => Amount);
            }
        }

        /// <summary>
        /// Date text. CheckAudit and MapToEntity both turn it into a DateTime with
        /// DateTimeHelper.ConvertToUtcDateTime.
        /// </summary>
        private string closeDate;
        [Display(Name = "CloseDate", ResourceType = typeof(AppStrings))]
        [Required]
        public string CloseDate
        {
            get { return closeDate; }
            set
            {
                closeDate = value;
                OnPropertyChanged(() => CloseDate);
            }
        }

        private string nextStep;
        [StringLength(100, ErrorMessageResourceName = "NextStepErrorMessage",
                          ErrorMessageResourceType = typeof(AppStrings))]
        [Display(Name = "NextStep", ResourceType = typeof(AppStrings))]
        public string NextStep
        {
            get { return nextStep; }
            set
            {
                nextStep = value;
                OnPropertyChanged(() => NextStep);
            }
        }

        /// <summary>
        /// Checked by the IsDoubleInvalid rule and stored as a double by MapToEntity.
        /// </summary>
        private string probability;
        [Display(Name = "Probability", ResourceType = typeof(AppStrings))]
        public string Probability
        {
            get { return probability; }
            set
            {
                probability = value;
                OnPropertyChanged(() => Probability);
            }
        }

        private string description;
        public string Description
        {
            get { return description; }
            set
            {
                description = value;
                OnPropertyChanged(() => Description);
            }
        }

        /// <summary>
        /// DateEntered and DateModified are display text built by GetFormatDate from a date and a
        /// user name; MapToEntity never writes them back.
        /// </summary>
        private string dateEntered;
        public string DateEntered
        {
            get { return dateEntered; }
            set
            {
                dateEntered = value;
                OnPropertyChanged(() => DateEntered);
            }
        }

        private string dateModified;
        public string DateModified
        {
            get { return dateModified; }
            set
            {
                dateModified = value;
                OnPropertyChanged(() => DateModified);
            }
        }

        #endregion

        #region Private Method

        /// <summary>
        /// Resets every editable field for a new record. The three combo setters turn the empty
        /// strings into their first list entries. CurrencyId, DateEntered and DateModified are left
        /// as they are.
        /// </summary>
        private void Clear()
        {
            OpportunityName = string.Empty;
            AccountName = string.Empty;
            OpportunityType = string.Empty;
            LeadSource = string.Empty;
            CampaignName = string.Empty;
            AssignedTo = string.Empty;
            SalesStage = string.Empty;
            Amount = string.Empty;
            CloseDate = DateTime.Now.Date.ToString();
            CloseDate = string.Empty;
            NextStep = string.Empty;
            Probability = string.Empty;
            Description = string.Empty;
        }

        /// <summary>
        /// Closes the view passing false, which ClickOK passes as true after a save.
        /// </summary>
        private void ClickCancel()
        {
            CloseView("OpportunitiesView", false);
        }

        /// <summary>
        /// Delete mode skips validation because SetupForm has hidden the input grids. Other modes
        /// validate first and call Update only when IsDirty is set. Both paths close the view
        /// passing true unless HasOpError is set. In View mode the OK button is collapsed.
        /// </summary>
        private void ClickOK()
        {
            if (formMode == "Delete")
            {
                Submit();
                if (!HasOpError)
                {
                    CloseView("OpportunitiesView", true);
                }
            }
            else
            {
                ValidateAll();
                if (!HasErrors)
                {
                    if (IsDirty)
                    {
                        Update();
                    }
                    if (!HasOpError)
                    {
                        CloseView("OpportunitiesView", true);
                    }
                }
            }
        }

        /// <summary>
        /// The three Select handlers differ only in the picker view they open; see ExecuteCommand.
        /// </summary>
        private void ClickSelectAccountName()
        {
            ExecuteCommand("SelectAccountView");
        }

        private void ClickClearAccountName()
        {
            AccountName = string.Empty;
        }

        private void ClickSelectCampaign()
        {
            ExecuteCommand("SelectCampaignView");
        }

        private void ClickClearCampaign()
        {
            CampaignName = string.Empty;
        }

        private void ClickSelectAssignedTo()
        {
            ExecuteCommand("SelectUserView");
        }

        private void ClickClearAssignedTo()
        {
            AssignedTo = string.Empty;
        }

        /// <summary>
        /// Shapes the form for formMode and clears HasOpError left over from an earlier submit. The
        /// default branch covers Add, Edit and any other mode: it drops webItem and clears the
        /// fields, and for Edit, LoadItem then fetches the entity again.
        /// </summary>
        private void SetupForm()
        {
            Caption = String.Format(AppStrings.OpportunityCaptionFormat, formMode);
            HasOpError = false;
            switch (formMode)
            {
                case "Delete":
                    MessageVisibility = Visibility.Visible;
                    GridVisibility1 = GridVisibility2 = GridVisibility3 = false;
                    HistoryVisibility = Visibility.Collapsed;
                    OKButtonVisibility = Visibility.Visible;
                    CancelButtonContent = AppStrings.CancelButton;
                    break;

                // Read-only layout: input grids hidden, history shown, OK hidden, and the cancel
                // button given different text.
                case "View":
                    MessageVisibility = Visibility.Collapsed;
                    GridVisibility1 = GridVisibility2 = GridVisibility3 = false;
                    HistoryVisibility = Visibility.Visible;
                    OKButtonVisibility = Visibility.Collapsed;
                    CancelButtonContent = AppStrings.CancelButtonContent;
                    break;

                default:
                    MessageVisibility = Visibility.Collapsed;
                    GridVisibility1 = GridVisibility2 = GridVisibility3 = true;
                    HistoryVisibility = Visibility.Collapsed;
                    OKButtonVisibility = Visibility.Visible;
                    CancelButtonContent = AppStrings.CancelButton;
                    webItem = null;
                    Clear();
                    break;

            }
        }

        /// <summary>
        /// The order of these steps matters. The new context must exist before PopulateCombo can
        /// query currencies, and SetupForm clears the fields before GetItem fills them. IsDirty is
        /// reset after GetItem so the loaded values count as unchanged.
        /// </summary>
        private void LoadItem()
        {
            DataContext = new CrmDomainContext();
            PopulateCombo();
            SetupForm();
            if (string.IsNullOrWhiteSpace(OpportunityID))
            {
                return;
            }

            var query = DataContext.GetOpportunityItem(OpportunityID);
            if (query == null)
            {
                return;
            }

            // Only the first match is used. If there is none, webItem stays null and GetItem
            // returns without changing the cleared fields.
            webItem = query.FirstOrDefault();
            GetItem();
            IsDirty = false;

        }

        /// <summary>
        /// Copies the entity into the string properties, converting numbers and dates with
        /// AppHelper.ConvertToString. CurrencyId is assigned before Amount, so the conversion its
        /// setter performs is applied to the old Amount, which the stored value then overwrites.
        /// CampaignName receives the campaign id.
        /// </summary>
        private void GetItem()
        {
            if (webItem == null)
            {
                return;
            }
        
                OpportunityName = webItem.OpportunityName;
                CurrencyId = webItem.CurrencyId;
                AccountName = webItem.AccountName;
                Amount = AppHelper.ConvertToString(webItem.Amount);
                OpportunityType = webItem.OpportunityType;
                CloseDate = AppHelper.ConvertToString(webItem.CloseDate);
                LeadSource = webItem.LeadSource;
                NextStep = webItem.NextStep;
                CampaignName = webItem.CampaignId;
                SalesStage = webItem.SalesStage;
                AssignedTo = webItem.AssignedTo;
                Probability = AppHelper.ConvertToString(webItem.Probability);
                Description = webItem.Description;
                DateEntered = AppHelper.GetFormatDate(webItem.DateEntered, webItem.CreatedByUser);
                DateModified = AppHelper.GetFormatDate(webItem.DateModified, webItem.ModifiedByUser);
         
                // Outside Delete mode the record is registered with TrackerHelper with the flag
                // true. OnViewClosing makes the same call with false.
                if (formMode != "Delete")
                {
                    isTracker = true;
                    TrackerHelper.UpdateTracker(AppStrings.Opportunities, webItem.Id, webItem.OpportunityName, AppStrings.editview, true);
                }

        }

        /// <summary>
        /// Assigns the combo lists from Globals, then sets the three selections to empty strings,
        /// which the setters turn into each list's first entry.
        /// </summary>
        private void PopulateCombos()
        {
            OpportunityTypes = Globals.OpportunityTypes;
            LeadSources = Globals.LeadSources;
            SalesStages = Globals.SalesStages;
            OpportunityType = LeadSource = SalesStage = string.Empty;
        }

        /// <summary>
        /// Builds the currency list. It starts with Globals.DefaultCurrency and appends each
        /// CurrencyInfo from the context whose Status is not "Inactive". With no context or no
        /// query result, the list holds only the default.
        /// </summary>
        private void PopulateCombo()
        {
            ObservableCollection<CurrencyData> objCurrencyInfo = new ObservableCollection<CurrencyData>();
            objCurrencyInfo.Add(Globals.DefaultCurrency);
            Currencies = objCurrencyInfo;
            if (DataContext != null)
            {
                var query = DataContext.GetCurrencyInfo();
                if (query != null)
                {
                    foreach (CurrencyInfo item in query)
                    {
                        if (item.Status != "Inactive")
                        {
                            objCurrencyInfo.Add(new CurrencyData() { Id = item.Id, CurrencyName = item.CurrencyName, CurrencySymbol = item.Symbol, ConversionRate = item.ConversionRate });
                        }
                    }
                    // Currencies was assigned before the items were added, so the property
                    // notification is raised again after the list is filled.
                    OnPropertyChanged(() => Currencies);
                }
            }
            // Selects the first entry, the default currency, through the CurrencyId setter, so
            // Amount is converted if the previous id differed.
            var defaultItem = Currencies.FirstOrDefault();
            if (defaultItem != null)
            {
                CurrencyId = defaultItem.Id;
            }
        }

        /// <summary>
        /// One user id and one UTC timestamp are shared by the audit rows and the entity's modified
        /// fields. CheckAudit must run before MapToEntity, because it compares the entity's stored
        /// values with the form; after mapping they would be equal and no audit rows would be
        /// written.
        /// </summary>
        private void Update()
        {
            if (DataContext == null)
            {
                return;
            }
            string userId = AppHelper.CurrentUser.UserId;
            DateTime dtUTC = DateTime.UtcNow;
            CheckAudit(userId, dtUTC);
            MapToEntity(userId, dtUTC);
            TrackerHelper.SetTracker(DataContext, AppStrings.Opportunities, webItem.Id, webItem.OpportunityName, AppStrings.save, null);
            Submit();

        }

        /// <summary>
        /// Returns for a new record, because webItem is null in Add mode. For an existing record it
        /// queues one opportunities_audit row for each changed field among assigned user, type, USD
        /// amount, close date, sales stage and probability. Lead source, name and the other fields
        /// are not audited.
        /// </summary>
        private void CheckAudit(string userId, DateTime dtUTC)
        {
            if (webItem == null)
            {
                return;
            }

            if (webItem.AssignedTo != AssignedTo)
            {
                opportunities_audit audit = new opportunities_audit();
                audit.id = Guid.NewGuid().ToString();
                audit.parent_id = webItem.Id;
                audit.field_name = "assigned_user_id";
                audit.data_type = "relate";
                audit.before_value_string = webItem.AssignedTo;
                audit.after_value_string = AssignedTo;
                audit.date_created = dtUTC;
                audit.created_by = userId;
                DataContext.InsertOpportunities_audit(audit);
            }
            // webItem holds null for the placeholder choice while the form holds the first list
            // entry, so the form's values are compared as MapToEntity stores them.
            string opportunityType = OpportunityType.Equals(OpportunityTypes.FirstOrDefault(), StringComparison.OrdinalIgnoreCase) ? null : OpportunityType;
            string salesStage = SalesStage.Equals(SalesStages.FirstOrDefault(), StringComparison.OrdinalIgnoreCase) ? null : SalesStage;
            if (webItem.OpportunityType != opportunityType)
            {
                opportunities_audit audit = new opportunities_audit();
                audit.id = Guid.NewGuid().ToString();
                audit.parent_id = webItem.Id;
                audit.field_name = "opportunity_type";
                audit.data_type = "enum";
                audit.before_value_string = webItem.OpportunityType;
                audit.after_value_string = opportunityType;
                audit.date_created = dtUTC;
                audit.created_by = userId;
                DataContext.InsertOpportunities_audit(audit);
            }

            // The stored USD amount is compared with the form's amount turned into USD the way
            // MapToEntity stores it.
            double? amountUSD = AppHelper.ConvertToDouble(CurrencyId == "-99" ? Amount : AppHelper.ConvertCurrency(CurrencyId, "-99", Amount, currencies));
            // Worked case: with CurrencyId "-99" and Amount "1500", the value compared is 1500.0.
            // With any other id, the amount is first converted to "-99" using the currencies list.
            if (webItem.AmountUSD != amountUSD)
            {
                opportunities_audit audit = new opportunities_audit();
                audit.id = Guid.NewGuid().ToString();
                audit.parent_id = webItem.Id;
                audit.field_name = "amount_usdollar";
                audit.data_type = "currency";
                audit.before_value_string = AppHelper.ConvertToString(webItem.AmountUSD);
                audit.after_value_string = AppHelper.ConvertToString(amountUSD);
                audit.date_created = dtUTC;
                audit.created_by = userId;
                DataContext.InsertOpportunities_audit(audit);
            }

            // The dates are compared after the form's text has gone through the same UTC
            // conversion that MapToEntity uses.
            if (webItem.CloseDate != DateTimeHelper.ConvertToUtcDateTime(CloseDate))
            {
                opportunities_audit audit = new opportunities_audit();
                audit.id = Guid.NewGuid().ToString();
                audit.parent_id = webItem.Id;
                audit.field_name = "date_closed";
                audit.data_type = "date";
                audit.before_value_string = webItem.CloseDate.ToString();
                audit.after_value_string = (DateTimeHelper.ConvertToUtcDateTime(CloseDate)).ToString();
                audit.date_created = dtUTC;
                audit.created_by = userId;
                DataContext.InsertOpportunities_audit(audit);
            }

            if (webItem.SalesStage != salesStage)
            {
                opportunities_audit audit = new opportunities_audit();
                audit.id = Guid.NewGuid().ToString();
                audit.parent_id = webItem.Id;
                audit.field_name = "sales_stage";
                audit.data_type = "enum";
                audit.before_value_string = webItem.SalesStage;
                audit.after_value_string = salesStage;
                audit.date_created = dtUTC;
                audit.created_by = userId;
                DataContext.InsertOpportunities_audit(audit);
            }

            // Compared as doubles; the after value written to the audit row is the form text as
            // entered.
            if (webItem.Probability != AppHelper.ConvertToDouble(Probability))
            {
                opportunities_audit audit = new opportunities_audit();
                audit.id = Guid.NewGuid().ToString();
                audit.parent_id = webItem.Id;
                audit.field_name = "probability";
                audit.data_type = "int";
                audit.before_value_string = AppHelper.ConvertToString(webItem.Probability);
                audit.after_value_string = Probability;
                audit.date_created = dtUTC;
                audit.created_by = userId;
                DataContext.InsertOpportunities_audit(audit);
            }

        }

        /// <summary>
        /// Fills webItem from the form. It first creates a new entity with a fresh Guid id, creator
        /// and entry time when there is none, then always sets the modifier and modification time.
        /// Placeholder combo choices are stored as null.
        /// </summary>
        private void MapToEntity(string userId, DateTime dtUTC)
        {
            //Code to make modifications to the currently selected entity.
            if (webItem == null)
            {
                webItem = new OpportunityItem();
                webItem.Id = Guid.NewGuid().ToString();
                webItem.CreatedBy = userId;
                webItem.DateEntered = dtUTC;

            }
            webItem.ModifiedUserId = userId;
            webItem.DateModified = dtUTC;
            webItem.OpportunityName = OpportunityName;
            webItem.CurrencyId = CurrencyId;
            webItem.AccountName = AccountName;
            webItem.Amount = AppHelper.ConvertToDouble(Amount);
            // When the currency id is "-99", Amount is stored in AmountUSD as entered; otherwise
            // it is converted to "-99" first. Amount itself always keeps the value in the selected
            // currency.
            if (CurrencyId == "-99")
            {
                webItem.AmountUSD = AppHelper.ConvertToDouble(Amount);
            }
            else
            {
                webItem.AmountUSD = AppHelper.ConvertToDouble(AppHelper.ConvertCurrency(CurrencyId, "-99", Amount, currencies));
            }
            webItem.OpportunityType = OpportunityType.Equals(OpportunityTypes.FirstOrDefault(), StringComparison.OrdinalIgnoreCase) ? null : OpportunityType;
            webItem.CloseDate = DateTimeHelper.ConvertToUtcDateTime(CloseDate);
            webItem.LeadSource = LeadSource.Equals(LeadSources.FirstOrDefault(), StringComparison.OrdinalIgnoreCase) ? null : LeadSource;
            webItem.NextStep = NextStep;
            webItem.CampaignId = CampaignName;
            webItem.SalesStage = SalesStage.Equals(SalesStages.FirstOrDefault(), StringComparison.OrdinalIgnoreCase) ? null : SalesStage;
            webItem.AssignedTo = AssignedTo;
            webItem.Probability = AppHelper.ConvertToDouble(Probability);
            webItem.Description = Description;
        }

        /// <summary>
        /// Returns when there is no context or entity. Otherwise it queues an insert, update or
        /// delete according to formMode, and returns without submitting for any other mode, such as
        /// View. The callback copies the operation's error state into HasOpError and sends the
        /// error to Globals.SendErrorMessage.
        /// </summary>
        internal void Submit()
        {
            if (DataContext == null || webItem == null)
            {
                return;
            }
            if (formMode == "Add")
            {
                DataContext.InsertOpportunityItem(webItem);
            }
            else if (formMode == "Edit")
            {
                DataContext.UpdateOpportunityItem(webItem);
            }
            else if (formMode == "Delete")
            {
                DataContext.DeleteOpportunityItem(webItem);
            }
            else
            {
                return;
            }
            DataContext.SubmitChanges(submitOp =>
            {
                HasOpError = submitOp.HasError;
                if (HasOpError)
                {
                    Globals.SendErrorMessage(submitOp.Error);
                }
                return;
            });
        }

        /// <summary>
        /// Clears the outgoing parameters so none from an earlier navigation remain, then sets this
        /// view as the caller before navigating. The picker's answer comes back through NavigatedTo
        /// with a messageInfoType.
        /// </summary>
        private void ExecuteCommand(string viewSource)
        {
            ClearParameters();
            //Set the parameter to redirect back
            AddParameter(AppStrings.caller, "OpportunityView");

            //Launch the view
            Redirect(viewSource);
        }

        /// <summary>
        /// Writes a picker's answer into the matching field. An empty or whitespace message, or a
        /// type other than Account, Campaign or User, leaves the form unchanged.
        /// </summary>
        private void GetMessage(string messageInfoType, string message)
        {
            if (string.IsNullOrWhiteSpace(message))
            {
                return;
            }
            if (messageInfoType == AppStrings.Account)
            {
                AccountName = message;
            }
            else if (messageInfoType == AppStrings.Campaign)
            {
                CampaignName = message;
            }
            else if (messageInfoType == AppStrings.User)
            {
                AssignedTo = message;
            }
        }

        #endregion

        #region Prism Methods

        /// <summary>
        /// Releases the registration made in GetItem; clearing the flag keeps a second close from
        /// releasing it again.
        /// </summary>
        protected override void OnViewClosing()
        {

            if (isTracker)
            {
                TrackerHelper.UpdateTracker(AppStrings.Opportunities, webItem.Id, webItem.OpportunityName, AppStrings.editview, false);
                isTracker = false;
            }

        }

        /// <summary>
        /// A reload parameter of "0" leaves the form as it is. Without a messageInfoType the
        /// navigation opens the form, so the mode and id are read and the item reloaded. With one,
        /// it is a picker's answer, and only one field changes while the rest of the form is kept.
        /// </summary>
        protected override void NavigatedTo(NavigationContext navigationContext)
        {
            if (navigationContext.Parameters[AppStrings.reload] == "0")
            {
                return;
            }

            var messageInfoType = navigationContext.Parameters[AppStrings.messageInfoType];

            if ((string.IsNullOrWhiteSpace(messageInfoType)))
            {

                formMode = navigationContext.Parameters[AppStrings.mode];
                OpportunityID = navigationContext.Parameters[AppStrings.id];
                LoadItem();
            }
            else
            {
                var message = navigationContext.Parameters[AppStrings.msg];
                GetMessage(messageInfoType, message);
            }

        }

        #endregion


    }
}
