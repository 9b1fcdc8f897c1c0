/*
 * Drives one bug form that adds, edits, deletes or views a single bug record, exposing each field
 * as a change-notifying property for the view to bind. Navigation enters through NavigatedTo,
 * which either loads the form from its mode and id (LoadItem, then PopulateCombo, SetupForm and
 * GetItem) or takes a value sent back from another view, such as the chosen user for AssignedTo.
 * On OK, Delete mode submits at once, while the other modes validate and, when the form is dirty,
 * run Update. Update writes audit rows, copies the fields onto webItem and submits through the
 * data context. formMode, webItem and DataContext are the shared state: each load replaces the
 * context, and Submit does nothing until both a context and an entity exist. Each pick-list setter
 * turns a blank value into its list's first entry, so every list must be assigned before its
 * selection.
 */
using System;
using System.Windows.Input;
using System.Windows;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Regions;
using FenleRex.Web.Models;
using FenleRex.Context;
using FenleRex.Helpers;
using FenleRex.Base;
using System.Linq.Expressions;
using System.Collections.Generic;
using FenleRex.Properties;
using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace FenleRex.ViewModels
{
    public class BugViewModel : ViewModelBase<BugViewModel>
    {
        #region Private Properties

        /// <summary>
        /// The bug entity being loaded or saved; null until GetItem loads one or MapToEntity
        /// creates a new one, and set back to null by SetupForm in editable modes.
        /// </summary>
        private BugItem webItem = null;
        /// <summary>
        /// Set when GetItem registers a loaded bug with the tracker, so OnViewClosing knows to make
        /// the matching call once.
        /// </summary>
        private bool isTracker = false;

        private string caption;
        private Visibility messageVisibility;
        /// <summary>
        /// The three grid flags are set together by SetupForm: all true in Add, Edit and any other
        /// editable mode, all false in Delete and View.
        /// </summary>
        private Boolean gridVisibility1;
        private Boolean gridVisibility2;
        private Boolean gridVisibility3;
        private Visibility historyVisibility;
        private Visibility okButtonVisibility;
        private string cancelButtonContent;
        /// <summary>
        /// Mode text from the navigation parameters; "Add", "Edit" and "Delete" choose what Submit
        /// sends, "Delete" and "View" also change the layout, and any other value is laid out as an
        /// edit form that Submit never sends.
        /// </summary>
        private string formMode = string.Empty;

        private string bugNumber;
        /// <summary>
        /// Each list of choices is paired with a selected value whose setter falls back to the
        /// list's first entry.
        /// </summary>
        private IEnumerable<string> priorities;
        private string priority;
        private IEnumerable<string> bugTypes;
        private string bugType;
        private IEnumerable<string> bugSources;
        private string bugSource;
        private IEnumerable<string> bugCategories;
        private string bugCategory;
        private string subject;
        private string assignedTo;
        private IEnumerable<string> statuses;
        private string status;
        private IEnumerable<string> resolutions;
        private string resolution;
        /// <summary>
        /// Release choices keyed by release id; PopulateCombo always puts an entry with an empty
        /// key first.
        /// </summary>
        private IEnumerable<KeyValueInfo> releases;
        private string foundInRelease;
        private string fixedInRelease;
        private string description;
        private string workLog;
        /// <summary>
        /// Display text built by AppHelper.GetFormatDate from a timestamp and a user, not a raw
        /// date.
        /// </summary>
        private string dateEntered;
        private string dateModified;
        #endregion

        #region Constructor

        public BugViewModel()
        {
            OKCommand = new DelegateCommand(this.ClickOK);
            CancelCommand = new DelegateCommand(this.ClickCancel);
            SelectAssignedToCommand = new DelegateCommand(this.ClickSelectAssignedTo);
            ClearAssignedToCommand = new DelegateCommand(this.ClickClearAssignedTo);

            // Starting caption only; SetupForm replaces it with the mode-formatted caption on each
            // load.
            Caption = AppStrings.BugCaption;
            MessageVisibility = Visibility.Collapsed;
            HistoryVisibility = Visibility.Collapsed;

            OKButtonVisibility = Visibility.Visible;
            CancelButtonContent = AppStrings.CancelButton;

            // The lists must be assigned before any selection: a selection setter run first would
            // call FirstOrDefault on a null list and throw ArgumentNullException.
            PopulateCombos();

            AddAllAttributeValidators();
        }

        #endregion

        #region public Properties        
        /// <summary>
        /// A new context is created on every LoadItem; Update and Submit return without doing
        /// anything while it is null.
        /// </summary>
        internal CrmDomainContext DataContext { get; set; }
        public ICommand OKCommand { get; set; }
        public ICommand CancelCommand { get; set; }
        public ICommand SelectAssignedToCommand { get; set; }
        public ICommand ClearAssignedToCommand { get; set; }

        /// <summary>
        /// Id of the bug to load, read from navigation; when blank, LoadItem keeps the cleared
        /// form, as for a new bug.
        /// </summary>
        public string BugID { get; set; }

        public string Caption
        {
            get { return caption; }
            set
            {
                caption = value;
                OnPropertyChanged(() => Caption );
            }
        }

        public Visibility MessageVisibility
        {
            get { return messageVisibility; }
            set
            {
                messageVisibility = value;
                OnPropertyChanged(() => MessageVisibility);
            }
        }

        public Boolean GridVisibility1
        {
            get { return gridVisibility1; }
            set
            {
                gridVisibility1 = value;
                OnPropertyChanged(() => GridVisibility1);
            }
        }

        public Boolean GridVisibility2
        {
            get { return gridVisibility2; }
            set
            {
                gridVisibility2 = value;
                OnPropertyChanged(() => GridVisibility2);
            }
        }

        public Boolean GridVisibility3
        {
            get { return gridVisibility3; }
            set
            {
                gridVisibility3 = value;
                OnPropertyChanged(() => GridVisibility3);
            }
        }

        public Visibility HistoryVisibility
        {
            get { return historyVisibility; }
            set
            {
                historyVisibility = value;
                OnPropertyChanged(() => HistoryVisibility);
            }
        }

        public Visibility OKButtonVisibility
        {
            get { return okButtonVisibility; }
            set
            {
                okButtonVisibility = value;
                OnPropertyChanged(() => OKButtonVisibility);
            }
        }

        public string CancelButtonContent
        {
            get { return cancelButtonContent; }
            set
            {
                cancelButtonContent = value;
                OnPropertyChanged(() => CancelButtonContent);
            }
        }

        public string BugNumber
        {
            get { return bugNumber; }
            set
            {
                bugNumber = value;
                OnPropertyChanged(() => BugNumber );
            }
        }

        public IEnumerable<string> Priorities
        {
            get { return priorities; }
            set
            {
                priorities = value;
                OnPropertyChanged(() => Priorities);
            }
        }

        public string Priority
        {
            get { return priority; }
            set
            {
                priority = value;
                // A null, empty or whitespace value becomes the first priority, so Clear setting
                // "" leaves the first list entry selected rather than a blank.
                if (string.IsNullOrWhiteSpace(priority))
                    priority = Priorities.FirstOrDefault();
                OnPropertyChanged(() => Priority);
            }
        }

        public IEnumerable<string> BugTypes
        {
            get { return bugTypes; }
            set
            {
                bugTypes = value;
                OnPropertyChanged(() => BugTypes );
            }
        }

        [Display(Name = "Type", ResourceType = typeof(AppStrings))]
        public string BugType
        {
            get { return bugType; }
            set
            {
                bugType = value;
                // Same fallback as Priority: a blank value selects the first bug type.
                if (string.IsNullOrWhiteSpace(bugType))
                    bugType = BugTypes.FirstOrDefault();
                OnPropertyChanged(() => BugType );
            }
        }

        public IEnumerable<string> BugSources
        {
            get { return bugSources; }
            set
            {
                bugSources = value;
                OnPropertyChanged(() => BugSources);
            }
        }

        public string BugSource
        {
            get { return bugSource; }
            set
            {
                bugSource = value;
                // Same fallback: a blank value selects the first bug source.
                if (string.IsNullOrWhiteSpace(bugSource))
                    bugSource = BugSources.FirstOrDefault();
                OnPropertyChanged(() => BugSource);
            }
        }

        public IEnumerable<string> BugCategories
        {
            get { return bugCategories; }
            set
            {
                bugCategories = value;
                OnPropertyChanged(() => BugCategories);
            }
        }

        public string BugCategory
        {
            get { return bugCategory; }
            set
            {
                bugCategory = value;
                // Same fallback: a blank value selects the first category.
                if (string.IsNullOrWhiteSpace(bugCategory))
                    bugCategory = BugCategories.FirstOrDefault();
                OnPropertyChanged(() => BugCategory);
            }
        }
        
        /// <summary>
        /// Required and at most 255 characters, with messages from AppStrings; ClickOK checks these
        /// through ValidateAll before Update can run.
        /// </summary>
        [Required]
        [StringLength(255, ErrorMessageResourceName = "SubjectErrorMessage", ErrorMessageResourceType = typeof(AppStrings))]
        [Display(Name = "Subject", ResourceType = typeof(AppStrings))]
        public string Subject
        {
            get { return subject; }
            set
            {
                subject = value;
                OnPropertyChanged(() => Subject );
            }
        }

        /// <summary>
        /// At most 25 characters; with no list behind it, an empty value stays empty, unlike the
        /// pick-list fields.
        /// </summary>
        [StringLength(25, ErrorMessageResourceName = "AssignedToErrorMessage", ErrorMessageResourceType = typeof(AppStrings))]
        [Display(Name = "AssignedTo", ResourceType = typeof(AppStrings))]
        public string AssignedTo
        {
            get { return assignedTo; }
            set
            {
                assignedTo = value;
                OnPropertyChanged(() => AssignedTo );
            }
        }

        public IEnumerable<string> Statuses
        {
            get { return statuses; }
            set
            {
                statuses = value;
                OnPropertyChanged(() => Statuses);
            }
        }

        public string Status
        {
            get { return status; }
            set
            {
                status = value;
                // Same fallback: a blank value selects the first status.
                if (string.IsNullOrWhiteSpace(status))
                    status = Statuses.FirstOrDefault();
                OnPropertyChanged(() => Status);
            }
        }

        public IEnumerable<string> Resolutions
        {
            get { return resolutions; }
            set
            {
                resolutions = value;
                OnPropertyChanged(() => Resolutions);
            }
        }

        public string Resolution
        {
            get { return resolution; }
            set
            {
                resolution = value;
                // Same fallback: a blank value selects the first resolution, which CheckAudit and
                // MapToEntity compare with "---None---".
                if (string.IsNullOrWhiteSpace(resolution))
                    resolution = Resolutions.FirstOrDefault();
                OnPropertyChanged(() => Resolution );
            }
        }

        public IEnumerable<KeyValueInfo> Releases
        {
            get { return releases; }
            set
            {
                releases = value;
                OnPropertyChanged(() => Releases);
            }
        }

        public string FoundInRelease
        {
            get { return foundInRelease; }
            set
            {
                foundInRelease = value;
                // A blank value falls back to the first release key, which PopulateCombo makes the
                // empty placeholder key, so a blank stays blank; set before Releases is assigned,
                // this would throw.
                if (string.IsNullOrWhiteSpace(foundInRelease))
                    foundInRelease = Releases.FirstOrDefault().Key;
                OnPropertyChanged(() => FoundInRelease);
            }
        }

        public string FixedInRelease
        {
            get { return fixedInRelease; }
            set
            {
                fixedInRelease = value;
                // Same fallback as FoundInRelease; MapToEntity later stores the blank key as null.
                if (string.IsNullOrWhiteSpace(fixedInRelease))
                    fixedInRelease = Releases.FirstOrDefault().Key;
                OnPropertyChanged(() => FixedInRelease);
            }
        }

        public string Description
        {
            get { return description; }
            set
            {
                description = value;
                OnPropertyChanged(() => Description );
            }
        }
        
        public string WorkLog
        {
            get { return workLog; }
            set
            {
                workLog = value;
                OnPropertyChanged(() => WorkLog );
            }
        }

        public string DateEntered
        {
            get { return  dateEntered; }
            set
            {
                dateEntered = value;
                OnPropertyChanged(() => DateEntered );
            }
        }
        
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

        #region Private Methods
        /// <summary>
        /// The pick-list assignments here pass through the fallback and so select each list's first
        /// entry; the release fields and the two date texts are left as they are.
        /// </summary>
        private void Clear()
        {
            BugNumber = string.Empty;
            Priority = string.Empty;
            BugType = string.Empty;
            BugSource = string.Empty;
            BugCategory = string.Empty;
            Subject = string.Empty;
            AssignedTo = string.Empty;
            Status = string.Empty;
            Resolution = string.Empty;
            Description = string.Empty;
            WorkLog = string.Empty;
        }

        #region Button Commands

        //Description: This command will close the dialog form 
        private void ClickCancel()
        {
            // Passes false to CloseView, while ClickOK passes true after a delete or save that
            // reported no error.
            CloseView("BugsView", false);
        }

        //Description: This command will submit/update the entity data and close the form when the operation succeeds
        private void ClickOK()
        {
            // Delete mode submits without validation or the dirty check and closes only when the
            // delete reported no error.
            if (formMode == "Delete")
            {
                Submit();
                if (!HasOpError)
                {
                    CloseView("BugsView", true);
                }
            }
            else
            {
                ValidateAll();
                if (!HasErrors)
                {
                    // An unchanged form skips Update, so OK then closes without writing anything.
                    if (IsDirty)
                        Update();

                    // SubmitChanges runs its callback before it returns, so HasOpError holds this
                    // save's result; SetupForm resets it to false on each load.
                    if (!HasOpError)
                    {
                        CloseView("BugsView", true);
                    }
                }
            }
        }

        private void ClickSelectAssignedTo()
        {
            // Opens the user picker with this view named as caller; a reply that carries a message
            // type comes back through NavigatedTo to GetMessage.
            ExecuteCommand("SelectUserView");
        }

        private void ClickClearAssignedTo()
        {
            // AssignedTo has no fallback, so this leaves it truly empty and MapToEntity stores the
            // empty string.
            AssignedTo = string.Empty;
        }

        #endregion

        #region Form And Grid Methods

        /// <summary>
        /// Lays out the form for formMode and, in editable modes only, forgets the previous entity
        /// and blanks the fields so values from an earlier load do not carry over.
        /// </summary>
        private void SetupForm()
        {
            //set the caption
            Caption = string.Format(AppStrings.BugCaptionFormat, formMode);

            // Cleared on every load so ClickOK never acts on an error from an earlier submit.
            HasOpError = false;

            switch (formMode)
            {
                // Delete shows the message, hides the grids, keeps OK and returns before Clear, so
                // webItem and the fields stay as they are until LoadItem reloads them.
                case "Delete":
                    MessageVisibility = Visibility.Visible;
                    GridVisibility1 = GridVisibility2 = GridVisibility3 = false;
                    HistoryVisibility = Visibility.Collapsed;

                    OKButtonVisibility = Visibility.Visible;
                    CancelButtonContent = AppStrings.CancelButton;
                    return;
                // View hides OK, leaving only the cancel button with its own text, and also
                // returns before Clear.
                case "View":
                    MessageVisibility = Visibility.Collapsed;
                    GridVisibility1 = GridVisibility2 = GridVisibility3 = false;
                    HistoryVisibility = Visibility.Visible;

                    OKButtonVisibility = Visibility.Collapsed;
                    CancelButtonContent = AppStrings.CancelButtonContent;
                    return;
                // Add, Edit and any unrecognised mode get the full editable grids.
                default:
                    MessageVisibility = Visibility.Collapsed;
                    GridVisibility1 = GridVisibility2 = GridVisibility3 = true;
                    HistoryVisibility = Visibility.Collapsed;

                    OKButtonVisibility = Visibility.Visible;
                    CancelButtonContent = AppStrings.CancelButton;
                    break;
            }

            // With webItem null, a save in Add mode makes MapToEntity create a new entity with a
            // fresh id.
            webItem = null;
            Clear();
        }

        #endregion

        #region Database Methods
        private void LoadItem()
        {
            // Order matters: new context, then releases from it, then layout and clearing, then
            // the item, so GetItem's values overwrite the cleared defaults.
            DataContext = new CrmDomainContext();
            PopulateCombo();

            SetupForm();
            // A blank id means a new bug, so the cleared defaults stay and IsDirty is not reset
            // here.
            if (string.IsNullOrWhiteSpace(BugID))
                return;

            var qry = DataContext.GetBugItem(BugID);
            if (qry == null)
                return;
            // FirstOrDefault leaves webItem null when no bug matches the id, and GetItem then
            // returns at once.
            webItem = qry.FirstOrDefault();
            GetItem();
            // Reset after the fields are filled, so ClickOK saves only when the form is marked
            // dirty after this load.
            IsDirty = false;
        }

        private void GetItem()
        {
            if (webItem == null)
                return;

            // Each stored value goes through its setter, so a blank stored pick-list value shows
            // as that list's first entry.
            BugNumber = webItem.BugNumber.ToString();
            Priority = webItem.Priority;
            BugType = webItem.BugType;
            BugSource = webItem.BugSource;
            BugCategory = webItem.BugCategory;
            Subject = webItem.Subject;
            AssignedTo = webItem.AssignedTo;
            Status = webItem.Status;
            Resolution = webItem.Resolution;
            FoundInRelease = webItem.FoundInRelease;
            FixedInRelease = webItem.FixedInRelease;
            Description = webItem.Description;
            WorkLog = webItem.WorkLog;
            // Each date text combines the stored time with the creating or modifying user.
            DateEntered = AppHelper.GetFormatDate(webItem.DateEntered, webItem.CreatedByUser);
            DateModified = AppHelper.GetFormatDate(webItem.DateModified, webItem.ModifiedByUser);

            // Delete loads are not registered with the tracker, so isTracker stays false and
            // OnViewClosing skips its call.
            if (formMode != "Delete")
            {
                isTracker = true;
                // The final true is paired with the same call passing false in OnViewClosing.
                TrackerHelper.UpdateTracker(AppStrings.Bugs, webItem.Id, webItem.Subject, AppStrings.editview, true);
            }
        }

        private void PopulateCombos()
        {
            // The lists come from shared Globals collections; BugCategories uses the product
            // categories.
            Priorities = Globals.BugPriorities;
            BugTypes = Globals.BugTypes;
            BugSources = Globals.BugSources;
            BugCategories = Globals.ProductCategories;
            Statuses = Globals.BugStatuses;
            Resolutions = Globals.BugResolutions;

            // Every blank assignment runs the fallback and selects each list's first entry, which
            // works only because the lists were assigned just above.
            Priority = BugType = BugSource = BugCategory = Status = Resolution = string.Empty;
        }

        private void PopulateCombo()
        {
            // Rebuilt on each load from the current context.
            var _releases = new System.Collections.ObjectModel.ObservableCollection<KeyValueInfo>();
            // This placeholder must stay first: the release setters fall back to the first key,
            // and MapToEntity turns the empty key into null.
            _releases.Add(new KeyValueInfo { Key = "", Value = "---None---" });
            if (DataContext != null)
            {
                var dc = DataContext.GetReleaseInfo();
                if (dc != null)
                {
                    foreach (var info in dc)
                    {
                        // Inactive releases are left out of the choices; a bug already pointing at
                        // one still gets that key in FoundInRelease or FixedInRelease from
                        // GetItem.
                        if (info.Status != "Inactive")
                            _releases.Add(new KeyValueInfo { Key = info.Id, Value = info.ReleaseName });
                    }
                }
            }

            Releases = _releases;
            // Both go through the setter fallback and end up as the placeholder's empty key.
            FoundInRelease = FixedInRelease = string.Empty;
        }

        private void Update()
        {
            if (DataContext == null)
                return;

            // update the data
            string UserId = AppHelper.CurrentUser.UserId;
            // One user and one timestamp are shared by every audit row and the entity's modified
            // fields.
            DateTime dtUTC = DateTime.UtcNow;

            // CheckAudit must run before MapToEntity: it compares webItem's stored values with the
            // form, and MapToEntity overwrites them.
            CheckAudit(UserId, dtUTC);

            MapToEntity(UserId, dtUTC);
            // Placed after MapToEntity so webItem exists, even for a new bug, and carries the
            // edited subject.
            TrackerHelper.SetTracker(DataContext, AppStrings.Bugs, webItem.Id, webItem.Subject, AppStrings.save);
            Submit();
        }

        /// <summary>
        /// Writes one audit row for each watched field whose value changed, all sharing one user
        /// and timestamp. Nothing is written for a new bug. Resolution and the releases are compared
        /// as MapToEntity stores them; the other fields ordinally, so a null and an empty string
        /// count as a change.
        /// </summary>
        private void CheckAudit(string userId, DateTime dtUTC)
        {
            if (webItem == null)
                return;
            
            // Each row gets its own GUID, points at the bug through parent_id and holds the old
            // and new values as strings; it is inserted on the same context that Submit later
            // submits.
            if (webItem.Subject != Subject)
            {
                var ent = new bugs_audit();
                ent.id = Guid.NewGuid().ToString();
                ent.parent_id = webItem.Id;
                // The subject is audited under the field name "name".
                ent.field_name = "name";
                ent.data_type = "name";
                ent.before_value_string = webItem.Subject ;
                ent.after_value_string = Subject;
                ent.date_created = dtUTC;
                ent.created_by = userId;

                DataContext.InsertBugs_audit(ent);
            }

            if (webItem.AssignedTo != AssignedTo)
            {
                var ent = new bugs_audit();
                ent.id = Guid.NewGuid().ToString();
                ent.parent_id = webItem.Id;
                ent.field_name = "assigned_user_id";
                ent.data_type = "relate";
                ent.before_value_string = webItem.AssignedTo ;
                ent.after_value_string = AssignedTo;
                ent.date_created = dtUTC;
                ent.created_by = userId;

                DataContext.InsertBugs_audit(ent);
            }

            if (webItem.Status != Status)
            {
                var ent = new bugs_audit();
                ent.id = Guid.NewGuid().ToString();
                ent.parent_id = webItem.Id;
                ent.field_name = "status";
                ent.data_type = "enum";
                ent.before_value_string = webItem.Status ;
                ent.after_value_string = Status;
                ent.date_created = dtUTC;
                ent.created_by = userId;

                DataContext.InsertBugs_audit(ent);
            }

            if (webItem.Priority != Priority)
            {
                var ent = new bugs_audit();
                ent.id = Guid.NewGuid().ToString();
                ent.parent_id = webItem.Id;
                ent.field_name = "priority";
                ent.data_type = "enum";
                ent.before_value_string = webItem.Priority ;
                ent.after_value_string = Priority;
                ent.date_created = dtUTC;
                ent.created_by = userId;

                DataContext.InsertBugs_audit(ent);
            }

            // webItem holds null for the placeholder choice while the form holds "---None---" or
            // the empty release key, so these values are compared as MapToEntity stores them.
            string resolution = Resolution == "---None---" ? null : Resolution;
            // For example, a form Resolution of "---None---" against a stored null compares equal
            // and writes no row, while "Fixed" against null writes a row with before null and
            // after "Fixed".
            string foundInRelease = string.IsNullOrWhiteSpace(FoundInRelease) ? null : FoundInRelease;
            string fixedInRelease = string.IsNullOrWhiteSpace(FixedInRelease) ? null : FixedInRelease;
            if (webItem.Resolution != resolution)
            {
                var ent = new bugs_audit();
                ent.id = Guid.NewGuid().ToString();
                ent.parent_id = webItem.Id;
                ent.field_name = "resolution";
                ent.data_type = "enum";
                ent.before_value_string = webItem.Resolution ;
                ent.after_value_string = resolution;
                ent.date_created = dtUTC;
                ent.created_by = userId;

                DataContext.InsertBugs_audit(ent);
            }

            if (webItem.FoundInRelease != foundInRelease)
            {
                var ent = new bugs_audit();
                ent.id = Guid.NewGuid().ToString();
                ent.parent_id = webItem.Id;
                ent.field_name = "found_in_release";
                ent.data_type = "enum";
                ent.before_value_string = webItem.FoundInRelease ;
                ent.after_value_string = foundInRelease;
                ent.date_created = dtUTC;
                ent.created_by = userId;

                DataContext.InsertBugs_audit(ent);
            }

            if (webItem.FixedInRelease != fixedInRelease)
            {
                var ent = new bugs_audit();
                ent.id = Guid.NewGuid().ToString();
                ent.parent_id = webItem.Id;
                ent.field_name = "fixed_in_release";
                ent.data_type = "enum";
                ent.before_value_string = webItem.FixedInRelease;
                ent.after_value_string = fixedInRelease;
                ent.date_created = dtUTC;
                ent.created_by = userId;

                DataContext.InsertBugs_audit(ent);
            }

        }

        private void MapToEntity(string userId, DateTime dtUTC)
        {
            // Only a new bug gets a GUID id, its creator and its creation time, here; later saves
            // keep them.
            if (webItem == null)
            {
                webItem = new BugItem();
                webItem.Id = Guid.NewGuid().ToString();
                webItem.CreatedBy = userId;
                webItem.DateEntered = dtUTC;
            }

            webItem.ModifiedUserId = userId;
            webItem.DateModified = dtUTC;            

            // The "---None---" placeholder becomes a default here: Priority "Urgent", BugType
            // "Defect" and, below, Status "New", while BugSource, BugCategory and Resolution
            // become null.
            webItem.Priority = Priority == "---None---" ? "Urgent" : Priority;
            webItem.BugType = BugType == "---None---" ? "Defect" : BugType;
            webItem.BugSource = BugSource == "---None---" ? null : BugSource;
            webItem.BugCategory = BugCategory == "---None---" ? null : BugCategory;
            webItem.Subject = Subject;
            webItem.AssignedTo = AssignedTo;
            webItem.Status = Status == "---None---" ? "New" : Status;
            webItem.Resolution = Resolution == "---None---" ? null : Resolution;
            // The empty placeholder key becomes null for both release fields.
            webItem.FoundInRelease = string.IsNullOrWhiteSpace(FoundInRelease) ? null : FoundInRelease;
            webItem.FixedInRelease = string.IsNullOrWhiteSpace(FixedInRelease) ? null : FixedInRelease;
            webItem.Description = Description;
            webItem.WorkLog = WorkLog;
        }

        internal void Submit()
        {
            // Nothing is sent without both a context and an entity, for example on a Delete with
            // no loaded bug.
            if (DataContext == null || webItem == null)
                return;

            // The mode chooses the operation; View or any unrecognised mode returns before
            // SubmitChanges and leaves HasOpError unchanged.
            if (formMode == "Add")
                DataContext.InsertBugItem(webItem); //insert the entity
            else if (formMode == "Edit")
                DataContext.UpdateBugItem(webItem); //update the entity
            else if (formMode == "Delete")
                DataContext.DeleteBugItem(webItem); //delete the entity
            else
                return;

            // The callback runs before SubmitChanges returns; HasOpError is set there, and an error
            // is reported through Globals.
            DataContext.SubmitChanges(
                submitOp =>
                {
                    //check for any data operation error and report the message
                    this.HasOpError = submitOp.HasError;
                    // When this is true, ClickOK keeps the form open.
                    if (HasOpError)
                        Globals.SendErrorMessage(submitOp.Error);
                });
        }

        #endregion

        #region Redirection Commands
        //These methods are performed during redirection to other views

        //execute redirection command
        private void ExecuteCommand(string viewSource)
        {
            // Parameters are cleared first so values from an earlier redirect are not sent along.
            ClearParameters();
            // Names this view as the caller for the target view.
            AddParameter(AppStrings.caller, "BugView");
            Redirect(viewSource);
        }
        
        #endregion

        #region Respond Commands
        //this method will update the fields where the redirection came from
        private void GetMessage(string messageInfoType, string message)
        {
            // A blank reply leaves AssignedTo unchanged.
            if (string.IsNullOrWhiteSpace(message))
                return;

            // Only user replies are handled; any other message type is ignored.
            if (messageInfoType == AppStrings.User)
            {
                AssignedTo = message;
            }
        }

        #endregion


        #endregion

        #region Event
        //This method overrides the ViewModelBase to perform some task before the form is closed
        protected override void OnViewClosing()
        {
            // Makes the closing tracker call only when GetItem made the opening one, and clears
            // the flag so a second close does not repeat it.
            if (isTracker)
            {
                TrackerHelper.UpdateTracker(AppStrings.Bugs, webItem.Id, webItem.Subject, AppStrings.editview, false);
                isTracker = false;
            }
        }
       
        //event that is triggered when the form is redirected from another form
        protected override void NavigatedTo(NavigationContext navigationContext)
        {
            // A reload value of "0" leaves the form and its data exactly as they are.
            if (navigationContext.Parameters[AppStrings.reload] == "0")
                return;

            //get the value for the message type
            var messageInfoType = navigationContext.Parameters[AppStrings.messageInfoType];
            // No message type means a fresh load; mode and id must be read before LoadItem, which
            // uses both.
            if (string.IsNullOrWhiteSpace(messageInfoType))//handles form loading
            {
                formMode = navigationContext.Parameters[AppStrings.mode];
                BugID = navigationContext.Parameters[AppStrings.id];
                LoadItem();
            }
            else
            {
                // Otherwise this is a reply from another view, applied without reloading so the
                // edits already on the form stay.
                var msg = navigationContext.Parameters[AppStrings.msg];
                GetMessage(messageInfoType, msg);
            }
        }

        #endregion
    }
}
