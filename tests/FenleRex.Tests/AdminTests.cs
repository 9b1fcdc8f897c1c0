using System;
using FenleRex.Context;
using FenleRex.Properties;
using FenleRex.ViewModels;
using FenleRex.Web.Models;
using Xunit;

namespace FenleRex.Tests
{
    public class AdminTests
    {
        static readonly CrmDomainContext Db = TestDb.NewContext();

        [Fact] // job 40: users list search; IsAdmin ticked keeps administrators only, Status is the user status
        public void UserSearchCriteriaBecomeTheFilter()
        {
            string sql = Db.GetUserInfo("<Criteria><Data SelectedIndex=\"1\" FirstName=\"\" LastName=\"Lee\" Title=\"\" Department=\"\" UserName=\"\" Status=\"Active\" Address=\"\" City=\"\" State=\"\" PostalCode=\"\" Country=\"\" AnyPhone=\"\" AnyEmail=\"\" IsAdmin=\"true\" /></Criteria>").ToString();

            Assert.Contains("[last_name] LIKE @p__linq__", sql);
            Assert.Contains("[status] = @p__linq__", sql);
            Assert.Contains("1 = [Extent1].[is_admin]", sql);
        }

        [Fact] // an unticked IsAdmin box does not narrow the list
        public void UnTickedIsAdminDoesNotFilter()
        {
            Assert.DoesNotContain("[is_admin])", Db.GetUserInfo("<Criteria><Data SelectedIndex=\"1\" IsAdmin=\"false\" /></Criteria>").ToString());
        }

        [Fact] // job 42: employees list search; Status is the employee status
        public void EmployeeStatusFiltersEmployeeStatus()
        {
            string sql = Db.GetEmployeeInfo("<Criteria><Data SelectedIndex=\"0\" FirstName=\"\" LastName=\"\" Department=\"Sales\" Status=\"Active\" /></Criteria>").ToString();

            Assert.Contains("[employee_status] = @p__linq__", sql);
            Assert.Contains("[department] LIKE @p__linq__", sql);
        }

        [Fact] // jobs 45-48: the currency and release lists read live rows in their order; each form loads its own live row
        public void CurrencyAndReleaseListsAndFormsReadLiveRows()
        {
            string currencies = Db.GetCurrencyInfo().ToString(), releases = Db.GetReleaseInfo().ToString(), release = Db.GetReleaseItem("r1").ToString();
            string currency = Db.GetCurrencyItem("c1").ToString();

            Assert.Contains("0 = [Extent1].[deleted]", currencies);
            Assert.Contains("ORDER BY [Project1].[name] ASC", currencies);
            Assert.Contains("ORDER BY [Project1].[list_order] ASC", releases);
            Assert.Contains("[Extent1].[id] = @p__linq__0", release);
            Assert.Contains("[Extent1].[id] = @p__linq__0", currency);
            Assert.Contains("0 = [Extent1].[deleted]", currency);
        }

        [Fact] // job 44: the new password typed twice differently, or an empty old password, is refused before any database call
        public void ChangePasswordRefusesUnequalNewPasswordsAndAnEmptyOldOne()
        {
            var vm = new ChangePasswordViewModel { OldPassword = "old", NewPassword = "new1", ConfirmPassword = "new2" };

            vm.OKCommand.Execute(null);

            Assert.True(vm.HasErrors);
            Assert.Equal(AppStrings.PasswordErrorMessage, vm["ConfirmPassword"]);
            Assert.Equal(string.Empty, vm["OldPassword"]);

            vm = new ChangePasswordViewModel { OldPassword = "", NewPassword = "new", ConfirmPassword = "new" };

            vm.OKCommand.Execute(null);

            Assert.Equal(AppStrings.RequiredMessage, vm["OldPassword"]);
            Assert.Equal(string.Empty, vm["ConfirmPassword"]);
        }

        [Fact] // job 44: the old password must match the stored hash; a wrong one changes nothing
        public void ChangePasswordChecksTheStoredHash()
        {
            var db = TestDb.NewContext();
            var stored = new user { id = "u1", deleted = false, user_hash = "old-hash" };
            TestDb.Entities(db).users.Attach(stored);

            Assert.False(db.ChangeUserPassword("u1", "wrong-hash", "new-hash", "admin", DateTime.UtcNow));
            Assert.Equal("old-hash", stored.user_hash);
            Assert.True(db.ChangeUserPassword("u1", "old-hash", "new-hash", "admin", DateTime.UtcNow));
            Assert.Equal("new-hash", stored.user_hash);
        }

        [Fact] // job 44: leaving goes back to the calling form with a message type, so that form keeps its fields
        public void ChangePasswordReturnsToItsCaller()
        {
            var regions = FakeRegions.Use();
            var vm = new ChangePasswordViewModel();
            regions.NavigateTo(vm, "ChangePasswordView?caller=EmployeeView&id=u1");

            vm.CancelCommand.Execute(null);

            Assert.Equal("EmployeeView?messageInfoType=ChangePasswordView", regions.Navigated[0]);
        }

        [Fact] // job 49: system settings links to tracker settings in the same panel
        public void SystemSettingsOpensTrackerSettings()
        {
            var regions = FakeRegions.Use();
            var vm = new SystemSettingsViewModel();
            regions.NavigateTo(vm, "SystemSettingsView");

            vm.TrackerCommand.Execute(null);

            Assert.Equal("TrackerSettingsView", regions.Navigated[0]);
        }

        [Theory] // job 50: prune days must be a whole number from 1 to 180
        [InlineData("0", true)]
        [InlineData("180", false)]
        [InlineData("181", true)]
        [InlineData("ten", true)]
        public void TrackerSettingsAcceptOneTo180Days(string days, bool refused)
        {
            var vm = new TrackerSettingsViewModel { NumberOfDays = days };

            vm.ValidateAll();

            Assert.Equal(refused, vm.HasErrors);
        }
    }
}
