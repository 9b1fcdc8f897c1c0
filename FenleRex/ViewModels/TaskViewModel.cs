/*
 * Backs a task form that adds, edits, views or deletes one task record, driven by the navigation
 * parameters it receives. Navigation first sets the caller, mode and id, then LoadItem builds a
 * new domain context, lays out the form for the mode and, when an id is given, copies the server
 * entity into the bound properties. Picker buttons redirect to selector views, and their replies
 * come back through NavigatedTo into GetMessage, which fills Related To, Contact Name or Assigned
 * To. On OK, edits are validated, mapped back onto the same entity, and submitted as an insert,
 * update or delete according to the mode.
 */
namespace FenleRex.ViewModels
{
    using System;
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

    /// <summary>
    /// Holds the form's state in property-changed-raising properties; webItem is the single entity
    /// shared by loading, mapping and submitting.
    /// </summary>
    public class TaskViewModel : ViewModelBase<TaskViewModel>
    {
        #region Constructor

        /// <summary>
        /// Sets the commands, the default layout and the option lists before adding validators, so
        /// every combo has its list before any selection is assigned.
        /// </summary>
        public TaskViewModel()
        {
            // Starts with no mode, so Submit does nothing until NavigatedTo supplies a mode.
            this.formMode = string.Empty;

            this.OKCommand = new DelegateCommand(this.ClickOK);
            this.CancelCommand = new DelegateCommand(this.ClickCancel);

            this.SelectAssignedToCommand = new DelegateCommand(this.ClickSelectAssignedTo);
            this.ClearAssignedToCommand = new DelegateCommand(this.ClickClearAssignedTo);

            this.SelectRelatedToCommand = new DelegateCommand(this.ClickSelectRelatedTo);
            this.ClearRelatedToCommand = new DelegateCommand(this.ClickClearRelatedTo);

            this.SelectContactNameCommand = new DelegateCommand(this.ClickSelectContactName);
            this.ClearContactNameCommand = new DelegateCommand(this.ClickClearContactName);

            this.Caption = AppStrings.TaskCaption;

            this.MessageVisibility = Visibility.Collapsed;
            this.HistoryVisibility = Visibility.Collapsed;
            this.OKButtonVisibility = Visibility.Visible;
            this.CancelButtonContent = AppStrings.CancelButton;
            
            // PopulateCombos must run before any combo selection is set, because an empty
            // selection is replaced by the first item of its list and that lookup needs the list.
            this.PopulateCombos();
            // Attribute validators are registered first, then the two combo rules below are added
            // on top.
            this.AddAllAttributeValidators();
            
            // Status and Priority carry no attributes, so their validity is checked by these
            // explicit rules using Globals.IsComboInvalid.
            this.AddValidationFor(() => this.Status)
                .When(x => Globals.IsComboInvalid(x.Status))
                .Show(AppStrings.InvalidValue);

            this.AddValidationFor(() => this.Priority)
                .When(x => Globals.IsComboInvalid(x.Priority))
                .Show(AppStrings.InvalidValue);            
        }

        #endregion

        #region Properties

        /// <summary>
        /// Replaced with a new context on every LoadItem; Update, Submit and GetParentName do
        /// nothing while it is null.
        /// </summary>
        internal CrmDomainContext DataContext { get; set; }

        public ICommand OKCommand { get; set; }
        public ICommand CancelCommand { get; set; }

        public ICommand SelectAssignedToCommand { get; set; }
        public ICommand ClearAssignedToCommand { get; set; }

        public ICommand SelectRelatedToCommand { get; set; }
        public ICommand ClearRelatedToCommand { get; set; }

        public ICommand SelectContactNameCommand { get; set; }
        public ICommand ClearContactNameCommand { get; set; }

        /// <summary>
        /// Id of the task to load; when empty or whitespace, LoadItem stops after SetupForm and the
        /// form stays blank for a new task.
        /// </summary>
        public string TaskID { get; set; }

        public string Caption
        {
            get { return this.caption; }

            set
            {
                this.caption = value;
                this.OnPropertyChanged(() => this.Caption);
            }
        }

        public Visibility MessageVisibility
        {
            get { return this.messageVisibility; }

            set
            {
                this.messageVisibility = value;
                this.OnPropertyChanged(() => this.MessageVisibility);
            }
        }

        /// <summary>
        /// Both grid flags are switched together by SetupForm: false for Delete and View, true for
        /// every other mode.
        /// </summary>
        public bool GridVisibility1
        {
            get { return this.gridVisibility1; }

            set
            {
                this.gridVisibility1 = value;
                this.OnPropertyChanged(() => this.GridVisibility1);
            }
        }

