/*
 * Backs a form for adding a call or a meeting, with the start time split into date, hour, minute
 * and AM/PM selections. The constructor wires commands, fills the option lists and registers
 * validation. NavigatedTo then takes one of two paths: it resets the form from a startDate
 * parameter through SetupForm, which also creates the CrmDomainContext, or it applies a value
 * returned after ExecuteCommand opened a selector view. On OK, validation runs, and a dirty form
 * is mapped to a new CallItem or MeetingItem according to CallMode, tracked and submitted. The
 * view then redirects to the calendar with the id and mode.
 */
namespace FenleRex.ViewModels
{
   using System;
   using System.Collections.Generic;
   using System.ComponentModel.DataAnnotations;
   using System.Linq;
   using System.Linq.Expressions;
   using System.Windows;
   using System.Windows.Input;
   using FenleRex.Base;
   using FenleRex.Context;
   using FenleRex.Helpers;
   using FenleRex.Properties;
   using FenleRex.Web.Models;
   using Microsoft.Practices.Prism.Commands;
   using Microsoft.Practices.Prism.Regions;

   public class AppointmentViewModel : ViewModelBase<AppointmentViewModel>
   {
      #region Constructors

      public AppointmentViewModel()
      {
         // Combo lists are filled by PopulateCombos before any selection setter runs its fallback,
         // because StartHour, Status and the other selection setters read their list when given an
         // empty value.
         this.OKCommand = new DelegateCommand(this.ClickOK);
         this.CancelCommand = new DelegateCommand(this.ClickCancel);
         this.SelectAssignedToCommand = new DelegateCommand(this.ClickSelectAssignedTo);
         this.ClearAssignedToCommand = new DelegateCommand(this.ClickClearAssignedTo);
         this.SelectRelatedToCommand = new DelegateCommand(this.ClickSelectRelatedTo);
         this.ClearRelatedToCommand = new DelegateCommand(this.ClickClearRelatedTo);

         this.Caption = AppStrings.AppointmentAdd;
         this.CallMode = true;
         // Today's date in the current culture's short format; SetupForm later replaces it with
         // the date taken from navigation.
         this.StartDate = DateTime.Now.ToShortDateString();

         this.PopulateCombos();
         this.AddAllAttributeValidators();
         // Added on top of the attribute rules, so Status shows AppStrings.InvalidValue whenever
         // Globals.IsComboInvalid reports its current value as invalid.
         this.AddValidationFor(() => this.Status)
              .When(x => Globals.IsComboInvalid(x.Status))
              .Show(AppStrings.InvalidValue);
      }

      #endregion

      #region Properties
      /// <summary>
      /// Gets or sets DataContext - The current DomainContext.
      /// </summary>
      internal CrmDomainContext DataContext { get; set; }

      /// <summary>
      /// Gets or sets OKCommand.
      /// </summary>
      public ICommand OKCommand { get; set; }

      /// <summary>
      /// Gets or sets CancelCommand.
      /// </summary>
      public ICommand CancelCommand { get; set; }

      /// <summary>
      /// Gets or sets SelectAssignedToCommand.
      /// </summary>
      public ICommand SelectAssignedToCommand { get; set; }

      /// <summary>
      /// Gets or sets ClearAssignedToCommand.
      /// </summary>
      public ICommand ClearAssignedToCommand { get; set; }

      /// <summary>
      /// Gets or sets SelectRelatedToCommand.
      /// </summary>
      public ICommand SelectRelatedToCommand { get; set; }

      /// <summary>
      /// Gets or sets ClearRelatedToCommand.
      /// </summary>
      public ICommand ClearRelatedToCommand { get; set; }

      /// <summary>
      /// Gets or sets Caption - The Form Caption.
      /// </summary>
      public string Caption
      {
         get
         {
            return this.caption;
         }

         set
         {
            this.caption = value;

            this.OnPropertyChanged(() => this.Caption);
         }
      }

      /// <summary>
      /// Id of the record inserted by the last Update. It stays null until then and is sent as the
      /// id parameter on redirect, so OK on an unchanged form passes the previous value or null.
      /// </summary>
      private string itemId;
      private string caption;

      /// <summary>
      /// Gets or sets DirectionVisibility.
      /// </summary>
      public Visibility DirectionVisibility
      {
         get { return this.directionVisibility; }

         set
         {
            this.directionVisibility = value;

            this.OnPropertyChanged(() => this.DirectionVisibility);
         }
      }

      private Visibility directionVisibility;
      private bool callMode;

