/*
 * Drives a meeting form that adds, edits, views or deletes one meeting item and its attendee list,
 * with a free/busy timetable beside it. Navigation parameters pick the mode and meeting id,
 * LoadItem fills the bound properties from the server, and ClickOK maps them back onto the entity
 * and attendee records before submitting through the CRM domain context. Time is kept in
 * quarter-hour slots: the start hour, minute and AM/PM combos and the duration fields feed
 * StartTime and EndTime, and changes to those two values flow back into the combos and redraw the
 * timetable through UpdateTime and UpdateSchedule, with two flags stopping the loop. Attendees
 * live in a private list with insert and delete state flags; they are found with the invitee
 * search grid and merged with their busy slots. Selection views for the assigned user and the
 * related record are reached by redirect, and their answer comes in as a message that NavigatedTo
 * hands to GetMessage.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.DataAnnotations;
using System.Xml.Linq;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Regions;
using FenleRex.Base;
using FenleRex.Context;
using FenleRex.Helpers;
using FenleRex.Properties;
using FenleRex.Controls.Timetable.Models;
using FenleRex.Controls.Timetable.ViewModels;
using FenleRex.Web.Models;

namespace FenleRex.ViewModels
{
    /// <summary>
    /// View model for the meeting form. Most setters raise change notifications, and several also
    /// recompute the time range or redraw the timetable, so assigning one property here can run a
    /// chain of other setters.
    /// </summary>
    public class MeetingViewModel : ViewModelBase<MeetingViewModel>
    {
        #region Declarations

        /// <summary>
        /// Form mode from the navigation parameter. Submit, ClickOK and SetupForm compare it with
        /// Add, Edit, Delete and View; any other value gets the editable layout but is never
        /// submitted.
        /// </summary>
        private string formMode = String.Empty;
        /// <summary>
        /// Paged invitee search results. It is built only outside design mode and reloaded by
        /// LoadData with the criteria held in param.
        /// </summary>
        private PagedCollectionView data;
        /// <summary>
        /// Entity being edited. SetupForm nulls it in the default mode until MapToEntity creates it
        /// with a new id, and Submit and GetParentName stop while it is null.
        /// </summary>
        private MeetingItem webItem;
        /// <summary>
        /// Set while a start field setter or UpdateTime is changing StartTime, so that UpdateTime
        /// returns early instead of rewriting the combos in the middle of that change.
        /// </summary>
        private bool isTimeUpdating = false;
        /// <summary>
        /// Guard that keeps UpdateSchedule from re-entering itself while it fills the timetable
        /// rows.
        /// </summary>
        private bool isScheduleUpdating = false;
        /// <summary>
        /// Rows shown in the schedule control, one per attendee, with the attendee's ParentId as
        /// row id. SelectedRow also reads it to tell whether an invitee is already added.
        /// </summary>
        private ObservableCollection<ScheduleInfo> timetable;
        /// <summary>
        /// Attendees with their busy time slots and insert/delete state flags. MapToSchedule turns
        /// the state into insert and delete calls when saving.
        /// </summary>
        private List<AttendeeData> attendees;
        /// <summary>
        /// Search parameter object registered once with the paged view, so ClickSearch only has to
        /// change its Value and reload.
        /// </summary>
        private Parameter param;
        /// <summary>
        /// True after GetItem has opened the tracker entry, so OnViewClosing closes it once.
        /// </summary>
        private bool isTracker = false;
        /// <summary>
        /// View name passed in navigation. The form goes back to it on Cancel and after a
        /// successful save.
        /// </summary>
        private string caller;

        private InviteeInfo selectedRow;
        private string caption;
        private Visibility messageVisibility;
        private bool gridVisibility1;
        private bool gridVisibility2;
        private bool gridVisibility3;
        private Visibility historyVisibility;
        private Visibility okButtonVisibility;
        private string cancelButtonContent;
        /// <summary>
        /// Start and end of the meeting in quarter-hour slots from the start of the day, four per
        /// hour and 96 per day, as the duration setters and UpdateTime treat them.
        /// </summary>
        private double startTime;
        private double endTime;
        /// <summary>
        /// Horizontal scroll offset bound to the schedule control, set to 15 per slot of StartTime.
        /// </summary>
        private double hOffset;
        private string scheduleStartDate;
        private ScheduleViewModel controlViewModel;
        private string subject;
        private string startDate;
        private IEnumerable<string> startHours;
        private string startHour;
        private IEnumerable<string> startMinutes;
        private string startMinute;
        private IEnumerable<string> ampmDesignators;
        private string ampmDesignator;
        private string assignedTo;
        private string durationHours;
        private IEnumerable<string> durationMinutes;
        private string durationMinute;
        private bool reminder;
        private IEnumerable<KeyValueInfo> reminderTimeOptions;
        private string reminderTime;
        private string location;
        private IEnumerable<string> statuses;
        private string status;
        private IEnumerable<string> parentTypes;
        private string parentType;
        private string relatedTo;
        private string description;
        private string dateEntered;
        private string dateModified;
        private string firstName;
        private string lastName;
        private string email;

        #endregion

        #region Constructors

        /// <summary>
        /// Creates the commands and fixed captions. Outside design mode it also builds the
        /// timetable, the schedule control model, the attendee list and the paged invitee search.
        /// PopulateCombos and the validators run in both cases.
        /// </summary>
        public MeetingViewModel()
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

            Caption = AppStrings.MeetingCaption;
            MessageVisibility = Visibility.Collapsed;
            HistoryVisibility = Visibility.Collapsed;
            OKButtonVisibility = Visibility.Visible;
            CancelButtonContent = AppStrings.CancelButton;
            // The StartDate setter also copies the value into ScheduleStartDate and calls
            // UpdateSchedule, which does nothing yet because ControlViewModel is still unset.
            StartDate = DateTime.Now.ToShortDateString();

            if (!AppHelper.IsInDesignMode)
            {
                timetable = new ObservableCollection<ScheduleInfo>();

                // The control starts its view at hour 8; UpdateTime later moves it to four hours
                // before the meeting start.
                ControlViewModel = new ScheduleViewModel
                {
                    StartHour = 8
                };
                // Removing a row in the control marks the matching attendee as deleted through
                // Schedule_Deleted.
                ControlViewModel.ScheduleDeleted += new EventHandler<ScheduleDeletedEventArgs>(Schedule_Deleted);
                ControlViewModel.Data = timetable;

                attendees = new List<AttendeeData>();

                // data is in a DomainDataservice
                // Customize things in code so the Grid works with the data

                CrmDomainContext context = new CrmDomainContext();
                data = new PagedCollectionView();
                data.DomainContext = context;
                // Collection changes are forwarded as a change of Data, so grid bindings refresh
                // after each load.
                data.CollectionChanged += (s, e) => 
                { 
                    OnPropertyChanged("Data"); 
                };
                data.QueryName = "GetInviteeInfo";

                // Criteria stay empty until ClickSearch fills them with an XML document.
                param = new Parameter { ParameterName = "searchCriteria", Value = "" };
                data.QueryParameters.Add(param);
                // Five invitees per page.
                data.PageSize = 5;
            }
            // Runs after the collections exist, because the empty-string setters it triggers
            // recompute times and may redraw the schedule.
            PopulateCombos();

            // Besides the data annotation rules, Status must pass the combo check and
            // DurationHours the integer check; both report AppStrings.InvalidValue.
            AddAllAttributeValidators();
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
        /// Domain context used for loading and saving the meeting. LoadItem replaces it with a new
        /// instance on every visit, and it is separate from the one behind the search grid.
        /// </summary>
        internal CrmDomainContext DataContext { get; set; }

        #endregion

        #region Commands

        public ICommand OKCommand { get; set; }
        public ICommand CancelCommand { get; set; }
        public ICommand SelectAssignedToCommand { get; set; }
        public ICommand ClearAssignedToCommand { get; set; }
        public ICommand SelectRelatedToCommand { get; set; }
        public ICommand ClearRelatedToCommand { get; set; }
        public ICommand SearchCommand { get; private set; }
        public ICommand ClearCommand { get; private set; }
        public ICommand AddCommand { get; private set; }

        #endregion

        #region Grid

        public IEnumerable Data
        {
            get { return data; }
        }

        /// <summary>
        /// Id of the meeting to load, taken from the id navigation parameter; when it is blank,
        /// LoadItem loads nothing.
        /// </summary>
        public string MeetingID { get; set; }
        
        /// <summary>
        /// Setting a row recomputes its IsAdded flag from whether the timetable already has a row
        /// with the same id, so the grid can show it as added.
        /// </summary>
        public InviteeInfo SelectedRow
        {
            get 
            { 
                return selectedRow; 
            }
            set
            {
                selectedRow = value;
                if (selectedRow != null)
                    selectedRow.IsAdded = (timetable.Where(x => x.Id == selectedRow.Id)
                        .FirstOrDefault() != null);
                OnPropertyChanged(() => SelectedRow);
            }
        }

        #endregion

        #region Form layout

        public string Caption
        {
            get
            {
                return caption;
            }
            set
            {
                caption = value;
                OnPropertyChanged(() => Caption);
            }
        }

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

        public bool GridVisibility1
        {
            get
            {
                return gridVisibility1;
            }
            set
            {
                gridVisibility1 = value;
                OnPropertyChanged(() => GridVisibility1);
            }
        }

        public bool GridVisibility2
        {
            get
            {
                return gridVisibility2;
            }
            set
            {
                gridVisibility2 = value;
                OnPropertyChanged(() => GridVisibility2);
            }
        }

        public bool GridVisibility3
        {
            get
            {
                return gridVisibility3;
            }
            set
            {
                gridVisibility3 = value;
                OnPropertyChanged(() => GridVisibility3);
            }
        }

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
        /// Only a real change runs UpdateTime, which rewrites the combos and duration from the new
        /// range unless isTimeUpdating is set.
        /// </summary>
        public double StartTime
        {
            get 
            { 
                return startTime; 
            }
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

        /// <summary>
        /// Same rule as StartTime; a change here makes UpdateTime derive a new duration from the
        /// difference.
        /// </summary>
        public double EndTime
        {
            get 
            { 
                return endTime; 
            }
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

        public double HOffset
        {
            get
            {
                return hOffset;
            }
            set
            {
                hOffset = value;
                OnPropertyChanged(() => HOffset);
            }
        }

        /// <summary>
        /// The value is parsed and, if that succeeds, stored as a long date string for the header;
        /// an unparseable value is kept as given.
        /// </summary>
        public string ScheduleStartDate
        {
            get 
            { 
                return scheduleStartDate; 
            }
            set 
            {
                if (scheduleStartDate != value)
                {
                    scheduleStartDate = value;
                    DateTime? result = DateTimeHelper.ConvertToDateTime(scheduleStartDate);
                    if (result != null)
                    {
                        scheduleStartDate = ((DateTime)result).ToLongDateString();
                    }
                    OnPropertyChanged(() => ScheduleStartDate);
                }
            }
        }

        public ScheduleViewModel ControlViewModel
        {
            get 
            { 
                return controlViewModel; 
            }
            set
            {
                controlViewModel = value;

                OnPropertyChanged(() => ControlViewModel);
            }
        }

        #endregion

        #region Form fields

        [Required]
        [StringLength(50, ErrorMessageResourceName = "SubjectErrorMessage50", ErrorMessageResourceType = typeof(AppStrings))]
        [Display(Name = "Subject", ResourceType = typeof(AppStrings))]
        public string Subject
        {
            get
            {
                return subject;
            }
            set
            {
                subject = value;
                OnPropertyChanged(() => Subject);
            }
        }
        /// <summary>
        /// Every assignment, even an unchanged one, updates the header date and redraws the
        /// schedule for the new day and its neighbours.
        /// </summary>
        [Required]
        [Display(Name = "StartDate", ResourceType = typeof(AppStrings))]
        public string StartDate
        {
            get
            {
                return startDate;
            }
            set 
            {
                startDate = value;
                ScheduleStartDate = startDate;
                UpdateSchedule();
                OnPropertyChanged(() => StartDate);
            }
        }
        public IEnumerable<string> StartHours
        {
            get
            {
                return startHours;
            }
            set
            {
                startHours = value;

                OnPropertyChanged(() => StartHours);
            }
        }
        /// <summary>
        /// An empty value falls back to the first hour in StartHours, so clearing the field picks
        /// the first option instead of leaving it blank.
        /// </summary>
        public string StartHour
        {
            get
            {
                return startHour;
            }
            set
            {
                if (startHour != value)
                {
                    startHour = value;
                    if (string.IsNullOrWhiteSpace(startHour))
                    {
                        startHour = StartHours.FirstOrDefault();
                    }

                    // the viewmodel is bound to the ScheduleControl
                    // and will call UpdateTime since StartTime is changed
                    isTimeUpdating = true;
                    // With isTimeUpdating set, the StartTime setter skips UpdateTime, so the
                    // combos are not rewritten halfway through this change.
                    StartTime = DateTimeHelper.ConvertToStartTime(startHour, StartMinute, AMPMDesignator);
                    isTimeUpdating = false;
                    // EndTime keeps the current duration. If it changes, its setter runs
                    // UpdateTime, which moves the control's start hour and redraws the schedule.
                    EndTime = StartTime + DateTimeHelper.ConvertToDuration(DurationHours, DurationMinute);
                    // Scrolls the control so the new start is in view.
                    UpdateHorizontalOffset();
                    OnPropertyChanged(() => StartHour);
                }
            }
        }

        public IEnumerable<string> StartMinutes
        {
            get
            {
                return startMinutes;
            }
            set
            {
                startMinutes = value;

                OnPropertyChanged(() => StartMinutes);
            }
        }
        /// <summary>
        /// Same pattern as StartHour for the minute combo; an empty value becomes the first entry
        /// in StartMinutes.
        /// </summary>
        public string StartMinute
        {
            get
            {
                return startMinute;
            }
            set
            {
                if (startMinute != value)
                {
                    startMinute = value;
                    if (string.IsNullOrWhiteSpace(startMinute))
                    {
                        startMinute = StartMinutes.FirstOrDefault();
                    }

                    // the viewmodel is bound to the ScheduleControl
                    // and will call UpdateTime since StartTime is changed
                    isTimeUpdating = true;
                    StartTime = DateTimeHelper.ConvertToStartTime(StartHour, startMinute, AMPMDesignator);
                    isTimeUpdating = false;
                    EndTime = StartTime + DateTimeHelper.ConvertToDuration(DurationHours, DurationMinute);
                    UpdateHorizontalOffset();
                    OnPropertyChanged(() => StartMinute);
                }
            }
        }
        public IEnumerable<string> AMPMDesignators
        {
            get
            {
                return ampmDesignators;
            }
            set
            {
                ampmDesignators = value;

                OnPropertyChanged(() => AMPMDesignators);
            }
        }
        /// <summary>
        /// Same pattern for the AM/PM combo; an empty value becomes the first entry in
        /// AMPMDesignators.
        /// </summary>
        public string AMPMDesignator
        {
            get
            {
                return ampmDesignator;
            }
            set
            {
                if (ampmDesignator != value)
                {
                    ampmDesignator = value;
                    if (string.IsNullOrWhiteSpace(ampmDesignator))
                    {
                        ampmDesignator = AMPMDesignators.FirstOrDefault();
                    }

                    // the viewmodel is bound to the ScheduleControl
                    // and will call UpdateTime since StartTime is changed
                    isTimeUpdating = true;
                    StartTime = DateTimeHelper.ConvertToStartTime(StartHour, StartMinute, ampmDesignator);
                    isTimeUpdating = false;
                    EndTime = StartTime + DateTimeHelper.ConvertToDuration(DurationHours, DurationMinute);
                    UpdateHorizontalOffset();
                    OnPropertyChanged(() => AMPMDesignator);
                }
            }
        }
        [StringLength(25, ErrorMessageResourceName = "AssignedToErrorMessage", ErrorMessageResourceType = typeof(AppStrings))]
        [Display(Name = "AssignedTo", ResourceType = typeof(AppStrings))]
        public string AssignedTo
        {
            get
            {
                return assignedTo;
            }
            set
            {
                assignedTo = value;
                // Redraws because each row's IsOwner flag compares the attendee's user name with
                // AssignedTo.
                UpdateSchedule();
                OnPropertyChanged(() => AssignedTo);
            }
        }
        /// <summary>
        /// Adds 4 slots per hour and one per whole 15 minutes to StartTime; text that does not
        /// convert to an integer counts as zero. For example, StartTime 40 with DurationHours 1 and
        /// DurationMinute 30 gives EndTime 40 + 4 + 2 = 46.
        /// </summary>
        public string DurationHours
        {
            get
            {
                return durationHours;
            }
            set
            {
                if (durationHours != value)
                {
                    double hInc = 0;
                    int? h = AppHelper.ConvertToInteger(value);
                    if (h != null)
                    {
                        hInc = 4.0 * h.Value;
                    }

                    int mInc = 0;
                    int? m = AppHelper.ConvertToInteger(DurationMinute);
                    if (m != null)
                    {
                        // Integer division drops partial quarters, so 20 minutes adds one slot.
                        mInc = m.Value / 15;
                    }

                    // The new hours are stored only after the end time has been computed from the
                    // incoming value and the current minutes.
                    durationHours = value;
                    // If the end changes, setting EndTime runs UpdateTime, which writes the
                    // duration fields back; the equality guard above stops an unchanged write from
                    // recomputing.
                    EndTime = StartTime + hInc + mInc;
                    OnPropertyChanged(() => DurationHours);
                }
            }
        }

        public IEnumerable<string> DurationMinutes
        {
            get
            {
                return durationMinutes;
            }
            set
            {
                durationMinutes = value;

                OnPropertyChanged(() => DurationMinutes);
            }
        }
        /// <summary>
        /// An empty value falls back to the first DurationMinutes entry. The end time is then
        /// recomputed as in DurationHours, but with the minutes taken from the new value.
        /// </summary>
        public string DurationMinute
        {
            get
            {
                return durationMinute;
            }
            set
            {
                if (durationMinute != value)
                {
                    durationMinute = value;
                    if (string.IsNullOrWhiteSpace(durationMinute))
                    {
                        durationMinute = DurationMinutes.FirstOrDefault();
                    }

                    int mInc = 0;
                    int? m = AppHelper.ConvertToInteger(durationMinute);
                    if (m != null)
                    {
                        mInc = m.Value / 15;
                    }

                    double hInc = 0;
                    int? h = AppHelper.ConvertToInteger(DurationHours);
                    if (h != null)
                    {
                        hInc = 4.0 * h.Value;
                    }

                    EndTime = StartTime + hInc + mInc;
                    OnPropertyChanged(() => DurationMinute);
                }
            }
        }
        public bool Reminder
        {
            get 
            {
                return reminder;
            }
            set
            {
                reminder = value;
                OnPropertyChanged(() => Reminder);
            }
        }
        public IEnumerable<KeyValueInfo> ReminderTimeOptions
        {
            get
            {
                return reminderTimeOptions;
            }
            set
            {
                reminderTimeOptions = value;

                OnPropertyChanged(() => ReminderTimeOptions);
            }
        }
        /// <summary>
        /// Text of the chosen reminder option. Clear and PopulateCombos reset it to "60", and
        /// MapToEntity converts it to an integer when Reminder is on.
        /// </summary>
        public string ReminderTime
        {
            get
            {
                return reminderTime;
            }
            set
            {
                reminderTime = value;

                OnPropertyChanged(() => ReminderTime);
            }
        }
        public string Location
        {
            get
            {
                return location;
            }
            set
            {
                location = value;

                OnPropertyChanged(() => Location);
            }
        }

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
        /// No equality guard: any empty assignment falls back to the first entry in Statuses, so
        /// Statuses must be set first, as PopulateCombos does.
        /// </summary>
        public string Status
        {
            get
            {
                return status;
            }
            set
            {
                status = value;
                if (string.IsNullOrWhiteSpace(status))
                {
                    status = Statuses.FirstOrDefault();
                }
                OnPropertyChanged(() => Status);
            }
        }
        public IEnumerable<string> ParentTypes 
        {
            get
            {
                return parentTypes;
            }
            set
            {
                parentTypes = value;

                OnPropertyChanged(() => ParentTypes);
            }
        }

        /// <summary>
        /// An empty value falls back to the first ParentTypes entry. The chosen text decides which
        /// selection view ClickSelectRelatedTo opens and which replies GetMessage accepts.
        /// </summary>
        public string ParentType
        {
            get
            {
                return parentType;
            }
            set
            {
                parentType = value;
                if (string.IsNullOrWhiteSpace(parentType))
                {
                    parentType = ParentTypes.FirstOrDefault();
                }
                OnPropertyChanged(() => ParentType);
            }
        }
        /// <summary>
        /// Display name of the related record. MapToEntity compares it with the stored ParentName
        /// to decide whether the link changed.
        /// </summary>
        public string RelatedTo
        {
            get
            {
                return relatedTo;
            }
            set
            {
                relatedTo = value;
                OnPropertyChanged(() => RelatedTo);
            }
        }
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
        /// Date with the user name, formatted by AppHelper.GetFormatDate in GetItem.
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

        /// <summary>
        /// The search fields return an empty string for null, so ClickSearch can put them straight
        /// into XML attributes, which cannot take null values.
        /// </summary>
        public string FirstName
        {
            get
            {
                return firstName ?? string.Empty;
            }
            set
            {
                firstName = value;

                OnPropertyChanged(() => FirstName);
            }
        }

        public string LastName
        {
            get
            {
                return lastName ?? string.Empty;
            }
            set
            {
                lastName = value;

                OnPropertyChanged(() => LastName);
            }
        }

        public string Email
        {
            get 
            {
                return email ?? string.Empty;
            }
            set
            {
                email = value;

                OnPropertyChanged(() => Email);
            }
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Clear view properties
        /// </summary>
        private void Clear()
        {
            // work around why the validator not detecting null property
            Subject = string.Empty;
            // StartDate is given today's date and then an empty string, so it changes twice, and
            // each assignment also calls UpdateSchedule.
            StartDate = DateTime.Now.Date.ToString();
            StartDate = string.Empty;
            // For each combo field below, an empty assignment makes its setter pick the first list
            // entry.
            StartHour = string.Empty;
            StartMinute = string.Empty;
            AMPMDesignator = string.Empty;
            // The current user becomes the default assignee; SetupForm then also uses this value
            // as the user name of the first attendee.
            AssignedTo = AppHelper.CurrentUser.UserName;
            DurationHours = string.Empty;
            DurationMinute = string.Empty;
            Reminder = false;
            ReminderTime = "60";
            Location = string.Empty;
            Status = string.Empty;
            ParentType = string.Empty;
            RelatedTo = string.Empty;
            Description = string.Empty;
            // Both lists are emptied in place; timetable is the collection given to
            // ControlViewModel.Data, so it is cleared rather than replaced.
            attendees.Clear();
            timetable.Clear();
        }

        /// <summary>
        /// Goes back to the caller view without saving.
        /// </summary>
        private void ClickCancel()
        {
            CloseView(caller, false);
        }

        /// <summary>
        /// In Delete mode, confirms the delete. Otherwise it validates, saves when something
        /// changed, and returns to the caller with the meeting in Edit mode.
        /// </summary>
        private void ClickOK()
        {
            // if delete mode, then delete the item
            if (formMode == "Delete")
            {
                // Submit sends the delete of webItem, and HasOpError is set in its completion
                // callback.
                Submit();
                // without an error on submit the view is closed
                // and the MeetingsView is shown
                if (!HasOpError)
                {
                    // After a successful delete there is no item left to show, so the view closes
                    // to MeetingsView instead of the caller.
                    CloseView("MeetingsView", true);
                }
            }
            else
            {
                // Runs every validator before saving; any error keeps the form open.
                ValidateAll();
                if (!HasErrors)
                {
                    // An unchanged form skips the server call but still redirects.
                    if (IsDirty)
                    {
                        Update();
                    }
                    // redirect to a non-editable view of the saved item
                    if (!HasOpError)
                    {
                        // The caller receives MeetingView as the message type and Edit as the
                        // mode.
                        ClearParameters();
                        AddParameter(AppStrings.messageInfoType, "MeetingView");
                        AddParameter(AppStrings.mode, "Edit");
                        Redirect(caller);
                    }
                }
            }
        }

        /// <summary>
        /// Opens the user picker. A User message later received in NavigatedTo is what sets
        /// AssignedTo.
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
        /// Picks the selection view that matches ParentType; any value not listed, including an
        /// empty one, opens the account view.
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

        // Grid button
        private void ClickSearch()
        {
            // With all three fields blank, the previous criteria and results are left as they are.
            if (string.IsNullOrWhiteSpace(FirstName) &&
                string.IsNullOrWhiteSpace(LastName) &&
                string.IsNullOrWhiteSpace(Email))
            {
                return;
            }
            // Criteria go as a Criteria root with one Data element holding FirstName, LastName and
            // Email attributes, each possibly empty.
            XDocument doc = new XDocument(
                new XElement("Criteria",
                    new XElement("Data",
                        new XAttribute("FirstName", FirstName),
                        new XAttribute("LastName", LastName),
                        new XAttribute("Email", Email)
                    )
                )
            );
            // param is the object already in the view's query parameters, so changing Value is
            // enough before reloading.
            param.Value = doc.ToString();
            LoadData();
        }

        private void ClickClear()
        {
            // Only the search fields are cleared; the loaded results stay until the next search.
            FirstName = LastName = Email = string.Empty;
        }

        /// <summary>
        /// Adds the selected invitee as an attendee and flags the row as added; with no selection
        /// it does nothing.
        /// </summary>
        private void ClickAdd()
        {
            InviteeInfo selected = SelectedRow;
            if (selected == null)
            {
                return;
            }
            selected.IsAdded = true;
            AddAttendee(selected);
        }

        /// <summary>
        /// Update labels, sets, and default values
        /// </summary>
        private void SetupForm()
        {
            // The caption format is filled with the mode text.
            Caption = string.Format(AppStrings.MeetingCaptionFormat, formMode);
            // Clears any earlier submit error before the form is reused.
            HasOpError = false;
            // Clear runs before the mode switch, so the default branch writes its new values on
            // top of a cleared form.
            Clear();
            // Delete shows the confirmation message and hides the grids. View hides the grids and
            // OK and shows history. Every other mode, including Add and Edit, is editable.
            switch (formMode)
            {
                case "Delete":
                    MessageVisibility = Visibility.Visible;
                    GridVisibility1 = GridVisibility2 = GridVisibility3 = false;
                    HistoryVisibility = Visibility.Collapsed;
                    OKButtonVisibility = Visibility.Visible;
                    CancelButtonContent = AppStrings.CancelButton;
                    break;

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
                    // With the old entity dropped, MapToEntity creates a new one unless LoadItem
                    // then loads an existing item.
                    webItem = null;

                    // The start fields default to the current time, converted by DateTimeHelper
                    // from the UTC clock.
                    DateTimeInfo info = DateTimeHelper.ConvertToDateTimeInfo(DateTime.UtcNow);
                    StartDate = info.Date;
                    StartHour = info.Hour;
                    StartMinute = info.Minute;
                    AMPMDesignator = info.AMPMDesignator;

                    WebUserInfo user = AppHelper.CurrentUser;
                    // The current user is added as the first attendee, with AssignedTo as the user
                    // name, so UpdateSchedule marks that row as the owner.
                    InviteeInfo inviteeInfo = new InviteeInfo
                    {
                        Id = user.UserId,
                        Subject = user.FullName,
                        ParentType = "Users",
                        UserName = AssignedTo
                    };
                    AddAttendee(inviteeInfo);
                    break;
            }
        }

        /// <summary>
        /// Anytime form is visited will have to load the webItem and update
        /// the backing model.
        /// Also the combos need to be refreshed
        /// </summary>
        private void LoadItem()
        {
            // Each visit gets a new context, and SetupForm then resets the form for the mode.
            DataContext = new CrmDomainContext();
            SetupForm();
            // Without an id, as for a new meeting, the form keeps the defaults from SetupForm.
            if (String.IsNullOrWhiteSpace(MeetingID))
            {
                return;
            }
            IQueryable<MeetingItem> qry = DataContext.GetMeetingItem(MeetingID);
            if (qry == null)
            {
                return;
            }
            webItem = (from service in qry select service)
                .FirstOrDefault();
            // GetItem fills the fields; then the parent name and the stored attendees, with their
            // busy slots, are loaded.
            GetItem();
            GetParentName();

            IQueryable<AttendeeInfo> attendeeInfos = DataContext.GetMeetingAttendeeInfo(MeetingID);
            GetAttendeeInfo(attendeeInfos);
            // Reset last, after all the loading assignments, so the form starts unchanged.
            IsDirty = false;
        }

        /// <summary>
        /// Populate the backing model
        /// </summary>
        private void GetItem()
        {
            // Nothing is shown when the query found no meeting.
            if (webItem == null)
            {
                return;
            }

            Subject = webItem.Subject;
            // The stored start is split into the date, hour, minute and AM/PM strings used by the
            // combos.
            DateTimeInfo info = DateTimeHelper.ConvertToDateTimeInfo(webItem.StartDateTime);
            StartDate = info.Date;
            StartHour = info.Hour;
            StartMinute = info.Minute;
            AMPMDesignator = info.AMPMDesignator;
            AssignedTo = webItem.AssignedTo;
            DurationHours = webItem.DurationHours.ToString();
            // Minutes are formatted with two digits, so 5 becomes 05.
            DurationMinute = string.Format("{0:00}", webItem.DurationMinutes);

            int? remindTime = webItem.ReminderTime;
            // Reminder is off only for the stored value -1, which MapToEntity writes when the
            // reminder is off; a null value turns it on.
            Reminder = (remindTime == -1 && remindTime != null) ? false : true;
            if (Reminder)
            {
                // For a null stored value this sets an empty string, since a nullable without a
                // value formats as empty text.
                ReminderTime = webItem.ReminderTime.ToString();
            }
            Location = webItem.Location;
            Status = webItem.Status;
            ParentType = webItem.ParentType;
            Description = webItem.Description;
            DateEntered = AppHelper.GetFormatDate(
                webItem.DateEntered, webItem.CreatedByUser);
            DateModified = AppHelper.GetFormatDate(
                webItem.DateModified, webItem.ModifiedByUser);

            // Delete mode opens no tracker entry, so OnViewClosing has nothing to close for it.
            if (formMode != "Delete")
            {
                isTracker = true;
                TrackerHelper.UpdateTracker(AppStrings.Meetings,
                    webItem.Id, webItem.Subject, AppStrings.editview, true);
            }
        }

        /// <summary>
        /// Looks up the display name of the related record by type and id and shows it in
        /// RelatedTo. It stops quietly when there is no context, item, parent id, query or row.
        /// </summary>
        private void GetParentName()
        {
            if ((DataContext == null) || (webItem == null))
            {
                return;
            }
            if (String.IsNullOrWhiteSpace(webItem.ParentId))
            {
                return;
            }
            IQueryable<ParentInfo> qry =
                DataContext.GetParentName(webItem.ParentType, webItem.ParentId);
            if (qry == null)
            {
                return;
            }
            ParentInfo parent = (from row in qry select row)
                .FirstOrDefault();
            if (parent != null)
            {
                RelatedTo = parent.ParentName;
            }
        }

        /// <summary>
        /// Merges query rows into the attendee list by ParentId. Rows without a start time are
        /// skipped; a new ParentId creates an attendee with state None; a known one gains the slot
        /// unless Contains finds it already there. Attendees added through AddAttendee already
        /// exist, so their rows only add slots and keep the Inserted state. The schedule is redrawn
        /// at the end.
        /// </summary>
        private void GetAttendeeInfo(IQueryable<AttendeeInfo> qry)
        {
            foreach (var item in qry)
            {
                AttendeeData match;
                if (item.StartTime != null)
                {
                    ScheduleTimeSlot slot = new ScheduleTimeSlot(item);
                    match = attendees.Where(x => x.Info.ParentId == item.ParentId)
                        .FirstOrDefault();
                    if (match == null)
                    {
                        match = new AttendeeData
                        {
                            Info = item,
                            State = AttendeeProc.None
                        };
                        match.TimeSlots.Add(slot);
                        attendees.Add(match);
                    }
                    else if (!match.TimeSlots.Contains(slot))
                    {
                        match.TimeSlots.Add(slot);
                    }
                }
            }
            UpdateSchedule();
        }

        /// <summary>
        /// Populate combo item sources
        /// </summary>
        private void PopulateCombos()
        {
            // work-around to allow calendar control update its data binding
            HOffset += 0.01;

            // Item sources are set before the selections below, because the selection setters fall
            // back to the first entry of these lists.
            StartHours = Globals.Hours;
            StartMinutes = Globals.DurationIntervals;
            AMPMDesignators = Globals.AMPMDesignators;
            DurationMinutes = Globals.DurationIntervals;
            Statuses = Globals.CallStatuses;
            ReminderTimeOptions = Globals.ReminderTimeOptions;
            ParentTypes = Globals.ParentTypes;

            // Each assignment in the chain passes on the empty string itself, not a getter's
            // result, so every setter gets empty input and picks its own first entry; Location
            // simply becomes empty.
            StartHour = StartMinute = AMPMDesignator = DurationMinute
                = Location = Status = ParentType = string.Empty;
            ReminderTime = "60";
        }

        /// <summary>
        /// Called by ClickOK. Backing model is updated and sent up for update.
        /// </summary>
        private void Update()
        {
            // Nothing is saved if LoadItem has not created a context.
            if (DataContext == null)
            {
                return;
            }
            string userId = AppHelper.CurrentUser.UserId;
            DateTime dtUTC = DateTime.UtcNow;
            // MapToEntity runs first so that a new meeting already has its id when MapToSchedule
            // sets it as the attendees' OwnerId.
            MapToEntity(userId, dtUTC);
            MapToSchedule();
            // TrackerHelper.SetTracker is given the same context before Submit calls SubmitChanges
            // on it.
            TrackerHelper.SetTracker(DataContext, AppStrings.Meetings,
                webItem.Id, webItem.Subject, AppStrings.save);
            Submit();
         }

        /// <summary>
        /// Update an existing entity
        /// </summary>
        private void MapToEntity(string userId, DateTime dtUTC)
        {
            // A missing entity means a new meeting: it gets a new GUID id and creation fields,
            // while an existing one keeps its own.
            if (webItem == null)
            {
                webItem = new MeetingItem();
                webItem.Id = Guid.NewGuid().ToString();
                webItem.CreatedBy = userId;
                webItem.DateEntered = dtUTC;
            }

            webItem.ModifiedUserId = userId;
            webItem.DateModified = dtUTC;
            webItem.Subject = Subject;

            // The combo strings are combined into one date and converted to UTC for storage, the
            // reverse of the split in GetItem.
            DateTimeInfo info = new DateTimeInfo();
            info.Date = StartDate;
            info.Hour = StartHour;
            info.Minute = StartMinute;
            info.AMPMDesignator = AMPMDesignator;
            webItem.StartDateTime = DateTimeHelper.ConvertToUtcDateTime(info);
            webItem.AssignedTo = AssignedTo;
            webItem.DurationHours = AppHelper.ConvertToInteger(DurationHours);
            webItem.DurationMinutes = AppHelper.ConvertToInteger(DurationMinute);
            // -1 marks a meeting without a reminder.
            webItem.ReminderTime = (Reminder) ? AppHelper.ConvertToInteger(ReminderTime) : -1;
            webItem.Location = Location;
            webItem.Status = Status;
            // When the related name or type has changed, the stored ParentId is cleared and only
            // the new name and type are kept.
            if ((webItem.ParentName != RelatedTo) ||
                (webItem.ParentType != ParentType))
            {
                webItem.ParentType = ParentType;
                webItem.ParentId = string.Empty;
                webItem.ParentName = RelatedTo;
            }
            webItem.Description = Description;
        }

        /// <summary>
        /// Turns attendee states into context calls. Inserted adds a new attendee record owned by
        /// this meeting and Deleted removes the record; None, NoChangeReadOnly and any combined
        /// flag value send nothing.
        /// </summary>
        private void MapToSchedule()
        {
            if (webItem == null)
            {
                return;
            }
            foreach (AttendeeData match in attendees)
            {
                if ((match.State != AttendeeProc.None) &&
                    (match.State != AttendeeProc.NoChangeReadOnly))
                {
                    AttendeeInfo item = match.Info;
                    switch (match.State)
                    {
                        case AttendeeProc.Inserted:
                            // Each inserted attendee gets its own GUID and is linked to the
                            // meeting with owner type Meetings.
                            item.Id = System.Guid.NewGuid().ToString();
                            item.OwnerId = webItem.Id;
                            item.OwnerType = "Meetings";
                            DataContext.InsertAttendeeInfo(item);
                            break;

                        case AttendeeProc.Deleted:
                            DataContext.DeleteAttendeeInfo(item);
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Submit record to the server
        /// </summary>
        internal void Submit()
        {
            // Without a context or an entity there is nothing to send.
            if ((DataContext == null) || (webItem == null))
            {
                return;
            }
            // The mode picks insert, update or delete; View and any other mode return without
            // sending.
            if (formMode == "Add")
            {
                DataContext.InsertMeetingItem(webItem);
            }
            else if (formMode == "Edit")
            {
                DataContext.UpdateMeetingItem(webItem);
            }
            else if (formMode == "Delete")
            {
                DataContext.DeleteMeetingItem(webItem);
            }
            else
            {
                return;
            }

            // HasOpError is set from the completion callback, and any error is reported through
            // Globals.SendErrorMessage.
            DataContext.SubmitChanges(submitOp =>
            {
                HasOpError = submitOp.HasError;
                if (HasOpError)
                {
                    Globals.SendErrorMessage(submitOp.Error);
                }
            });
        }

        /// <summary>
        /// Perform the command
        /// </summary>
        /// <param name="viewSource"></param>
        private void ExecuteCommand(string viewSource)
        {
            // The navigation parameters are rebuilt, so only the caller name MeetingView is passed
            // to the selection view.
            ClearParameters();
            AddParameter(AppStrings.caller, "MeetingView");
            Redirect(viewSource);
        }

        private void GetMessage(string messageInfoType, string message)
        {
            // An empty reply changes nothing.
            if (string.IsNullOrWhiteSpace(message))
            {
                return;
            }
            // Each record type is accepted only while ParentType still matches it, so a reply for
            // another type is ignored; a User reply always sets AssignedTo.
            if (messageInfoType == AppStrings.Account)
            {
                if (ParentType == "Account")
                {
                    RelatedTo = message;
                }
            }
            else if (messageInfoType == AppStrings.Bug)
            {
                if (ParentType == "Bug Tracker")
                {
                    RelatedTo = message;
                }
            }
            else if (messageInfoType == AppStrings.Case)
            {
                if (ParentType == "Case")
                {
                    RelatedTo = message;
                }
            }
            else if (messageInfoType == AppStrings.Contact)
            {
                if (ParentType == "Contact")
                {
                    RelatedTo = message;
                }
            }
            else if (messageInfoType == AppStrings.Lead)
            {
                if (ParentType == "Lead")
                {
                    RelatedTo = message;
                }
            }
            else if (messageInfoType == AppStrings.Opportunity)
            {
                if (ParentType == "Opportunity")
                {
                    RelatedTo = message;
                }
            }
            else if (messageInfoType == AppStrings.Task)
            {
                if (ParentType == "Task")
                {
                    RelatedTo = message;
                }
            }
            else if (messageInfoType == AppStrings.User)
            {
                AssignedTo = message;
            }
        }

        /// <summary>
        /// Closes the tracker entry opened in GetItem, once per load.
        /// </summary>
        protected override void OnViewClosing()
        {
            if (isTracker)
            {
                TrackerHelper.UpdateTracker(AppStrings.Meetings,
                    webItem.Id, webItem.Subject, AppStrings.editview, false);
                isTracker = false;
            }
        }

        /// <summary>
        /// Converts the StartTime and EndTime pair back into the start combos and duration fields,
        /// then moves the control's first hour and redraws the schedule.
        /// </summary>
        private void UpdateTime()
        {
            if (isTimeUpdating) return;

            // Marks this method as running before it writes the combo and duration fields, whose
            // setters may assign StartTime and EndTime again.
            isTimeUpdating = true;
            TimeRangeInfo time = DateTimeHelper.ConvertToTimeRangeInfo(StartTime, EndTime);
            StartHour = time.StartHour;
            StartMinute = time.StartMinute;
            AMPMDesignator = time.AMPMDesignator;
            DurationHours = time.DurationHours;
            DurationMinute = time.DurationMinutes;
            if (ControlViewModel != null)
            {
                // The control starts four hours before the meeting's hour and wraps past midnight:
                // StartTime 40 gives hour 10 and a control hour of 6, while StartTime 8 gives 2 -
                // 4 = -2, which becomes 22.
                int cvmStartTime = ((int)(StartTime / 4.0)) - 4;
                if (cvmStartTime < 0)
                {
                    cvmStartTime += 24;
                }
                ControlViewModel.StartHour = cvmStartTime;
                UpdateSchedule();
            }
            isTimeUpdating = false;
        }

        /// <summary>
        /// Scrolls the control by 15 units per quarter-hour slot, so StartTime 40 gives an offset
        /// of 600.
        /// </summary>
        private void UpdateHorizontalOffset()
        {
            HOffset = StartTime * 15;
        }
        
        /// <summary>
        /// Mark attendee as deleted in the backing store.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Schedule_Deleted(object sender, ScheduleDeletedEventArgs e)
        {
            // The deleted row's id is the attendee's ParentId, since UpdateSchedule uses ParentId
            // for timetable row ids.
            AttendeeData match = attendees.Where(x => x.Info.ParentId == e.Item.Id).FirstOrDefault();
            if (match == null)
            {
                return;
            }
            // Adds the Deleted flag and keeps the other flags, so AddAttendee can clear it again.
            // An inserted attendee that is then deleted carries both flags, and MapToSchedule
            // sends nothing for it.
            match.State = match.State | AttendeeProc.Deleted;
            IsDirty = true;
        }

        /// <summary>
        /// Adds a new invitee as an Inserted attendee and loads its busy slots; for a known invitee
        /// it only clears the Deleted flag and redraws. Null does nothing.
        /// </summary>
        private void AddAttendee(InviteeInfo info)
        {
            if (info == null)
            {
                return;
            }
            // Re-adding an attendee that was removed clears its Deleted flag and keeps the rest of
            // its state, so the attendee is drawn again.
            AttendeeData match = attendees.Where(x => x.Info.ParentId == info.Id).FirstOrDefault();
            if (match == null)
            {
                AttendeeInfo attendeeInfo = new AttendeeInfo
                {
                    ParentId = info.Id,
                    ParentType = info.ParentType,
                    Subject = info.Subject,
                    UserName = info.UserName
                };
                AttendeeData data = new AttendeeData
                {
                    Info = attendeeInfo,
                    State = AttendeeProc.Inserted
                };
                // Added before the busy-time query, so GetAttendeeInfo finds this entry and
                // attaches slots to it instead of creating a second one with state None.
                attendees.Add(data);

                // after adding in the attendee we get its free/busy information
                IQueryable<AttendeeInfo> attendeeInfos =
                    DataContext.GetMeetingAttendeeInfoByType(info.Id, info.ParentType);
                GetAttendeeInfo(attendeeInfos);
            }
            else
            {
                match.State = match.State & ~AttendeeProc.Deleted;
                UpdateSchedule();
            }
        }

        /// <summary>
        /// Rebuilds the busy columns of every non-deleted attendee row for the start date and the
        /// days before and after it, then overlays the meeting's own range on each row.
        /// </summary>
        private void UpdateSchedule()
        {
            if ((ControlViewModel == null) || (isScheduleUpdating))
            {
                return;
            }
            isScheduleUpdating = true;
            // An unparseable StartDate leaves the timetable untouched.
            DateTime? result = DateTimeHelper.ConvertToDateTime(StartDate);
            if (result == null)
            {
                isScheduleUpdating = false;
                return;
            }
            DateTime current = (DateTime)result;
            DateTime prev = current.AddDays(-1);
            DateTime next = current.AddDays(1);

            // goodStart is the slot just before the control's first column, taken from the
            // previous day (96 slots back) when the meeting lies before the control's start hour,
            // as after the wrap in UpdateTime. StartTime 40 with control hour 6 gives 24 - 1 = 23,
            // so the start column is 17; StartTime 8 with hour 22 gives 88 - 96 - 1 = -9, again
            // column 17.
            int goodStart = ControlViewModel.StartHour * 4;
            if (StartTime < goodStart)
            {
                goodStart -= 96;
            }
            goodStart--;

            foreach (AttendeeData item in attendees)
            {
                // time slot for the deleted record needs to be cleared
                if ((item.State & AttendeeProc.Deleted) == AttendeeProc.Deleted)
                {
                    continue;
                }
                ScheduleInfo schedule = timetable
                    .Where(x => x.Id == item.Info.ParentId).FirstOrDefault();
                if (schedule == null)
                {
                    schedule = new ScheduleInfo();
                    schedule.Id = item.Info.ParentId;
                    schedule.ContactName = item.Info.Subject;
                    timetable.Add(schedule);
                }
                // IsOwner is recomputed on every redraw from AssignedTo.
                schedule.IsOwner = (item.Info.UserName == AssignedTo);
                // The row is reset with code 9 before this draw writes its marks.
                schedule.ResetColumns("9");
                foreach (ScheduleTimeSlot slot in item.TimeSlots)
                {
                    if (slot.StartDate == null)
                    {
                        continue;
                    }
                    // only the time range on the viewmodel timetable dates are considered
                    if ((prev > slot.StartDate.Value.Date) || (slot.StartDate.Value.Date > next))
                    {
                        continue;
                    }
                    // Busy slots are written with code 7. A slot on the previous day is shifted 96
                    // columns left and one on the next day 96 columns right, so the three days
                    // line up on one axis.
                    for (int col = slot.StartTime; col < slot.EndTime; col++)
                    {
                        int relativeColumn = col - goodStart;
                        if (slot.StartDate.Value.Date == prev)
                        {
                            relativeColumn -= 96;
                        }
                        if (slot.StartDate.Value.Date == next)
                        {
                            relativeColumn += 96;
                        }
                        schedule.SetColumnValue(relativeColumn, "7");
                    }
                }

                // show the new time range for our own schedule
                if ((StartTime == EndTime) || ((StartTime + 1) == EndTime))
                {
                    // A meeting of zero or one slot gets a single code 3 mark at its start column.
                    schedule.SetColumnValue((int)StartTime - goodStart, "3");
                }
                else
                {
                    // Longer meetings fill the slots after the start with 8, then overwrite the
                    // first slot with 1 and the last with 2. StartTime 40 to EndTime 46 with
                    // goodStart 23 marks column 17 as 1, 18 to 21 as 8 and 22 as 2.
                    for (int col = ((int)StartTime + 1); col < EndTime; col++)
                    {
                        schedule.SetColumnValue(col - goodStart, "8");
                    }
                    schedule.SetColumnValue((int)StartTime - goodStart, "1");
                    schedule.SetColumnValue((int)EndTime - goodStart - 1, "2");
                }
            }
            isScheduleUpdating = false;
        }

        /// <summary>
        /// Reloads the search results with the current param value; it does nothing in design mode,
        /// where data is not built.
        /// </summary>
        private void LoadData()
        {
            if (data != null)
            {
                data.Load();
            }
        }
        #endregion

        #region Regions

        /// <summary>
        /// Handles two kinds of arrival. A fresh open, with no message type, reads caller, mode and
        /// id and reloads the form; a return from a selection view carries a message type and text
        /// for GetMessage. A reload parameter of "0" leaves the form as it was.
        /// </summary>
        protected override void NavigatedTo(NavigationContext navigationContext)
        {
            if (navigationContext.Parameters[AppStrings.reload] == "0")
                return;
            string messageInfoType = navigationContext.Parameters[AppStrings.messageInfoType];
            if (String.IsNullOrWhiteSpace(messageInfoType))
            {
                caller = navigationContext.Parameters[AppStrings.caller];
                formMode = navigationContext.Parameters["mode"];
                MeetingID = navigationContext.Parameters["id"];
                LoadItem();
            }
            else
            {
                string message = navigationContext.Parameters[AppStrings.msg];
                GetMessage(messageInfoType, message);
            }
        }
        #endregion
    }
}