        public bool GridVisibility2
        {
            get { return this.gridVisibility2; }

            set
            {
                this.gridVisibility2 = value;
                this.OnPropertyChanged(() => this.GridVisibility2);
            }
        }

        public Visibility HistoryVisibility
        {
            get { return this.historyVisibility; }

            set
            {
                this.historyVisibility = value;
                this.OnPropertyChanged(() => this.HistoryVisibility);
            }
        }

        public Visibility OKButtonVisibility
        {
            get { return this.okButtonVisibility; }

            set
            {
                this.okButtonVisibility = value;
                this.OnPropertyChanged(() => this.OKButtonVisibility);
            }
        }

        public string CancelButtonContent
        {
            get { return this.cancelButtonContent; }

            set
            {
                this.cancelButtonContent = value;
                this.OnPropertyChanged(() => this.CancelButtonContent);
            }
        }

        /// <summary>
        /// Required and limited to 50 characters; these attributes feed the validators registered
        /// in the constructor.
        /// </summary>
        [Display(Name = "Subject", ResourceType = typeof(AppStrings))]
        [StringLength(50, ErrorMessageResourceName = "SubjectErrorMessage50", ErrorMessageResourceType = typeof(AppStrings))]
        [Required]
        public string Subject
        {
            get { return this.subject; }

            set
            {
                this.subject = value;
                this.OnPropertyChanged(() => this.Subject);
            }
        }

        [Display(Name = "DueDate", ResourceType = typeof(AppStrings))]
        public string DueDate
        {
            get { return this.dueDate; }

            set
            {
                this.dueDate = value;
                this.OnPropertyChanged(() => this.DueDate);
            }
        }

        public IEnumerable<string> DueHours
        {
            get { return this.dueHours; }

            set
            {
                this.dueHours = value;
                this.OnPropertyChanged(() => this.DueHours);
            }
        }

        /// <summary>
        /// Empty input is never stored: it falls back to the first entry of DueHours, so the combo
        /// always shows a real choice.
        /// </summary>
        public string DueHour
        {
            get { return this.dueHour; }

            set
            {
                // The change check runs before the fallback, so setting "" when the value is
                // already the first entry still assigns and raises the change.
                if (this.dueHour != value)
                {
                    this.dueHour = value;

                    if (string.IsNullOrWhiteSpace(this.dueHour))
                    {
                        this.dueHour = this.DueHours.FirstOrDefault();
                    }

                    this.OnPropertyChanged(() => this.DueHour);
                }
            }
        }

        public IEnumerable<string> DueMinutes
        {
            get { return this.dueMinutes; }

            set
            {
                this.dueMinutes = value;
                this.OnPropertyChanged(() => this.DueMinutes);
            }
        }

        public string DueMinute
        {
            get { return this.dueMinute; }

            set
            {
                if (this.dueMinute != value)
                {
                    this.dueMinute = value;

                    if (string.IsNullOrWhiteSpace(this.dueMinute))
                    {
                        this.dueMinute = this.DueMinutes.FirstOrDefault();
                    }

                    this.OnPropertyChanged(() => this.DueMinute);
                }
            }
        }

        public IEnumerable<string> AMPMDesignatorsDue
        {
            get { return this.ampmDesignatorsDue; }

            set
            {
                this.ampmDesignatorsDue = value;
                this.OnPropertyChanged(() => this.AMPMDesignatorsDue);
            }
        }

        public string AMPMDesignatorDue
        {
            get { return this.ampmDesignatorDue; }

            set
            {
                if (this.ampmDesignatorDue != value)
                {
                    this.ampmDesignatorDue = value;

                    if (string.IsNullOrWhiteSpace(this.ampmDesignatorDue))
                    {
                        this.ampmDesignatorDue = this.AMPMDesignatorsDue.FirstOrDefault();
                    }

                    this.OnPropertyChanged(() => this.AMPMDesignatorDue);
                }
            }
        }

        /// <summary>
        /// Turning the flag on clears DueDate; turning it off leaves the date as it is.
        /// </summary>
        public bool DueDateFlag
        {
            get { return this.dueDateFlag; }

            set
            {
                this.dueDateFlag = value;

                if (this.dueDateFlag)
                {
                    this.DueDate = string.Empty;
                }

                this.OnPropertyChanged(() => this.DueDateFlag);
            }
        }

        [Display(Name = "StartDate", ResourceType = typeof(AppStrings))]
        public string StartDate
        {
            get { return this.startDate; }

            set
            {
                this.startDate = value;
                this.OnPropertyChanged(() => this.StartDate);
            }
        }