      /// <summary>
      /// Gets or sets CallMode.
      /// </summary>
      public bool CallMode
      {
         get
         {
            return this.callMode;
         }

         set
         {
            this.callMode = value;

            // Direction only matters for calls (only MapCallToEntity stores it), so true gives
            // Visible and false gives Collapsed.
            this.DirectionVisibility = this.callMode ? Visibility.Visible : Visibility.Collapsed;
            this.OnPropertyChanged(() => this.CallMode);
         }
      }

      private bool meetingMode;

      /// <summary>
      /// Gets or sets MeetingMode.
      /// </summary>
      public bool MeetingMode
      {
         get
         {
            return this.meetingMode;
         }

         set
         {
            this.meetingMode = value;

            this.OnPropertyChanged(() => this.MeetingMode);
         }
      }

      private string subject;

      /// <summary>
      /// Gets or sets Subject.
      /// </summary>
      [Display(Name = "Subject", ResourceType = typeof(AppStrings))]
      [Required]
      [StringLength(50, ErrorMessageResourceName = "SubjectErrorMessage50", ErrorMessageResourceType = typeof(AppStrings))]
      public string Subject
      {
         get
         {
            return this.subject;
         }

         set
         {
            this.subject = value;

            this.OnPropertyChanged(() => this.Subject);
         }
      }

      private string startDate;

      /// <summary>
      /// Gets or sets StartDate.
      /// </summary>
      [Display(Name = "StartDate", ResourceType = typeof(AppStrings))]
      [Required]
      public string StartDate
      {
         get
         {
            return this.startDate;
         }

         set
         {
            this.startDate = value;

            this.OnPropertyChanged(() => this.StartDate);
         }
      }

      private IEnumerable<string> startHours;

      /// <summary>
      /// Gets or sets StartHours.
      /// </summary>
      public IEnumerable<string> StartHours
      {
         get
         {
            return this.startHours;
         }

         set
         {
            this.startHours = value;

            this.OnPropertyChanged(() => this.StartHours);
         }
      }

      private string startHour;

