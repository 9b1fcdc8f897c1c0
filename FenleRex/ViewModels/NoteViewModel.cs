/*
 * Backs a form for adding, editing, viewing or deleting one note record, bound through properties
 * that raise change notifications. Navigation drives it. NavigatedTo reads a mode and id, then
 * LoadItem builds a fresh CrmDomainContext, lays out the form in SetupForm and copies the fetched
 * NoteItem into the bound properties. When a picker view navigates back with a messageInfoType,
 * GetMessage fills RelatedTo or Contact instead of reloading. On OK, the form is validated,
 * MapToEntity copies the properties onto webItem, and Submit inserts, updates or deletes it
 * according to formMode. formMode, webItem and DataContext are shared by all of these steps and
 * are reset on each load.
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
using Microsoft.Win32;

namespace FenleRex.ViewModels
{
    /// <summary>
    /// View model for a single note. Inherits validation, dirty tracking, parameter passing and
    /// view closing from ViewModelBase.
    /// </summary>
    public class NoteViewModel : ViewModelBase<NoteViewModel>
    {
        /// <summary>
        /// Holds the values "Add", "Edit", "View" or "Delete", taken from the navigation "mode"
        /// parameter. SetupForm, GetItem and Submit branch on it. While it is empty, Submit falls
        /// to its default case and stores nothing.
        /// </summary>
        private string formMode = string.Empty;
        /// <summary>
        /// Entity that was loaded or is being built. It stays null for a new note until MapToEntity
        /// creates it.
        /// </summary>
        private NoteItem webItem;
        /// <summary>
        /// Set when GetItem registers an edit-view tracker entry, so that OnViewClosing releases
        /// that entry exactly once.
        /// </summary>
        private bool isTracker;

        public NoteViewModel()
        {
            // Each command is wired to a private handler. The view binds to the public ICommand
            // properties.
            this.OKCommand = new DelegateCommand(ClickOK);
            this.CancelCommand = new DelegateCommand(ClickCancel);
            this.SelectRelatedToCommand = new DelegateCommand(ClickSelectRelatedTo);
            this.ClearRelatedToCommand = new DelegateCommand(ClickClearRelatedTo);
            this.SelectContactCommand = new DelegateCommand(ClickSelectContact);
            this.ClearContactCommand = new DelegateCommand(ClickClearContact);
            this.BrowseCommand = new DelegateCommand(ClickBrowse);
            this.RemoveCommand = new DelegateCommand(ClickRemove);

            // Starting layout matches the Add/Edit layout. SetupForm overrides it on every load.
            this.Caption = AppStrings.NoteCaption;
            this.MessageVisibility = Visibility.Collapsed;
            this.HistoryVisibility = Visibility.Collapsed;
            this.OKButtonVisibility = Visibility.Visible;
            this.CancelButtonContent = AppStrings.CancelButton;
            this.BrowseButtonVisibility = Visibility.Visible;
            this.RemoveButtonVisibility = Visibility.Collapsed;

            // This must run before anything assigns ParentType, because the ParentType setter
            // reads ParentTypes to supply a fallback value.
            PopulateCombos();
            AddAllAttributeValidators();
        }

        // properties
        internal CrmDomainContext DataContext { get; set; }
        public ICommand OKCommand { get; set; }
        public ICommand CancelCommand { get; set; }
        public ICommand SelectRelatedToCommand { get; set; }
        public ICommand ClearRelatedToCommand { get; set; }
        public ICommand SelectContactCommand { get; set; }
        public ICommand ClearContactCommand { get; set; }
        public ICommand BrowseCommand { get; set; }
        public ICommand RemoveCommand { get; set; }

        /// <summary>
        /// Id of the note to load, taken from the navigation "id" parameter. Blank means a new
        /// note.
        /// </summary>
        public string NoteID { get; set; }

        private string caption;
        public string Caption
        {
            get
            {
                return this.caption;
            }
            set
            {
                this.caption = value;
                OnPropertyChanged(() => this.Caption);
            }
        }

        private Visibility messageVisibility;
        public Visibility MessageVisibility
        {
            get
            {
                return this.messageVisibility;
            }
            set
            {
                this.messageVisibility = value;
                OnPropertyChanged(() => this.MessageVisibility);
            }
        }

        private bool gridVisibility1;
        /// <summary>
        /// Set to true only in the default (Add/Edit) layout. Delete and View set it to false.
        /// </summary>
        public bool GridVisibility1
        {
            get
            {
                return this.gridVisibility1;
            }
            set
            {
                this.gridVisibility1 = value;
                OnPropertyChanged(() => this.GridVisibility1);
            }
        }

        private bool gridVisibility2;
        /// <summary>
        /// Always set together with GridVisibility1 in SetupForm.
        /// </summary>
        public bool GridVisibility2
        {
            get 
            { 
                return this.gridVisibility2; 
            }
            set
            {
                this.gridVisibility2 = value;
                OnPropertyChanged(() => this.GridVisibility2);
            }
        }

        private Visibility historyVisibility;
        public Visibility HistoryVisibility
        {
            get
            {
                return this.historyVisibility;
            }
            set
            {
                this.historyVisibility = value;
                OnPropertyChanged(() => this.HistoryVisibility);
            }
        }

        private Visibility okButtonVisibility;
        public Visibility OKButtonVisibility
        {
            get
            {
                return this.okButtonVisibility;
            }
            set
            {
                this.okButtonVisibility = value;
                OnPropertyChanged(() => this.OKButtonVisibility);
            }
        }

        private string cancelButtonContent;
        public string CancelButtonContent
        {
            get
            {
                return this.cancelButtonContent;
            }
            set
            {
                this.cancelButtonContent = value;
                OnPropertyChanged(() => this.CancelButtonContent);
            }
        }

        private Visibility browseButtonVisibility;
        public Visibility BrowseButtonVisibility
        {
            get
            {
                return this.browseButtonVisibility;
            }
            set
            {
                this.browseButtonVisibility = value;
                OnPropertyChanged(() => this.BrowseButtonVisibility);
            }
        }

        private Visibility removeButtonVisibility;
        public Visibility RemoveButtonVisibility
        {
            get
            {
                return this.removeButtonVisibility;
            }
            set
            {
                this.removeButtonVisibility = value;
                OnPropertyChanged(() => this.RemoveButtonVisibility);
            }
        }

        private string subject;
        /// <summary>
        /// Required and limited to 255 characters. ValidateAll in ClickOK checks these attributes
        /// through the validators registered in the constructor.
        /// </summary>
        [Required]
        [Display(Name = "Subject", ResourceType = typeof(AppStrings))]
        [StringLength(255, ErrorMessageResourceName = "SubjectErrorMessage", ErrorMessageResourceType = typeof(AppStrings))]
        public string Subject
        {
            get
            {
                return this.subject;
            }
            set
            {
                this.subject = value;
                OnPropertyChanged(() => this.Subject);
            }
        }

        private IEnumerable<string> parentTypes;
        public IEnumerable<string> ParentTypes
        {
            get
            {
                return this.parentTypes;
            }
            set
            {
                this.parentTypes = value;
                OnPropertyChanged(() => this.ParentTypes);
            }
        }

        private string parentType;
        public string ParentType
        {
            get
            {
                return this.parentType;
            }
            // A null or blank value is replaced with the first parent type. For example, Clear()
            // assigns an empty string, and ParentType then becomes ParentTypes.FirstOrDefault()
            // rather than staying empty.
            set
            {
                this.parentType = value;
                if (string.IsNullOrWhiteSpace(this.parentType))
                    this.parentType = ParentTypes.FirstOrDefault();
                OnPropertyChanged(() => this.ParentType);
            }
        }

        private string relatedTo;
        /// <summary>
        /// Holds the parent's display name, not its id. MapToEntity compares it with
        /// webItem.ParentName to detect a change of parent.
        /// </summary>
        public string RelatedTo
        {
            get
            {
                return this.relatedTo;
            }
            set
            {
                this.relatedTo = value;
                OnPropertyChanged(() => this.RelatedTo);
            }
        }

        private string contact;
        public string Contact
        {
            get
            {
                return this.contact;
            }
            set
            {
                this.contact = value;
                OnPropertyChanged(() => this.Contact);
            }
        }

        private string attachment;
        /// <summary>
        /// Path chosen through ClickBrowse, or the stored attachment value copied in by GetItem.
        /// </summary>
        public string Attachment
        {
            get
            {
                return this.attachment;
            }
            set
            {
                this.attachment = value;
                OnPropertyChanged(() => this.Attachment);
            }
        }

        private string description;
        public string Description
        {
            get
            {
                return this.description;
            }
            set
            {
                this.description = value;
                OnPropertyChanged(() => this.Description);
            }
        }

        private string dateEntered;
        /// <summary>
        /// Display text built by AppHelper.GetFormatDate from the entry date and its creating user.
        /// </summary>
        public string DateEntered
        {
            get
            {
                return this.dateEntered;
            }
            set
            {
                this.dateEntered = value;
                OnPropertyChanged(() => this.DateEntered);
            }
        }

        private string dateModified;
        public string DateModified
        {
            get
            {
                return this.dateModified;
            }
            set
            {
                this.dateModified = value;
                OnPropertyChanged(() => this.DateModified);
            }
        }

        // commands
        private void Clear()
        {
            // Routes every reset through the setters so the view is notified. ParentType lands on
            // the first list entry, not on an empty string.
            Subject = string.Empty;
            ParentType = string.Empty;
            RelatedTo = string.Empty;
            Contact = string.Empty;
            Attachment = string.Empty;
            Description = string.Empty;
        }

        private void ClickCancel()
        {
            // Closing with false returns without saving anything.
            this.CloseView("NotesView", false);
        }

        private void ClickOK()
        {
            // Delete skips validation entirely and only submits the removal. The view closes only
            // if HasOpError is false after Submit.
            if (this.formMode == "Delete")
            {
                Submit();

                if (!HasOpError)
                    this.CloseView("NotesView", true);
            }
            else
            {
                // Runs the attribute validators, for example on Subject, before anything is saved.
                this.ValidateAll();

                if (!this.HasErrors)
                {
                    // A form that was not changed after loading closes without calling Update, so
                    // no request is sent.
                    if (this.IsDirty)
                        Update();

                    if(!HasOpError)
                        this.CloseView("NotesView", true);
                }
            }
        }

        private void ClickSelectRelatedTo()
        {
            // Contact parents use the shared contact picker. Target "1" tells GetMessage to put
            // the result into RelatedTo rather than into Contact.
            if (this.ParentType == "Contact")
            {
                ExecuteCommandEx("1");
                return;
            }

            // Account is the fallback, so a ParentType that matches no case opens the account
            // picker.
            string viewSource = "SelectAccountView";
            switch (this.ParentType)
            {
                case "Account":
                    viewSource = "SelectAccountView";
                    break;
                case "Bug Tracker":
                    viewSource = "SelectBugView";
                    break;
                case "Call":
                    viewSource = "SelectCallView";
                    break;
                case "Case":
                    viewSource = "SelectCaseView";
                    break;
                case "Lead":
                    viewSource = "SelectLeadView";
                    break;
                case "Meeting":
                    viewSource = "SelectMeetingView";
                    break;
                case "Opportunity":
                    viewSource = "SelectOpportunityView";
                    break;
                case "Task":
                    viewSource = "SelectTaskView";
                    break;
            }

            ExecuteCommand(viewSource);
        }

        private void ClickClearRelatedTo()
        {
            // Only the display name is cleared. MapToEntity later sees that the name differs and
            // blanks ParentId.
            this.RelatedTo = string.Empty;
        }

        private void ClickSelectContact()
        {
            // Target "2" makes GetMessage's contact branch fill the Contact field.
            ExecuteCommandEx("2");
        }

        private void ClickClearContact()
        {
            this.Contact = string.Empty;
        }

        private void ClickBrowse()
        {
            OpenFileDialog fileDilog = new OpenFileDialog();
            fileDilog.Filter = "All Files (*.*)|*.*";

            // Attachment changes only when the dialog returns true. Cancelling keeps the previous
            // path.
            if (fileDilog.ShowDialog() == true)
            {
                this.Attachment = fileDilog.FileName;
            }
        }

        private void ClickRemove()
        {
            // Needs both a context and a saved note id. For an unsaved note the command does
            // nothing.
            if (this.DataContext == null || string.IsNullOrWhiteSpace(this.NoteID))
                return;

            // The stored attachment is removed on the data context first. Afterwards the form
            // switches back to Browse.
            this.DataContext.RemoveNoteAttachment(this.NoteID);

            this.Attachment = string.Empty;
            this.BrowseButtonVisibility = Visibility.Visible;
            this.RemoveButtonVisibility = Visibility.Collapsed;

            // When a loaded entity exists, it is stamped with the current user and UTC time, and
            // its emptied Attachment is submitted using the current formMode.
            if (this.webItem != null)
            {
                this.webItem.ModifiedUserId = AppHelper.CurrentUser.UserId;
                this.webItem.DateModified = DateTime.UtcNow;

                this.webItem.Attachment = this.Attachment;

                Submit();
                // Later Update or Submit calls run against this new context, not the one used for
                // the submit above.
                this.DataContext = new CrmDomainContext();
            }
        }

        // methods
        private void SetupForm()
        {
            // The mode name is inserted into the caption format, for example "Edit".
            this.Caption = string.Format(AppStrings.NoteCaptionFormat, formMode);
            // Resets the error flag so that a failed earlier submit does not block closing after
            // this load.
            this.HasOpError = false;
            // Hidden by default. GetItem shows it only in Edit mode when the note already has an
            // attachment.
            this.RemoveButtonVisibility = Visibility.Collapsed;

            switch (this.formMode)
            {
                // Shows the confirmation message, hides both grids and the Browse button, and
                // keeps OK for confirming. The early return skips clearing webItem and the fields.
                case "Delete":
                    this.MessageVisibility = Visibility.Visible;
                    this.GridVisibility1 = this.GridVisibility2 = false;
                    this.HistoryVisibility = Visibility.Collapsed;
                    this.BrowseButtonVisibility = Visibility.Collapsed;
                    this.OKButtonVisibility = Visibility.Visible;
                    this.CancelButtonContent = AppStrings.CancelButton;
                    return;

                // Read-only layout. History is shown, OK is hidden, and Cancel gets the alternate
                // label. This case also returns before the fields are cleared.
                case "View":
                    this.MessageVisibility = Visibility.Collapsed;
                    this.GridVisibility1 = this.GridVisibility2 = false;
                    this.HistoryVisibility = Visibility.Visible;
                    this.BrowseButtonVisibility = Visibility.Collapsed;
                    this.OKButtonVisibility = Visibility.Collapsed;
                    this.CancelButtonContent = AppStrings.CancelButtonContent;
                    return;

                // Covers Add, Edit and any other mode. Both grids are editable.
                default:
                    this.MessageVisibility = Visibility.Collapsed;
                    this.GridVisibility1 = this.GridVisibility2 = true;
                    this.HistoryVisibility = Visibility.Collapsed;
                    this.BrowseButtonVisibility = Visibility.Visible;
                    this.OKButtonVisibility = Visibility.Visible;
                    this.CancelButtonContent = AppStrings.CancelButton;
                    break;
            }

            // Only the default layout reaches this point, so a new note starts with no entity and
            // empty fields. Edit refills both from the loaded item.
            this.webItem = null;
            Clear();
        }

        private void LoadItem()
        {
            // A new context on every load keeps pending changes from an earlier navigation out of
            // this one.
            this.DataContext = new CrmDomainContext();

            SetupForm();

            // A blank id leaves the form as SetupForm left it, which is the Add path.
            if (string.IsNullOrWhiteSpace(this.NoteID)) 
                return;

            var queryItem = this.DataContext.GetNoteItem(this.NoteID);
            if (queryItem == null) 
                return;

            // Only the first result is used. If there is none, webItem is null, and GetItem and
            // GetParentName then do nothing.
            this.webItem = queryItem.FirstOrDefault();

            GetItem();
            GetParentName();

            // Loading assigns every property through the setters. Resetting IsDirty keeps those
            // assignments from counting as user edits, so ClickOK saves only real changes.
            this.IsDirty = false;
        }

        private void GetItem()
        {
            if (this.webItem == null)
                return;

            this.Subject = this.webItem.Subject;
            // A null or blank stored type falls back to the first parent type through the setter.
            this.ParentType = this.webItem.ParentType;
            this.Contact = this.webItem.Contact;
            this.Attachment = this.webItem.Attachment;
            this.Description = this.webItem.Note;
            this.DateEntered = AppHelper.GetFormatDate(this.webItem.DateEntered, this.webItem.CreatedByUser);
            this.DateModified = AppHelper.GetFormatDate(this.webItem.DateModified, this.webItem.ModifiedByUser);

            // In Edit mode an existing attachment must be removed before another can be browsed.
            // This swaps Browse for Remove.
            if (!string.IsNullOrWhiteSpace(this.Attachment) && this.formMode == "Edit")
            {
                this.BrowseButtonVisibility = Visibility.Collapsed;
                this.RemoveButtonVisibility = Visibility.Visible;
            }

            // View and Edit register the note as open in the tracker with the flag true.
            // OnViewClosing later sends the same entry with false.
            if (this.formMode != "Delete")
            {
                // update tracker
                isTracker = true;
                TrackerHelper.UpdateTracker(AppStrings.Notes, this.webItem.Id, this.webItem.Subject, AppStrings.editview, true);
            }
        }

        private void GetParentName()
        {
            // Without a ParentId there is nothing to resolve, so RelatedTo keeps whatever value it
            // already has.
            if (this.DataContext == null || this.webItem == null || string.IsNullOrWhiteSpace(this.webItem.ParentId))
                return;

            var queryItem = this.DataContext.GetParentName(this.webItem.ParentType, this.webItem.ParentId);
            if (queryItem == null)
                return;

            var item = queryItem.FirstOrDefault();
            // The name is copied only when the lookup returns an item. Otherwise RelatedTo is left
            // unchanged.
            if (item != null)
                this.RelatedTo = item.ParentName;
        }

        private void PopulateCombos()
        {
            // The list comes from Globals. It must be set before any ParentType assignment.
            this.ParentTypes = Globals.NoteParentTypes;
        }

        private void Update()
        {
            // Without a context nothing is mapped, tracked or submitted.
            if (this.DataContext == null)
                return;

            string userId = AppHelper.CurrentUser.UserId;
            // One timestamp is used throughout, so a new note gets the same DateEntered and
            // DateModified.
            DateTime dtUTC = DateTime.UtcNow;

            // Mapping must come before SetTracker, because a new note's webItem and Id exist only
            // after MapToEntity runs.
            MapToEntity(userId, dtUTC);

            // set tracker
            TrackerHelper.SetTracker(this.DataContext, AppStrings.Notes, this.webItem.Id, this.webItem.Subject, AppStrings.save);

            this.Submit();
        }

        private void MapToEntity(string userId, DateTime dtUTC)
        {
            // Creates a new entity with a fresh GUID string id, its creator and its entry date.
            // Existing entities keep these values.
            if (this.webItem == null)
            {
                this.webItem = new NoteItem();
                this.webItem.Id = Guid.NewGuid().ToString();
                this.webItem.CreatedBy = userId;
                this.webItem.DateEntered = dtUTC;
            }
            this.webItem.ModifiedUserId = userId;
            this.webItem.DateModified = dtUTC;

            this.webItem.Subject = this.Subject;
            // A change in either the type or the name counts as a new parent. For example,
            // switching Account to Lead stores "Lead", an empty ParentId and the typed name,
            // instead of keeping the old account id.
            if (this.webItem.ParentName != this.RelatedTo || this.webItem.ParentType != this.ParentType)
            {
                this.webItem.ParentType = this.ParentType;
                this.webItem.ParentId = string.Empty;
                this.webItem.ParentName = this.RelatedTo;
            }
            this.webItem.Contact = this.Contact;
            this.webItem.Attachment = this.Attachment;
            this.webItem.Note = this.Description;
        }

        internal void Submit()
        {
            // Nothing to send without both a context and an entity.
            if (this.DataContext == null || this.webItem == null)
                return;

            switch (this.formMode)
            {
                case "Add":
                    this.DataContext.InsertNoteItem(this.webItem);
                    break;

                case "Edit":
                    this.DataContext.UpdateNoteItem(this.webItem);
                    break;

                case "Delete":
                    this.DataContext.DeleteNoteItem(this.webItem);
                    break;

                // Modes other than Add, Edit and Delete (for example View) return without calling
                // SubmitChanges, so HasOpError keeps its earlier value.
                default:
                    return;
            }

            this.DataContext.SubmitChanges(submitOp =>
            {
                // The submit callback records the outcome in HasOpError and reports any error
                // through Globals.SendErrorMessage.
                this.HasOpError = submitOp.HasError;

                if (this.HasOpError)
                    Globals.SendErrorMessage(submitOp.Error);
            });
        }

        private void ExecuteCommand(string viewSource)
        {
            this.ClearParameters();
            // The caller parameter tells the picker which view to return its selection to.
            this.AddParameter(AppStrings.caller, "NoteView");
            this.Redirect(viewSource);
        }

        private void ExecuteCommandEx(string target)
        {
            this.ClearParameters();
            this.AddParameter(AppStrings.caller, "NoteView");
            // The target travels to the picker and comes back in NavigatedTo, where GetMessage
            // uses it.
            this.AddParameter(AppStrings.target, target);
            this.Redirect("SelectContactView");
        }

        private void GetMessage(string messageInfoType, string message, string target)
        {
            // An empty selection, for example from a cancelled picker, changes nothing.
            if (string.IsNullOrWhiteSpace(message))
                return;

            // Each branch applies the selection only if ParentType still matches the picker's
            // type. A result for a type the user has since switched away from is dropped.
            if (messageInfoType == AppStrings.Account)
            {
                if (this.ParentType == "Account")
                    this.RelatedTo = message;
            }
            else if(messageInfoType == AppStrings.Bug)
            {
                if (this.ParentType == "Bug Tracker")
                    this.RelatedTo = message;
            }
            else if(messageInfoType == AppStrings.Call)
            {
                if (this.ParentType == "Call")
                    this.RelatedTo = message;
            }
            else if(messageInfoType == AppStrings.Case)
            {
                if (this.ParentType == "Case")
                    this.RelatedTo = message;
            }
            else if(messageInfoType == AppStrings.Contact)
            {
                // Target "1" with a Contact parent fills RelatedTo. Every other contact result
                // fills Contact, including a "1" result after ParentType was changed.
                if (target == "1" && this.ParentType == "Contact")
                {
                    this.RelatedTo = message;
                }
                else
                {
                    this.Contact = message;
                }
            }
            else if(messageInfoType == AppStrings.Lead)
            {
                if (this.ParentType == "Lead")
                    this.RelatedTo = message;
            }
            else if(messageInfoType == AppStrings.Meeting)
            {
                if (this.ParentType == "Meeting")
                    this.RelatedTo = message;
            }
            else if(messageInfoType == AppStrings.Opportunity)
            {
                if (this.ParentType == "Opportunity")
                    this.RelatedTo = message;
            }
            else if(messageInfoType == AppStrings.Task)
            {
                if (this.ParentType == "Task")
                    this.RelatedTo = message;
            }
        }

        // event
        protected override void OnViewClosing()
        {
            // Releases the tracker entry only if GetItem registered one, then clears the flag so
            // it is not released twice.
            if (this.isTracker)
            {
                TrackerHelper.UpdateTracker(AppStrings.Notes, this.webItem.Id, this.webItem.Subject, AppStrings.editview, false);
                this.isTracker = false;
            }
        }

        protected override void NavigatedTo(NavigationContext navigationContext)
        {
            // Reload "0" leaves the form exactly as it is.
            if (navigationContext.Parameters[AppStrings.reload] == "0")
                return;

            string messageInfoType = navigationContext.Parameters[AppStrings.messageInfoType];
            // No messageInfoType means a fresh open. The mode and id are read and the note is
            // reloaded, replacing any unsaved field values.
            if (string.IsNullOrWhiteSpace(messageInfoType))
            {
                this.formMode = navigationContext.Parameters["mode"];
                this.NoteID = navigationContext.Parameters["id"];
                LoadItem();
            }
            else
            {
                // A returning picker supplies its selection and the original target. Only the
                // matching field changes, and other edits are kept.
                string message = navigationContext.Parameters[AppStrings.msg];
                string target = navigationContext.Parameters[AppStrings.target];
                GetMessage(messageInfoType, message, target);
            }
        }

    }
}