        public IEnumerable<string> StartHours
        {
            get { return this.startHours; }

            set
            {
                this.startHours = value;
                this.OnPropertyChanged(() => this.StartHours);
            }
        }

        public string StartHour
        {
            get { return this.startHour; }

            set
            {
                if (this.startHour != value)
                {
                    this.startHour = value;

                    if (string.IsNullOrWhiteSpace(this.startHour))
                    {
                        this.startHour = this.StartHours.FirstOrDefault();
                    }

                    this.OnPropertyChanged(() => this.StartHour);
                }
            }
        }

        public IEnumerable<string> StartMinutes
        {
            get { return this.startMinutes; }

            set
            {
                this.startMinutes = value;
                this.OnPropertyChanged(() => this.StartMinutes);
            }
        }

        public string StartMinute
        {
            get { return this.startMinute; }

            set
            {
                if (this.startMinute != value)
                {
                    this.startMinute = value;

                    if (string.IsNullOrWhiteSpace(this.startMinute))
                    {
                        this.startMinute = this.StartMinutes.FirstOrDefault();
                    }

                    this.OnPropertyChanged(() => this.StartMinute);
                }
            }
        }

        public IEnumerable<string> AMPMDesignatorsStart
        {
            get { return this.ampmDesignatorsStart; }

            set
            {
                this.ampmDesignatorsStart = value;
                this.OnPropertyChanged(() => this.AMPMDesignatorsStart);
            }
        }

        public string AMPMDesignatorStart
        {
            get { return this.ampmDesignatorStart; }

            set
            {
                if (this.ampmDesignatorStart != value)
                {
                    this.ampmDesignatorStart = value;

                    if (string.IsNullOrWhiteSpace(this.ampmDesignatorStart))
                    {
                        this.ampmDesignatorStart = this.AMPMDesignatorsStart.FirstOrDefault();
                    }

                    this.OnPropertyChanged(() => this.AMPMDesignatorStart);
                }
            }
        }

        public bool StartDateFlag
        {
            get { return this.startDateFlag; }

            set
            {
                this.startDateFlag = value;

                if (this.startDateFlag)
                {
                    this.StartDate = string.Empty;                    
                }

                this.OnPropertyChanged(() => this.StartDateFlag);
            }
        }

        public IEnumerable<string> Priorities
        {
            get { return this.priorities; }

            set
            {
                this.priorities = value;
                this.OnPropertyChanged(() => this.Priorities);
            }
        }

        /// <summary>
        /// Unlike the hour and minute setters there is no equality check, so every assignment
        /// raises a change, and empty input still becomes the first priority.
        /// </summary>
        public string Priority
        {
            get { return this.priority; }

            set
            {
                this.priority = value;

                if (string.IsNullOrWhiteSpace(this.priority))
                {
                    this.priority = this.Priorities.FirstOrDefault();
                }

                this.OnPropertyChanged(() => this.Priority);
            }
        }

        /// <summary>
        /// Limited to 25 characters; filled with the current user's name by Clear or by a reply
        /// from the user selector.
        /// </summary>
        [Display(Name = "AssignedTo", ResourceType = typeof(AppStrings))]
        [StringLength(25, ErrorMessageResourceName = "AssignedToErrorMessage", ErrorMessageResourceType = typeof(AppStrings))]
        public string AssignedTo
        {
            get { return this.assignedTo; }

            set
            {
                this.assignedTo = value;
                this.OnPropertyChanged(() => this.AssignedTo);
            }
        }

        public IEnumerable<string> Statuses
        {
            get { return this.statuses; }

            set
            {
                this.statuses = value;
                this.OnPropertyChanged(() => this.Statuses);
            }
        }

        public string Status
        {
            get { return this.status; }

            set
            {
                this.status = value;

                if (string.IsNullOrWhiteSpace(this.status))
                {
                    this.status = this.Statuses.FirstOrDefault();
                }

                this.OnPropertyChanged(() => this.Status);
            }
        }

        public IEnumerable<string> ParentTypes
        {
            get { return this.parentTypes; }

            set
            {
                this.parentTypes = value;
                this.OnPropertyChanged(() => this.ParentTypes);
            }
        }

        public string ParentType
        {
            get { return this.parentType; }

            set
            {
                this.parentType = value;

                if (string.IsNullOrWhiteSpace(this.parentType))
                {
                    this.parentType = this.ParentTypes.FirstOrDefault();
                }

                this.OnPropertyChanged(() => this.ParentType);
            }
        }

        /// <summary>
        /// Display text of the linked parent record; MapToEntity compares it with the entity's
        /// ParentName to decide whether the parent link changed.
        /// </summary>
        public string RelatedTo
        {
            get { return this.relatedTo; }

            set
            {
                this.relatedTo = value;
                this.OnPropertyChanged(() => this.RelatedTo);
            }
        }

