using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using CommonServiceLocator;
using FenleRex.Helpers;
using FenleRex.Properties;
using FenleRex.ViewModels;
using Microsoft.Practices.Prism.Regions;
using Xunit;

namespace FenleRex.Tests
{
    /// <summary>
    /// Session jobs: start-up state, login, trial, registration, main window, home dashlets, change
    /// log, error and message views, reminders.
    /// </summary>
    [Collection("Session")]
    public class StartupTests
    {
        const BindingFlags Any = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;

        static object Call(object target, string method, params object[] args)
        {
            var type = target as Type ?? target.GetType();
            return type.GetMethod(method, Any).Invoke(target is Type ? null : target, args);
        }


        // Trial: days left are 30 less the days since the stored install date, never below 0.
        [Fact]
        public void TrialCounterCountsDownFromInstallDateAndStopsAtZero()
        {
            TrackerHelper.Counter = 30;
            Call(typeof(TrackerHelper), "InitializeCounter", null, XmlHelper.ToBase64String(DateTime.Now.Date.AddDays(-10).ToString()));
            Assert.Equal(20, TrackerHelper.Counter);

            TrackerHelper.Counter = 30;
            Call(typeof(TrackerHelper), "InitializeCounter", null, XmlHelper.ToBase64String(DateTime.Now.Date.AddDays(-45).ToString()));
            Assert.Equal(0, TrackerHelper.Counter);
        }

        // Start-up: the "default" config row registers only this version.
        [Fact]
        public void RegistrationRowCountsOnlyForTheRunningVersion()
        {
            var v = AppHelper.GetVersion();
            var current = XmlHelper.ToBase64String(string.Format("$${0}{1}{2}{3}$$", v.Major, v.Minor, v.Build, v.Revision));
            var other = XmlHelper.ToBase64String(string.Format("$${0}{1}{2}{3}$$", v.Major + 1, v.Minor, v.Build, v.Revision));

            Assert.True((bool)Call(typeof(TrackerHelper), "GetRegister", current));
            Assert.False((bool)Call(typeof(TrackerHelper), "GetRegister", other));
        }

        // The form refuses empty fields before any key check (ClickOK itself shows a
        // MessageBox, so it does not load under Mono).
        [Fact]
        public void RegistrationRefusesEmptyFields()
        {
            FakeRegions.Use();
            var vm = new RegistrationViewModel();

            vm.ValidateAll();
            Assert.NotEmpty(vm["UserName"]);
            Assert.NotEmpty(vm["ProductKey"]);

            vm.UserName = "admin";
            vm.ProductKey = "key";
            vm.ValidateAll();
            Assert.False(vm.HasErrors);
        }

        // ClickOK registers only when Decrypt(GetHashKey(user, version), key) equals the
        // version text; a wrong key, well formed or not, must neither match nor throw.
        [Fact]
        public void WrongProductKeyIsRefused()
        {
            var version = AppHelper.GetVersion();
            string param = string.Format("$${0}{1}{2}{3}$$", version.Major, version.Minor, version.Build, version.Revision);
            string hashKey = AppHelper.GetHashKey("someone", param);

            string wellFormed = Convert.ToBase64String(Enumerable.Range(1, 48).Select(i => (byte)(i * 7)).ToArray());
            foreach (string key in new[] { wellFormed, "ABCD-EFGH-IJKL", "" })
                Assert.NotEqual(param, AppHelper.Decrypt(hashKey, key));
        }

        // Empty fields are refused before any lookup; a rejected login marks both fields
        // until one of them is edited.
        [Fact]
        public void LoginRefusesEmptyFieldsAndShowsBadCredentialsUntilEdited()
        {
            FakeRegions.Use();
            var vm = new LoginViewModel();

            Call(vm, "ClickOK");
            Assert.True(vm.HasErrors);
            Assert.False(vm.IsBusy);
            Assert.NotEmpty(vm["UserName"]);
            Assert.NotEmpty(vm["UserPassword"]);

            vm.UserName = new string('a', 61);
            Assert.Equal(string.Format(AppStrings.UserNameErrorMessage, AppStrings.UserName, 60), vm["UserName"]);

            vm.UserName = "admin";
            vm.UserPassword = "secret";
            typeof(LoginViewModel).GetField("isUserLoginInvalid", Any).SetValue(vm, true);
            vm.ValidateAll();
            Assert.Equal(AppStrings.ErrorBadUserNameOrPassword, vm["UserName"]);
            Assert.Equal(AppStrings.ErrorBadUserNameOrPassword, vm["UserPassword"]);

            vm.UserName = "admin2";
            vm.ValidateAll();
            Assert.False(vm.HasErrors);
        }

        // The preference DashletView saves is the one login reads back.
        [Fact]
        public void DashletPreferenceIsReadBackAtLoginAsSaved()
        {
            FakeRegions.Use();
            var shown = new[] { "MyCalls", "MyBugs", "MyCampaigns" };
            var dashlets = Globals.HomeDashlets;
            foreach (var key in dashlets.Keys.ToList())
                dashlets[key] = shown.Contains(key);

            var contents = (string)Call(new DashletViewModel(), "GetContent");
            foreach (var key in dashlets.Keys.ToList())
                dashlets[key] = false;
            Call(new LoginViewModel(), "GetHomeDashlets", contents);

            Assert.Equal(shown.OrderBy(k => k), dashlets.Where(d => d.Value).Select(d => d.Key).OrderBy(k => k));
        }

