/*
 * Holds one appointment as bindable fields and turns its times into time-slot positions for a day
 * grid. Every setter returns early when the new value equals the stored one. Otherwise it stores
 * the value and raises a change notification through the base class, so bindings refresh only on
 * real changes. GetSlotCount builds on GetStartSlot, and both divide by the slot length the caller
 * passes, so a length of zero throws DivideByZeroException.
 */
using System;
using Blacklight.Controls.Base;

namespace Blacklight.Controls.Calendar.ViewModels
{
    /// <summary>
    /// One appointment shown by the calendar: its source (ID, AppointmentType), times and text.
    /// </summary>
    public class AppointmentViewModel : ViewModelBase
    {
        #region Private Properties
        private string id;
        private string appointmentType;
        /// <summary>
        /// Dates and times of day are kept apart: the slot methods take minutes only from StartTime
        /// and EndTime, and look only at the Date parts of StartDate and EndDate.
        /// </summary>
        private DateTime startDate;
        private TimeSpan startTime;
        private DateTime endDate;
        private TimeSpan endTime;
        private bool isNewAppointment;
        private string description;
        private string status;
        /// <summary>
        /// Extra days the appointment spans; the day view places only those of length zero.
        /// </summary>
        private int length;
        #endregion

        #region Constructors
        /// <summary>
        /// Every field starts at its default until set through the properties: null strings,
        /// DateTime.MinValue dates, zero times and length, and false for IsNewAppointment.
        /// </summary>
        public AppointmentViewModel() { }
        #endregion

        #region Public Properties
        public string ID
        {
            get { return this.id; }
            set
            {
                // String equality compares text, so assigning an equal ID, even as a different
                // string instance, raises no notification.
                if (this.id == value)
                {
                    return;
                }

                this.id = value;
                OnPropertyChanged(() => ID);
            }
        }

        public string AppointmentType
        {
            get { return this.appointmentType; }
            set
            {
                if (this.appointmentType == value)
                {
                    return;
                }

                this.appointmentType = value;
                OnPropertyChanged(() => AppointmentType);
            }
        }

        public DateTime StartDate
        {
            get { return this.startDate; }
            set
            {
                if (this.startDate == value)
                {
                    return;
                }

                this.startDate = value;
                OnPropertyChanged(() => StartDate);
            }
        }

        public TimeSpan StartTime
        {
            get { return this.startTime; }
            set
            {
                if (this.startTime == value)
                {
                    return;
                }

                this.startTime = value;
                OnPropertyChanged(() => StartTime);
            }
        }

        public DateTime EndDate
        {
            get { return this.endDate; }
            set
            {
                if (this.endDate == value)
                {
                    return;
                }

                this.endDate = value;
                OnPropertyChanged(() => EndDate);
            }
        }

        public TimeSpan EndTime
        {
            get { return this.endTime; }
            set
            {
                if (this.endTime == value)
                {
                    return;
                }

                this.endTime = value;
                OnPropertyChanged(() => EndTime);
            }
        }

        public bool IsNewAppointment
        {
            get { return this.isNewAppointment; }
            set
            {
                if (this.isNewAppointment == value)
                {
                    return;
                }

                this.isNewAppointment = value;
                OnPropertyChanged(() => IsNewAppointment);
            }
        }

        public string Description
        {
            get { return this.description; }
            set
            {
                if (this.description == value)
                {
                    return;
                }

                this.description = value;
                OnPropertyChanged(() => Description);
            }
        }

        public string Status
        {
            get { return this.status; }
            set
            {
                if (this.status == value)
                {
                    return;
                }

                this.status = value;
                OnPropertyChanged(() => Status);
            }
        }

        public int Length
        {
            get { return this.length; }
            set
            {
                if (this.length == value)
                {
                    return;
                }

                this.length = value;
                OnPropertyChanged(() => Length);
            }
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// The time slot the appointment starts in: its start minutes divided by the slot length,
        /// so 09:40 in fifteen-minute slots is slot 38.
        /// </summary>
        public int GetStartSlot(int minutesPerSlot)
        {
            // The cast applies to TotalMinutes before the division, so seconds are dropped and the
            // division is integer: 09:40:30 gives 580.5, then 580, then 580 / 15 = 38.
            return (int)StartTime.TotalMinutes / minutesPerSlot;
        }

        /// <summary>
        /// The slots it covers up to the slot its end reaches (09:40 to 10:05 covers 38 to 40, three
        /// slots); an end on a later day runs to midnight, and at least one slot is covered.
        /// </summary>
        public int GetSlotCount(int minutesPerSlot)
        {
            // A later end date stands for the whole rest of the start day, 1440 minutes, so the
            // block runs to the bottom of the grid. An end date that is the same or earlier uses
            // EndTime as it is.
            double endMinutes = (EndDate.Date > StartDate.Date) ? TimeSpan.FromDays(1).TotalMinutes : EndTime.TotalMinutes;
            // Ceiling counts a slot that is only partly reached, but an end on a slot boundary
            // adds nothing: 10:00 in fifteen-minute slots is 600 / 15 = 40, so 09:40 to 10:00
            // covers two slots.
            int endSlot = (int)Math.Ceiling(endMinutes / minutesPerSlot);
            // The floor of one covers zero-length and backward times: 09:45 to 09:45 gives 39 - 39
            // = 0, and 10:00 to 09:00 gives 36 - 40 = -4, and both show as one slot.
            return Math.Max(1, endSlot - GetStartSlot(minutesPerSlot));
        }
        #endregion
    }
}
