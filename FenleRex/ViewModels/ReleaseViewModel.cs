using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Regions;
using FenleRex.Base;
using FenleRex.Context;
using FenleRex.Helpers;
using FenleRex.Properties;
using FenleRex.Web.Models;
namespace FenleRex.ViewModels
{
    public class ReleaseViewModel : ViewModelBase<ReleaseViewModel>
    {
         #region "Constructor"

        /// <summary>
        /// Default constructor.
        /// </summary>
        public ReleaseViewModel()
        {
            formMode = string.Empty;
            OKCommand = new DelegateCommand(ClickOK);
            CancelCommand = new DelegateCommand(ClickCancel);
            Caption = AppStrings.ReleaseCaption;
            MessageVisibility = Visibility.Collapsed;
            HistoryVisibility = Visibility.Collapsed;
            OKButtonVisibility = Visibility.Visible;
            CancelButtonContent = AppStrings.CancelButton;
            // PopulateCombos must run before any Status assignment because the Status setter reads
            // Statuses.
            PopulateCombos();

            // Attribute validators cover ReleaseName (required, at most 50 characters) and the
            // required Status and Order; the extra rule below rejects an Order that is not a valid
            // integer, since Order is kept as text for binding.
            AddAllAttributeValidators();
            AddValidationFor(
                () => Order)
                .When(x => Globals.IsIntegerInvalid(x.Order))
                .Show(AppStrings.InvalidValue);
        }
        #endregion

        #region "Properties"

        /// <summary>
        /// DataContext for View
        /// </summary>
        internal CrmDomainContext DataContext { get; set; }

        /// <summary>
        /// Gets or Sets OK Button Command
        /// </summary>
        public ICommand OKCommand { get; set; }

        /// <summary>
        ///Event to trigger Cancel Button Click Action 
        /// </summary>
        public ICommand CancelCommand { get; set; }

        /// <summary>
        /// Gets or Set Id of Release
        /// </summary>
        public string ReleaseID { get; set; }

        /// <summary>
        /// String value for Caption
        /// </summary>
        public string Caption
        {
            get { return caption; }
            set
            {
                caption = value;
                OnPropertyChanged(() => Caption);
            }
        }

        /// <summary>
        /// Gets or Sets Visibility for Delete Message
        /// </summary>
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
        /// Gets or Sets Visibility of grid1
        /// </summary>
        public bool GridVisibility1
        {
            get { return gridVisibility1; }
            set
            {
                gridVisibility1 = value;
                OnPropertyChanged(() => GridVisibility1);
            }
        }

        /// <summary>
        /// Gets or Sets Visibility of  History 
        /// </summary>
        public Visibility HistoryVisibility
        {
            get { return historyVisibility; }
            set
            {
                historyVisibility = value;
                OnPropertyChanged(() => HistoryVisibility);
            }
        }

        /// <summary>
        /// Gets or Sets Visibility of OK Buttons
        /// </summary>
        public Visibility OKButtonVisibility
        {
            get { return okButtonVisibility; }
            set
            {
                okButtonVisibility = value;
                OnPropertyChanged(() => OKButtonVisibility);
            }
        }

        /// <summary>
        /// Gets or Sets Cancel Button Content
        /// </summary>
        public string CancelButtonContent
        {
            get { return cancelButtonContent; }
            set
            {
                cancelButtonContent = value;
                OnPropertyChanged(() => CancelButtonContent);
            }
        }

        /// <summary>
        /// Gets or Sets property Releases Name 
        /// </summary>
        [StringLength(50, ErrorMessageResourceName = "ReleaseNameErrorMessage", ErrorMessageResourceType = typeof(AppStrings))]
        [Display(Name = "ReleaseName", ResourceType = typeof(AppStrings))]
        [Required]
        public string ReleaseName
        {
            get { return releaseName; }
            set
            {
                releaseName = value;
                OnPropertyChanged(() => ReleaseName);                
            }
        }