        // A preference that PHP's serialize() wrote (byte lengths of UTF-8 text, booleans,
        // integer keys) is read at login too.
        [Fact]
        public void DashletPreferenceWrittenByPhpIsReadAtLogin()
        {
            FakeRegions.Use();
            var dashlets = Globals.HomeDashlets;
            foreach (var key in dashlets.Keys.ToList())
                dashlets[key] = false;
            string php = "a:2:{s:8:\"dashlets\";a:2:{s:6:\"MyBugs\";a:2:{s:5:\"title\";s:7:\"Bugs \u00e9\";s:4:\"show\";b:1;}s:7:\"MyCalls\";a:1:{s:4:\"show\";b:0;}}s:5:\"pages\";a:1:{i:0;s:1:\"x\";}}";

            Call(new LoginViewModel(), "GetHomeDashlets", XmlHelper.ToBase64String(php));

            Assert.Equal(new[] { "MyBugs" }, dashlets.Where(d => d.Value).Select(d => d.Key));
        }

        // Menu links navigate the main content region by view name; My Account opens the
        // user's own employee form for editing.
        [Fact]
        public void MainWindowLinksNavigateMainContent()
        {
            var regions = FakeRegions.Use();
            AppHelper.SaveUser(new Web.Models.WebUserInfo { UserId = "u1" });
            var vm = new MainWindowViewModel();

            vm.LinkCommand.Execute("AccountsView");
            vm.LinkCommand.Execute(null);
            vm.MyAccountCommand.Execute(null);
            vm.AboutCommand.Execute(null);

            Assert.Equal(new[] { "AccountsView", "EmployeeView?id=u1&mode=Edit", "AboutView" }, regions.Navigated);
        }

        // An error sent by Globals reaches ErrorView's model; MessageView answers its caller.
        [Fact]
        public void ErrorReachesErrorViewAndMessageViewAnswersItsCaller()
        {
            var regions = FakeRegions.Use();
            Globals.SendErrorMessage(new InvalidOperationException("save failed"));
            var error = new ErrorViewModel();
            regions.NavigateTo(error, regions.Navigated.Single());
            Assert.Equal("save failed", error.Message);

            regions.Navigated.Clear();
            var message = new MessageViewModel();
            regions.NavigateTo(message, "MessageView?caller=ContactView&id=a1&data=Copy%20address%3F");
            Assert.Equal("Copy address?", message.Message);
            message.OKCommand.Execute(null);
            message.CancelCommand.Execute(null);
            Assert.Equal(new[] { "ContactView?messageInfoType=" + AppStrings.Message + "&msg=OK&id=a1", "ContactView?reload=0" }, regions.Navigated);
        }

        // Dismiss All asks first; MessageView's OK goes back to the reminder with DismissAll.
        [Fact]
        public void DismissAllAsksMessageViewWhoseOkReturnsDismissAll()
        {
            var regions = FakeRegions.Use();
            var reminder = new ReminderViewModel();
            regions.NavigateTo(reminder, "ReminderView?messageInfoType=none");
            reminder.DismissAllCommand.Execute(null);

            var message = new MessageViewModel();
            regions.NavigateTo(message, regions.Navigated.Single());
            regions.Navigated.Clear();
            message.OKCommand.Execute(null);

            Assert.Equal("ReminderView?messageInfoType=" + AppStrings.Message + "&msg=OK&id=DismissAll", regions.Navigated.Single());
        }

        // Sign-in matches name and password hash among users not deleted.
        [Fact]
        public void WebUserQueryMatchesNameAndHashOfUndeletedUsers()
        {
            var sql = TestDb.NewContext().GetWebUserInfo("admin", AppHelper.GetPasswordHash("secret")).ToString();
            Assert.Contains("[users]", sql);
            Assert.Contains("[user_name] = @p__linq__0", sql);
            Assert.Contains("[user_hash] = @p__linq__1", sql);
            Assert.Contains("[deleted]", sql);
        }

        // Each record type the change log names has its query over its own audit table,
        // filtered by the record and newest first (so PagedCollectionView pages it in SQL).
        [Theory]
        [InlineData("Account", "accounts_audit")]
        [InlineData("Bug", "bugs_audit")]
        [InlineData("Campaign", "campaigns_audit")]
        [InlineData("Case", "cases_audit")]
        [InlineData("Contact", "contacts_audit")]
        [InlineData("Lead", "leads_audit")]
        [InlineData("Opportunity", "opportunities_audit")]
        public void ChangeLogQueryReadsTheRecordsAuditTable(string data, string table)
        {
            var sql = Call(TestDb.NewContext(), string.Format("Get{0}AuditInfo", data), "42").ToString();
            Assert.Contains("[" + table + "]", sql);
            Assert.Contains("[parent_id] = @p__linq__0", sql);
            Assert.Contains("DESC", sql);
        }

        // The poll reads planned calls and meetings of the user whose reminder is on, not
        // dismissed (-1) and due, also once they have started (shown as overdue).
        [Fact]
        public void ReminderQuerySkipsDismissedAndHeldItems()
        {
            var sql = TestDb.NewContext().GetReminderInfo("u1", DateTime.UtcNow).ToString();
            Assert.Contains("[calls]", sql);
            Assert.Contains("[meetings]", sql);
            Assert.Contains("NOT ((-1 = [Extent1].[reminder_time])", sql);
            Assert.Contains("NOT ((-1 = [Extent3].[reminder_time])", sql);
            Assert.Contains("N'Planned'", sql);
            Assert.Contains("(DATEADD (second,  -([Extent1].[reminder_time]), [Extent1].[date_start])) <= @p__linq__", sql);
        }
    }
}
