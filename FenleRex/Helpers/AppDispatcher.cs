/*
 * Polls the server every two minutes for the current user's reminders. When some are due and not
 * snoozed, it navigates the "MainContent" region to ReminderView, passing the type name of the
 * view that was active as the caller. A single shared instance from GetInstance owns the timer,
 * the cached region and two collections: data carries reminders from one poll to the next, and
 * Reminders exposes the sorted due subset built for the last navigation. Each tick runs
 * GetReminderData, which filters the query results through GetReminderList and hands the kept ids
 * to ProcessReminderData. Ticks only fire between StartTimer and StopTimer.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Threading;
using FenleRex.Context;
using FenleRex.Web.Models;
using Microsoft.Practices.Prism.Regions;
using CommonServiceLocator;

namespace FenleRex.Helpers
{
    public class AppDispatcher
    {
        #region Variables
        /// <summary>
        /// Shared instance, created on the first GetInstance call.
        /// </summary>
        static AppDispatcher appDispatcher;

        IRegionManager regionManager;
        IRegion mainRegion;

        /// <summary>
        /// Reminders already picked up, matched by Id. Existing objects are reused on later ticks,
        /// so local values such as Snooze survive each refresh.
        /// </summary>
        ObservableCollection<ReminderData> data;
        /// <summary>
        /// Stays null until the first poll that finds a due reminder.
        /// </summary>
        ObservableCollection<ReminderData> reminders;

        DispatcherTimer timer;

        string viewName;
        #endregion

        #region Instance Properties
        internal CrmDomainContext DataContext { get; set; }
        #endregion

        #region Constructors
        private AppDispatcher()
        {
            regionManager = ServiceLocator.Current.GetInstance<IRegionManager>();

            data = new ObservableCollection<ReminderData>();

            timer = new DispatcherTimer();
            timer.Interval = new System.TimeSpan(0, 2, 0);
            timer.Tick += (s, e) =>
            {
                GetReminderData();
            };
        }
        #endregion

        public ObservableCollection<ReminderData> Reminders
        {
            get { return reminders; }
        }

        #region Public Methods

        /// <summary>
        /// The first call builds the instance and gives it a new CrmDomainContext; every later call
        /// returns that same object.
        /// </summary>
        public static AppDispatcher GetInstance()
        {
            if (appDispatcher == null)
            {
                appDispatcher = new AppDispatcher();
                appDispatcher.DataContext = new CrmDomainContext();
            }

            return appDispatcher;
        }

        public void StartTimer()
        {
            timer.Start();
        }

        public void StopTimer()
        {
            timer.Stop();
        }

        private void GetReminderData()
        {
            if (regionManager == null || DataContext == null)
                return;

            // The region is looked up once and cached. Until "MainContent" is registered, every
            // tick returns here without querying.
            if (mainRegion == null)
            {
                if (regionManager.Regions.ContainsRegionWithName("MainContent"))
                    mainRegion = regionManager.Regions["MainContent"];
            }

            if (mainRegion == null)
                return;

            object obj = mainRegion.ActiveViews.FirstOrDefault();
            if (obj == null)
                return;

            viewName = obj.GetType().Name;

            var userId = AppHelper.CurrentUser.UserId;

            if (string.IsNullOrWhiteSpace(userId) || string.IsNullOrWhiteSpace(viewName))
                return;

            var nowUTC = DateTime.UtcNow;

            var entitiesQuery = DataContext.GetReminderInfo(userId, nowUTC);
            if (entitiesQuery == null)
                return;

            // The clock is read again after the query, so due times are compared against the
            // moment of filtering.
            nowUTC = DateTime.UtcNow;

            var list = GetReminderList(nowUTC, entitiesQuery.ToList<ReminderInfo>());

            // data.Count is checked after GetReminderList, which may just have added to it. An
            // empty result leaves data unpruned and triggers no navigation.
            if (data.Count > 0 && list.Count > 0)
                ProcessReminderData(nowUTC, list);
        }

        /// <summary>
        /// Returns the ids to keep. A reminder not yet in data is added only once its window has
        /// opened, and a known one is always kept and refreshed from the server. Entities missing a
        /// start time or reminder offset are skipped.
        /// </summary>
        private List<string> GetReminderList(DateTime nowUTC, IEnumerable<ReminderInfo> entities)
        {
            var list = new List<string>();
            ReminderData reminderData;
            DateTime start;

            foreach (var item in entities)
            {
                if (item.StartDateTime != null && item.ReminderTime != null)
                {
                    reminderData = data.Where(x => x.Id == item.Id).FirstOrDefault();
                    if (reminderData == null)
                    {
                        // ReminderTime is an offset in seconds before the start; for example, a
                        // start of 10:00 with ReminderTime 900 opens the window at 9:45, so a tick
                        // at 9:46 adds it.
                        start = item.StartDateTime.Value.AddSeconds(-1 * Convert.ToDouble(item.ReminderTime.Value));
                        if (nowUTC >= start)
                        {
                            reminderData = new ReminderData(item);
                            data.Add(reminderData);
                            list.Add(item.Id);
                        }
                    }
                    else
                    {
                        reminderData.Subject = item.Subject;
                        reminderData.StartDateTime = item.StartDateTime;
                        reminderData.ReminderTime = item.ReminderTime;
                        list.Add(item.Id);
                    }
                }
            }

            return list;
        }

        /// <summary>
        /// Prunes data to the ids in list, keeps the entries whose snooze has passed, labels each
        /// with its due time and publishes them sorted before navigating.
        /// </summary>
        private void ProcessReminderData(DateTime nowUTC, List<string> list)
        {
            var newData = new ObservableCollection<ReminderData>();

            ReminderData reminderData;
            foreach (var item in list)
            {
                reminderData = data.Where(x => x.Id == item).FirstOrDefault();
                if (reminderData != null)
                    newData.Add(reminderData);
            }

            // Anything the latest query no longer returned is dropped here.
            data = newData;

            if (data.Count == 0)
                return;

            newData = new ObservableCollection<ReminderData>();
            var isValid = false;
            foreach (var x in data)
            {
                isValid = false;
                // A snoozed reminder is held back until its snooze time is reached.
                if (x.Snooze != null)
                {
                    if (nowUTC >= x.Snooze.Value)
                        isValid = true;
                }
                else
                    isValid = true;

                if (isValid && x.StartDateTime != null)
                {
                    var delta = x.StartDateTime.Value - nowUTC;
                    x.DueIn = FormatDueIn(delta);

                    newData.Add(x);
                }

            }

            // When nothing is due, Reminders keeps its previous value and no navigation happens.
            if (newData.Count == 0)
                return;

            // The order is materialised before Clear, so the earliest start comes first in the new
            // collection.
            var dataList = newData.OrderBy(x => x.StartDateTime.Value).ToList();
            newData.Clear();
            foreach (var x in dataList)
                newData.Add(x);

            reminders = newData;

            regionManager.RequestNavigate("MainContent", "ReminderView?caller=" + viewName);
        }

        /// <summary>
        /// The minutes are truncated toward zero, which makes "Now" cover 0 and 1. For example, 2.5
        /// gives "2 minutes", 1.9 and -0.5 give "Now", -1.2 gives "1 minute overdue" and -3.7 gives
        /// "3 minutes overdue".
        /// </summary>
        private string FormatDueIn(TimeSpan delta)
        {
            var str = string.Empty;
            var minutes = (int)delta.TotalMinutes;
            if (minutes > 1)
                str = minutes + " minutes";
            else if (minutes > -1)
                str = "Now";
            else
            {
                str = Math.Abs(minutes) + " minute";
                if (minutes != -1)
                    str += "s";

                str += " overdue";
            }

            return str;
        }
        #endregion
    }
}