      /// <summary>
      /// Gets or sets StartHour.
      /// </summary>
      public string StartHour
      {
         get
         {
            return this.startHour;
         }

         set
         {
            // Assigning the current value does nothing. An empty or whitespace value falls back to
            // the first entry of StartHours, which must already be set, since FirstOrDefault on a
            // null list throws; setting string.Empty therefore stores the first hour in the list
            // and raises the change for it.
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

      private IEnumerable<string> startMinutes;

      /// <summary>
      /// Gets or sets StartMinutes.
      /// </summary>
      public IEnumerable<string> StartMinutes
      {
         get
         {
            return this.startMinutes;
         }

         set
         {
            this.startMinutes = value;

            this.OnPropertyChanged(() => this.StartMinutes);
         }
      }

      private string startMinute;

      /// <summary>
      /// Gets or sets StartMinute.
      /// </summary>
      public string StartMinute
      {
         get
         {
            return this.startMinute;
         }

         set
         {
            // Same guard and fallback as StartHour, with StartMinutes as the list; an empty list
            // leaves null.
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

      private IEnumerable<string> ampmDesignators;

      /// <summary>
      /// Gets or sets AMPMDesignators.
      /// </summary>
      public IEnumerable<string> AMPMDesignators
      {
         get
         {
            return this.ampmDesignators;
         }

         set
         {
            this.ampmDesignators = value;

            this.OnPropertyChanged(() => this.AMPMDesignators);
         }
      }

      private string ampmDesignator;

      /// <summary>
      /// Gets or sets AMPMDesignator.
      /// </summary>
      public string AMPMDesignator
      {
         get
         {
            return this.ampmDesignator;
         }

         set
         {
            // Same guard and fallback as StartHour, using AMPMDesignators.
            if (this.ampmDesignator != value)
            {
               this.ampmDesignator = value;
               if (string.IsNullOrWhiteSpace(this.ampmDesignator))
               {
                  this.ampmDesignator = this.AMPMDesignators.FirstOrDefault();
               }

               this.OnPropertyChanged(() => this.AMPMDesignator);
            }
         }
      }

      private string assignedTo;

      /// <summary>
      /// Gets or sets AssignedTo - The User Name of the Appoinment.
      /// </summary>
      [Display(Name = "AssignedTo", ResourceType = typeof(AppStrings))]
      [StringLength(25, ErrorMessageResourceName = "AssignedToErrorMessage", ErrorMessageResourceType = typeof(AppStrings))]
      public string AssignedTo
      {
         get
         {
            return this.assignedTo;
         }

         set
         {
            this.assignedTo = value;

            this.OnPropertyChanged(() => this.AssignedTo);
         }
      }

      private IEnumerable<string> directions;

      /// <summary>
      /// Gets or sets Directions.
      /// </summary>
      public IEnumerable<string> Directions
      {
         get
         {
            return this.directions;
         }

         set
         {
            this.directions = value;

            this.OnPropertyChanged(() => this.Directions);
         }
      }

      private string direction;

      /// <summary>
      /// Gets or sets Direction.
      /// </summary>
      public string Direction
      {
         get
         {
            return this.direction;
         }

         set
         {
            // Unlike the start-time setters there is no equality guard, so every assignment raises
            // the change; an empty value again falls back to the first of Directions.
            this.direction = value;
            if (string.IsNullOrWhiteSpace(this.direction))
            {
               this.direction = this.Directions.FirstOrDefault();
            }

            this.OnPropertyChanged(() => this.Direction);
         }
      }

      private IEnumerable<string> statuses;

      /// <summary>
      /// Gets or sets Statuses.
      /// </summary>
      public IEnumerable<string> Statuses
      {
         get
         {
            return this.statuses;
         }

         set
         {
            this.statuses = value;

            this.OnPropertyChanged(() => this.Statuses);
         }
      }

      private string status;

      /// <summary>
      /// Gets or sets Status.
      /// </summary>
      public string Status
      {
         get
         {
            return this.status;
         }

         set
         {
            // Empty becomes the first of Statuses, and that resolved value is what the extra
            // Status validator checks.
            this.status = value;
            if (string.IsNullOrWhiteSpace(this.status))
            {
               this.status = this.Statuses.FirstOrDefault();
            }

            this.OnPropertyChanged(() => this.Status);
         }
      }

      private IEnumerable<string> parentTypes;

      /// <summary>
      /// Gets or sets ParentTypes.
      /// </summary>
      public IEnumerable<string> ParentTypes
      {
         get
         {
            return this.parentTypes;
         }

         set
         {
            this.parentTypes = value;

            this.OnPropertyChanged(() => this.ParentTypes);
         }
      }

      private string parentType;

      /// <summary>
      /// Gets or sets ParentType.
      /// </summary>
      public string ParentType
      {
         get
         {
            return this.parentType;
         }

         set
         {
            // ClickSelectRelatedTo and GetMessage compare this against literal type names; an
            // empty value falls back to the first of ParentTypes.
            this.parentType = value;
            if (string.IsNullOrWhiteSpace(this.parentType))
            {
               this.parentType = this.ParentTypes.FirstOrDefault();
            }

            this.OnPropertyChanged(() => this.ParentType);
         }
      }

      private string relatedTo;

      /// <summary>
      /// Gets or sets RelatedTo.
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

            this.OnPropertyChanged(() => this.RelatedTo);
         }
      }

      private string description;

      /// <summary>
      /// Gets or sets Description.
      /// </summary>
      public string Description
      {
         get
         {
            return this.description;
         }

         set
         {
            this.description = value;

            this.OnPropertyChanged(() => this.Description);
         }
      }
      #endregion

      #region Methods
      /// <summary>
      /// The clear.
      /// </summary>
      private void Clear()
      {
         // Resets to call mode and clears the free-text fields, with AssignedTo defaulting to the
         // current user's name. The empty strings given to the combo-backed fields become each
         // list's first entry through their setters, and the start time is left to SetupForm.
         this.CallMode = true;
         this.Subject = string.Empty;
         this.AssignedTo = AppHelper.CurrentUser.UserName;
         this.Direction = string.Empty;
         this.Status = string.Empty;
         this.ParentType = string.Empty;
         this.RelatedTo = string.Empty;
         this.Description = string.Empty;
      }

      private void ClickCancel()
      {
         // Leaves for the calendar view without validating, mapping or submitting anything.
         this.CloseView("CrmCalendarView", false);
      }

      private void ClickOK()
      {
         // Saving requires no validation errors. A form that is not dirty skips Update but still
         // redirects. HasOpError is read as soon as Update returns; SetupForm resets it to false,
         // and the submit callback sets it again.
         this.ValidateAll();

         if (!this.HasErrors)
         {
            if (this.IsDirty)
            {
               this.Update();
            }

            if (!this.HasOpError)
            {
               this.ClearParameters();
               // The calendar receives this view's name as the message type, the inserted id, and
               // whether it was a call or a meeting.
               this.AddParameter(AppStrings.messageInfoType, "AppointmentView");
               this.AddParameter(AppStrings.id, this.itemId);
               this.AddParameter(AppStrings.mode, this.CallMode ? AppStrings.Calls : AppStrings.Meetings);
               this.Redirect("CrmCalendarView");
            }
         }
      }

      private void ClickSelectAssignedTo()
      {
         this.ExecuteCommand("SelectUserView");
      }

      private void ClickClearAssignedTo()
      {
         this.AssignedTo = string.Empty;
      }

      private void ClickSelectRelatedTo()
      {
         string viewSource = "SelectAccountView";
         // Picks the selector view matching ParentType by exact, case-sensitive comparison; null
         // or any other value keeps the account selector. For example, ParentType "Bug Tracker"
         // opens SelectBugView.
         switch (this.ParentType)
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

         this.ExecuteCommand(viewSource);
      }

      private void ClickClearRelatedTo()
      {
         this.RelatedTo = string.Empty;
      }

      private void SetupForm(string startDateTime)
      {
         // Each setup gets a new CrmDomainContext, so entities added to an earlier context are not
         // sent by later submits.
         this.DataContext = new CrmDomainContext();

         this.HasOpError = false;
         this.Clear();

         // The start string is parsed by DateTimeHelper and split into date, hour, minute and
         // AM/PM. An empty time part falls back to its list's first entry through the setters,
         // while StartDate takes whatever it is given.
         DateTime? startDT = DateTimeHelper.ConvertToDateTime(startDateTime);
         DateTimeInfo startInfo = DateTimeHelper.ConvertToDateTimeInfo(startDT);
         this.StartDate = startInfo.Date;
         this.StartHour = startInfo.Hour;
         this.StartMinute = startInfo.Minute;
         this.AMPMDesignator = startInfo.AMPMDesignator;
      }

      private void PopulateCombos()
      {
         // Lists come first so that the chained assignment below can resolve each empty string to
         // the first entry of its list.
         this.StartHours = Globals.Hours;
         this.StartMinutes = Globals.DurationIntervals;
         this.AMPMDesignators = Globals.AMPMDesignators;
         this.Directions = Globals.CallDirections;
         this.Statuses = Globals.CallStatuses;
         this.ParentTypes = Globals.ParentTypes;

         // The chain passes string.Empty itself to every setter rather than re-reading a getter,
         // so each field falls back to its own first entry; ParentType's setter runs first and
         // StartHour's last.
         this.StartHour = this.StartMinute = this.AMPMDesignator = this.Direction = this.Status = this.ParentType = string.Empty;
      }

      /// <summary>
      /// The Update.
      /// </summary>
      private void Update()
      {
         // Nothing is saved while DataContext is null, which is the case until SetupForm has run.
         if (this.DataContext == null)
         {
            return;
         }

         string userId = AppHelper.CurrentUser.UserId;
         DateTime dtUTC = DateTime.UtcNow;
         // Each save generates a new GUID and inserts a new record rather than changing an earlier
         // one; one UTC timestamp serves as both entry and modification time.
         this.itemId = Guid.NewGuid().ToString();

         if (this.CallMode)
         {
            this.MapCallToEntity(userId, dtUTC);
         }
         else
         {
            this.MapMeetingToEntity(userId, dtUTC);
         }

         string entityName = this.CallMode ? AppStrings.Calls : AppStrings.Meetings;
         // SetTracker receives the same DataContext, entity name, id and subject before Submit
         // sends the changes.
         TrackerHelper.SetTracker(this.DataContext, entityName, this.itemId, this.Subject, AppStrings.save, null);
         this.Submit();
      }

      private void MapCallToEntity(string userId, DateTime dtUTC)
      {
         // The four start fields are rebuilt into a DateTimeInfo and converted to UTC by
         // DateTimeHelper.
         CallItem item = new CallItem();

         item.Id = this.itemId;
         item.CreatedBy = userId;
         item.DateEntered = dtUTC;
         item.ModifiedUserId = userId;
         item.DateModified = dtUTC;
         item.Subject = this.Subject;

         DateTimeInfo startInfo = new DateTimeInfo();
         startInfo.Date = this.StartDate;
         startInfo.Hour = this.StartHour;
         startInfo.Minute = this.StartMinute;
         startInfo.AMPMDesignator = this.AMPMDesignator;
         item.StartDateTime = DateTimeHelper.ConvertToUtcDateTime(startInfo);

         item.AssignedTo = this.AssignedTo;
         // Duration is fixed at 0 hours 15 minutes and ReminderTime at -1; neither comes from the
         // form.
         item.DurationHours = 0;
         item.DurationMinutes = 15;
         item.ReminderTime = -1;
         item.Direction = this.Direction;
         item.Status = this.Status;
         item.ParentType = this.ParentType;
         // Only the related record's display name is stored, in ParentName; ParentId is left
         // empty.
         item.ParentId = string.Empty;
         item.ParentName = this.RelatedTo;
         item.Description = this.Description;

         this.DataContext.InsertCallItem(item);
      }

      private void MapMeetingToEntity(string userId, DateTime dtUTC)
      {
         // Same mapping as MapCallToEntity except that Direction is not stored, matching its
         // visibility only in call mode.
         MeetingItem item = new MeetingItem();

         item.Id = this.itemId;
         item.CreatedBy = userId;
         item.DateEntered = dtUTC;
         item.ModifiedUserId = userId;
         item.DateModified = dtUTC;
         item.Subject = this.Subject;

         DateTimeInfo startInfo = new DateTimeInfo();
         startInfo.Date = this.StartDate;
         startInfo.Hour = this.StartHour;
         startInfo.Minute = this.StartMinute;
         startInfo.AMPMDesignator = this.AMPMDesignator;
         item.StartDateTime = DateTimeHelper.ConvertToUtcDateTime(startInfo);

         item.AssignedTo = this.AssignedTo;
         item.DurationHours = 0;
         item.DurationMinutes = 15;
         item.ReminderTime = -1;
         item.Status = this.Status;
         item.ParentType = this.ParentType;
         item.ParentId = string.Empty;
         item.ParentName = this.RelatedTo;
         item.Description = this.Description;

         this.DataContext.InsertMeetingItem(item);
      }

      /// <summary>
      /// The Submit.
      /// </summary>
      internal void Submit()
      {
         // The callback records whether the operation failed and passes the error to
         // Globals.SendErrorMessage. DataContext must be set before this is called; Update checks
         // that, and any other internal caller has to as well.
         this.DataContext.SubmitChanges((submitOp) =>
         {
            this.HasOpError = submitOp.HasError;
            if (this.HasOpError)
            {
               Globals.SendErrorMessage(submitOp.Error);
            }
         });
      }

      /// <summary>
      /// The ExecuteCommand.
      /// </summary>
      /// <param name="viewSource">
      /// The viewSource.
      /// </param>
      private void ExecuteCommand(string viewSource)
      {
         // The caller parameter names this view to the selector. A value coming back arrives
         // through NavigatedTo as messageInfoType and msg parameters, which GetMessage handles.
         this.ClearParameters();
         this.AddParameter(AppStrings.caller, "AppointmentView");
         this.Redirect(viewSource);
      }

      private void GetMessage(string messageInfoType, string message)
      {
         // Empty or whitespace messages are ignored.
         if (string.IsNullOrWhiteSpace(message))
         {
            return;
         }

         // A related-record choice is applied only when its kind still matches ParentType, so a
         // pick made under one type is dropped if the type has changed since. For example,
         // messageInfoType AppStrings.Lead sets RelatedTo when ParentType is "Lead" and changes
         // nothing when it is "Case"; a user choice always fills AssignedTo.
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
            if (this.ParentType == "Contact")
            {
               this.RelatedTo = message;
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
            this.AssignedTo = message;
         }
      }
      #endregion

      #region Base Overrides
      /// <summary>
      /// The NavigatedTo.
      /// </summary>
      /// <param name="navigationContext">
      /// The navigationContext.
      /// </param>
      protected override void NavigatedTo(NavigationContext navigationContext)
      {
         // A reload value of "0" leaves the form exactly as it is.
         string reload = navigationContext.Parameters[AppStrings.reload];
         if (reload == "0")
         {
            return;
         }
         
         string messageInfoType = navigationContext.Parameters[AppStrings.messageInfoType];
         // No message type means a fresh entry, so the whole form is reset from the startDate
         // parameter. With one, only the returned msg value is applied and everything else already
         // entered is kept.
         if (string.IsNullOrWhiteSpace(messageInfoType))
         {
            string startDate = navigationContext.Parameters["startDate"];

            this.SetupForm(startDate);
         }
         else
         {
            string message = navigationContext.Parameters[AppStrings.msg];

            this.GetMessage(messageInfoType, message);
         }
      }
      #endregion
   }
}