        /// <summary>
        /// Gets or Sets List of Release Statuses
        /// </summary>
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
        /// Gets or Sets Status
        /// </summary>
        [Display(Name = "Status", ResourceType = typeof(AppStrings))]
        [Required]
        public string Status
        {
            get { return status; }
            set
            {
                status = value;
                // An empty or whitespace status falls back to the first entry of Statuses, so
                // Clear and PopulateCombos leave the first listed status selected rather than
                // nothing; Statuses must be assigned before Status is set, as PopulateCombos does.
                if (string.IsNullOrWhiteSpace(status))
                {
                    status = Statuses.FirstOrDefault();
                }
                OnPropertyChanged(() => Status);
            }
        }

        /// <summary>
        /// Gets or Sets Order
        /// </summary>
        [Required]
        [Display(Name = "Order", ResourceType = typeof(AppStrings))]
        public string Order
        {
            get { return order; }
            set
            {
                order = value;
                OnPropertyChanged(() => Order);
            }
        }

        /// <summary>
        /// Gets or Sets property value of Date Entered 
        /// </summary>
        public string DateEntered
        {
            get { return dateEntered; }
            set
            {
                dateEntered = value;
                OnPropertyChanged(() => DateEntered);                
            }
        }

        /// <summary>
        /// Gets or Sets property value of Date Modified 
        /// </summary>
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

        #region "Private Methods"
        /// <summary>
        /// Method to clear the fields
        /// </summary>
        private void Clear()
        {
            ReleaseName = string.Empty;
            Status = string.Empty;
            Order = string.Empty;
        }

        /// <summary>
        /// Method to execute on Cancel
        /// </summary>
        private void ClickCancel()
        {
            CloseView("ReleasesView", false);
        }
        
        /// <summary>
        /// Method to execute on Ok
        /// </summary>
        private void ClickOK()
        {
            // Delete skips validation because the form fields are hidden in that mode and only the
            // loaded webItem is removed.
            if (formMode == "Delete")
            {
                Submit();
                if (!HasOpError)
                {
                    CloseView("ReleasesView", true);
                }
            }
            else
            {
                ValidateAll();
                if (!HasErrors)
                {
                    #region "update"

                    // A clean form in Add or Edit mode closes without sending anything to the
                    // server.
                    if (IsDirty)
                    {
                        Update();
                    }
                    #endregion

                    if (!HasOpError)
                    {
                        CloseView("ReleasesView", true);
                    }

                }
            }
        }

