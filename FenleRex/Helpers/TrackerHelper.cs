namespace FenleRex.Helpers
{
    using System;
    using FenleRex.Context;
    using FenleRex.Web.Models;

    public class TrackerHelper
    {
        #region Fields (1)

        private static Action<SubmitOperation> tq = null;

        #endregion Fields

        #region Properties (3)

        public static bool TrackerEnabled { get; set; }
        public static bool IsRegistered { get; set; }
        public static int Counter { get; set; }

        #endregion Properties

        #region Methods (7)

        public static void UpdateTracker(string moduleName, string action)
        {
            if (!TrackerEnabled)
                return;

            UpdateTracker(moduleName, null, null, action, null);
        }

        public static void UpdateTracker(string moduleName, string itemId, string itemSummary, string action,
            bool? visible)
        {
            if (!TrackerEnabled)
                return;

            CrmDomainContext context = new CrmDomainContext();
            SetTracker(context, moduleName, itemId, itemSummary, action, visible);
            Submit(context);
        }

        public static void SetTracker(CrmDomainContext context, string moduleName, string itemId, string itemSummary, string action,
                                        bool? visible = null)
        {
            if (!TrackerEnabled || context == null)
                return;
            
            tracker tracker = new tracker();
            tracker.monitor_id = Globals.GetMonitorId();
            tracker.user_id = AppHelper.CurrentUser.UserId;
            tracker.module_name = moduleName;
            tracker.item_id = itemId;
            tracker.item_summary = itemSummary;
            tracker.date_modified = DateTime.UtcNow;
            tracker.action = action;
            tracker.session_id = Globals.SessionId;
            tracker.visible = visible;
            context.InsertTracker(tracker);
        }

        internal static void Submit(CrmDomainContext context)
        {
            context.SubmitChanges(submitOp =>
            {
                      if (submitOp.HasError)
                          Globals.SendErrorMessage(submitOp.Error);
            });
        }

        public static void GetTrackerSettings()
        {
            Counter = 30;

            CrmDomainContext context = new CrmDomainContext();
            var items = context.GetTrackerSettings();
            if (items == null)                      
                return;

            string init = null;            
            // Tracking is on unless a 'Tracker' row switches it off, as UpdateTrackerSettings stores it.
            TrackerEnabled = true;
            foreach (TrackerSettingsInfo item in items)
            {
                switch (item.Name)
                {
                    case "Tracker":
                        TrackerEnabled = false; /*default to off because it is so resource intense*/
                        break;
                    case "default":
                        IsRegistered = GetRegister(item.Value);
                        break;
                    case "init":
                        init = item.Value;
                        break;
                }
            }

            if (IsRegistered)
                return;            

            InitializeCounter(context, init);
        }

        private static bool GetRegister(string value)
        {
            value = XmlHelper.FromBase64String(value);
            Version version = AppHelper.GetVersion();
            string moduleVersion =
                string.Format("$${0}{1}{2}{3}$$", version.Major, version.Minor, version.Build, version.Revision);

            return (moduleVersion == value);
        }

        private static void InitializeCounter(CrmDomainContext context, string init)
        {
            string installDate;

            if (string.IsNullOrWhiteSpace(init))
            {
                installDate = DateTime.Now.Date.ToString();
                installDate = XmlHelper.ToBase64String(installDate);
                context.InsertTrackerSetting("init", installDate);
                return;
            }

            installDate = XmlHelper.FromBase64String(init);
            var id = DateTimeHelper.ConvertToDateTime(installDate);
            if (id == null)
                return;
            
            int interval = Counter - (DateTime.Now.Date - id.Value).Days;

            if (interval < 0)
                interval = 0;

            Counter = interval;
        }

        #endregion Methods
    }
}
