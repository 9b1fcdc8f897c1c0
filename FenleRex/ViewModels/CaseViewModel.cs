/*
 * Backs one case form that adds, edits, views or deletes a single case through a CrmDomainContext.
 * Navigation parameters pick the mode and case id; LoadItem builds a fresh context, shapes the
 * form with SetupForm, then fetches the case into webItem and copies its fields into bindable
 * properties. On OK, edits are validated, audited field by field, mapped back onto webItem and
 * submitted, and the submit callback's HasOpError decides whether the view closes. The select
 * commands leave for a picker view, and a later navigation carrying a message type writes the
 * picked account or user into the form instead of reloading it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Windows;
using System.Windows.Input;


using Microsoft.Practices.Prism.Regions;

using FenleRex.Base;
using FenleRex.Context;
using FenleRex.Helpers;
using FenleRex.Properties;
using FenleRex.Web.Models;

namespace FenleRex.ViewModels
{
    public class CaseViewModel : ViewModelBase<CaseViewModel>
    {
        /// <summary>
        /// The form starts in the add/edit shape, with OK shown and the message and history areas
        /// collapsed, until NavigatedTo supplies a real mode.
        /// </summary>
        public CaseViewModel()
        {
            formMode = String.Empty;

            this.OKCommand = new Microsoft.Practices.Prism.Commands.DelegateCommand(this.ClickOK);
            this.CancelCommand = new Microsoft.Practices.Prism.Commands.DelegateCommand(this.ClickCancel);
            this.SelectAssignedToCommand = new Microsoft.Practices.Prism.Commands.DelegateCommand(this.ClickSelectAssignedTo);
            this.ClearAssignedToCommand = new Microsoft.Practices.Prism.Commands.DelegateCommand(this.ClickClearAssignedTo);
            this.SelectAccountNameCommand = new Microsoft.Practices.Prism.Commands.DelegateCommand(this.ClickSelectAccountName);
            this.ClearAccountNameCommand = new Microsoft.Practices.Prism.Commands.DelegateCommand(this.ClickClearAccountName);

            Caption = AppStrings.CaseCaption;
            MessageVisibility = System.Windows.Visibility.Collapsed;
            HistoryVisibility = System.Windows.Visibility.Collapsed;
            OKButtonVisibility = System.Windows.Visibility.Visible;
            CancelButtonContent = AppStrings.CancelButton;
           
            // PopulateCombos must run before anything sets Status or CaseType, because their
            // setters fall back to the first entry of Statuses and CaseTypes, and FirstOrDefault
            // on a null list throws.
            PopulateCombos();

            base.AddAllAttributeValidators();

            // The three combo-backed values get an extra rule that shows AppStrings.InvalidValue
            // whenever IsComboInvalid reports true for the current value.
            base.AddValidationFor(() => Priority)
                .When(x => x.Priority.IsComboInvalid())
                .Show(AppStrings.InvalidValue);

            base.AddValidationFor(() => Status)
                .When(x => x.Status.IsComboInvalid())
                .Show(AppStrings.InvalidValue);


            base.AddValidationFor(() => CaseType)
                .When(x => x.CaseType.IsComboInvalid())
                .Show(AppStrings.InvalidValue);

        }

        /// <summary>
        /// Mode taken from navigation. "Delete" and "View" get their own layout in SetupForm, and
        /// only "Add", "Edit" and "Delete" make Submit send anything. It stays empty until
        /// NavigatedTo runs.
        /// </summary>
        string formMode;
        /// <summary>
        /// The loaded or newly built entity. Null means no case is loaded, which CheckAudit treats
        /// as nothing to audit and MapToEntity as a new case to create.
        /// </summary>
        CaseItem webItem;
        /// <summary>
        /// Set once GetItem marks the case as open in the tracker, so OnViewClosing releases that
        /// mark once and only when it was made.
        /// </summary>
        bool isTracker;

        /// <summary>
        /// A new context is created on each LoadItem. Update and Submit return early while it is
        /// null, so pressing OK before any load saves nothing.
        /// </summary>
        internal CrmDomainContext DataContext
        {
            get;
            set;
        }

        public ICommand OKCommand
        {
            get;
            set;
        }

        public ICommand CancelCommand
        {
            get;
            set;
        }

        public ICommand SelectAssignedToCommand
        {
            get;
            set;
        }

        public ICommand ClearAssignedToCommand
        {
            get;
            set;
        }

        public ICommand SelectAccountNameCommand
        {
            get;
            set;
        }

        public ICommand ClearAccountNameCommand
        {
            get;
            set;
        }

        /// <summary>
        /// Id of the case to load. Empty or whitespace skips the fetch and leaves the form blank,
        /// as for a new case.
        /// </summary>
        public String CaseID
        {
            get;
            set;
        }

        string caption;
        public String Caption
        {
            get { return caption; }
            set
            {
                caption = value;
                OnPropertyChanged(() => this.Caption);
            }
        }

        Visibility messageVisibility;
        public Visibility MessageVisibility
        {
            get { return messageVisibility; }
            set
            {
                messageVisibility = value;
                OnPropertyChanged(() => this.MessageVisibility);
            }
        }

        /// <summary>
        /// GridVisibility1 to GridVisibility3 are all true in add/edit modes and all false in
        /// Delete and View, as set by SetupForm.
        /// </summary>
        bool gridVisibility1;
        public bool GridVisibility1
        {
            get { return gridVisibility1; }
            set
            {
                gridVisibility1 = value;
                OnPropertyChanged(() => this.GridVisibility1);
            }
        }

        bool gridVisibility2;
        public bool GridVisibility2
        {
            get { return gridVisibility2; }
            set
            {
                gridVisibility2 = value;
                OnPropertyChanged(() => this.GridVisibility2);
            }
        }

        bool gridVisibility3;
        public bool GridVisibility3
        {
            get { return gridVisibility3; }
            set
            {
                gridVisibility3 = value;
                OnPropertyChanged(() => this.GridVisibility3);
            }
        }

        Visibility historyVisibility;
        public Visibility HistoryVisibility
        {
            get { return historyVisibility; }
            set
            {
                historyVisibility = value;
                OnPropertyChanged(() => this.HistoryVisibility);
            }
        }

        Visibility okButtonVisibility;
        public Visibility OKButtonVisibility
        {
            get { return okButtonVisibility; }
            set
            {
                okButtonVisibility = value;
                OnPropertyChanged(() => this.OKButtonVisibility);
            }
        }

        string cancelButtonContent;
        public String CancelButtonContent
        {
            get { return cancelButtonContent; }
            set
            {
                cancelButtonContent = value;
                OnPropertyChanged(() => this.CancelButtonContent);
            }
        }
       
        string caseNumber;
        public String CaseNumber
        {
            get { return caseNumber; }
            set
            {
                caseNumber = value;
                OnPropertyChanged(() => this.CaseNumber);
            }
        }

        IEnumerable<KeyValueInfo> priorities;
        public IEnumerable<KeyValueInfo> Priorities
        {
            get { return priorities; }
            set
            {
                priorities = value;
                OnPropertyChanged(() => this.Priorities);
            }
        }

        string priority;
        public String Priority
        {
            get { return priority; }
            set
            {
                priority = value;
                OnPropertyChanged(() => this.Priority);
            }
        }

        IEnumerable<String> statuses;
        public IEnumerable<string> Statuses
        {
            get { return statuses; }
            set
            {
                statuses = value;
                OnPropertyChanged(() => this.Statuses);
            }
        }

        string status;
        public String Status
        {
            get { return status; }
            set
            {
                status = value;

                // Empty or whitespace is replaced by the first entry of Statuses, so Clear and
                // PopulateCombos leave a default status selected. With Statuses {"New","Closed"},
                // setting "" stores "New"; with an empty list the value becomes null.
                if (string.IsNullOrWhiteSpace(status))
                {
                    status = Statuses.FirstOrDefault();
                }

                OnPropertyChanged(() => this.Status);
            }
        }

        IEnumerable<String> caseTypes;
        public IEnumerable<string> CaseTypes
        {
            get { return caseTypes; }
            set
            {
                caseTypes = value;
                OnPropertyChanged(() => this.CaseTypes);
            }
        }

        string caseType;
        [Display(Name = "Type", ResourceType = typeof(AppStrings))]
        public String CaseType
        {
            get { return caseType; }
            set
            {
                caseType = value;

                // Same fallback as Status: a blank type becomes the first entry of CaseTypes.
                if (string.IsNullOrWhiteSpace(caseType))
                {
                    caseType = CaseTypes.FirstOrDefault();
                }

                OnPropertyChanged(() => this.CaseType);
            }
        }

        string subject;
        /// <summary>
        /// Required and at most 255 characters. Changes to this value are audited under field name
        /// "name" and passed to the tracker.
        /// </summary>
        [Display(Name = "Subject", ResourceType = typeof(AppStrings)), Required()]
        [StringLength(255, ErrorMessageResourceName = "SubjectErrorMessage", ErrorMessageResourceType = typeof(AppStrings))]
        public String Subject
        {
            get { return subject; }
            set
            {
                subject = value;
                OnPropertyChanged(() => this.Subject);
            }
        }

        string assignedTo;
        /// <summary>
        /// At most 25 characters. It is filled from the user picker through GetMessage or blanked
        /// by ClearAssignedToCommand.
        /// </summary>
        [Display(Name = "AssignedTo", ResourceType = typeof(AppStrings))]
        [StringLength(25, ErrorMessageResourceName = "AssignedToErrorMessage", ErrorMessageResourceType = typeof(AppStrings))]
        public String AssignedTo
        {
            get { return assignedTo; }
            set
            {
                assignedTo = value;
                OnPropertyChanged(() => this.AssignedTo);
            }
        }

        string accountName;
        /// <summary>
        /// Required, so a case cannot be saved without an account, either picked through
        /// SelectAccountNameCommand or typed.
        /// </summary>
        [Display(Name = "AccountName", ResourceType = typeof(AppStrings)), Required()]
        [StringLength(255, ErrorMessageResourceName = "AccountNameErrorMessage1", ErrorMessageResourceType = typeof(AppStrings))]
        public String AccountName
        {
            get { return accountName; }
            set
            {
                accountName = value;
                OnPropertyChanged(() => this.AccountName);
            }
        }

        string description;
        public String Description
        {
            get { return description; }
            set
            {
                description = value;
                OnPropertyChanged(() => this.Description);
            }
        }

        string resolution;
        public String Resolution
        {
            get { return resolution; }
            set
            {
                resolution = value;
                OnPropertyChanged(() => this.Resolution);
            }
        }

        string dateEntered;
        public String DateEntered
        {
            get { return dateEntered; }
            set
            {
                dateEntered = value;
                OnPropertyChanged(() => this.DateEntered);
            }
        }

        string dateModified;
        public String DateModified
        {
            get { return dateModified; }
            set
            {
                dateModified = value;
                OnPropertyChanged(() => this.DateModified);
            }
        }

        /// <summary>
        /// Priority stays empty, while Status and CaseType fall back to their first list entries
        /// through their setters. DateEntered and DateModified are not reset here.
        /// </summary>
        private void Clear()
        {
            CaseNumber = String.Empty;
            Priority = String.Empty;
            Status = String.Empty;
            CaseType = String.Empty;
            Subject = String.Empty;
            AssignedTo = String.Empty;
            AccountName = String.Empty;
            Description = String.Empty;
            Resolution = String.Empty;
        }

        private void ClickCancel()
        {
            CloseView("CasesView", false);
        }

        /// <summary>
        /// Delete skips validation and submits straight away. Other modes validate first and close
        /// with true only when HasOpError, which is set by the submit callback and reset by
        /// SetupForm, is false.
        /// </summary>
        private void ClickOK()
        {
            if (formMode == "Delete")
            {
                Submit();

                if (HasOpError == false)
                {
                    CloseView("CasesView", true);
                }
            }
            else
            {
                base.ValidateAll();

                if (HasErrors == false)
                {
                    // Only a changed form is saved. An untouched edit still closes with true,
                    // because HasOpError stays false from SetupForm.
                    if (base.IsDirty == true)
                    {
                        Update();
                    }

                    if (HasOpError == false)
                    {
                        CloseView("CasesView", true);
                    }
                }
            }
        } 
 
        private void ClickSelectAssignedTo()
        {
            ExecuteCommand("SelectUserView");
        }

        private void ClickClearAssignedTo()
        {
            AssignedTo = string.Empty;
        }

        private void ClickSelectAccountName()
        {
            ExecuteCommand("SelectAccountView");
        }

        private void ClickClearAccountName()
        {
            AccountName = string.Empty;
        }

        /// <summary>
        /// Delete and View return early and keep the current field values. Any other mode drops
        /// webItem and blanks every field. HasOpError is reset so an error from an earlier submit
        /// does not block closing.
        /// </summary>
        private void SetupForm()
        {
            Caption = String.Format(AppStrings.CaseCaptionFormat, this.formMode);
            HasOpError = false;

            switch (formMode)
            {
                case "Delete":
                    MessageVisibility = System.Windows.Visibility.Visible;
                    GridVisibility1 = GridVisibility2 = GridVisibility3 = false;
                    HistoryVisibility = System.Windows.Visibility.Collapsed;
                    OKButtonVisibility = System.Windows.Visibility.Visible;
                    CancelButtonContent = AppStrings.CancelButton;
                    return;
                case "View":
                    MessageVisibility = System.Windows.Visibility.Collapsed;
                    GridVisibility1 = GridVisibility2 = GridVisibility3 = false;
                    HistoryVisibility = System.Windows.Visibility.Visible;
                    OKButtonVisibility = System.Windows.Visibility.Collapsed;
                    CancelButtonContent = AppStrings.CancelButtonContent;
                    return;
                default:
                    MessageVisibility = System.Windows.Visibility.Collapsed;
                    GridVisibility1 = GridVisibility2 = GridVisibility3 = true;
                    HistoryVisibility = System.Windows.Visibility.Collapsed;
                    OKButtonVisibility = System.Windows.Visibility.Visible;
                    CancelButtonContent = AppStrings.CancelButton;
                    break;
            }

            	// Clearing here, before LoadItem fetches, is why an add starts empty and an edit
            	// starts from the stored case alone.
            	webItem = null;
                Clear();
        }

        /// <summary>
        /// SetupForm must run before the fetch. In add/edit it nulls webItem and clears every
        /// field, so running it afterward would wipe the loaded case.
        /// </summary>
        private void LoadItem()
        {
            this.DataContext = new CrmDomainContext();

            SetupForm();

            if (String.IsNullOrWhiteSpace(CaseID))
                return;

            var q1 = this.DataContext.GetCaseItem(CaseID);

            // A null query result leaves webItem as SetupForm left it, so the form behaves like a
            // new case.
            if (q1 == null)
            {
                return;
            }

            this.webItem = q1.FirstOrDefault();
            GetItem();

            // Reset after filling the fields so a freshly loaded case counts as unchanged, and OK
            // on an edit with no changes submits nothing.
            base.IsDirty = false;
        }

        /// <summary>
        /// Copies webItem into the bound properties. Created and modified dates are formatted
        /// together with the creating and modifying user by AppHelper.GetFormatDate.
        /// </summary>
        private void GetItem()
        {
        	if (webItem == null)
        	{
        		return;
        	}

        CaseNumber = this.webItem.CaseNumber.ToString();
        Priority = webItem.Priority;
        Status = webItem.Status;
        CaseType = webItem.CaseType;
        Subject = webItem.Subject;		
		AssignedTo = webItem.AssignedTo;
		AccountName = webItem.AccountName;
        Description = webItem.Description;
        Resolution = webItem.Resolution;
        DateEntered = AppHelper.GetFormatDate(webItem.DateEntered, webItem.CreatedByUser);
        DateModified = AppHelper.GetFormatDate(webItem.DateModified, webItem.ModifiedByUser);

        // Every mode except Delete marks the case as being viewed or edited, and isTracker records
        // this so OnViewClosing can clear the mark with the same module, id and subject.
        if (formMode != "Delete")
        {
            isTracker = true;
            TrackerHelper.UpdateTracker(AppStrings.Cases, webItem.Id, webItem.Subject, AppStrings.editview, true);
        }


        }

        /// <summary>
        /// The lists come from shared Globals collections. Setting the three values to empty
        /// afterward leaves Priority blank and lets Status and CaseType take their defaults.
        /// </summary>
        private void PopulateCombos()
        {
            Priorities = Globals.CasePriorities;
            Statuses = Globals.CaseStatuses;
            CaseTypes = Globals.CaseTypes;

            Priority = Status = CaseType = String.Empty;
        }

        /// <summary>
        /// One user id and one UTC timestamp are shared by the audit rows and the entity so they
        /// match. CheckAudit must run before MapToEntity, which overwrites webItem's values with
        /// the form's; after that, every comparison would be equal and no audit row would be
        /// written.
        /// </summary>
        private void Update()
        {
            if (this.DataContext == null)
                return;

            string userId = AppHelper.CurrentUser.UserId;
            DateTime dtUTC = DateTime.Now.ToUniversalTime();

            CheckAudit(userId, dtUTC);

            MapToEntity(userId, dtUTC);

            TrackerHelper.SetTracker(this.DataContext, AppStrings.Cases, webItem.Id, webItem.Subject, AppStrings.save);

            Submit();
        }

        /// <summary>
        /// Compares the stored entity with the form for four fields only: Subject, AssignedTo,
        /// Priority and Status, adding one cases_audit row per change. For example, Priority "P1"
        /// to "P2" adds a row with field_name "priority", before "P1" and after "P2". A new case
        /// has a null webItem and gets no rows.
        /// </summary>
        private void CheckAudit(string userId, DateTime dtUTC)
        {
            if (webItem == null)
            {
                return;
            }

            if (webItem.Subject != Subject)
            {
                cases_audit audit = new cases_audit
                {
                    id = Guid.NewGuid().ToString(),
                    parent_id = webItem.Id,
                    field_name = "name",
                    data_type = "name",
                    before_value_string = webItem.Subject,
                    after_value_string = Subject,
                    date_created = dtUTC,
                    created_by = userId
                };

                this.DataContext.InsertCases_audit(audit);
            }

            if (webItem.AssignedTo != AssignedTo)
            {
                cases_audit audit = new cases_audit
                {
                    id = Guid.NewGuid().ToString(),
                    parent_id = webItem.Id,
                    field_name = "assigned_user_id",
                    data_type = "relate",
                    before_value_string = webItem.AssignedTo,
                    after_value_string = AssignedTo,
                    date_created = dtUTC,
                    created_by = userId
                };

                this.DataContext.InsertCases_audit(audit);
            }

            if (webItem.Priority != Priority)
            {
                cases_audit audit = new cases_audit
                {
                    id = Guid.NewGuid().ToString(),
                    parent_id = webItem.Id,
                    field_name = "priority",
                    data_type = "enum",
                    before_value_string = webItem.Priority,
                    after_value_string = Priority,
                    date_created = dtUTC,
                    created_by = userId
                };

                this.DataContext.InsertCases_audit(audit);
            }

            if (webItem.Status != Status)
            {
                cases_audit audit = new cases_audit
                {
                    id = Guid.NewGuid().ToString(),
                    parent_id = webItem.Id,
                    field_name = "status",
                    data_type = "enum",
                    before_value_string = webItem.Status,
                    after_value_string = Status,
                    date_created = dtUTC,
                    created_by = userId
                };

                this.DataContext.InsertCases_audit(audit);
            }
        }

        /// <summary>
        /// For a new case, this builds the entity with a fresh Guid id and the creating user and
        /// date. Both paths then stamp the modifier and copy every editable field from the form.
        /// </summary>
        private void MapToEntity(string userId, DateTime dtUTC)
        {
            if (this.webItem == null)
            {
                webItem = new CaseItem();
                webItem.Id = Guid.NewGuid().ToString();
                webItem.CreatedBy = userId;
                webItem.DateEntered = dtUTC;
            }

            webItem.ModifiedUserId = userId;
            webItem.DateModified = dtUTC;
            webItem.Priority = Priority;
            webItem.Status = Status;
            webItem.CaseType = CaseType;
            webItem.Subject = Subject;
            webItem.AssignedTo = AssignedTo;
            webItem.AccountName = AccountName;
            webItem.Description = Description;
            webItem.Resolution = Resolution;
        }

        /// <summary>
        /// The mode picks insert, update or delete on the context. Any other mode, including "View"
        /// and empty, returns before SubmitChanges, leaving HasOpError untouched.
        /// </summary>
        internal void Submit()
        {
            if (this.DataContext == null || this.webItem == null)
                return;

            if (formMode == "Add")
                this.DataContext.InsertCaseItem(webItem);
            else if (formMode == "Edit")
                this.DataContext.UpdateCaseItem(webItem);
            else if (formMode == "Delete")
                this.DataContext.DeleteCaseItem(webItem);
            else return;

            // The callback records the outcome in HasOpError and reports a failure through
            // Globals.SendErrorMessage. ClickOK reads HasOpError right after Submit to decide
            // whether to close.
            DataContext.SubmitChanges(submitOp =>
            {
                this.HasOpError = submitOp.HasError;

                if (HasOpError == true)
                {
                    Globals.SendErrorMessage(submitOp.Error);
                }
            });
        }

        /// <summary>
        /// Opens a picker view with caller "CaseView". GetMessage handles the navigation that comes
        /// back with the picked value.
        /// </summary>
        private void ExecuteCommand(string viewSource)
        {
            base.ClearParameters();
            base.AddParameter(AppStrings.caller, "CaseView");
            base.Redirect(viewSource);
        }

        /// <summary>
        /// A blank message changes nothing. An Account message sets AccountName, a User message
        /// sets AssignedTo, and any other type is ignored.
        /// </summary>
        private void GetMessage(string messageInfoType, string message)
        {
            if (String.IsNullOrWhiteSpace(message))
                return;

            if (messageInfoType == AppStrings.Account)
            {
                AccountName = message;
                return;
            }

            if (messageInfoType == AppStrings.User)
            {
                AssignedTo = message;
                return;
            }
        }

        /// <summary>
        /// Releases the tracker mark made in GetItem, passing false where GetItem passed true, and
        /// resets the flag so a second close does nothing.
        /// </summary>
        protected override void OnViewClosing()
        {
            if (isTracker == true)
            {
                TrackerHelper.UpdateTracker(AppStrings.Cases, webItem.Id, webItem.Subject, AppStrings.editview, false);
                isTracker = false;
            }
        }

        /// <summary>
        /// A reload value of "0" keeps the form exactly as it is. Without a message type, the
        /// navigation is a fresh open: mode and id are read and the case is reloaded. With a
        /// message type, it is a picker returning a value, so only that field is updated and the
        /// edits already made are kept.
        /// </summary>
        protected override void NavigatedTo(NavigationContext navigationContext)
        {
            if (navigationContext.Parameters[AppStrings.reload] == "0")
                return;

            string messageInfoType = navigationContext.Parameters[AppStrings.messageInfoType];

            if (String.IsNullOrWhiteSpace(messageInfoType))
            {
                formMode = navigationContext.Parameters[AppStrings.mode];
                CaseID = navigationContext.Parameters[AppStrings.id];

                LoadItem();
                return;
            }

            string message = navigationContext.Parameters[AppStrings.msg];
            GetMessage(messageInfoType, message);
        }
    }
}
