/*
 * Backs a form that adds, edits, views or deletes one campaign record through CrmDomainContext.
 * NavigatedTo reads a mode and an id from navigation, and LoadItem then creates the context, fills
 * the currency list and shapes the form for that mode. When an id is given, LoadItem also copies
 * the loaded CampaignItem into string properties bound to the view. On OK, delete mode submits at
 * once; other modes validate, and if the form changed they write audit rows for changed fields,
 * copy the properties back onto the item and submit. The formMode, webItem and isTracker fields
 * carry state between these steps, and an edit-view tracker mark set when an item is loaded is
 * released when the view closes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Windows;
using System.Windows.Input;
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
    /// Every field is exposed as a string or visibility property that raises change notification,
    /// so input that does not parse is still kept and can be reported by the validators instead of
    /// being lost in a conversion.
    /// </summary>
    public class CampaignViewModel : ViewModelBase<CampaignViewModel>
    {
        /// <summary>
        /// Mode text taken from navigation; the code compares it with "Add", "Edit", "Delete" and
        /// "View", and it stays empty until NavigatedTo sets it, in which case Submit saves
        /// nothing.
        /// </summary>
        private string formMode;
        /// <summary>
        /// Entity being edited: loaded by LoadItem, set to null by SetupForm in every mode except
        /// Delete and View, and created by MapToEntity when still null at save time, which is how
        /// Add gets a new record.
        /// </summary>
        private CampaignItem webItem;
        /// <summary>
        /// Set once GetItem has marked the item as open in the edit-view tracker, so that
        /// OnViewClosing releases the mark; delete mode never sets it.
        /// </summary>
        private bool isTracker;

        #region Constructor

        /// <summary>
        /// Wires the four commands and puts the form in its basic state before any navigation has
        /// supplied a mode.
        /// </summary>
        public CampaignViewModel()
        {
            formMode = string.Empty;
            OKCommand = new DelegateCommand(ClickOK);
            CancelCommand = new DelegateCommand(ClickCancel);
            SelectAssignedToCommand = new DelegateCommand(ClickSelectAssignedTo);
            ClearAssignedToCommand = new DelegateCommand(ClickClearAssignedTo);
            Caption = AppStrings.CampaignCaption;
            MessageVisibility = Visibility.Collapsed;
            HistoryVisibility = Visibility.Collapsed;
            OKButtonVisibility = Visibility.Visible;
            CancelButtonContent = AppStrings.CancelButton;
            // EndDate starts as today's date in short form; Clear later empties it.
            EndDate = DateTime.Now.ToShortDateString();
            // Must run before anything reads Status or CampaignType, because their setters fall
            // back to the first entry of Statuses and CampaignTypes, and those lists are assigned
            // here; with a null list, FirstOrDefault would throw ArgumentNullException.
            PopulateCombos();

            AddAllAttributeValidators();

            // These rules cover what the property attributes do not: Status and CampaignType go
            // through the combo check, Impressions must pass the integer check and the four money
            // fields the double check, each failing rule showing AppStrings.InvalidValue against
            // its property.
            AddValidationFor(() => Status).When(x => Globals.IsComboInvalid(x.Status)).Show(AppStrings.InvalidValue);
            AddValidationFor(() => CampaignType).When(x => Globals.IsComboInvalid(x.CampaignType)).Show(AppStrings.InvalidValue);
            AddValidationFor(() => Impressions).When(x => Globals.IsIntegerInvalid(x.Impressions)).Show(AppStrings.InvalidValue);
            AddValidationFor(() => Budget).When(x => Globals.IsDoubleInvalid(x.Budget)).Show(AppStrings.InvalidValue);
            AddValidationFor(() => ActualCost).When(x => Globals.IsDoubleInvalid(x.ActualCost)).Show(AppStrings.InvalidValue);
            AddValidationFor(() => ExpectedRevenue).When(x => Globals.IsDoubleInvalid(x.ExpectedRevenue)).Show(AppStrings.InvalidValue);
            AddValidationFor(() => ExpectedCost).When(x => Globals.IsDoubleInvalid(x.ExpectedCost)).Show(AppStrings.InvalidValue);
        }

        #endregion

        #region Properties

        /// <summary>
        /// DomainContext object property.
        /// </summary>
        internal CrmDomainContext DataContext { get; set; }

        #region Commands

        /// <summary>
        /// Click OK command.
        /// </summary>
        public ICommand OKCommand { get; set; }

        /// <summary>
        /// Click Cancel command.
        /// </summary>
        public ICommand CancelCommand { get; set; }

        /// <summary>
        /// Click Select command.
        /// </summary>
        public ICommand SelectAssignedToCommand { get; set; }

        /// <summary>
        /// Click Clear command.
        /// </summary>
        public ICommand ClearAssignedToCommand { get; set; }

        #endregion

        #region Public

        /// <summary>
        /// CampaignID property.
        /// </summary>
        public string CampaignID { get; set; }

        #endregion

        #region Private

        /// <summary>
        /// Backing fields for the bound properties below; each setter assigns its field and raises
        /// change notification through a property expression.
        /// </summary>
        private string caption;
        private Visibility messageVisibility;
        /// <summary>
        /// SetupForm always sets the four grid flags together: all false for Delete and View, all
        /// true otherwise.
        /// </summary>
        private bool gridVisibility1;
        private bool gridVisibility2;
        private bool gridVisibility3;
        private bool gridVisibility4;
        private Visibility historyVisibility;
        private Visibility okButtonVisibility;
        private string cancelButtonContent;
        private string campaignName;
        private IEnumerable<string> statuses;
        private string status;
        private string startDate;
        private string endDate;
        private IEnumerable<string> campaignTypes;
        private string campaignType;
        private string assignedTo;
        private IEnumerable<CurrencyData> currencies;
        private string currencyId;
        private string budget;
        private string expectedRevenue;
        private string impressions;
        private string actualCost;
        private string expectedCost;
        private string objective;
        private string description;
        private string dateEntered;
        private string dateModified;

        /// <summary>
        /// Caption property.
        /// </summary>
        public string Caption
        {
            get { return caption; }
            set
            {
                caption = value;
                this.OnPropertyChanged(() => this.Caption);
            }
        }

        /// <summary>
        /// MessageVisibility property.
        /// </summary>
        public Visibility MessageVisibility
        {
            get
            {
                return messageVisibility;
            }
            set
            {
                messageVisibility = value;
                OnPropertyChanged(() => MessageVisibility);
            }
        }

        /// <summary>
        /// GridVisibility1 property.
        /// </summary>
        public bool GridVisibility1
        {
            get { return gridVisibility1; }
            set
            {
                gridVisibility1 = value;
                this.OnPropertyChanged(() => this.GridVisibility1);
            }
        }

        /// <summary>
        /// GridVisibility2 property.
        /// </summary>
        public bool GridVisibility2
        {
            get { return gridVisibility2; }
            set
            {
                gridVisibility2 = value;
                this.OnPropertyChanged(() => this.GridVisibility2);
            }
        }

        /// <summary>
        /// GridVisibility3 property.
        /// </summary>
        public bool GridVisibility3
        {
            get { return gridVisibility3; }
            set
            {
                gridVisibility3 = value;
                this.OnPropertyChanged(() => this.GridVisibility3);
            }
        }

        /// <summary>
        /// GridVisibility4 property.
        /// </summary>
        public bool GridVisibility4
        {
            get { return gridVisibility4; }
            set
            {
                gridVisibility4 = value;
                this.OnPropertyChanged(() => this.GridVisibility4);
            }
        }

        /// <summary>
        /// HistoryVisibility property.
        /// </summary>
        public Visibility HistoryVisibility
        {
            get
            {
                return historyVisibility;
            }
            set
            {
                historyVisibility = value;
                OnPropertyChanged(() => HistoryVisibility);
            }
        }

        /// <summary>
        /// OKButtonVisibility property.
        /// </summary>
        public Visibility OKButtonVisibility
        {
            get
            {
                return okButtonVisibility;
            }
            set
            {
                okButtonVisibility = value;
                OnPropertyChanged(() => OKButtonVisibility);
            }
        }

        /// <summary>
        /// CancelButtonContent property.
        /// </summary>
        public string CancelButtonContent
        {
            get
            {
                return cancelButtonContent;
            }
            set
            {
                cancelButtonContent = value;
                OnPropertyChanged(() => CancelButtonContent);
            }
        }

        /// <summary>
        /// CampaignName property.
        /// </summary>
        [Required]
        [StringLength(50, ErrorMessageResourceName = "CampaignNameErrorMessage", ErrorMessageResourceType = typeof(AppStrings))]
        [Display(Name = "CampaignName", ResourceType = typeof(AppStrings))]
        public string CampaignName
        {
            // Required and limited to 50 characters by its attributes, with the error text taken
            // from AppStrings.
            get
            {
                return campaignName;
            }
            set
            {
                campaignName = value;
                OnPropertyChanged(() => CampaignName);
            }
        }

        /// <summary>
        /// Statuses property.
        /// </summary>
        public IEnumerable<string> Statuses
        {
            get
            {
                return statuses;
            }
            set
            {
                statuses = value;
                OnPropertyChanged(() => Statuses);
            }
        }

        /// <summary>
        /// Status property.
        /// </summary>
        [Display(Name = "Status", ResourceType = typeof(AppStrings))]
        [Required]
        public string Status
        {
            get
            {
                return status;
            }
            set
            {
                status = value;
                // A blank or null value is replaced by the first entry of Statuses, so after Clear
                // or PopulateCombos the combo shows that entry rather than nothing; FirstOrDefault
                // yields null only when the list is empty.
                if (string.IsNullOrWhiteSpace(status)) status = Statuses.FirstOrDefault();
                OnPropertyChanged(() => Status);
            }
        }

        /// <summary>
        /// StartDate property.
        /// </summary>
        public string StartDate
        {
            get
            {
                return startDate;
            }
            set
            {
                startDate = value;
                OnPropertyChanged(() => StartDate);
            }
        }

        /// <summary>
        /// EndDate property.
        /// </summary>
        [Display(Name = "EndDate", ResourceType = typeof(AppStrings))]
        [Required]
        public string EndDate
        {
            get
            {
                return endDate;
            }
            set
            {
                endDate = value;
                OnPropertyChanged(() => EndDate);
            }
        }

        /// <summary>
        /// CampaignTypes property.
        /// </summary>
        public IEnumerable<string> CampaignTypes
        {
            get
            {
                return campaignTypes;
            }
            set
            {
                campaignTypes = value;
                OnPropertyChanged(() => CampaignTypes);
            }
        }

        /// <summary>
        /// CampaignType property.
        /// </summary>
        [Required]
        [Display(Name = "Type", ResourceType = typeof(AppStrings))]
        public string CampaignType
        {
            get
            {
                return campaignType;
            }
            set
            {
                campaignType = value;
                // Same fallback as Status: a blank value becomes the first entry of CampaignTypes,
                // which MapToEntity later stores as null.
                if (string.IsNullOrWhiteSpace(campaignType)) campaignType = CampaignTypes.FirstOrDefault();
                OnPropertyChanged(() => CampaignType);
            }
        }

        /// <summary>
        /// AssignedTo property.
        /// </summary>
        [StringLength(25, ErrorMessageResourceName = "AssignedToErrorMessage", ErrorMessageResourceType = typeof(AppStrings))]
        [Display(Name = "AssignedTo", ResourceType = typeof(AppStrings))]
        public string AssignedTo
        {
            // Limited to 25 characters by its StringLength attribute, with no fallback on blank,
            // unlike Status.
            get
            {
                return assignedTo;
            }
            set
            {
                assignedTo = value;
                OnPropertyChanged(() => AssignedTo);
            }
        }

        /// <summary>
        /// Currencies property.
        /// </summary>
        public IEnumerable<CurrencyData> Currencies
        {
            get
            {
                return currencies;
            }
            set
            {
                currencies = value;
                OnPropertyChanged(() => Currencies);
            }
        }

        /// <summary>
        /// CurrencyId property.
        /// </summary>
        public string CurrencyId
        {
            get
            {
                return currencyId;
            }
            set
            {
                // Only a real change triggers conversion, so assigning the same id again leaves
                // the amounts untouched.
                if (currencyId != value)
                {
                    // Amounts are converted while currencyId still holds the old id, which is why
                    // the field is assigned only after these four lines; Impressions is a count
                    // and is not converted. Each result goes through its property setter, so the
                    // view is notified.
                    Budget = AppHelper.ConvertCurrency(currencyId, value, Budget, currencies);
                    ExpectedRevenue = AppHelper.ConvertCurrency(currencyId, value, ExpectedRevenue, currencies);
                    ActualCost = AppHelper.ConvertCurrency(currencyId, value, ActualCost, currencies);
                    ExpectedCost = AppHelper.ConvertCurrency(currencyId, value, ExpectedCost, currencies);
                    currencyId = value;
                    OnPropertyChanged(() => CurrencyId);
                }
            }
        }

        /// <summary>
        /// Budget property.
        /// </summary>
        [Display(Name = "Budget", ResourceType = typeof(AppStrings))]
        public string Budget
        {
            get
            {
                return budget;
            }
            set
            {
                budget = value;
                OnPropertyChanged(() => Budget);
            }
        }

        /// <summary>
        /// ExpectedRevenue property.
        /// </summary>
        [Display(Name = "ExpectedRevenue", ResourceType = typeof(AppStrings))]
        public string ExpectedRevenue
        {
            get
            {
                return expectedRevenue;
            }
            set
            {
                expectedRevenue = value;
                OnPropertyChanged(() => ExpectedRevenue);
            }
        }

        /// <summary>
        /// Impressions property.
        /// </summary>
        [Display(Name = "Impressions", ResourceType = typeof(AppStrings))]
        public string Impressions
        {
            get
            {
                return impressions;
            }
            set
            {
                impressions = value;
                OnPropertyChanged(() => Impressions);
            }
        }

        /// <summary>
        /// ActualCost property.
        /// </summary>
        [Display(Name = "ActualCost", ResourceType = typeof(AppStrings))]
        public string ActualCost
        {
            get
            {
                return actualCost;
            }
            set
            {
                actualCost = value;
                OnPropertyChanged(() => ActualCost);
            }
        }

        /// <summary>
        /// ExpectedCost property.
        /// </summary>
        [Display(Name = "ExpectedCost", ResourceType = typeof(AppStrings))]
        public string ExpectedCost
        {
            get
            {
                return expectedCost;
            }
            set
            {
                expectedCost = value;
                OnPropertyChanged(() => ExpectedCost);
            }
        }

        /// <summary>
        /// Objective property.
        /// </summary>
        public string Objective
        {
            get
            {
                return objective;
            }
            set
            {
                objective = value;
                OnPropertyChanged(() => Objective);
            }
        }

        /// <summary>
        /// Description property.
        /// </summary>
        public string Description
        {
            get
            {
                return description;
            }
            set
            {
                description = value;
                OnPropertyChanged(() => Description);
            }
        }

        /// <summary>
        /// DateEntered property.
        /// </summary>
        public string DateEntered
        {
            get
            {
                return dateEntered;
            }
            set
            {
                dateEntered = value;
                OnPropertyChanged(() => DateEntered);
            }
        }

        /// <summary>
        /// DateModified property.
        /// </summary>
        public string DateModified
        {
            get
            {
                return dateModified;
            }
            set
            {
                dateModified = value;
                OnPropertyChanged(() => DateModified);
            }
        }

        #endregion

        #endregion

        #region Methods

        #region Private

        #region Common Methods

        /// <summary>
        /// Clear field values.
        /// </summary>
        private void Clear()
        {
            // Resets the editable fields; CurrencyId, the lists and the two history strings keep
            // their values.
            CampaignName = string.Empty;
            // Through the setter, Status ends on the first entry of Statuses, not on an empty
            // string; CampaignType below behaves the same way.
            Status = string.Empty;
            StartDate = DateTime.Now.Date.ToString();
            EndDate = StartDate;
            StartDate = string.Empty;
            EndDate = string.Empty;
            CampaignType = string.Empty;
            AssignedTo = string.Empty;
            Budget = string.Empty;
            ExpectedRevenue = string.Empty;
            Impressions = string.Empty;
            ActualCost = string.Empty;
            ExpectedCost = string.Empty;
            Objective = string.Empty;
            Description = string.Empty;
        }

        #endregion

        #region OnCancel

        /// <summary>
        /// OnCancel command event.
        /// </summary>
        private void ClickCancel()
        {
            // Passes false, whereas ClickOK passes true, and only after an operation that reported
            // no error.
            CloseView("CampaignsView", false);
        }

        #endregion

        #region OnOk

        /// <summary>
        /// OnOK command event.
        /// </summary>
        private void ClickOK()
        {
            // Delete skips validation because the input grids are hidden in that mode; the loaded
            // item is submitted as it stands.
            if (formMode == "Delete")
            {
                Submit();
                if (!HasOpError)
                {
                    CloseView("CampaignsView", true);
                }
            }
            else
            {
                // Other modes validate every property first, and an unchanged form closes without
                // saving, since Update runs only when IsDirty is set.
                ValidateAll();
                if (!HasErrors)
                {
                    if (IsDirty)
                    {
                        Update();
                    }
                    // HasOpError is set by the submit callback in Submit; when nothing was
                    // submitted it keeps the false value given by SetupForm.
                    if (!HasOpError) CloseView("CampaignsView", true);
                }
            }
        }

        #endregion

        #region OnSelect

        /// <summary>
        /// OnSelect command event.
        /// </summary>
        private void ClickSelectAssignedTo()
        {
            // Opens the user picker; a User message later received by NavigatedTo is what fills
            // AssignedTo, through GetMessage.
            ExecuteCommand("SelectUserView");
        }

        /// <summary>
        /// OnClear command event.
        /// </summary>
        private void ClickClearAssignedTo()
        {
            // An empty string stays empty here, because AssignedTo has no fallback like Status.
            AssignedTo = string.Empty;
        }

        #endregion

        #endregion

        #region Data Methods

        /// <summary>
        /// Set the view properties based on the formmode.
        /// </summary>
        private void SetupForm()
        {
            // The caption shows the mode text through AppStrings.CampaignCaptionFormat, and
            // HasOpError is reset so an error from an earlier submit does not stop ClickOK from
            // closing the view.
            Caption = string.Format(AppStrings.CampaignCaptionFormat, formMode);
            HasOpError = false;
            switch (formMode)
            {
                // Delete hides all input grids and shows the confirmation message; webItem is kept
                // so that Submit can delete it.
                case "Delete":
                    {
                        MessageVisibility = Visibility.Visible;
                        GridVisibility1 = GridVisibility2 = GridVisibility3 = GridVisibility4 = false;
                        HistoryVisibility = Visibility.Collapsed;
                        OKButtonVisibility = Visibility.Visible;
                        CancelButtonContent = AppStrings.CancelButton;
                    }
                    break;
                case "View":
                    {
                        // View is read-only: no grids and no OK button, the history is shown, and
                        // the cancel button gets different content.
                        MessageVisibility = Visibility.Collapsed;
                        GridVisibility1 = GridVisibility2 = GridVisibility3 = GridVisibility4 = false;
                        HistoryVisibility = Visibility.Visible;
                        OKButtonVisibility = Visibility.Collapsed;
                        CancelButtonContent = AppStrings.CancelButtonContent;
                    }
                    break;
                default:
                    {
                        // Add, Edit and any other mode show all grids and start from an empty form
                        // with no item; Edit gets its item back only because LoadItem loads it
                        // after this call.
                        MessageVisibility = Visibility.Collapsed;
                        GridVisibility1 = GridVisibility2 = GridVisibility3 = GridVisibility4 = true;
                        HistoryVisibility = Visibility.Collapsed;
                        OKButtonVisibility = Visibility.Visible;
                        CancelButtonContent = AppStrings.CancelButton;
                        webItem = null;
                        Clear();
                    }
                    break;
            }
        }

        /// <summary>
        /// Load webItem and setup view.
        /// </summary>
        private void LoadItem()
        {
            // A new context is made on each load; PopulateCombo needs it to query currencies, so
            // it has to exist first.
            DataContext = new CrmDomainContext();
            PopulateCombo();
            SetupForm();
            // Without an id, as in Add, the form stays in the cleared state from SetupForm and
            // webItem stays null.
            if (string.IsNullOrWhiteSpace(CampaignID)) return;
            var qryCampaign = DataContext.GetCampaignItem(CampaignID);
            if (qryCampaign == null) return;
            // FirstOrDefault gives null when no row matches; GetItem then returns at once and the
            // form stays empty.
            webItem = qryCampaign.FirstOrDefault();
            GetItem();
            // Cleared after all the loading assignments so that they are not treated as edits when
            // ClickOK checks IsDirty.
            IsDirty = false;
        }

        /// <summary>
        /// Populate viewmodel properties from the webItem.
        /// </summary>
        private void GetItem()
        {
            if (webItem == null) return;

            CampaignName = webItem.CampaignName;
            Status = webItem.Status;
            StartDate = AppHelper.ConvertToString(webItem.StartDate);
            EndDate = AppHelper.ConvertToString(webItem.EndDate);
            CampaignType = webItem.CampaignType;
            AssignedTo = webItem.AssignedTo;
            // CurrencyId is set before the amounts. Its setter converts whatever amounts are
            // present to the new currency, and the stored values assigned next replace those
            // results, so loaded amounts are shown exactly as stored.
            CurrencyId = webItem.CurrencyId;
            Budget = AppHelper.ConvertToString(webItem.Budget);
            ExpectedRevenue = AppHelper.ConvertToString(webItem.ExpectedRevenue);
            Impressions = AppHelper.ConvertToString(webItem.Impressions);
            ActualCost = AppHelper.ConvertToString(webItem.ActualCost);
            ExpectedCost = AppHelper.ConvertToString(webItem.ExpectedCost);
            Objective = webItem.Objective;
            Description = webItem.Description;

            // Each history string combines a date with the user who made the change, as formatted
            // by AppHelper.GetFormatDate.
            DateEntered = AppHelper.GetFormatDate(webItem.DateEntered, webItem.CreatedByUser);
            DateModified = AppHelper.GetFormatDate(webItem.DateModified, webItem.ModifiedByUser);
            // Outside delete mode, the item is marked open in the edit-view tracker; true is
            // passed here and false in OnViewClosing.
            if (formMode != "Delete")
            {
                isTracker = true;
                TrackerHelper.UpdateTracker(AppStrings.Campaigns, webItem.Id, webItem.CampaignName, AppStrings.editview,true);
            }
        }

        /// <summary>
        /// Populate combo source.
        /// </summary>
        private void PopulateCombos()
        {
            Statuses = Globals.CampaignStatuses;
            CampaignTypes = Globals.CampaignTypes;
            // Blank values make both setters choose the first entry of their list.
            Status = CampaignType = string.Empty;
        }

        /// <summary>
        /// Populate combo source.
        /// </summary>
        private void PopulateCombo()
        {
            // The default currency always comes first, ahead of any rows from the server.
            var data = new System.Collections.ObjectModel.ObservableCollection<CurrencyData>();
            data.Add(Globals.DefaultCurrency);
            Currencies = data;

            // Without a context, only the default currency is offered.
            if (DataContext != null)
            {
                var qryCurrencyInfo = DataContext.GetCurrencyInfo();
                if (qryCurrencyInfo != null)
                {
                    foreach (var row in qryCurrencyInfo)
                    {
                        // Rows whose status is "Inactive" are left out; all other rows are copied
                        // with their name, symbol and conversion rate.
                        if (row.Status != "Inactive")
                            data.Add(new CurrencyData { Id = row.Id, CurrencyName = row.CurrencyName, CurrencySymbol = row.Symbol, ConversionRate = row.ConversionRate });
                    }

                    // Currencies was assigned before the rows were added, so the property change
                    // is raised again to refresh the bindings.
                    OnPropertyChanged(() => Currencies);
                }
            }

            // The first entry is the default currency, so CurrencyId starts on it, and its setter
            // converts any amounts already entered from the previous currency.
            var defaultItem = Currencies.FirstOrDefault();
            if (defaultItem != null)
                CurrencyId = defaultItem.Id;
        }

        /// <summary>
        /// Modify existing data in the database.
        /// </summary>
        private void Update()
        {
            // Without a context, nothing is audited, mapped or submitted.
            if (DataContext == null) return;
            string userId = AppHelper.CurrentUser.UserId;
            // One user id and one UTC timestamp are shared by the audit rows and the entity, so
            // both record the same time.
            var dtUTC = DateTime.UtcNow;

            // Order matters: CheckAudit compares the stored item with the form before MapToEntity
            // overwrites the item with the form values. Swapped, CheckAudit would find no change.
            CheckAudit(userId, dtUTC);
            MapToEntity(userId, dtUTC);

            // webItem is not null here, because MapToEntity creates one when needed.
            TrackerHelper.SetTracker(DataContext, AppStrings.Campaigns, webItem.Id, webItem.CampaignName, AppStrings.save);
            Submit();
        }

        /// <summary>
        /// Check for changes and add item to audit table.
        /// </summary>
        private void CheckAudit(string userId, DateTime dtUTC)
        {
            // With no loaded item there is nothing to compare, so a newly added campaign gets no
            // audit rows.
            if (webItem == null) return;

            // Each of the five audited fields (assignee, end date, status, type, start date) gets
            // one row only when its stored value differs from the form. The row records the field
            // name, data type, before and after text, time and user under a new GUID.
            if (webItem.AssignedTo != this.AssignedTo)
            {
                var item = new campaigns_audit();
                item.id = Guid.NewGuid().ToString();
                item.parent_id = webItem.Id;
                item.field_name = "assigned_user_id";
                item.data_type = "relate";
                item.before_value_string = webItem.AssignedTo;
                item.after_value_string = this.AssignedTo;
                item.date_created = dtUTC;
                item.created_by = userId;
                DataContext.InsertCampaigns_audit(item);
            }

            // The form's date text is converted to UTC the same way MapToEntity converts it, so an
            // unchanged date compares equal.
            if (webItem.EndDate != DateTimeHelper.ConvertToUtcDateTime(this.EndDate))
            {
                var item = new campaigns_audit();
                item.id = Guid.NewGuid().ToString();
                item.parent_id = webItem.Id;
                item.field_name = "end_date";
                item.data_type = "date";
                item.before_value_string = webItem.EndDate.ToString();
                item.after_value_string = DateTimeHelper.ConvertToUtcDateTime(this.EndDate).ToString();
                item.date_created = dtUTC;
                item.created_by = userId;
                DataContext.InsertCampaigns_audit(item);
            }

            // webItem holds null for the placeholder choice while the form holds the first list
            // entry, so the form's values are compared as MapToEntity stores them.
            string status = this.Status.Equals(Statuses.FirstOrDefault(), StringComparison.OrdinalIgnoreCase) ? null : this.Status;
            string campaignType = this.CampaignType.Equals(CampaignTypes.FirstOrDefault(), StringComparison.OrdinalIgnoreCase) ? null : this.CampaignType;
            // Example: with the form on the first status and a stored status of null, status is
            // null here and no row is written; choosing another entry writes a row with before
            // null and that entry as after.
            if (webItem.Status != status)
            {
                var item = new campaigns_audit();
                item.id = Guid.NewGuid().ToString();
                item.parent_id = webItem.Id;
                item.field_name = "status";
                item.data_type = "enum";
                item.before_value_string = webItem.Status;
                item.after_value_string = status;
                item.date_created = dtUTC;
                item.created_by = userId;
                DataContext.InsertCampaigns_audit(item);
            }

            if (webItem.CampaignType != campaignType)
            {
                var item = new campaigns_audit();
                item.id = Guid.NewGuid().ToString();
                item.parent_id = webItem.Id;
                item.field_name = "campaign_type";
                item.data_type = "enum";
                item.before_value_string = webItem.CampaignType;
                item.after_value_string = campaignType;
                item.date_created = dtUTC;
                item.created_by = userId;
                DataContext.InsertCampaigns_audit(item);
            }

            if (webItem.StartDate != DateTimeHelper.ConvertToUtcDateTime(this.StartDate))
            {
                var item = new campaigns_audit();
                item.id = Guid.NewGuid().ToString();
                item.parent_id = webItem.Id;
                item.field_name = "start_date";
                item.data_type = "date";
                item.before_value_string = webItem.StartDate.ToString();
                item.after_value_string = DateTimeHelper.ConvertToUtcDateTime(this.StartDate).ToString();
                item.date_created = dtUTC;
                item.created_by = userId;
                DataContext.InsertCampaigns_audit(item);
            }
        }

        /// <summary>
        /// Map viewmodel properties to the webItem.
        /// </summary>
        private void MapToEntity(string userId, DateTime dtUTC)
        {
            // A new GUID id, the creator and the entry time come from the shared user id and
            // timestamp; loaded items keep their own.
            if (webItem == null)
            {
                webItem = new CampaignItem();
                webItem.Id = Guid.NewGuid().ToString();
                webItem.CreatedBy = userId;
                webItem.DateEntered = dtUTC;
            }

            // The modifier and modification time are set on every save, whether the item is new or
            // existing.
            webItem.ModifiedUserId = userId;
            webItem.DateModified = dtUTC;

            webItem.CampaignName = CampaignName;
            // Choosing the first list entry stores null. The match ignores case, so a value that
            // differs from the first entry only in case is also stored as null.
            webItem.Status = this.Status.Equals(Statuses.FirstOrDefault(), StringComparison.OrdinalIgnoreCase) ? null : this.Status;
            webItem.StartDate = DateTimeHelper.ConvertToUtcDateTime(this.StartDate);
            webItem.EndDate = DateTimeHelper.ConvertToUtcDateTime(this.EndDate);
            webItem.CampaignType = this.CampaignType.Equals(CampaignTypes.FirstOrDefault(), StringComparison.OrdinalIgnoreCase) ? null : this.CampaignType;
            webItem.AssignedTo = this.AssignedTo;
            webItem.CurrencyId = this.CurrencyId;
            // AppHelper parses the amount and count text back into numbers; the constructor's
            // validators have already checked that text.
            webItem.Budget = AppHelper.ConvertToDouble(Budget);
            webItem.ExpectedRevenue = AppHelper.ConvertToDouble(ExpectedRevenue);
            webItem.Impressions = AppHelper.ConvertToInteger(Impressions);
            webItem.ActualCost = AppHelper.ConvertToDouble(ActualCost);
            webItem.ExpectedCost = AppHelper.ConvertToDouble(ExpectedCost);
            webItem.Objective = Objective;
            webItem.Description = this.Description;
        }

        /// <summary>
        /// Save changes made.
        /// </summary>
        internal void Submit()
        {
            // With no context or no item there is nothing to save, and HasOpError is left
            // unchanged.
            if (DataContext == null || webItem == null) return;

            // The mode picks insert, update or delete; View and any unknown mode return without
            // calling SubmitChanges.
            if (formMode == "Add")
            {
                DataContext.InsertCampaignItem(webItem);
            }
            else if (formMode == "Edit")
            {
                DataContext.UpdateCampaignItem(webItem);
            }
            else if (formMode == "Delete")
            {
                DataContext.DeleteCampaignItem(webItem);
            }
            else return;

            // The result arrives in the callback. Its error flag is copied to HasOpError, which
            // ClickOK reads before closing the view, and any error is passed to
            // Globals.SendErrorMessage.
            DataContext.SubmitChanges(submitOp =>
                {
                    HasOpError = submitOp.HasError;
                    if (HasOpError) Globals.SendErrorMessage(submitOp.Error);
                });
        }
        #endregion

        #region View Methods

        /// <summary>
        /// Redirect navigation call to the specified viewsource.
        /// </summary>
        /// <param name="viewSource">Name of the view.</param>
        private void ExecuteCommand(string viewSource)
        {
            // Parameters are cleared first so that values from an earlier navigation are not
            // passed on; this view is then named as the caller.
            ClearParameters();
            AddParameter(AppStrings.caller, @"CampaignView");
            Redirect(viewSource);
        }

        /// <summary>
        /// Messages received from other view models.
        /// </summary>
        /// <param name="messageInfoType">Type of message.</param>
        /// <param name="message">Content of the message.</param>
        private void GetMessage(string messageInfoType, string message)
        {
            // Empty messages are ignored, so an empty reply leaves AssignedTo as it was.
            if (string.IsNullOrWhiteSpace(message)) return;

            // Only User messages are handled; messages of any other type change nothing.
            if (messageInfoType == AppStrings.User)
            {
                this.AssignedTo = message;
            }
        }

        /// <summary>
        /// Perform cleanup activities before the view is closed.
        /// </summary>
        protected override void OnViewClosing()
        {
            // Runs only after GetItem has set the tracker mark. The flag is then reset so that a
            // later close does not release the mark again.
            if (isTracker)
            {
                TrackerHelper.UpdateTracker(AppStrings.Campaigns, webItem.Id, webItem.CampaignName, AppStrings.editview, false);
                isTracker = false;
            }
        }

        /// <summary>
        /// Performs logic after navigation has been done.
        /// </summary>
        /// <param name="navigationContext">Navigation context.</param>
        protected override void NavigatedTo(NavigationContext navigationContext)
        {
            // A reload parameter of "0" leaves the form as it is, with mode, id and fields
            // unchanged.
            if (navigationContext.Parameters[AppStrings.reload] == "0") return;

            var messageInfoType = navigationContext.Parameters[AppStrings.messageInfoType];
            // No message type means a fresh open: the mode and id are read and the item is loaded.
            // Otherwise the navigation carries a message, such as a chosen user for AssignedTo,
            // and the rest of the form is kept.
            if (string.IsNullOrWhiteSpace(messageInfoType))
            {
                formMode = navigationContext.Parameters[AppStrings.mode];
                CampaignID = navigationContext.Parameters[AppStrings.id];

                LoadItem();
            }
            else
            {
                var message = navigationContext.Parameters[AppStrings.msg];
                GetMessage(messageInfoType, message);
            }
        }

        #endregion

        #endregion
    }
}
