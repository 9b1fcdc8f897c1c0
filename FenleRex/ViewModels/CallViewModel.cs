/*
 * Drives a form that adds, edits, views or deletes a call and shows in a quarter-hour timetable
 * when the call falls against the busy times of the people invited to it. NavigatedTo reads the
 * mode and id, and LoadItem fills the fields from the server. The time setters keep the hour,
 * minute, AM/PM and duration strings in step with the numeric StartTime and EndTime, which in turn
 * redraw the timetable through UpdateSchedule. Invitees come from a paged search or from the
 * current user and sit in the attendees list, where their Add and Delete flags become inserts and
 * deletes in MapToSchedule. On OK, MapToEntity fills webItem before MapToSchedule and Submit run,
 * because new attendee rows need the call's Id. Pickers for the assigned user and the related
 * record are reached by redirect and answer back through NavigatedTo and GetMessage.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using System.Xml.Linq;
using FenleRex.Base;
using FenleRex.Context;
using FenleRex.Controls.Timetable.ViewModels;
using FenleRex.Controls.Timetable.Models;
using FenleRex.Helpers;
using FenleRex.Web.Models;
using FenleRex.Properties;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Regions;

namespace FenleRex.ViewModels
{
    /// <summary>
    /// One instance serves every form mode; each navigation that carries no messageInfoType resets
    /// its state through LoadItem.
    /// </summary>
    public class CallViewModel : ViewModelBase<CallViewModel>
    {
        #region Constructors

        /// <summary>
        /// Commands and defaults come first. The timetable, schedule control, attendee list and
        /// paged search are built only outside design mode, so in the designer they stay null and
        /// UpdateSchedule returns early because ControlViewModel is null.
        /// </summary>
        public CallViewModel()
        {
            OKCommand = new DelegateCommand(ClickOK);
            CancelCommand = new DelegateCommand(ClickCancel);

            SelectAssignedToCommand = new DelegateCommand(ClickSelectAssignedTo);
            ClearAssignedToCommand = new DelegateCommand(ClickClearAssignedTo);

            SelectRelatedToCommand = new DelegateCommand(ClickSelectRelatedTo);
            ClearRelatedToCommand = new DelegateCommand(ClickClearRelatedTo);

            SearchCommand = new DelegateCommand(ClickSearch);
            ClearCommand = new DelegateCommand(ClickClear);
            AddCommand = new DelegateCommand(ClickAdd);

            Caption = AppStrings.CallCaption;
            MessageVisibility = Visibility.Collapsed;
            HistoryVisibility = Visibility.Collapsed;
            OKButtonVisibility = Visibility.Visible;
            CancelButtonContent = AppStrings.CancelButton;
            // This runs before ControlViewModel exists, so it only stores the date and its long
            // form and draws no timetable yet.
            StartDate = DateTime.Now.ToShortDateString();

            if (!AppHelper.IsInDesignMode)
            {
                timetable = new ObservableCollection<ScheduleInfo>();
                // StartHour 8 is only the first grid start; UpdateTime later replaces it with four
                // hours before the call's start hour.
                ControlViewModel = new ScheduleViewModel() { StartHour = 8 };
                ControlViewModel.ScheduleDeleted += Schedule_Deleted;
                // UpdateSchedule and Clear work on timetable, the collection handed to the
                // schedule control here, so rows added to or removed from it are what the control
                // is given.
                ControlViewModel.Data = timetable;

                attendees = new List<AttendeeData>();

                data = new PagedCollectionView();
                data.DomainContext = new CrmDomainContext();
                // Each change in the loaded page raises a property change for Data, so listeners
                // re-read the paged results.
                data.CollectionChanged += (s, e) => { OnPropertyChanged("Data"); };
                data.QueryName = "GetInviteeInfo";
                // The search criteria travel in this one parameter; ClickSearch rewrites its Value
                // before each load instead of adding more parameters.
                param = new Parameter { ParameterName = "searchCriteria", Value = "" };
                data.QueryParameters.Add(param);
                data.PageSize = 5;
            }

            // Fills the drop-down lists and then blanks the selections, which the setters turn
            // into the first entry of each list.
            PopulateCombos();

            AddAllAttributeValidators();
            // Status and DurationHours are checked with Globals helpers in addition to the
            // attribute validators, and fail with AppStrings.InvalidValue.
            AddValidationFor(() => Status)
                .When(x => Globals.IsComboInvalid(x.Status))
                .Show(AppStrings.InvalidValue);
            AddValidationFor(() => DurationHours)
                .When(x => Globals.IsIntegerInvalid(x.DurationHours))
                .Show(AppStrings.InvalidValue);
        }

        #endregion

        #region Properties

        /// <summary>
        /// LoadItem creates a new context on every load. Update and Submit do nothing while it is
        /// null, and AddAttendee queries it, so it must exist before SetupForm runs.
        /// </summary>
        internal CrmDomainContext DataContext { get; set; }

        public ICommand OKCommand { get; set; }
        public ICommand CancelCommand { get; set; }
        public ICommand SelectAssignedToCommand { get; set; }
        public ICommand ClearAssignedToCommand { get; set; }
        public ICommand SelectRelatedToCommand { get; set; }
        public ICommand ClearRelatedToCommand { get; set; }
        public ICommand SearchCommand { get; private set; }
        public ICommand ClearCommand { get; private set; }
        public ICommand AddCommand { get; private set; }

        /// <summary>
        /// Set from the navigation "mode" parameter. Submit recognises only "Add", "Edit" and
        /// "Delete", and SetupForm treats every mode other than "Delete" and "View" as an editable
        /// form.
        /// </summary>
        private string formMode = string.Empty;

        /// <summary>
        /// The call being shown or edited; it is null for a new call until MapToEntity creates it.
        /// </summary>
        private CallItem webItem;
        /// <summary>
        /// True while this form has reported its item as open to TrackerHelper, so that
        /// OnViewClosing reports the close.
        /// </summary>
        private bool isTracker;
        /// <summary>
        /// Re-entrancy guard between the start-time text fields and StartTime/EndTime; see
        /// StartHour and UpdateTime.
        /// </summary>
        private bool isTimeUpdating;
        /// <summary>
        /// Stops UpdateSchedule from re-entering itself through the setters it triggers while
        /// rebuilding rows.
        /// </summary>
        private bool isScheduleUpdating;

        /// <summary>
        /// One ScheduleInfo row per attendee, matched by Id to AttendeeInfo.ParentId.
        /// </summary>
        private ObservableCollection<ScheduleInfo> timetable;
        /// <summary>
        /// Each invitee with their busy time slots and an AttendeeState flag set; MapToSchedule
        /// turns the flags into inserts or deletes.
        /// </summary>
        private List<AttendeeData> attendees;

        private PagedCollectionView data;
        public System.Collections.IEnumerable Data { get { return data; } }
        private Parameter param;
        /// <summary>
        /// Id of the call to load; an empty or whitespace value means a new call.
        /// </summary>
        public string CallID { get; set; }
        /// <summary>
        /// The view that opened this form; ClickCancel and ClickOK return there.
        /// </summary>
        private string caller;

        #region Parent to be selected

        private InviteeInfo selectedRow;
        /// <summary>
        /// Marks the chosen search row as already added when the timetable holds a row with the
        /// same Id, for example the current user whom SetupForm adds in editable modes.
        /// </summary>
        public InviteeInfo SelectedRow
        {
            get { return selectedRow; }
            set
            {
                selectedRow = value;
                if (selectedRow != null)
                    selectedRow.IsAdded = timetable.Where(x => x.Id == selectedRow.Id).FirstOrDefault()!=null;
                OnPropertyChanged(() => SelectedRow);
            }
        }
        #endregion

        #endregion

        #region Navigation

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

        /// <summary>
        /// Resets every form field and empties attendees and timetable, so rows from an earlier
        /// call leave the grid. AssignedTo returns to the current user's name and ReminderTime to
        /// "60", while the blanked StartHour, Direction, Status, ParentType and similar fields
        /// become the first entries of their lists through their setters.
        /// </summary>
        private void Clear()
        {
            Subject = string.Empty;
            StartDate = DateTime.Now.Date.ToString();
            StartDate = string.Empty;
            StartHour = string.Empty;
            StartMinute = string.Empty;
            AMPMDesignator = string.Empty;
            AssignedTo = AppHelper.CurrentUser.UserName;
            DurationHours = string.Empty;
            DurationMinute = string.Empty;
            Reminder = false;
            ReminderTime = "60";
            Direction = string.Empty;
            Status = string.Empty;
            ParentType = string.Empty;
            RelatedTo = string.Empty;
            Description = string.Empty;

            attendees.Clear();
            timetable.Clear();
        }

        /// <summary>
        /// Leaves without saving and closes back to the view that opened the form.
        /// </summary>
        private void ClickCancel()
        {
            CloseView(caller, false);
        }

        /// <summary>
        /// Delete mode submits the delete straight away with no validation and closes to the calls
        /// list when no error is recorded. Other modes validate all fields, save only when IsDirty
        /// is set, and then redirect to the caller with messageInfoType "CallView" and mode "Edit".
        /// An unchanged form still redirects, but without a save.
        /// </summary>
        private void ClickOK()
        {
            if (formMode == "Delete")
            {
                Submit();

                if (!HasOpError)
                    CloseView("CallsView", true);
            }
            else
            {
                ValidateAll();

                if (!HasErrors)
                {
                    // Update runs MapToEntity, MapToSchedule and Submit in that order.
                    if (IsDirty)
                        Update();

                    if (!HasOpError)
                    {
                        ClearParameters();
                        AddParameter(AppStrings.messageInfoType, "CallView");
                        AddParameter(AppStrings.mode, "Edit");
                        Redirect(caller);
                    }
                }
            }
        }

        /// <summary>
        /// Opens the user picker. Its answer returns through NavigatedTo, and GetMessage writes it
        /// to AssignedTo.
        /// </summary>
        private void ClickSelectAssignedTo()
        {
            ExecuteCommand("SelectUserView");
        }

        private void ClickClearAssignedTo()
        {
            AssignedTo = string.Empty;
        }

        /// <summary>
        /// Picks the view from ParentType, and any type not listed, including an empty one, falls
        /// back to the account picker. For example, ParentType "Case" opens SelectCaseView, whose
        /// answer GetMessage accepts only while ParentType is still "Case".
        /// </summary>
        private void ClickSelectRelatedTo()
        {
            string viewSource = "SelectAccountView";
            switch (ParentType)
            {
                case "Account":
                    viewSource = "SelectAccountView";
                    break;
                case "Bug Tracker":
                    viewSource = "SelectBugView";
                    break;
                case "Case":
                    viewSource = "SelectCaseView";
                    break;
                case "Contact":
                    viewSource = "SelectContactView";
                    break;
                case "Lead":
                    viewSource = "SelectLeadView";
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
            RelatedTo = string.Empty;
        }

        /// <summary>
        /// Searches only when at least one of first name, last name or email has text. The getters
        /// return empty for null, so every XAttribute gets a string. For example, FirstName "abc"
        /// with the other two blank gives &lt;Criteria&gt;&lt;Data FirstName="abc" LastName=""
        /// Email="" /&gt;&lt;/Criteria&gt;.
        /// </summary>
        private void ClickSearch()
        {
            if (string.IsNullOrWhiteSpace(FirstName) && string.IsNullOrWhiteSpace(LastName) && string.IsNullOrWhiteSpace(Email))
                return;

            var xml = new XDocument(new XElement("Criteria", new XElement("Data", new XAttribute("FirstName", FirstName), new XAttribute("LastName", LastName), new XAttribute("Email", Email))));
            // This is the parameter object registered in the constructor, so the next Load uses
            // the new criteria.
            param.Value = xml.ToString();

            LoadData();
        }

        /// <summary>
        /// Clears only the search inputs; results already loaded stay listed.
        /// </summary>
        private void ClickClear()
        {
            FirstName = LastName = Email = string.Empty;
        }

        /// <summary>
        /// Adds the selected search row as an attendee, and does nothing with no selection. IsAdded
        /// is set first so the row shows as added at once. If the person is already in the list,
        /// only their Delete flag is cleared.
        /// </summary>
        private void ClickAdd()
        {
            var info = SelectedRow;

            if (info == null)
                return;

            info.IsAdded = true;
            AddAttendee(info);
        }

        /// <summary>
        /// Prepares the form for formMode. It clears all fields, and then Delete and View only set
        /// visibility and return, keeping webItem and adding no attendee. Any other mode shows the
        /// edit grids, forgets webItem, fills the start from the current UTC time through
        /// DateTimeHelper, and adds the current user as the first attendee.
        /// </summary>
        private void SetupForm()
        {
            Caption = String.Format(AppStrings.CallCaptionFormat, formMode);

            // HasOpError is reset so that an error from an earlier save does not stop the next OK.
            HasOpError = false;
            Clear();

            switch (formMode)
            {
                case "Delete":
                    MessageVisibility = Visibility.Visible;
                    GridVisibility1 = GridVisibility2 = GridVisibility3 = false;
                    HistoryVisibility = Visibility.Collapsed;
                    OKButtonVisibility = Visibility.Visible;
                    CancelButtonContent = AppStrings.CancelButton;
                    return;
                case "View":
                    MessageVisibility = Visibility.Collapsed;
                    GridVisibility1 = GridVisibility2 = GridVisibility3 = false;
                    HistoryVisibility = Visibility.Visible;
                    OKButtonVisibility = Visibility.Collapsed;
                    CancelButtonContent = AppStrings.CancelButtonContent;
                    return;
            }

            MessageVisibility = Visibility.Collapsed;
            GridVisibility1 = GridVisibility2 = GridVisibility3 = true;
            HistoryVisibility = Visibility.Collapsed;
            OKButtonVisibility = Visibility.Visible;
            CancelButtonContent = AppStrings.CancelButton;

            // For an existing call, LoadItem sets webItem again from the server right after
            // SetupForm.
            webItem = null;

            var dtInfo = DateTimeHelper.ConvertToDateTimeInfo(DateTime.UtcNow);
            StartDate = dtInfo.Date;
            StartHour = dtInfo.Hour;
            StartMinute = dtInfo.Minute;
            AMPMDesignator = dtInfo.AMPMDesignator;

            var usr = AppHelper.CurrentUser;

            // UserName takes AssignedTo, which Clear set to the current user's name, so
            // UpdateSchedule marks this row as the owner while AssignedTo keeps that value.
            var inviteeInfo = new InviteeInfo
            {
                Id = usr.UserId,
                Subject = usr.FullName,
                ParentType = "Users",
                UserName = AssignedTo
            };

            // AddAttendee queries DataContext, which is why LoadItem creates the context before
            // calling SetupForm.
            AddAttendee(inviteeInfo);
        }

        /// <summary>
        /// Creates a new domain context and resets the form. Then, for a given CallID, it loads the
        /// call, the name of its related record and its attendees' time slots.
        /// </summary>
        private void LoadItem()
        {
            DataContext = new CrmDomainContext();

            SetupForm();

            if (string.IsNullOrWhiteSpace(CallID))
                return;

            var qryCall = DataContext.GetCallItem(CallID);

            if (qryCall == null)
                return;

            // With no row, webItem stays null and GetItem and GetParentName return early, leaving
            // the blank form.
            webItem = qryCall.FirstOrDefault();

            GetItem();
            GetParentName();

            var qryAttendeeInfo = DataContext.GetCallAttendeeInfo(CallID);
            GetAttendeeInfo(qryAttendeeInfo);

            // Cleared only after every field is filled, so ClickOK saves only changes made after
            // this point.
            IsDirty = false;
        }

        /// <summary>
        /// Copies webItem into the form fields. The stored start goes through ConvertToDateTimeInfo
        /// into date, hour, minute and AM/PM strings, and each of those setters recomputes
        /// StartTime and EndTime.
        /// </summary>
        private void GetItem()
        {
            if (webItem == null)
                return;

            Subject = webItem.Subject;

            var d = DateTimeHelper.ConvertToDateTimeInfo(webItem.StartDateTime);
            StartDate = d.Date;
            StartHour = d.Hour;
            StartMinute = d.Minute;
            AMPMDesignator = d.AMPMDesignator;

            AssignedTo = webItem.AssignedTo;

            DurationHours = webItem.DurationHours.ToString();
            // The "{0:00}" format pads to two digits, so 5 becomes "05".
            DurationMinute = string.Format("{0:00}", webItem.DurationMinutes);

            // A stored ReminderTime of -1 means no reminder. MapToEntity writes -1 back when
            // Reminder is off. Otherwise ReminderTime keeps the default "60" set by
            // Clear.
            int? time = webItem.ReminderTime;
            Reminder = time == -1 ? false : true;
            if (Reminder)
                ReminderTime = webItem.ReminderTime.ToString();

            Direction = webItem.Direction;
            Status = webItem.Status;

            ParentType = webItem.ParentType;

            Description = webItem.Description;

            DateEntered = AppHelper.GetFormatDate(webItem.DateEntered, webItem.CreatedByUser);
            DateModified = AppHelper.GetFormatDate(webItem.DateModified, webItem.ModifiedByUser);

            // Except in Delete mode, the item is reported to TrackerHelper as open in the edit
            // view, and isTracker makes OnViewClosing report it closed later.
            if (formMode != "Delete")
            {
                isTracker = true;
                TrackerHelper.UpdateTracker(AppStrings.Calls, webItem.Id, webItem.Subject, AppStrings.editview, true);
            }
        }

        /// <summary>
        /// Looks up the display name of the related record from its type and id. Without a context,
        /// an item or a ParentId, RelatedTo keeps the value Clear gave it.
        /// </summary>
        private void GetParentName()
        {
            if (DataContext == null || webItem == null || string.IsNullOrWhiteSpace(webItem.ParentId))
                return;

            var qry = DataContext.GetParentName(webItem.ParentType, webItem.ParentId);

            if (qry == null)
                return;

            var parent = qry.FirstOrDefault();

            if (parent != null)
            {
                RelatedTo = parent.ParentName;
            }
        }

        /// <summary>
        /// Merges server rows into attendees. Each row is one busy slot of one person, and rows are
        /// grouped by ParentId. Rows without a StartTime are skipped, so a person with no slots is
        /// not added here. A person first seen here gets state None, which MapToSchedule leaves
        /// alone. The timetable is redrawn once at the end.
        /// </summary>
        private void GetAttendeeInfo(IQueryable<AttendeeInfo> qry)
        {
            foreach (var item in qry)
            {
                if (item.StartTime == null)
                    continue;

                var timeslot = new ScheduleTimeSlot(item);
                // The lambda's data shadows the paged view field of the same name only inside this
                // loop.
                var data = attendees.Where(x => x.Info.ParentId == item.ParentId).FirstOrDefault();
                if (data == null)
                {
                    data = new AttendeeData { Info = item, State = AttendeeState.None };
                    data.TimeSlots.Add(timeslot);
                    attendees.Add(data);
                }
                else if (!data.TimeSlots.Contains(timeslot))
                {
                    data.TimeSlots.Add(timeslot);
                }
            }

            UpdateSchedule();
        }

        #endregion

        #region DropDownList Items

        public IEnumerable<string> StartHours
        {
            get { return startHours; }
            set
            {
                startHours = value;
                OnPropertyChanged(() => StartHours);
            }
        }
        private IEnumerable<string> startHours;

        public IEnumerable<string> StartMinutes
        {
            get { return startMinutes; }
            set
            {
                startMinutes = value;
                OnPropertyChanged(() => StartMinutes);
            }
        }
        private IEnumerable<string> startMinutes;

        public IEnumerable<string> AMPMDesignators
        {
            get { return ampmDesignators; }
            set
            {
                ampmDesignators = value;
                OnPropertyChanged(() => AMPMDesignators);
            }
        }
        private IEnumerable<string> ampmDesignators;

        public IEnumerable<string> DurationMinutes
        {
            get { return durationMinutes; }
            set
            {
                durationMinutes = value;
                OnPropertyChanged(() => DurationMinutes);
            }
        }
        private IEnumerable<string> durationMinutes;

        /// <summary>
        /// The lists are assigned before the selections are blanked, because the StartHour,
        /// StartMinute, AMPMDesignator, DurationMinute, Direction, Status and ParentType setters
        /// fall back to the first entry of their own list when given an empty value.
        /// </summary>
        private void PopulateCombos()
        {
            HOffset += 0.01;

            StartHours = Globals.Hours;
            StartMinutes = Globals.DurationIntervals;
            AMPMDesignators = Globals.AMPMDesignators;

            DurationMinutes = Globals.DurationIntervals;

            Directions = Globals.CallDirections;
            Statuses = Globals.CallStatuses;

            ReminderTimeOptions = Globals.ReminderTimeOptions;

            ParentTypes = Globals.ParentTypes;

            // The chained assignment gives every property string.Empty and not what the next
            // setter stored, so each one falls back to its own list's first entry.
            StartHour = StartMinute = AMPMDesignator = DurationMinute =
                Direction = Status = ParentType = string.Empty;
            ReminderTime = "60";
        }

        #endregion

        #region Form fields

        [Display(Name = "Subject", ResourceType = typeof(AppStrings))]
        [Required]
        [StringLength(50, ErrorMessageResourceType = typeof(AppStrings), ErrorMessageResourceName = "SubjectErrorMessage50")]
        public string Subject
        {
            get { return subject; }
            set
            {
                subject = value;
                OnPropertyChanged(() => Subject);
            }
        }
        private string subject;

        /// <summary>
        /// There is no equality check, so every assignment reformats ScheduleStartDate and redraws
        /// the timetable. Busy slots are drawn relative to this date.
        /// </summary>
        [Required]
        [Display(Name = "StartDate", ResourceType = typeof(AppStrings))]
        public string StartDate
        {
            get { return startDate; }
            set
            {
                startDate = value;

                ScheduleStartDate = startDate;

                UpdateSchedule();

                OnPropertyChanged(() => StartDate);
            }
        }
        private string startDate;

        /// <summary>
        /// An empty value becomes the first entry of StartHours. The hour is combined with
        /// StartMinute and AMPMDesignator into StartTime while isTimeUpdating is set, so UpdateTime
        /// does not split StartTime back into the fields in the middle of the change. EndTime is
        /// then set with the flag cleared, so its UpdateTime does run, and the equality checks in
        /// each setter end the round trip.
        /// </summary>
        public string StartHour
        {
            get { return startHour; }
            set
            {
                if (startHour != value)
                {
                    startHour = value;
                    if (string.IsNullOrWhiteSpace(startHour))
                        startHour = StartHours.FirstOrDefault();

                    isTimeUpdating = true;
                    StartTime = DateTimeHelper.ConvertToStartTime(startHour, StartMinute, AMPMDesignator);
                    isTimeUpdating = false;
                    // The end moves with the start, so the duration the user chose is kept.
                    EndTime = StartTime + DateTimeHelper.ConvertToDuration(DurationHours, DurationMinute);

                    UpdateHorizontalOffset();

                    OnPropertyChanged(() => StartHour);
                }
            }
        }
        private string startHour;

        /// <summary>
        /// Follows the same steps as StartHour, with an empty value falling back to the first entry
        /// of StartMinutes.
        /// </summary>
        public string StartMinute
        {
            get { return startMinute; }
            set
            {
                if (startMinute != value)
                {
                    startMinute = value;
                    if (string.IsNullOrWhiteSpace(startMinute))
                        startMinute = StartMinutes.FirstOrDefault();

                    isTimeUpdating = true;
                    StartTime = DateTimeHelper.ConvertToStartTime(StartHour, startMinute, AMPMDesignator);
                    isTimeUpdating = false;
                    EndTime = StartTime + DateTimeHelper.ConvertToDuration(DurationHours, DurationMinute);

                    UpdateHorizontalOffset();

                    OnPropertyChanged(() => StartMinute);
                }
            }
        }
        private string startMinute;

        /// <summary>
        /// Follows the same steps as StartHour, with an empty value falling back to the first entry
        /// of AMPMDesignators.
        /// </summary>
        public string AMPMDesignator
        {
            get { return ampmDesignator; }
            set
            {
                if (ampmDesignator != value)
                {
                    ampmDesignator = value;
                    if (string.IsNullOrWhiteSpace(ampmDesignator))
                        ampmDesignator = AMPMDesignators.FirstOrDefault();

                    isTimeUpdating = true;
                    StartTime = DateTimeHelper.ConvertToStartTime(StartHour, StartMinute, ampmDesignator);
                    isTimeUpdating = false;
                    EndTime = StartTime + DateTimeHelper.ConvertToDuration(DurationHours, DurationMinute);

                    UpdateHorizontalOffset();

                    OnPropertyChanged(() => AMPMDesignator);
                }
            }
        }
        private string ampmDesignator;

        /// <summary>
        /// Redraws the timetable because each row's IsOwner depends on whether its UserName equals
        /// this value.
        /// </summary>
        [Display(Name = "AssignedTo", ResourceType = typeof(AppStrings))]
        [StringLength(25, ErrorMessageResourceType = typeof(AppStrings), ErrorMessageResourceName = "AssignedToErrorMessage")]
        public string AssignedTo
        {
            get { return assignedTo; }
            set
            {
                assignedTo = value;

                UpdateSchedule();

                OnPropertyChanged(() => AssignedTo);
            }
        }
        private string assignedTo;

        /// <summary>
        /// EndTime is counted in quarter-hour steps: 4 per hour plus DurationMinute divided by 15
        /// with integer division. For example, "2" hours and "30" minutes add 8 + 2 = 10, so a
        /// StartTime of 42 gives an EndTime of 52. A non-numeric hour adds 0, and "20" minutes add
        /// only 1. Unlike the other time fields, an empty value is stored as it is.
        /// </summary>
        public string DurationHours
        {
            get { return durationHours; }
            set
            {
                if (durationHours != value)
                {
                    double duration = 0;
                    var d = AppHelper.ConvertToInteger(value);
                    if (d != null)
                        duration = 4 * d.Value;

                    int duration2 = 0;
                    var min = AppHelper.ConvertToInteger(DurationMinute);
                    if (min != null)
                        duration2 = min.Value / 15;

                    // The new value is stored only after the calculation, which reads the incoming
                    // value rather than the field.
                    durationHours = value;

                    EndTime = StartTime + duration + duration2; 

                    OnPropertyChanged(() => DurationHours);
                }
            }
        }
        private string durationHours;

        /// <summary>
        /// Uses the same arithmetic as DurationHours, but the minutes are stored first, and an
        /// empty value falls back to the first entry of DurationMinutes.
        /// </summary>
        public string DurationMinute
        {
            get { return durationMinute; }
            set
            {
                if (durationMinute != value)
                {
                    durationMinute = value;
                    if (string.IsNullOrWhiteSpace(durationMinute))
                        durationMinute = DurationMinutes.FirstOrDefault();

                    int duration = 0;
                    var min = AppHelper.ConvertToInteger(durationMinute);
                    if (min != null)
                        duration = min.Value / 15;

                    double duration2 = 0;
                    var hr = AppHelper.ConvertToInteger(DurationHours);
                    if (hr != null)
                        duration2 = 4 * hr.Value;

                    EndTime = StartTime + duration2 + duration;

                    OnPropertyChanged(() => DurationMinute);
                }
            }
        }
        private string durationMinute;

        public bool Reminder
        {
            get { return reminder; }
            set
            {
                reminder = value;
                OnPropertyChanged(() => Reminder);
            }
        }
        private bool reminder;

        public IEnumerable<KeyValueInfo> ReminderTimeOptions
        {
            get { return reminderTimeOptions; }
            set
            {
                reminderTimeOptions = value;
                OnPropertyChanged(() => ReminderTimeOptions);
            }
        }
        private IEnumerable<KeyValueInfo> reminderTimeOptions;

        public string ReminderTime
        {
            get { return reminderTime; }
            set
            {
                reminderTime = value;
                OnPropertyChanged(() => ReminderTime);
            }
        }
        private string reminderTime;

        public IEnumerable<string> Directions
        {
            get { return directions; }
            set
            {
                directions = value;
                OnPropertyChanged(() => Directions);
            }
        }
        private IEnumerable<string> directions;

        /// <summary>
        /// An empty value becomes the first entry of Directions, so Directions must be assigned
        /// before this.
        /// </summary>
        public string Direction
        {
            get { return direction; }
            set
            {
                direction = value;

                if (string.IsNullOrWhiteSpace(direction))
                    direction = Directions.FirstOrDefault();

                OnPropertyChanged(() => Direction);
            }
        }
        private string direction;

        public IEnumerable<string> Statuses
        {
            get { return statuses; }
            set
            {
                statuses = value;
                OnPropertyChanged(() => Statuses);
            }
        }
        private IEnumerable<string> statuses;

        /// <summary>
        /// An empty value becomes the first entry of Statuses, and the result is then checked by
        /// the IsComboInvalid rule from the constructor.
        /// </summary>
        public string Status
        {
            get { return status; }
            set
            {
                status = value;

                if (string.IsNullOrWhiteSpace(status))
                    status = Statuses.FirstOrDefault();

                OnPropertyChanged(() => Status);
            }
        }
        private string status;

        public IEnumerable<string> ParentTypes
        {
            get { return parentTypes; }
            set
            {
                parentTypes = value;
                OnPropertyChanged(() => ParentTypes);
            }
        }
        private IEnumerable<string> parentTypes;

        /// <summary>
        /// Chooses which picker ClickSelectRelatedTo opens and which picker answers GetMessage
        /// accepts; an empty value becomes the first entry of ParentTypes.
        /// </summary>
        public string ParentType
        {
            get { return parentType; }
            set
            {
                parentType = value;

                if (string.IsNullOrWhiteSpace(parentType))
                    parentType = ParentTypes.FirstOrDefault();

                OnPropertyChanged(() => ParentType);
            }
        }
        private string parentType;

        public string RelatedTo
        {
            get { return relatedTo; }
            set
            {
                relatedTo = value;
                OnPropertyChanged(() => RelatedTo);
            }
        }
        private string relatedTo;

        public string Description
        {
            get { return description; }
            set
            {
                description = value;
                OnPropertyChanged(() => Description);
            }
        }
        private string description;

        public string DateEntered
        {
            get { return dateEntered; }
            set
            {
                dateEntered = value;
                OnPropertyChanged(() => DateEntered);
            }
        }
        private string dateEntered;

        public string DateModified
        {
            get { return dateModified; }
            set
            {
                dateModified = value;
                OnPropertyChanged(() => DateModified);
            }
        }
        private string dateModified;

        /// <summary>
        /// Readers never see null here, which ClickSearch relies on when it builds its XML
        /// attributes.
        /// </summary>
        public string FirstName
        {
            get { return firstName ?? string.Empty; }
            set
            {
                firstName = value;
                OnPropertyChanged(() => FirstName);
            }
        }
        private string firstName;

        public string LastName
        {
            get { return lastName ?? string.Empty; }
            set
            {
                lastName = value;
                OnPropertyChanged(() => LastName);
            }
        }
        private string lastName;

        public string Email
        {
            get { return email ?? string.Empty; }
            set
            {
                email = value;
                OnPropertyChanged(() => Email);
            }
        }
        private string email;


        #endregion

        #region Time

        /// <summary>
        /// The start of the call in quarter hours from midnight, the unit the duration setters add
        /// to; UpdateTime divides it by 4 to get the hour and a day spans 96, so 10:30 is 42. Any
        /// change pushes the value back into the text fields and the timetable through UpdateTime.
        /// </summary>
        public double StartTime
        {
            get { return startTime; }
            set
            {
                if (startTime != value)
                {
                    startTime = value;

                    UpdateTime();

                    OnPropertyChanged(() => StartTime);
                }
            }
        }
        private double startTime;

        /// <summary>
        /// The first quarter-hour slot after the call; UpdateSchedule marks slots up to EndTime -
        /// 1.
        /// </summary>
        public double EndTime
        {
            get { return endTime; }
            set
            {
                if (endTime != value)
                {
                    endTime = value;

                    UpdateTime();

                    OnPropertyChanged(() => EndTime);
                }
            }
        }
        private double endTime;

        public double HOffset
        {
            get { return hOffset; }
            set
            {
                hOffset = value;
                OnPropertyChanged(() => HOffset);
            }
        }
        private double hOffset;

        /// <summary>
        /// Does nothing while a start-time setter is computing StartTime. Otherwise it splits
        /// StartTime and EndTime into the start and duration strings through
        /// ConvertToTimeRangeInfo, moves the grid start, and redraws the rows.
        /// </summary>
        private void UpdateTime()
        {
            if (isTimeUpdating)
                return;

            isTimeUpdating = true;

            var info = DateTimeHelper.ConvertToTimeRangeInfo(StartTime, EndTime);

            StartHour = info.StartHour;
            StartMinute = info.StartMinute;
            AMPMDesignator = info.AMPMDesignator;

            DurationHours = info.DurationHours;
            DurationMinute = info.DurationMinutes;

            if (ControlViewModel != null)
            {
                // The grid opens four hours before the call's hour and wraps to the previous
                // evening below zero. StartTime 42 (hour 10) gives 6, and StartTime 8 (hour 2)
                // gives -2 + 24 = 22.
                int hour = (int)(StartTime / 4) - 4;
                if (hour < 0)
                    hour += 24;

                ControlViewModel.StartHour = hour;

                // The grid origin may have changed, so the rows are redrawn against it.
                UpdateSchedule();
            }

            isTimeUpdating = false;
        }

        private void UpdateHorizontalOffset()
        {
            // In order to properly position the marker, you need to convet the start time to quarter intervals otherwise the marker will be position to the start of an hour interval.
            // In addition, you don't need to offest for the 4 columns on the left side. The offset is relative to the timetable area.
            HOffset = StartTime * 15.0;
        }

        #endregion

        #region Schedule

        /// <summary>
        /// Display text for the timetable's date. A value that parses is rewritten as a long date,
        /// and anything else is kept as typed.
        /// </summary>
        public string ScheduleStartDate
        {
            get { return scheduleStartDate; }
            set
            {
                if (scheduleStartDate != value)
                {
                    scheduleStartDate = value;
                    DateTime? dt = DateTimeHelper.ConvertToDateTime(scheduleStartDate);
                    if (dt != null)
                        scheduleStartDate = dt.Value.ToLongDateString();
                    OnPropertyChanged(() => ScheduleStartDate);
                }
            }
        }
        private string scheduleStartDate;

        public ScheduleViewModel ControlViewModel
        {
            get { return controlViewModel; }
            set
            {
                controlViewModel = value;
                OnPropertyChanged(() => ControlViewModel);
            }
        }
        private ScheduleViewModel controlViewModel;

        /// <summary>
        /// Runs when the schedule control deletes a row. The attendee stays in the list with the
        /// Delete flag added, so UpdateSchedule skips them and MapToSchedule deletes them on save,
        /// or drops them if they were only added. IsDirty is set so that ClickOK saves the removal.
        /// </summary>
        private void Schedule_Deleted(object sender, ScheduleDeletedEventArgs e)
        {
            var data = attendees.Where(x => x.Info.ParentId == e.Item.Id).FirstOrDefault();

            if (data == null)
                return;

            data.State |= AttendeeState.Delete;

            IsDirty = true;
        }

        /// <summary>
        /// A new person is added with state Add, and their busy times are then fetched. Re-adding a
        /// person already in the list clears only the Delete flag and keeps the rest of the state,
        /// so they show again.
        /// </summary>
        private void AddAttendee(InviteeInfo info)
        {
            if (info == null)
                return;

            // People are matched by ParentId against the search row's Id, so adding the same
            // person twice reuses one entry.
            var data = attendees.Where(x => x.Info.ParentId == info.Id).FirstOrDefault();

            if (data == null)
            {
                var attendeeInfo = new AttendeeInfo
                {
                    ParentId = info.Id,
                    ParentType = info.ParentType,
                    Subject = info.Subject,
                    UserName = info.UserName
                };

                var attendeeData = new AttendeeData { Info = attendeeInfo, State = AttendeeState.Add };
                attendees.Add(attendeeData);

                // The person's stored busy slots are fetched by id and type, and GetAttendeeInfo
                // merges them into the entry just added and redraws the timetable.
                var qry = DataContext.GetCallAttendeeInfoByType(info.Id, info.ParentType);

                GetAttendeeInfo(qry);
            }
            else
            {
                data.State &= ~AttendeeState.Delete;

                UpdateSchedule();
            }
        }

        /// <summary>
        /// Redraws one row per attendee not flagged Delete, creating a row the first time a person
        /// is seen. Columns count quarter hours from the grid origin, and busy slots dated the day
        /// before or after the selected date are shifted by 96, one day of quarter hours, so a grid
        /// crossing midnight still shows them. It returns early without a schedule control, while
        /// already redrawing, or when StartDate does not parse.
        /// </summary>
        private void UpdateSchedule()
        {
            if (ControlViewModel == null || isScheduleUpdating)
                return;

            isScheduleUpdating = true;

            var dt = DateTimeHelper.ConvertToDateTime(StartDate);
            if (dt == null)
            {
                // The guard has to be released on this early return, or every later redraw would
                // be skipped.
                isScheduleUpdating = false;
                return;
            }

            var selectedDate = dt.Value;
            DateTime prevDay = selectedDate.AddDays(-1);
            DateTime nextDay = selectedDate.AddDays(1);

            int start;
            int gridstart = ControlViewModel.StartHour * 4;

            // A call that starts before the grid's start hour means the grid began the previous
            // evening, so the origin moves back one day.
            if ((double)StartTime < gridstart)
                gridstart -= 96;

            // The column is slot minus gridstart, so after this step the grid's first slot lands
            // in column 1. With StartHour 6, gridstart is 23 and a call at slot 42 falls in column
            // 19. With StartHour 22 and a call at slot 8, gridstart is 88 - 96 - 1 = -9 and the
            // call falls in column 17.
            gridstart--;

            foreach (var item in attendees)
            {
                if ((item.State & AttendeeState.Delete) == AttendeeState.Delete)
                    continue;

                // Rows are found by Id, so a person keeps one row across redraws and only its
                // columns are rewritten.
                var schInfo = timetable.Where(x => x.Id == item.Info.ParentId).FirstOrDefault();
                if (schInfo == null)
                {
                    schInfo = new ScheduleInfo();
                    schInfo.Id = item.Info.ParentId;
                    schInfo.ContactName = item.Info.Subject;

                    timetable.Add(schInfo);
                }

                schInfo.IsOwner = item.Info.UserName == assignedTo;
                // Every column is reset to "9" before busy slots and the call are written, so
                // marks from an earlier draw do not linger.
                schInfo.ResetColumns("9");

                foreach (var r in item.TimeSlots)
                {
                    if (r.StartDate != null)
                    {
                        // Only slots dated within one day either side of the selected date are
                        // drawn.
                        if (prevDay <= r.StartDate.Value.Date && r.StartDate.Value.Date <= nextDay)
                        {
                            for (var i = r.StartTime; i < r.EndTime; i++)
                            {
                                var adj = i - gridstart;
                                if (r.StartDate.Value.Date == prevDay)
                                    adj -= 96;
                                if (r.StartDate.Value.Date == nextDay)
                                    adj += 96;

                                schInfo.SetColumnValue(adj, "7");
                            }
                        }
                    }
                }

                // The call's marks are written after the busy "7" marks, so they replace them
                // where they overlap. A call of zero or one quarter hour gets a single "3". A
                // longer call gets "8" from the slot after the start up to EndTime - 1, and then
                // "1" at the start and "2" at the last slot, which replaces that column's "8". For
                // example, with StartTime 42 and EndTime 46, slots 43 to 45 get "8", then 42 gets
                // "1" and 45 becomes "2".
                if (StartTime == EndTime || StartTime + 1 == EndTime)
                {
                    schInfo.SetColumnValue((int)StartTime - gridstart, "3");
                }
                else
                {
                    for (start = ((int)StartTime + 1); start < EndTime; start++)
                    {
                        schInfo.SetColumnValue(start - gridstart, "8");
                    }

                    schInfo.SetColumnValue((int)StartTime - gridstart, "1");
                    schInfo.SetColumnValue((int)EndTime - gridstart - 1, "2");
                }
            }

            isScheduleUpdating = false;
        }

        #endregion

        #region DataAccess

        /// <summary>
        /// Reloads the paged search with the current criteria parameter; in design mode data is
        /// null and nothing happens.
        /// </summary>
        private void LoadData()
        {
            if (data != null)
                data.Load();
        }

        /// <summary>
        /// The order matters. MapToEntity creates webItem for a new call, MapToSchedule needs its
        /// Id as the attendees' OwnerId, and the tracker entry and Submit use the filled item.
        /// </summary>
        private void Update()
        {
            if (DataContext == null)
                return;

            var userId = AppHelper.CurrentUser.UserId;
            var dtUTC = DateTime.UtcNow;

            MapToEntity(userId, dtUTC);
            MapToSchedule();

            TrackerHelper.SetTracker(DataContext, AppStrings.Calls, webItem.Id, webItem.Subject, AppStrings.save);

            Submit();
        }

        /// <summary>
        /// Copies the form into webItem, creating it first for a new call with a new Guid, its
        /// creator and its entry date. The start is rebuilt from the four date and time strings
        /// through ConvertToUtcDateTime, and the duration strings go through ConvertToInteger.
        /// </summary>
        private void MapToEntity(string userId, DateTime dtUTC)
        {
            if (webItem == null)
            {
                webItem = new CallItem();
                webItem.Id = Guid.NewGuid().ToString();
                webItem.CreatedBy = userId;
                webItem.DateEntered = dtUTC;
            }

            webItem.ModifiedUserId = userId;
            webItem.DateModified = dtUTC;

            webItem.Subject = Subject;

            DateTimeInfo dtInfo = new DateTimeInfo();
            dtInfo.Date = StartDate;
            dtInfo.Hour = StartHour;
            dtInfo.Minute = StartMinute;
            dtInfo.AMPMDesignator = AMPMDesignator;
            webItem.StartDateTime = DateTimeHelper.ConvertToUtcDateTime(dtInfo);

            webItem.AssignedTo = AssignedTo;

            webItem.DurationHours = AppHelper.ConvertToInteger(DurationHours);
            webItem.DurationMinutes = AppHelper.ConvertToInteger(DurationMinute);

            webItem.ReminderTime = Reminder ? AppHelper.ConvertToInteger(ReminderTime) : -1;

            webItem.Direction = Direction;
            webItem.Status = Status;

            if (webItem.ParentName != RelatedTo || webItem.ParentType != ParentType)
            {
                webItem.ParentType = ParentType;
                webItem.ParentId = string.Empty;   // This will allow for webItem.ParentName to be recalculated
                webItem.ParentName = RelatedTo;
            }

            webItem.Description = Description;
        }

        /// <summary>
        /// Turns attendee flags into pending changes. Add alone inserts a new row owned by this
        /// call, and Delete alone deletes the stored row. None means unchanged, and Add | Delete
        /// means the person was added and removed again before saving, so neither reaches the
        /// server.
        /// </summary>
        private void MapToSchedule()
        {
            if (webItem == null)
                return;

            foreach (var item in attendees)
            {
                if (item.State != AttendeeState.None && item.State != (AttendeeState.Add | AttendeeState.Delete))
                {
                    var info = item.Info;

                    if (item.State == AttendeeState.Add)
                    {
                        info.Id = Guid.NewGuid().ToString();
                        info.OwnerId = webItem.Id;
                        info.OwnerType = "Calls";
                        DataContext.InsertAttendeeInfo(info);
                    }
                    else if (item.State == AttendeeState.Delete)
                    {
                        DataContext.DeleteAttendeeInfo(info);
                    }
                }
            }
        }

        /// <summary>
        /// Queues an insert, update or delete of webItem according to formMode and submits it. Any
        /// other mode, or a missing context or item, does nothing. The callback stores HasOpError
        /// and reports the error through Globals.
        /// </summary>
        internal void Submit()
        {
            if (DataContext == null || webItem == null)
                return;

            switch (formMode)
            {
                case "Add":
                    DataContext.InsertCallItem(webItem);
                    break;
                case "Edit":
                    DataContext.UpdateCallItem(webItem);
                    break;
                case "Delete":
                    DataContext.DeleteCallItem(webItem);
                    break;
                default:
                    return;
            }

            DataContext.SubmitChanges(submitOp =>
            {
                HasOpError = submitOp.HasError;

                if (HasOpError)
                    Globals.SendErrorMessage(submitOp.Error);
            });
        }

        #endregion

        #region Other methods

        /// <summary>
        /// Opens a picker view with "CallView" as the caller; the picker's answer comes back
        /// through NavigatedTo with a messageInfoType.
        /// </summary>
        private void ExecuteCommand(string viewSource)
        {
            ClearParameters();
            AddParameter(AppStrings.caller, "CallView");
            Redirect(viewSource);
        }

        /// <summary>
        /// Applies a picker's answer. A record name goes to RelatedTo only when ParentType still
        /// matches the kind of record picked, and a user name always goes to AssignedTo. Empty
        /// answers are ignored.
        /// </summary>
        private void GetMessage(string messageInfoType, string message)
        {
            if (string.IsNullOrWhiteSpace(message))
                return;

            if (messageInfoType == AppStrings.Account)
            {
                if (ParentType == "Account")
                    RelatedTo = message;
            }
            else if (messageInfoType == AppStrings.Bug)
            {
                if (ParentType == "Bug Tracker")
                    RelatedTo = message;
            }
            else if (messageInfoType == AppStrings.Case)
            {
                if (ParentType == "Case")
                    RelatedTo = message;
            }
            else if (messageInfoType == AppStrings.Contact)
            {
                if (ParentType == "Contact")
                    RelatedTo = message;
            }
            else if (messageInfoType == AppStrings.Lead)
            {
                if (ParentType == "Lead")
                    RelatedTo = message;
            }
            else if (messageInfoType == AppStrings.Opportunity)
            {
                if (ParentType == "Opportunity")
                    RelatedTo = message;
            }
            else if (messageInfoType == AppStrings.Task)
            {
                if (ParentType == "Task")
                    RelatedTo = message;
            }
            else if (messageInfoType == AppStrings.User)
            {
                AssignedTo = message;
            }
        }

        /// <summary>
        /// Reports the item that GetItem marked as open as closed, and clears the flag so the close
        /// is reported once.
        /// </summary>
        protected override void OnViewClosing()
        {
            if (isTracker)
            {
                TrackerHelper.UpdateTracker(AppStrings.Calls, webItem.Id, webItem.Subject, AppStrings.editview, false);
                isTracker = false;
            }
        }

        /// <summary>
        /// A reload parameter of "0" leaves the form as it is. Without a messageInfoType this is a
        /// fresh open: caller, mode and id are read and LoadItem resets the form. With one, a
        /// picker is returning, and only the matching field changes, so other unsaved edits are
        /// kept.
        /// </summary>
        protected override void NavigatedTo(NavigationContext navigationContext)
        {
            if (navigationContext.Parameters[AppStrings.reload] == "0")
                return;

            var source = navigationContext.Parameters[AppStrings.messageInfoType];

            if (string.IsNullOrWhiteSpace(source))
            {
                caller = navigationContext.Parameters[AppStrings.caller];
                formMode = navigationContext.Parameters["mode"];
                CallID = navigationContext.Parameters["id"];
                LoadItem();
            }
            else
            {
                var message = navigationContext.Parameters[AppStrings.msg];
                GetMessage(source, message);
            }
        }
        #endregion
    }
}
