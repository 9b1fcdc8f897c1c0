/*
 * Holds the state a calendar header binds to: a private copy of the calendar settings, the
 * HeaderView styling object, five Show flags, an IsWorkWeekVisible flag and the DateInView text.
 * Every flag starts true and the text starts empty. Each setter compares the new value with the
 * stored one and raises a change notification only when they differ.
 */
using System;
using Blacklight.Controls.Base;
using Blacklight.Controls.Helpers;
using Blacklight.Controls.Calendar.Views;

namespace Blacklight.Controls.Calendar.ViewModels
{    
    public class HeaderViewModel : ViewModelBase
    {
        #region Private Properties
        /// <summary>
        /// Filled from vm.Copy(), so later changes to the source's scalar settings do not reach the
        /// header. Its Appointments and AppointmentValues are still the same list instances as the
        /// source's.
        /// </summary>
        private CalendarViewModel calendarViewModel;
        private HeaderView headerView;
        /// <summary>
        /// The five Show flags are independent; nothing in this class sets one from another.
        /// </summary>
        private bool showDay = true;
        private bool showWeek = true;
        private bool showMonth = true;
        private bool showYear = true;
        private bool showWorkWeek = true;
        /// <summary>
        /// Kept separate from showWorkWeek, and nothing here keeps the two in step.
        /// </summary>
        private bool isWorkWeekVisible = true;
        /// <summary>
        /// Starts as an empty string rather than null, so reading it yields blank text until
        /// something else is assigned.
        /// </summary>
        private string dateInView = String.Empty;
        #endregion

        #region Constructors
        /// <summary>
        /// Starts from a fresh CalendarViewModel with its default settings instead of a copy of an
        /// existing one.
        /// </summary>
        public HeaderViewModel()
        {
            calendarViewModel = new CalendarViewModel();
            headerView = new HeaderView();
        }
                
        public HeaderViewModel(CalendarViewModel vm)
        {
            // A null vm leaves CalendarViewModel null, while HeaderView is still created.
            if (vm != null)
                calendarViewModel = vm.Copy();

            headerView = new HeaderView();
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// Assigning here stores the given instance itself, not a copy as the constructor does, so
        /// changes to it are shared.
        /// </summary>
        public CalendarViewModel CalendarViewModel
        {
            get { return this.calendarViewModel; }
            set
            {
                if (this.calendarViewModel == value)
                {
                    return;
                }

                this.calendarViewModel = value;
                OnPropertyChanged(() => CalendarViewModel);
            }
        }

        /// <summary>
        /// Each constructor creates one. Replacing it raises a HeaderView change notification.
        /// </summary>
        public HeaderView HeaderView
        {
            get { return this.headerView; }
            set
            {
                if (this.headerView == value)
                {
                    return;
                }

                this.headerView = value;
                OnPropertyChanged(() => HeaderView);
            }
        }

        public bool ShowDay
        {
            get { return this.showDay; }
            set
            {
                if (this.showDay == value)
                {
                    return;
                }

                this.showDay = value;
                OnPropertyChanged(() => ShowDay);
            }
        }

        public bool ShowWeek
        {
            get { return this.showWeek; }
            set
            {
                if (this.showWeek == value)
                {
                    return;
                }

                this.showWeek = value;
                OnPropertyChanged(() => ShowWeek);
            }
        }

        public bool ShowMonth
        {
            get { return this.showMonth; }
            set
            {
                if (this.showMonth == value)
                {
                    return;
                }

                this.showMonth = value;
                OnPropertyChanged(() => ShowMonth);
            }
        }

        public bool ShowYear
        {
            get { return this.showYear; }
            set
            {
                if (this.showYear == value)
                {
                    return;
                }

                this.showYear = value;
                OnPropertyChanged(() => ShowYear);
            }
        }

        public bool ShowWorkWeek
        {
            get { return this.showWorkWeek; }
            set
            {
                if (this.showWorkWeek == value)
                {
                    return;
                }

                this.showWorkWeek = value;
                OnPropertyChanged(() => ShowWorkWeek);
            }
        }

        public bool IsWorkWeekVisible
        {
            get { return this.isWorkWeekVisible; }
            set
            {
                if (this.isWorkWeekVisible == value)
                {
                    return;
                }

                this.isWorkWeekVisible = value;
                OnPropertyChanged(() => IsWorkWeekVisible);
            }
        }

        public string DateInView
        {
            get { return this.dateInView; }
            set
            {
                // String equality compares contents, so assigning equal text raises no
                // notification.
                if (this.dateInView == value)
                {
                    return;
                }

                this.dateInView = value;
                OnPropertyChanged(() => DateInView);
            }
        }
        #endregion

        #region Public Methods
        #endregion
      
        #region Private Methods
        #endregion
    }
}