        /// <summary>
        /// Method to set the View Mode
        /// </summary>
        private void SetupForm()
        {
            Caption = string.Format(AppStrings.ReleaseCaptionFormat, formMode);
            // Reset on every navigation so an error from an earlier submit does not keep the view
            // open.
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
                // Add and any unrecognised mode start from an empty record: dropping webItem makes
                // MapToEntity create a new ReleaseItem with a fresh Guid and creation stamp.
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

        /// <summary>
        /// Method to populate details
        /// </summary>
        private void LoadItem()
        {
            // A new context per navigation so entities changed in an earlier visit are not
            // submitted again.
            DataContext = new CrmDomainContext();
            // SetupForm runs before loading because in Add mode it clears the fields and webItem;
            // loading first would be wiped.
            SetupForm();
            if (string.IsNullOrWhiteSpace(ReleaseID))
            {
                return;
            }
            var result = DataContext.GetReleaseItem(ReleaseID);
            if (result == null)
            {
                return;
            }
            webItem = result.FirstOrDefault();
            GetItem();
            // Setting the fields from the server marks the form dirty, so the flag is reset
            // afterwards to make an unchanged Edit a no-op.
            IsDirty = false;
        }

        /// <summary>
        /// Method to map to properties
        /// </summary>
        private void GetItem()
        {
            //Populate details
            if (webItem == null)
            {
                return;
            }
            ReleaseName = webItem.ReleaseName;
            Status = webItem.Status;
            Order = AppHelper.ConvertToString(webItem.ListOrder);            
            DateEntered = AppHelper.GetFormatDate(webItem.DateEntered, webItem.CreatedByUser);
            DateModified = AppHelper.GetFormatDate(webItem.DateModified, webItem.ModifiedByUser);

            //Update Tracker
            if (formMode != "Delete")
            {
                isTracker = true;
                TrackerHelper.UpdateTracker(AppStrings.Releases, webItem.Id, webItem.ReleaseName, AppStrings.editview, true);
            }
        }

        /// <summary>
        /// Method to populate combo boxes
        /// </summary>
        private void PopulateCombos()
        {
            Statuses = Globals.ReleaseStatuses;
            Status = string.Empty;
        }

        /// <summary>
        /// Method to create new records on submit
        /// </summary>
        private void Update()
        {
            if (DataContext == null)
            {
                return;
            }
            //get timestamp values
            string UserId = AppHelper.CurrentUser.UserId;
            // One UTC timestamp is shared by DateEntered and DateModified so a new record shows
            // the same creation and modification time.
            var DtUTC = System.DateTime.UtcNow;

            //Perform Mapping
            MapToEntity(UserId, DtUTC);
            
            //Update Tracker
            TrackerHelper.SetTracker(DataContext, AppStrings.Releases, webItem.Id, webItem.ReleaseName, AppStrings.save, null);

            Submit();
        }

        /// <summary>
        /// Method to perform mapping between entity and View properties
        /// </summary>
        /// <param name="userId"> Current User Id</param>
        /// <param name="dtUTC">Current DateTime</param>
        private void MapToEntity(string userId, System.DateTime dtUTC)
        {
            // Only a new record gets an Id, creator and creation date; an existing one keeps these
            // and only its modified fields and values change.
            if (webItem == null)
            {
                webItem = new ReleaseItem();
                webItem.Id = System.Guid.NewGuid().ToString();
                webItem.CreatedBy = userId;
                webItem.DateEntered = dtUTC;
            }
            webItem.ModifiedUserId = userId;
            webItem.DateModified = dtUTC;
            webItem.ReleaseName = ReleaseName;
            webItem.Status = Status;
            // Order has passed the integer validator before this point, so the conversion receives
            // a numeric string.
            webItem.ListOrder = AppHelper.ConvertToInteger(Order);
        }

        /// <summary>
        /// Method to submit the request to the server
        /// </summary>
        internal void Submit()
        {
            // Nothing is sent when there is no context or no record, for example a Delete opened
            // without an id.
            if (DataContext == null || webItem == null)
            {
                return;
            }
            // Add Actions
            if (formMode == "Add")
            {
                DataContext.InsertReleaseItem(webItem);
            }
            // Edit Actions
            else if (formMode == "Edit")
            {
                DataContext.UpdateReleaseItem(webItem);
            }
            // Delete Actions
            else if (formMode == "Delete")
            {
                DataContext.DeleteReleaseItem(webItem);
            }
            else
            {
                // Modes other than Add, Edit and Delete, such as View, never submit.
                return;
            }
            // submit request to server
            DataContext.SubmitChanges(submitOp =>
            {
                // SubmitChanges runs this callback before it returns, so ClickOK reads this result;
                // SetupForm resets it to false on each navigation.
                HasOpError = submitOp.HasError;
                if (HasOpError)
                {
                    //show error message
                    Globals.SendErrorMessage(submitOp.Error);
                }
            });

       }


        /// <summary>
        /// Method to update tracker on view closing
        /// </summary>
        protected override void OnViewClosing()
        {
            if (isTracker)
            {
                TrackerHelper.UpdateTracker(AppStrings.Releases, webItem.Id, webItem.ReleaseName, AppStrings.editview, false);
                isTracker = false;
            }
        }
        #endregion

        #region "Protected"
        /// <summary>
        /// When navigated to this view/viewmodel, reads the mode and id and loads the release.
        /// </summary>
        /// <param name="navigationContext">The new navigation context</param>
        protected override void NavigatedTo(NavigationContext navigationContext)
        {
            //Global Info
            formMode = navigationContext.Parameters["mode"];
            ReleaseID = navigationContext.Parameters["id"];
            LoadItem();
        }
        #endregion

        #region "Variables"
        private string caption;
        private string formMode;
        private string releaseName;
        private string status;
        private string order;
        private string dateEntered;
        private string dateModified;
        private Visibility messageVisibility;
        private bool gridVisibility1;
        private Visibility historyVisibility;
        private Visibility okButtonVisibility;
        private string cancelButtonContent;
        private ReleaseItem webItem;
        private bool isTracker;
        private IEnumerable<string> statuses;
        #endregion
     }
}
