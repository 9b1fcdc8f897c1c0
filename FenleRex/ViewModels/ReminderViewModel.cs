/*
 * Shows the pending reminders held by the app dispatcher and lets the user dismiss, snooze or open
 * them. When navigated to without a message type, it stops the dispatcher timer, records the
 * caller, takes the dispatcher's reminder collection, creates a domain context and selects the
 * first reminder; leaving the view restarts the timer. Dismiss sends an XML list of id and type
 * entries for the selected row through UpdateReminder. Dismiss All first redirects to a message
 * view for confirmation and acts only when navigation back brings message "OK" for id
 * "DismissAll". Dismissing or snoozing removes rows, and once none remain the view closes back to
 * its caller.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Regions;
using FenleRex.Base;
using FenleRex.Context;
using FenleRex.Helpers;
using FenleRex.Properties;
using FenleRex.Web.Models;

using System.Xml.Linq;

namespace FenleRex.ViewModels
{
    public class ReminderViewModel : ViewModelBase<ReminderViewModel>
    {
        /// <summary>
        /// NavigatedTo assigns the dispatcher's Reminders object through Data, so removals here act
        /// on that same collection.
        /// </summary>
        ObservableCollection<ReminderData> data;

        /// <summary>
        /// The view that opened this one, taken from navigation and handed to CloseView.
        /// </summary>
        string caller;

        ReminderData selectedRow;

        string subject;
        string startDateTime;
        IEnumerable<KeyValueInfo> snoozeOptions;
        string snooze;

        public ReminderViewModel()
        {
            this.CloseCommand = new DelegateCommand(ClickClose);
            this.DismissCommand = new DelegateCommand(ClickDismiss, CanClick);
            this.DismissAllCommand = new DelegateCommand(ClickDismissAll);
            this.OpenCommand = new DelegateCommand(ClickOpen, CanClick);
            this.SnoozeCommand = new DelegateCommand(ClickSnooze, CanClick);

            if (AppHelper.IsInDesignMode)
            {
                // A single empty reminder so the designer has a row to show.
                data = new ObservableCollection<ReminderData>() { new ReminderData() };
            }

            SnoozeOptions = Globals.ReminderTimeOptions;
            // Default choice; ClickSnooze parses it as seconds, so "300" means five minutes.
            Snooze = "300";
        }

        /// <summary>
        /// Created in NavigatedTo only when there are reminders; dismissing returns early while it
        /// is null.
        /// </summary>
        internal CrmDomainContext DataContext { get; set; }

        #region Commands

        public System.Windows.Input.ICommand CloseCommand { get; set; }

        public System.Windows.Input.ICommand DismissCommand { get; set; }
        public System.Windows.Input.ICommand DismissAllCommand { get; set; }

        public System.Windows.Input.ICommand OpenCommand { get; set; }

        public System.Windows.Input.ICommand SnoozeCommand { get; set; }

        #endregion

        #region Properties

        public IEnumerable Data
        {
            get
            {
                return this.data;
            }

            // A value that is not an ObservableCollection of ReminderData, null included, is
            // ignored, keeping the previous collection and raising no change.
            set
            {
                var d = value as ObservableCollection<ReminderData>;

                if (d != null)
                {
                    this.data = d;
                    OnPropertyChanged(() => Data);
                }
            }
        }

        public ReminderData SelectedRow
        {
            get
            {
                return this.selectedRow;
            }
            set
            {
                this.selectedRow = value;

                // Subject and StartDateTime are copied only for a real row; selecting null leaves
                // the last reminder's text shown.
                if (this.selectedRow != null)
                {
                    Subject = this.selectedRow.Subject;
                    StartDateTime = ConvertToLongDateTimeString(this.selectedRow.StartDateTime);
                }

                OnPropertyChanged(() => SelectedRow);

                ((DelegateCommand)this.DismissCommand).RaiseCanExecuteChanged();
                ((DelegateCommand)this.OpenCommand).RaiseCanExecuteChanged();
                ((DelegateCommand)this.SnoozeCommand).RaiseCanExecuteChanged();
            }
        }

        public string Subject
        {
            get
            {
                return this.subject;
            }

            set
            {
                this.subject = value;
                OnPropertyChanged(() => Subject);
            }
        }

        public string StartDateTime
        {
            get
            {
                return this.startDateTime;
            }

            set
            {
                this.startDateTime = value;
                OnPropertyChanged(() => StartDateTime);
            }
        }

        public IEnumerable<KeyValueInfo> SnoozeOptions
        {
            get
            {
                return this.snoozeOptions;
            }

            set
            {
                this.snoozeOptions = value;
                OnPropertyChanged(() => SnoozeOptions);
            }
        }

        public string Snooze
        {
            get
            {
                return this.snooze;
            }

            set
            {
                this.snooze = value;
                OnPropertyChanged(() => Snooze);
            }
        }

        #endregion

        bool CanClick()
        {
            return this.selectedRow != null;
        }

        void ClickClose()
        {
            CloseView(this.caller, false);
        }

        /// <summary>
        /// Builds a root element holding a "t" element with one "r" entry carrying the selected
        /// row's id and type; Update with true then removes just that row.
        /// </summary>
        void ClickDismiss()
        {
            if (DataContext == null) return;

            XDocument doc = new XDocument();
            XElement root = new XElement("root");
            doc.Add(root);

            XElement t = new XElement("t");
            root.Add(t);

            XElement r = new XElement("r");
            r.SetAttributeValue("id", this.selectedRow.Id);
            r.SetAttributeValue("type", this.selectedRow.ReminderType);

            t.Add(r);

            string value = doc.ToString();

            Update(value, true);
        }

        /// <summary>
        /// Nothing is dismissed here: the confirmation goes to MessageView with id "DismissAll",
        /// and its answer returns through NavigatedTo and GetMessage.
        /// </summary>
        void ClickDismissAll()
        {
            ClearParameters();
            AddParameter(AppStrings.caller, "ReminderView");
            AddParameter(AppStrings.id, "DismissAll");
            AddParameter(AppStrings.data, AppStrings.DismissAllMessage);
            Redirect("MessageView");
        }

        void ClickOpen()
        {
            string command;

            // Only "Calls" and "Meetings" map to an editing view; any other type leaves the click
            // without effect.
            switch (this.selectedRow.ReminderType)
            {
                case "Calls":
                    command = "CallView";
                    break;
                case "Meetings":
                    command = "MeetingView";
                    break;
                default:
                    return;
            }

            ExecuteCommand(command, this.selectedRow.Id);
        }

        void ClickSnooze()
        {
            // If Snooze does not parse, the row keeps its old Snooze time but is still removed
            // from the list.
            int _snooze = -1;

            if (int.TryParse(this.Snooze, out _snooze))
            {
                // The new time is in UTC; for example "300" at 10:00:00 UTC gives 10:05:00 UTC.
                this.selectedRow.Snooze = DateTime.UtcNow.AddSeconds(_snooze);
            }

            this.data.Remove(this.selectedRow);

            if (this.data.Count == 0)
            {
                this.ClickClose();
            }
        }

        /// <summary>
        /// Returns an empty string for no value or when local conversion gives null; otherwise the
        /// long date and long time of the current culture joined by ", ".
        /// </summary>
        string ConvertToLongDateTimeString(DateTime? dateTime)
        {
            string value = string.Empty;

            if (dateTime.HasValue)
            {
                DateTime? dt = dateTime.Value.ConvertToLocalDateTime();
                if (dt.HasValue)
                {
                    value = dt.Value.ToLongDateString() + ", " + dt.Value.ToLongTimeString();
                }
            }

            return value;
        }

        /// <summary>
        /// Always opens the target in Edit mode with this view as caller, so it can return here.
        /// </summary>
        void ExecuteCommand(string viewSource, string itemID)
        {
            ClearParameters();
            AddParameter(AppStrings.caller, "ReminderView");
            AddParameter(AppStrings.id, itemID);
            AddParameter(AppStrings.mode, "Edit");
            Redirect(viewSource);
        }

        void DismissAll()
        {
            if (DataContext == null) return;

            XDocument doc = new XDocument();
            XElement root = new XElement("root");
            doc.Add(root);

            XElement t = new XElement("t");
            root.Add(t);

            // One "r" entry per reminder still in the list, with the same shape ClickDismiss uses.
            foreach (var d in this.data)
            {
                XElement r = new XElement("r");
                r.SetAttributeValue("id", d.Id);
                r.SetAttributeValue("type", d.ReminderType);

                t.Add(r);
            }

            string value = doc.ToString();

            Update(value, false);
        }

        /// <summary>
        /// With mode true only the selected row is removed, with false the whole list is cleared;
        /// either way the local list changes right after UpdateReminder is called.
        /// </summary>
        void Update(string value, bool mode)
        {
            var userId = AppHelper.CurrentUser.UserId;

            DataContext.UpdateReminder(userId, value);

            if (mode)
            {
                this.data.Remove(this.selectedRow);
            }
            else
            {
                this.data.Clear();
            }

            // An empty list closes the view, returning to the recorded caller.
            if (this.data.Count == 0)
            {
                this.ClickClose();
            }
        }

        void GetMessage(string messageInfoType, string message, string id)
        {
            if (string.IsNullOrWhiteSpace(message)) return;

            // DismissAll runs only when all three match: a Message type, the text "OK" and the id
            // "DismissAll".
            if ((messageInfoType == AppStrings.Message) && (message == "OK") && (id == "DismissAll")) DismissAll();
        }

        protected override void NavigatedFrom(NavigationContext navigationContext)
        {
            // Restarts the dispatcher timer that NavigatedTo stopped.
            AppDispatcher.GetInstance().StartTimer();
        }

        protected override void NavigatedTo(NavigationContext navigationContext)
        {
            if (navigationContext.Parameters[AppStrings.reload] == "0") return;

            var messageInfoType = navigationContext.Parameters[AppStrings.messageInfoType];

            // No message type means a fresh opening rather than a return from MessageView.
            if (string.IsNullOrWhiteSpace(messageInfoType))
            {
                AppDispatcher.GetInstance().StopTimer();

                this.caller = navigationContext.Parameters[AppStrings.caller];

                Data = AppDispatcher.GetInstance().Reminders;

                // With no reminders, no domain context is created and nothing is selected, so the
                // row commands stay disabled.
                if (this.data != null && this.data.Count > 0)
                {
                    this.DataContext = new CrmDomainContext();

                    SelectedRow = this.data[0];
                }
            }
            else
            {
                // A return from MessageView: its answer and the id it was given decide whether
                // DismissAll runs.
                var message = navigationContext.Parameters[AppStrings.msg];
                var id = navigationContext.Parameters[AppStrings.id];

                GetMessage(messageInfoType, message, id);
            }
        }

    }
}
