/*
 * Backs a form that adds, edits, views or deletes one currency record; its mode and record id come
 * from the "mode" and "id" navigation parameters. NavigatedTo stores them and calls LoadItem,
 * which opens a new CrmDomainContext, lays out the form for the mode with SetupForm, then copies
 * the record into the bound properties with GetItem. OK validates the fields, copies them onto the
 * entity with MapToEntity and submits an insert, update or delete chosen by the mode. It then
 * closes back to CurrenciesView unless the submit reported an error. A record opened in a mode
 * other than Delete is marked in the tracker and released when the view closes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Input;
using FenleRex.Context;
using FenleRex.Helpers;
using FenleRex.Properties;
using FenleRex.Web.Models;

namespace FenleRex.ViewModels
{
    public class CurrencyViewModel : Base.ViewModelBase<CurrencyViewModel>
    {
        /// <summary>
        /// Compared against "Add", "Edit", "View" and "Delete". Any other value gets the default
        /// layout and makes Submit do nothing.
        /// </summary>
        string formMode;
        /// <summary>
        /// The entity being worked on. It is null for a new record until MapToEntity creates it.
        /// </summary>
        CurrencyItem webItem;

        /// <summary>
        /// Set while this view holds a tracker mark, so OnViewClosing releases it exactly once.
        /// </summary>
        bool isTracker;

        public CurrencyViewModel()
        {
            formMode = string.Empty;

            OKCommand = new Microsoft.Practices.Prism.Commands.DelegateCommand(ClickOK);
            CancelCommand = new Microsoft.Practices.Prism.Commands.DelegateCommand(ClickCancel);

            Caption = AppStrings.CurrencyCaption;
            MessageVisibility = System.Windows.Visibility.Collapsed;
            HistoryVisibility = System.Windows.Visibility.Collapsed;
            OKButtonVisibility = System.Windows.Visibility.Visible;
            CancelButtonContent = AppStrings.CancelButton;
            // Statuses must be filled before Status is given a blank value, because the Status
            // setter falls back to Statuses.
            PopulateCombos();

            AddAllAttributeValidators();

            // ConversionRate is bound as text, so besides the attribute rules it must also parse
            // as a number.
            AddValidationFor(() => ConversionRate).
                When(x => Globals.IsDoubleInvalid(x.ConversionRate)).
                Show(AppStrings.InvalidValue);
        }

        #region Instance Properties
        internal CrmDomainContext DataContext { get; set; }
        #endregion

        #region Prop Binding - Public

        public ICommand OKCommand { get; set; }
        public ICommand CancelCommand { get; set; }

        public string CurrencyID { get; set; }

        string caption;
        public string Caption
        {
            get { return caption; }
            set { caption = value; OnPropertyChanged(() => Caption); }
        }

        Visibility messageVisibility;
        public Visibility MessageVisibility
        {
            get { return messageVisibility; }
            set { messageVisibility = value; OnPropertyChanged(() => MessageVisibility); }
        }

        bool gridVisibility1;
        public bool GridVisibility1
        {
            get { return gridVisibility1; }
            set { gridVisibility1 = value; OnPropertyChanged(() => GridVisibility1); }
        }

        Visibility historyVisibility;
        public Visibility HistoryVisibility
        {
            get { return historyVisibility; }
            set { historyVisibility = value; OnPropertyChanged(() => HistoryVisibility); }
        }

        Visibility okButtonVisibility;
        public Visibility OKButtonVisibility
        {
            get { return okButtonVisibility; }
            set { okButtonVisibility = value; OnPropertyChanged(() => OKButtonVisibility); }
        }

        string cancelButtonContent;
        public string CancelButtonContent
        {
            get { return cancelButtonContent; }
            set { cancelButtonContent = value; OnPropertyChanged(() => CancelButtonContent); }
        }

        string currencyName;

        [Required]
        [StringLength(36, ErrorMessageResourceName = "CurrencyNameErrorMessage",
            ErrorMessageResourceType = typeof(AppStrings))]
        [Display(Name = "CurrencyName", ResourceType = typeof(AppStrings))]
        public string CurrencyName
        {
            get { return currencyName; }
            set { currencyName = value; OnPropertyChanged(() => CurrencyName); }
        }

        IEnumerable<string> statuses;
        public IEnumerable<string> Statuses
        {
            get { return statuses; }
            set { statuses = value; OnPropertyChanged(() => Statuses); }
        }

        string iso4217;
        [StringLength(3, ErrorMessageResourceName = "ISO4217ErrorMessage",
            ErrorMessageResourceType = typeof(AppStrings))]
        [Display(Name = "ISO4217", ResourceType = typeof(AppStrings))]
        [Required]
        public string ISO4217
        {
            get { return iso4217; }
            set { iso4217 = value; OnPropertyChanged(() => ISO4217); }
        }


        string symbol;
        [StringLength(36, ErrorMessageResourceName = "CurrencySymbolErrorMessage",
            ErrorMessageResourceType = typeof(AppStrings))]
        [Display(Name = "CurrencySymbol", ResourceType = typeof(AppStrings))]
        [Required]
        public string Symbol
        {
            get { return symbol; }
            set { symbol = value; OnPropertyChanged(() => Symbol); }
        }

        string conversionRate;
        [Display(Name = "CurrencyConversionRate", ResourceType = typeof(AppStrings))]
        [Required]
        public string ConversionRate
        {
            get { return conversionRate; }
            set { conversionRate = value; OnPropertyChanged(() => ConversionRate); }
        }

        string status;
        [Display(Name = "Status", ResourceType = typeof(AppStrings))]
        [Required]
        public string Status
        {
            get { return status; }
            set
            {
                status = value;
                // A blank value falls back to the first status. For example, Clear sets Status to
                // empty, which ends up as the first entry of Globals.ReleaseStatuses.
                if (string.IsNullOrWhiteSpace(status))
                    status = Statuses.FirstOrDefault();

                OnPropertyChanged(() => Status);
            }
        }

        string dateEntered;
        public string DateEntered
        {
            get { return dateEntered; }
            set { dateEntered = value; OnPropertyChanged(() => DateEntered); }
        }

        string dateModified;
        public string DateModified
        {
            get { return dateModified; }
            set { dateModified = value; OnPropertyChanged(() => DateModified); }
        }

        #endregion

        #region Private Methods

        private void Clear()
        {
            CurrencyName = string.Empty;

            ISO4217 = string.Empty;
            Symbol = string.Empty;
            ConversionRate = string.Empty;
            Status = string.Empty;
        }

        private void ClickCancel()
        {
            CloseView("CurrenciesView", false);
        }

        private void ClickOK()
        {
            // Deletion skips field validation, since the grid is hidden in this mode.
            if (formMode == "Delete")
            {
                Submit();

                if (!HasOpError)
                    CloseView("CurrenciesView", true);
            }
            else
            {
                ValidateAll();

                if (!HasErrors)
                {
                    // An unchanged form closes without saving; a failed save keeps the view open.
                    if (IsDirty) Update();

                    if (!HasOpError)
                        CloseView("CurrenciesView", true);
                }
            }
        }

        private void SetupForm()
        {
            Caption = string.Format(AppStrings.CurrencyCaptionFormat, formMode);
            // Cleared on each load, so an error from an earlier submit cannot keep the view from
            // closing.
            HasOpError = false;

            switch (formMode)
            {
                case "Delete":
                    MessageVisibility = Visibility.Visible;
                    GridVisibility1 = false;
                    HistoryVisibility = Visibility.Collapsed;
                    OKButtonVisibility = Visibility.Visible;
                    CancelButtonContent = AppStrings.CancelButton;
                    break;

                case "View":
                    MessageVisibility = Visibility.Collapsed;
                    GridVisibility1 = false;
                    HistoryVisibility = Visibility.Visible;
                    OKButtonVisibility = Visibility.Collapsed;
                    CancelButtonContent = AppStrings.CancelButtonContent;
                    break;

                // Used by Add and Edit. webItem and the fields are wiped here; for Edit, LoadItem
                // reloads them right after.
                default:
                    MessageVisibility = Visibility.Collapsed;
                    GridVisibility1 = true;
                    HistoryVisibility = Visibility.Collapsed;
                    OKButtonVisibility = Visibility.Visible;
                    CancelButtonContent = AppStrings.CancelButton;
                    webItem = null;
                    Clear();
                    break;
            }
        }

        private void LoadItem()
        {
            // A fresh context per navigation, so changes from a previous record are not carried
            // into this submit.
            DataContext = new CrmDomainContext();
            // Runs before GetItem, so the default branch's Clear cannot overwrite loaded values.
            SetupForm();

            // With no id, as when adding, the form stays cleared and webItem stays null until
            // MapToEntity creates it.
            if (string.IsNullOrWhiteSpace(CurrencyID))
                return;

            var itemQuery = DataContext.GetCurrencyItem(CurrencyID);
            if (itemQuery == null)
                return;

            webItem = itemQuery.FirstOrDefault();

            GetItem();

            // Reset after the fields are filled, so OK only saves when the user changes something
            // afterwards.
            IsDirty = false;
        }

        private void GetItem()
        {
            if (webItem == null)
                return;

            CurrencyName = webItem.CurrencyName;
            ISO4217 = webItem.ISO4217;
            Symbol = webItem.Symbol;
            ConversionRate = AppHelper.ConvertToString(webItem.ConversionRate);
            Status = webItem.Status;

            // Only the creation date is shown with the creating user; the modified date is shown
            // without one.
            DateEntered = AppHelper.GetFormatDate(webItem.DateEntered, webItem.CreatedByUser);
            DateModified = AppHelper.GetFormatDate(webItem.DateModified, string.Empty);

            // Edit and View both mark the record in the tracker. Delete does not, so closing after
            // a delete has nothing to release.
            if (formMode != "Delete")
            {
                isTracker = true;
                TrackerHelper.UpdateTracker(AppStrings.Currencies,
                    webItem.Id, webItem.CurrencyName, AppStrings.editview, true);
            }
        }

        private void PopulateCombos()
        {
            Statuses = Globals.ReleaseStatuses;
            Status = string.Empty;
        }

        private void Update()
        {
            if (DataContext == null)
                return;

            var userId = AppHelper.CurrentUser.UserId;
            var dtUTC = DateTime.UtcNow;

            MapToEntity(userId, dtUTC);

            // Runs after MapToEntity, so a new record already has its generated Id and the entered
            // name.
            TrackerHelper.SetTracker(DataContext, AppStrings.Currencies,
                webItem.Id, webItem.CurrencyName, AppStrings.save);

            Submit();
        }

        private void MapToEntity(string userId, DateTime dtUTC)
        {
            if (webItem == null)
            {
                // A new record gets a fresh Guid as its Id, and its creation time matches its
                // first modified time.
                webItem = new CurrencyItem
                {
                    Id = Guid.NewGuid().ToString(),
                    CreatedBy = userId,
                    DateEntered = dtUTC
                };
            }

            webItem.DateModified = dtUTC;

            webItem.CurrencyName = CurrencyName;

            webItem.ISO4217 = ISO4217;
            webItem.Symbol = Symbol;
            // A null from the conversion is stored as 0.0.
            webItem.ConversionRate = AppHelper.ConvertToDouble(ConversionRate) ?? 0.0;
            webItem.Status = Status;
        }

        internal void Submit()
        {
            if (DataContext == null ||
                webItem == null)
                return;

            // In View mode, or an unknown mode, nothing is queued, and HasOpError keeps the false
            // set by SetupForm.
            if (formMode == "Add")
                DataContext.InsertCurrencyItem(webItem);
            else if (formMode == "Edit")
                DataContext.UpdateCurrencyItem(webItem);
            else if (formMode == "Delete")
                DataContext.DeleteCurrencyItem(webItem);
            else
                return;

            // SubmitChanges runs the callback before it returns, so HasOpError is set when this
            // method returns.
            DataContext.SubmitChanges(submitOp =>
            {
                HasOpError = submitOp.HasError;
                if (HasOpError)
                    Globals.SendErrorMessage(submitOp.Error);
            });
        }
        #endregion

        #region When Closing/Navigation

        /// <summary>
        /// Releases the tracker mark taken in GetItem.
        /// </summary>
        protected override void OnViewClosing()
        {
            if (isTracker)
            {
                TrackerHelper.UpdateTracker(AppStrings.Currencies,
                    webItem.Id, webItem.CurrencyName, AppStrings.editview, false);
                isTracker = false;
            }
        }

        #endregion

        protected override void NavigatedTo(Microsoft.Practices.Prism.Regions.NavigationContext navigationContext)
        {
            // Both parameters are read before LoadItem, which depends on them to choose the layout
            // and the record.
            formMode = navigationContext.Parameters["mode"];
            CurrencyID = navigationContext.Parameters["id"];
            LoadItem();
        }
    }
}