        /// <summary>
        /// Limited to 201 characters; set by the contact selector when the reply's target is not
        /// the Related To pick.
        /// </summary>
        [StringLength(201, ErrorMessageResourceName = "ContactNameErrorMessage", ErrorMessageResourceType = typeof(AppStrings))]
        [Display(Name = "ContactName", ResourceType = typeof(AppStrings))]
        public string ContactName
        {
            get { return this.contactName; }

            set
            {
                this.contactName = value;
                this.OnPropertyChanged(() => this.ContactName);
            }
        }

        public string Description
        {
            get { return this.description; }

            set
            {
                this.description = value;
                this.OnPropertyChanged(() => this.Description);
            }
        }

        /// <summary>
        /// Formatted text that combines the entry date with the creating user, set only from a
        /// loaded entity.
        /// </summary>
        public string DateEntered
        {
            get { return this.dateEntered; }

            set
            {
                this.dateEntered = value;
                this.OnPropertyChanged(() => this.DateEntered);
            }
        }

        public string DateModified
        {
            get { return this.dateModified; }

            set
            {
                this.dateModified = value;
                this.OnPropertyChanged(() => this.DateModified);
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Resets the editable fields for a fresh form: text and date fields become empty, each
        /// combo falls back to its first option through its setter, both flags become false and
        /// AssignedTo defaults to the signed-in user.
        /// </summary>
        private void Clear()
        {
            this.Subject = string.Empty;
            this.DueDate = DateTime.Now.Date.ToString();
            this.DueHour = string.Empty;
            this.DueMinute = string.Empty;
            this.AMPMDesignatorDue = string.Empty;
            this.DueDateFlag = false;
            this.StartDate = this.DueDate;
            this.DueDate = string.Empty;
            this.StartDate = string.Empty;
            this.StartHour = string.Empty;
            this.StartMinute = string.Empty;
            this.AMPMDesignatorStart = string.Empty;
            this.StartDateFlag = false;
            this.Priority = string.Empty;
            // A new task is assigned to the signed-in user unless changed.
            this.AssignedTo = AppHelper.CurrentUser.UserName;
            this.Status = string.Empty;
            this.ParentType = string.Empty;
            this.RelatedTo = string.Empty;
            this.ContactName = string.Empty;
            this.Description = string.Empty;
        }

        /// <summary>
        /// Returns to the view that opened this form, passing false to CloseView.
        /// </summary>
        private void ClickCancel()
        {
            this.CloseView(this.caller, false);
        }

        /// <summary>
        /// In Delete mode OK submits at once, with no validation; in every other mode it validates,
        /// saves only when something changed, and redirects back to the caller.
        /// </summary>
        private void ClickOK()
        {
            // A successful delete closes to the task list view rather than to the caller.
            if (this.formMode == "Delete")
            {
                this.Submit();

                if (!this.HasOpError)
                {
                    this.CloseView("TasksView", true);
                }

                return;
            }

            // Validation runs before any save; with errors the user stays on the form and nothing
            // is submitted.
            this.ValidateAll();

            if (!this.HasErrors)
            {
                // An unchanged form skips Update, so pressing OK without edits still redirects
                // back without a server call.
                if (this.IsDirty)
                {
                    this.Update();
                }

                // The caller is told this form finished, through the TaskView message type and
                // Edit mode parameters.
                if (!this.HasOpError)
                {
                    this.ClearParameters();
                    this.AddParameter(AppStrings.messageInfoType, "TaskView");
                    this.AddParameter(AppStrings.mode, "Edit");
                    this.Redirect(this.caller);
                }
            }
        }

        /// <summary>
        /// Opens the user picker; its reply, with the user message type, lands in AssignedTo.
        /// </summary>
        private void ClickSelectAssignedTo()
        {
            this.ExecuteCommand("SelectUserView");
        }

        private void ClickClearAssignedTo()
        {
            this.AssignedTo = string.Empty;
        }

        /// <summary>
        /// Picks the selector view that matches the chosen parent type; unknown or empty types fall
        /// back to the account selector.
        /// </summary>
        private void ClickSelectRelatedTo()
        {
            // Contacts use the shared contact picker with target "1", which GetMessage reads as a
            // Related To pick rather than a Contact Name pick.
            if (this.ParentType == "Contact")
            {
                this.ExecuteCommandEx("1");
                return;
            }

            // Default kept when no case below matches, for example an unrecognised parent type.
            var viewName = "SelectAccountView";

            switch (this.ParentType)
            {
                case "Account":
                    viewName = "SelectAccountView";
                    break;
                case "Bug Tracker":
                    viewName = "SelectBugView";
                    break;
                case "Case":
                    viewName = "SelectCaseView";
                    break;
                case "Lead":
                    viewName = "SelectLeadView";
                    break;
                case "Opportunity":
                    viewName = "SelectOpportunityView";
                    break;
                case "Task":
                    viewName = "SelectTaskView";
                    break;
            }

            this.ExecuteCommand(viewName);
        }

        private void ClickClearRelatedTo()
        {
            this.RelatedTo = string.Empty;
        }

        /// <summary>
        /// Target "2" marks this contact pick as the Contact Name field; GetMessage sends any
        /// contact reply other than a "1" with a Contact parent type to ContactName.
        /// </summary>
        private void ClickSelectContactName()
        {
            this.ExecuteCommandEx("2");
        }

        private void ClickClearContactName()
        {
            this.ContactName = string.Empty;
        }

        /// <summary>
        /// Sets captions and visibilities for the mode; Delete and View keep the current values,
        /// while every other mode drops the loaded entity and clears the fields.
        /// </summary>
        private void SetupForm()
        {
            // The mode string is inserted into the caption format, for example "Edit".
            this.Caption = string.Format(AppStrings.TaskCaptionFormat, this.formMode);
            // Resets the operation error before any new submit, so a failure from an earlier visit
            // does not block OK.
            this.HasOpError = false;

            // Delete shows the confirmation message and OK with both grids hidden; View hides the
            // grids and OK, shows history, and uses a different Cancel caption.
            switch (this.formMode)
            {
                case "Delete":
                    this.MessageVisibility = Visibility.Visible;
                    this.GridVisibility1 = this.GridVisibility2 = false;
                    this.HistoryVisibility = Visibility.Collapsed;
                    this.OKButtonVisibility = Visibility.Visible;
                    this.CancelButtonContent = AppStrings.CancelButton;
                    return;
                case "View":
                    this.MessageVisibility = Visibility.Collapsed;
                    this.GridVisibility1 = this.GridVisibility2 = false;               
                    this.HistoryVisibility = Visibility.Visible;
                    this.OKButtonVisibility = Visibility.Collapsed;
                    this.CancelButtonContent = AppStrings.CancelButtonContent;
                    return;
            }

            // Add, Edit and any other mode reach here and show both editing grids.
            this.MessageVisibility = Visibility.Collapsed;
            this.GridVisibility1 = this.GridVisibility2 = true;
            this.HistoryVisibility = Visibility.Collapsed;
            this.OKButtonVisibility = Visibility.Visible;
            this.CancelButtonContent = AppStrings.CancelButton;

            // Dropping the entity makes MapToEntity create a new one on save unless LoadItem loads
            // one again.
            this.webItem = null;
            this.Clear();
        }

        /// <summary>
        /// Order matters: a new context and the mode layout come first, then the item is fetched,
        /// copied into the fields, its parent name resolved, and the dirty flag reset.
        /// </summary>
        private void LoadItem()
        {
            // A new context per load discards any pending changes from an earlier visit to this
            // view.
            this.DataContext = new CrmDomainContext();
            this.SetupForm(); 
            
            // No id means a new task, so the cleared form from SetupForm is left as is.
            if (string.IsNullOrWhiteSpace(this.TaskID))
            {
                return;
            }

            var query = this.DataContext.GetTaskItem(this.TaskID);

            if (query == null)
            {
                return;
            }

            // A query with no rows leaves webItem null; GetItem and GetParentName then return
            // without changing the form.
            this.webItem = query.FirstOrDefault();
            this.GetItem();           
            this.GetParentName();
            // Reset after loading so the property sets made by GetItem do not count as user edits
            // when ClickOK checks IsDirty.
            this.IsDirty = false;
        }

        /// <summary>
        /// Copies the entity into the bound properties and, outside Delete mode, marks the task as
        /// open for editing in the tracker.
        /// </summary>
        private void GetItem()
        {
            if (this.webItem == null)
            {
                return;
            }

            this.Subject = this.webItem.Subject;
            // A null flag on the entity counts as false, meaning a due date is expected.
            this.DueDateFlag = this.webItem.DueDateFlag.HasValue ? this.webItem.DueDateFlag.Value : false;

            DateTimeInfo dtInfo;

            // When the flag is set the date parts are not loaded; the flag's setter has already
            // cleared DueDate.
            if (!this.DueDateFlag)
            {
                dtInfo = DateTimeHelper.ConvertToDateTimeInfo(this.webItem.DueDateTime);
                this.DueDate = dtInfo.Date;
                this.DueHour = dtInfo.Hour;
                this.DueMinute = dtInfo.Minute;
                this.AMPMDesignatorDue = dtInfo.AMPMDesignator;
            }

            this.StartDateFlag = this.webItem.StartDateFlag.HasValue ? this.webItem.StartDateFlag.Value : false;

            if (!this.StartDateFlag)
            {
                dtInfo = DateTimeHelper.ConvertToDateTimeInfo(this.webItem.StartDateTime);
                this.StartDate = dtInfo.Date;
                this.StartHour = dtInfo.Hour;
                this.StartMinute = dtInfo.Minute;
                this.AMPMDesignatorStart = dtInfo.AMPMDesignator;
            }

            this.Priority = this.webItem.Priority;
            this.AssignedTo = this.webItem.AssignedTo;
            this.Status = this.webItem.Status;
            this.ParentType = this.webItem.ParentType;
            this.ContactName = this.webItem.ContactName;
            this.Description = this.webItem.Description;
            this.DateEntered = AppHelper.GetFormatDate(this.webItem.DateEntered, this.webItem.CreatedByUser);
            this.DateModified = AppHelper.GetFormatDate(this.webItem.DateModified, this.webItem.ModifiedByUser);

            // isTracker records that an open mark was sent, so OnViewClosing sends the matching
            // close with the same id and subject.
            if (this.formMode != "Delete")
            {
                this.isTracker = true;
                TrackerHelper.UpdateTracker(AppStrings.Tasks, this.webItem.Id, this.webItem.Subject, AppStrings.editview, true);
            }
        }

        /// <summary>
        /// Resolves the display name of the linked parent from its type and id; a task with no
        /// parent id keeps RelatedTo as it is.
        /// </summary>
        private void GetParentName()
        {
            if (this.DataContext == null || this.webItem == null || string.IsNullOrWhiteSpace(this.webItem.ParentId))
            {
                return;
            }

            var query = this.DataContext.GetParentName(this.webItem.ParentType, this.webItem.ParentId);

            if (query == null)
            {
                return;
            }

            var item = query.FirstOrDefault();

            if (item != null)
            {
                this.RelatedTo = item.ParentName;
            }
        }

        /// <summary>
        /// Assigns the option lists first and then the selections, so each empty selection can fall
        /// back to the first item of its list.
        /// </summary>
        private void PopulateCombos()
        {
            this.DueHours = Globals.Hours;
            this.DueMinutes = Globals.DurationIntervals;
            this.AMPMDesignatorsDue = Globals.AMPMDesignators;
            this.StartHours = Globals.Hours;
            this.StartMinutes = Globals.DurationIntervals;
            this.AMPMDesignatorsStart = Globals.AMPMDesignators;
            this.Priorities = Globals.TaskPriorities;
            this.Statuses = Globals.CallStatuses;
            this.ParentTypes = Globals.ParentTypes;
            // Every combo is set to empty, which each setter turns into the first option of its
            // list.
            this.DueHour = this.DueMinute = this.AMPMDesignatorDue = this.StartHour = this.StartMinute = this.AMPMDesignatorStart = this.Priority = this.Status = this.ParentType = string.Empty;
        }

        /// <summary>
        /// Saves the form: maps the fields onto the entity with one user id and one UTC time,
        /// records a save in the tracker, then submits by mode.
        /// </summary>
        private void Update()
        {
            if (this.DataContext == null)
            {
                return;
            }

            var userId = AppHelper.CurrentUser.UserId;
            // One timestamp is used for both DateModified and, on a new entity, DateEntered, so a
            // new task gets equal entry and change times.
            var dtUTC = DateTime.UtcNow;
            this.MapToEntity(userId, dtUTC);
            // Runs after MapToEntity so a new entity already has its generated id when the save is
            // recorded.
            TrackerHelper.SetTracker(this.DataContext, AppStrings.Tasks, this.webItem.Id, this.webItem.Subject, AppStrings.save, null);
            this.Submit();
        }

        /// <summary>
        /// Writes the form back onto webItem, creating it when absent; date parts are joined and
        /// turned into UTC, and a set flag stores a null date instead.
        /// </summary>
        private void MapToEntity(string userId, DateTime dtUTC)
        {
            // A new entity gets a fresh GUID string id and creation data; an existing one keeps
            // its id and creation fields.
            if (this.webItem == null)
            {
                this.webItem = new TaskItem();
                this.webItem.Id = Guid.NewGuid().ToString();
                this.webItem.CreatedBy = userId;
                this.webItem.DateEntered = dtUTC;
            }

            this.webItem.ModifiedUserId = userId;
            this.webItem.DateModified = dtUTC;
            this.webItem.Subject = this.Subject;

            // One DateTimeInfo serves both dates; the start branch overwrites all four parts, so
            // no due values carry over.
            var dtInfo = new DateTimeInfo();

            if (this.DueDateFlag)
            {
                this.webItem.DueDateTime = null;
            }
            else
            {
                dtInfo.Date = this.DueDate;
                dtInfo.Hour = this.DueHour;
                dtInfo.Minute = this.DueMinute;
                dtInfo.AMPMDesignator = this.AMPMDesignatorDue;
                this.webItem.DueDateTime = DateTimeHelper.ConvertToUtcDateTime(dtInfo);
            }

            // The flag is stored in both branches, so a null date with a true flag marks "no
            // date".
            this.webItem.DueDateFlag = this.DueDateFlag;

            if (this.StartDateFlag)
            {
                this.webItem.StartDateTime = null;
            }
            else
            {
                dtInfo.Date = this.StartDate;
                dtInfo.Hour = this.StartHour;
                dtInfo.Minute = this.StartMinute;
                dtInfo.AMPMDesignator = this.AMPMDesignatorStart;
                this.webItem.StartDateTime = DateTimeHelper.ConvertToUtcDateTime(dtInfo);
            }

            this.webItem.StartDateFlag = this.StartDateFlag;
            this.webItem.Priority = this.Priority;
            this.webItem.AssignedTo = this.AssignedTo;
            this.webItem.Status = this.Status;

            // Any change to the parent text or type clears ParentId and keeps only the typed name;
            // for example switching Account to Case with the same name still drops the old id.
            if (this.webItem.ParentName != this.RelatedTo || this.webItem.ParentType != this.ParentType)
            {
                this.webItem.ParentType = this.ParentType;
                this.webItem.ParentId = string.Empty;
                this.webItem.ParentName = this.RelatedTo;
            }

            this.webItem.ContactName = this.ContactName;
            this.webItem.Description = this.Description;
        }

        /// <summary>
        /// Queues an insert, update or delete for the current mode and submits it; a missing
        /// context or entity, or any other mode such as View, sends nothing.
        /// </summary>
        internal void Submit()
        {
            if (this.DataContext == null || this.webItem == null)
            {
                return;
            }

            // Add inserts the entity created in MapToEntity; Edit updates the loaded one.
            if (this.formMode == "Add")
            {
                this.DataContext.InsertTaskItem(this.webItem);
            }
            else if (this.formMode == "Edit")
            {
                this.DataContext.UpdateTaskItem(this.webItem);
            }
            else if (this.formMode == "Delete")
            {
                this.DataContext.DeleteTaskItem(this.webItem);
            }
            else
            {
                // View and any unrecognised mode return here without calling SubmitChanges.
                return;
            }

            // The outcome arrives in this callback, which records the error flag and reports the
            // error through Globals.SendErrorMessage.
            this.DataContext.SubmitChanges(submitOp =>
            {
                this.HasOpError = submitOp.HasError;

                if (this.HasOpError)
                {
                    Globals.SendErrorMessage(submitOp.Error);
                }
            });
        }

        /// <summary>
        /// Clears the navigation parameters, names this view as the caller, then redirects to the
        /// given selector view.
        /// </summary>
        private void ExecuteCommand(string viewSource)
        {
            this.ClearParameters();
            this.AddParameter(AppStrings.caller, "TaskView");
            this.Redirect(viewSource);
        }

        /// <summary>
        /// Like ExecuteCommand, but always opens the contact picker and passes the target that
        /// GetMessage uses to choose the field to fill.
        /// </summary>
        private void ExecuteCommandEx(string target)
        {
            this.ClearParameters();
            this.AddParameter(AppStrings.caller, "TaskView");
            this.AddParameter(AppStrings.target, target);
            this.Redirect("SelectContactView");
        }

        /// <summary>
        /// Applies a selector's reply by message type; a reply for a parent kind fills RelatedTo
        /// only if ParentType still matches that kind, so a pick made before changing the type is
        /// dropped.
        /// </summary>
        private void GetMessage(string messageInfoType, string message, string target)
        {
            // An empty or whitespace reply changes nothing, for example when a picker is closed
            // without a choice.
            if (string.IsNullOrWhiteSpace(message))
            {
                return;
            }

            if (messageInfoType == AppStrings.Account)
            {
                if (this.ParentType == "Account")
                {
                    this.RelatedTo = message;
                }
            }
            else if (messageInfoType == AppStrings.Bug)
            {
                if (this.ParentType == "Bug Tracker")
                {
                    this.RelatedTo = message;
                }
            }
            else if (messageInfoType == AppStrings.Case)
            {
                if (this.ParentType == "Case")
                {
                    this.RelatedTo = message;
                }
            }
            else if (messageInfoType == AppStrings.Contact)
            {
                // Only a "1" target with a Contact parent type fills RelatedTo; every other
                // contact reply, including target "2", goes to ContactName.
                if (target == "1" && this.ParentType == "Contact")
                {
                    this.RelatedTo = message;
                }
                else
                {
                    this.ContactName = message;
                }
            }
            else if (messageInfoType == AppStrings.Lead)
            {
                if (this.ParentType == "Lead")
                {
                    this.RelatedTo = message;
                }
            }
            else if (messageInfoType == AppStrings.Opportunity)
            {
                if (this.ParentType == "Opportunity")
                {
                    this.RelatedTo = message;
                }
            }
            else if (messageInfoType == AppStrings.Task)
            {
                if (this.ParentType == "Task")
                {
                    this.RelatedTo = message;
                }
            }
            else if (messageInfoType == AppStrings.User)
            {
                // A user reply always sets AssignedTo, regardless of the parent type.
                this.AssignedTo = message;
            }
        }

        /// <summary>
        /// Sends the matching close mark to the tracker and clears the flag, so the close is sent
        /// at most once per open mark from GetItem.
        /// </summary>
        protected override void OnViewClosing()
        {
            if (this.isTracker)
            {
                TrackerHelper.UpdateTracker(AppStrings.Tasks, this.webItem.Id, this.webItem.Subject, AppStrings.editview, false);
                this.isTracker = false;
            }
        }

        /// <summary>
        /// Tells a first visit from a returning selector reply: with no message type the form loads
        /// from caller, mode and id; otherwise the reply is applied to the form without reloading.
        /// </summary>
        protected override void NavigatedTo(NavigationContext navigationContext)
        {
            // A reload value of "0" leaves the form exactly as it is.
            if (navigationContext.Parameters[AppStrings.reload] == "0")
            {
                return;
            }

            var messageInfoType = navigationContext.Parameters[AppStrings.messageInfoType];

            // Only a first visit reads caller, mode and id, so a selector reply keeps the current
            // mode and the edits made so far.
            if (string.IsNullOrWhiteSpace(messageInfoType))
            {
                this.caller = navigationContext.Parameters[AppStrings.caller];
                this.formMode = navigationContext.Parameters["mode"];
                this.TaskID = navigationContext.Parameters["id"];
                this.LoadItem();
            }
            else
            {
                // msg is the chosen record's display text, and target tells contact replies which
                // field they belong to.
                var message = navigationContext.Parameters[AppStrings.msg];
                var target = navigationContext.Parameters[AppStrings.target];
                this.GetMessage(messageInfoType, message, target);
            }
        }

        #endregion

        #region Fields

        /// <summary>
        /// Holds the mode from navigation; the code checks for "Add", "Edit", "Delete" and "View".
        /// </summary>
        private string formMode;
        /// <summary>
        /// The entity being edited; set by LoadItem, nulled by SetupForm in editing modes, created
        /// by MapToEntity when absent.
        /// </summary>
        private TaskItem webItem;
        /// <summary>
        /// True after GetItem sends an open mark to the tracker, until OnViewClosing sends the
        /// close.
        /// </summary>
        private bool isTracker;
        /// <summary>
        /// View name received from navigation; ClickCancel closes to it and ClickOK redirects to it
        /// after a save.
        /// </summary>
        private string caller;
        private string caption;
        private Visibility messageVisibility;
        private bool gridVisibility1;
        private bool gridVisibility2;
        private Visibility historyVisibility;
        private Visibility okButtonVisibility;
        private string cancelButtonContent;
        private string subject;
        private string dueDate;
        private IEnumerable<string> dueHours;
        private string dueHour;
        private IEnumerable<string> dueMinutes;
        private string dueMinute;
        private IEnumerable<string> ampmDesignatorsDue;
        private string ampmDesignatorDue;
        private bool dueDateFlag;
        private string startDate;
        private IEnumerable<string> startHours;
        private string startHour;
        private IEnumerable<string> startMinutes;
        private string startMinute;
        private IEnumerable<string> ampmDesignatorsStart;
        private string ampmDesignatorStart;
        private bool startDateFlag;
        private IEnumerable<string> priorities;
        private string priority;
        private string assignedTo;
        private IEnumerable<string> statuses;
        private string status;
        private IEnumerable<string> parentTypes;
        private string parentType;
        private string relatedTo;
        private string contactName;
        private string description;
        private string dateEntered;
        private string dateModified;

        #endregion
    }
}
