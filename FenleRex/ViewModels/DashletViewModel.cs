/*
 * Backs a dialog for choosing which home-page dashlets are shown, and saves that choice as the
 * current user's "FenleRex_Home" preference record. Each boolean property is tied by name to an
 * entry of the shared Globals.HomeDashlets dictionary. NavigatedTo creates a domain context and
 * calls LoadData, which copies dictionary values into matching properties. OK copies properties
 * back into the dictionary, builds an XML document of the shown dashlets, converts it with
 * XmlHelper, finds or creates the record, and submits it. Update must run before Submit, because
 * Update sets the record and the add-or-edit mode that Submit reads.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Windows.Input;
using System.Linq;
using System.Xml.Linq;
using FenleRex.Base;
using FenleRex.Context;
using FenleRex.Helpers;
using FenleRex.Properties;
using FenleRex.Web.Models;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Regions;

namespace FenleRex.ViewModels
{
    public class DashletViewModel : ViewModelBase<DashletViewModel>
    {
        public DashletViewModel()
        {
            OKCommand = new DelegateCommand(ClickOK);
            CancelCommand = new DelegateCommand(ClickCancel);

            Caption = AppStrings.AddRemoveDashlets;
        }

        /// <summary>
        /// Stays null until NavigatedTo creates it, and Update and Submit return without saving
        /// while it is null.
        /// </summary>
        internal CrmDomainContext DataContext { get; set; }
        /// <summary>
        /// Set by Update to the user's existing record or a new one, then read by Submit.
        /// </summary>
        private user_preference webItem;

        public ICommand OKCommand { get; set; }
        public ICommand CancelCommand { get; set; }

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
        /// <summary>
        /// LoadData and UpdateDictionary pair these flags with dictionary entries by exact property
        /// name, so a property whose name is not a key is never loaded or saved.
        /// </summary>
        private bool myCalendar;
        public bool MyCalendar
        {
            get { return myCalendar; }
            set
            {
                myCalendar = value;
                OnPropertyChanged(() => MyCalendar);
            }
        }
        private bool myAccounts;
        public bool MyAccounts
        {
            get { return myAccounts; }
            set
            {
                myAccounts = value;
                OnPropertyChanged(() => MyAccounts);
            }
        }
        private bool myCalls;
        public bool MyCalls
        {
            get { return myCalls; }
            set
            {
                myCalls = value;
                OnPropertyChanged(() => MyCalls);
            }
        }
        private bool myContacts;
        public bool MyContacts
        {
            get { return myContacts; }
            set
            {
                myContacts = value;
                OnPropertyChanged(() => MyContacts);
            }
        }
        private bool myMeetings;
        public bool MyMeetings
        {
            get { return myMeetings; }
            set
            {
                myMeetings = value;
                OnPropertyChanged(() => MyMeetings);
            }
        }
        private bool myTasks;
        public bool MyTasks
        {
            get { return myTasks; }
            set
            {
                myTasks = value;
                OnPropertyChanged(() => MyTasks);
            }
        }
        private bool myOpportunities;
        public bool MyOpportunities
        {
            get { return myOpportunities; }
            set
            {
                myOpportunities = value;
                OnPropertyChanged(() => MyOpportunities);
            }
        }
        private bool myBugs;
        public bool MyBugs
        {
            get { return myBugs; }
            set
            {
                myBugs = value;
                OnPropertyChanged(() => MyBugs);
            }
        }
        private bool myLeads;
        public bool MyLeads
        {
            get { return myLeads; }
            set
            {
                myLeads = value;
                OnPropertyChanged(() => MyLeads);
            }
        }
        private bool myCases;
        public bool MyCases
        {
            get { return myCases; }
            set
            {
                myCases = value;
                OnPropertyChanged(() => MyCases);
            }
        }
        private bool myCampaigns;
        public bool MyCampaigns
        {
            get { return myCampaigns; }
            set
            {
                myCampaigns = value;
                OnPropertyChanged(() => MyCampaigns);
            }
        }
        /// <summary>
        /// Update sets this to "Add" for a new record or "Edit" for an existing one; while it is
        /// still empty, Submit does nothing.
        /// </summary>
        private string formMode = string.Empty;

        private void ClickCancel()
        {
            CloseView("MainHomeView", false);
        }
        private void ClickOK()
        {
            // LoadData clears IsDirty after its own property writes, so a save here depends only
            // on what happens after loading.
            if (IsDirty)
                Update();

            // Runs right after Submit queues its changes and does not wait for the SubmitChanges
            // callback.
            CloseView("MainHomeView", true);
        }
        private void LoadData()
        {
            // Reflection walks every public property, including Caption and the commands, but only
            // names found as dictionary keys are assigned.
            var properties = GetType().GetProperties();
            string name;
            var dictionary = Globals.HomeDashlets;
            foreach (var property in properties)
            {
                name = property.Name;
                if (dictionary.ContainsKey(name))
                {
                    property.SetValue(this, dictionary[name], null);
                }
            }
            IsDirty = false;
        }
        private void Update()
        {
            // Runs before the null-context check, so the shared dictionary takes the new choices
            // even when nothing is saved.
            UpdateDictionary();
            if (DataContext == null)
                return;

            var userId = AppHelper.CurrentUser.UserId;
            // Looks for the current user's record in the "FenleRex_Home" category. If the query
            // itself is null, nothing is saved.
            var query = DataContext.GetUserPreferenceItem(userId, "FenleRex_Home");
            if (query == null)
                return;

            DateTime now = DateTime.UtcNow;
            // Only the first matching record is used; when none exists, a new one is built with a
            // fresh id and the creation date.
            webItem = query.FirstOrDefault();
            if (webItem == null)
            {
                formMode = "Add";
                webItem = new user_preference();
                webItem.id = Guid.NewGuid().ToString();
                webItem.deleted = false;
                webItem.assigned_user_id = userId;
                webItem.category = "FenleRex_Home";
                webItem.date_entered = now;

            }
            else
            {
                formMode = "Edit";
            }
            // The modification time is set for both new and existing records, while date_entered
            // is set only on creation.
            webItem.date_modified = now;
            webItem.contents = GetContent();
            //tracker
            TrackerHelper.SetTracker(DataContext, AppStrings.UserPreferences, webItem.id,
                "Base Implementation.  Should be overridden.", AppStrings.save, null);
            // Submit uses the formMode chosen above to pick insert or update.
            Submit();
        }
        private void UpdateDictionary()
        {
            var properties = GetType().GetProperties();
            string name;
            var dictionary = Globals.HomeDashlets;
            foreach (var property in properties)
            {
                name = property.Name;
                if (dictionary.ContainsKey(name))
                {
                    // Any property whose name is a dictionary key must be a bool, or this cast
                    // throws.
                    dictionary[name] = (bool)property.GetValue(this, null);
                }
            }
        }
        private string GetContent()
        {
            var contents = string.Empty;
            var dictionary = Globals.HomeDashlets;
            //<USER_PREFERENCE>
            //	<dashlets>
            //		<Home__MyCalendarDashlet>
            //			<options />
            //			<show>true</show>
            //		</Home__MyCalendarDashlet>
            //		<Home__MyAccountsDashlet>
            //			<options />
            //			<show>true</show>
            //		</Home__MyAccountsDashlet>
            //	</dashlets>
            //	<dashlets index_array="true">
            //		<index_0>Home__MyCalendarDashlet</index_0>
            //		<index_1>Home__MyAccountsDashlet</index_1>
            //	</dashlets>
            //</USER_PREFERENCE>
            XDocument xdoc = new XDocument();
            XElement x1 = new XElement("USER_PREFERENCE");
            xdoc.Add(x1);

            XElement x2 = new XElement("dashlets");
            x1.Add(x2);
            // One empty options element is reused for every dashlet; LINQ to XML copies an element
            // that already has a parent, so each dashlet gets its own copy.
            XElement x3 = new XElement("options");
            XElement x4;
            var count = 0;
            // Both loops walk the dictionary in the same order, so index_n in the second dashlets
            // element names the n-th shown dashlet in the first.
            foreach (KeyValuePair<string, bool> item in dictionary)
            {
                if (item.Value) // true / false
                {
                    x4 = new XElement(item.Key);
                    x4.SetElementValue("show", "true");
                    x4.Add(x3);
                    x2.Add(x4);
                    count++;
                }
            }
            // With exactly one dashlet shown, a MyPage entry is added after it. For example, if
            // only MyCalls is true, the output has MyCalls then MyPage, and index_0 = MyCalls,
            // index_1 = MyPage. With none shown, both dashlets elements are empty.
            if (count == 1)
            {
                x4 = new XElement("MyPage");
                x4.SetElementValue("show", "true");
                x4.Add(x3);
                x2.Add(x4);
            }

            XElement x5 = new XElement("dashlets");
            x5.SetAttributeValue("index_array", "true");
            var index = 0;
            foreach (KeyValuePair<string, bool> item in dictionary)
            {
                if (item.Value) // true / false
                {
                    // Each distinct name makes a new child element, so the index counter yields
                    // index_0, index_1, and so on.
                    x5.SetElementValue("index_" + index, item.Key);
                    index++;
                }
            }
            if (count == 1)
            {
                x5.SetElementValue("index_" + index, "MyPage");
            }

            x1.Add(x5);
            // The XML goes through XmlHelper.ConvertToPHP and then base64 encoding; the encoded
            // text becomes the record's contents.
            contents = XmlHelper.ConvertToPHP(x1);
            contents = XmlHelper.ToBase64String(contents);
            return contents;
        }

        internal void Submit()
        {
            // Guards against Submit being called before Update has prepared a record or while
            // there is no context.
            if (DataContext == null || webItem == null)
                return;

            if (formMode == "Add")
            {
                DataContext.InsertUser_preferences(webItem);
            }
            else if (formMode == "Edit")
            {
                DataContext.UpdateUser_preferences(webItem);
            }
            else
            {
                return;
            }

            // The callback runs when the submit finishes; it stores the error state in HasOpError
            // and passes any error to Globals.SendErrorMessage.
            DataContext.SubmitChanges(submitOp =>
            {
                HasOpError = submitOp.HasError;
                if (HasOpError)
                    Globals.SendErrorMessage(submitOp.Error);
            });

        }

        protected override void NavigatedTo(NavigationContext navigationContext)
        {
            // A reload parameter of "0" keeps the existing context and property values and skips
            // reloading.
            if (navigationContext.Parameters[AppStrings.reload] == "0")
                return;

            // Each reload creates a fresh context, which Update then queries and Submit saves
            // through.
            DataContext = new CrmDomainContext();
            LoadData();
        }
    }
}
