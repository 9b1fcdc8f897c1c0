using System;
using FenleRex.Context;
using FenleRex.Properties;
using FenleRex.ViewModels;
using FenleRex.Web.Models;
using Xunit;

namespace FenleRex.Tests
{
    [Collection("Session")]
    public class AdminTests
    {
        static readonly CrmDomainContext Db = TestDb.NewContext();

        [Fact] // users list search; IsAdmin ticked keeps administrators only, unticked does not narrow; Status is the user status
        public void UserSearchCriteriaBecomeTheFilter()
        {
            var vm = new UsersViewModel { SelectedIndex = 1, LastName2 = "Lee", UserStatus2 = "Active", IsAdminValue = true };
            string sql = Db.GetUserInfo(TestDb.SearchCriteria(vm)).ToString();

            Assert.Contains("[last_name] LIKE @p__linq__", sql);
            Assert.Contains("[status] = @p__linq__", sql);
            Assert.Contains("1 = [Extent1].[is_admin]", sql);

            vm.IsAdminValue = false;
            Assert.DoesNotContain("[is_admin])", Db.GetUserInfo(TestDb.SearchCriteria(vm)).ToString());
        }

        [Fact] // employees list search; Status is the employee status
        public void EmployeeStatusFiltersEmployeeStatus()
        {
            var vm = new EmployeesViewModel { SelectedIndex = 0, Department1 = "Sales", EmployeeStatus1 = "Active" };
            string sql = Db.GetEmployeeInfo(TestDb.SearchCriteria(vm)).ToString();

            Assert.Contains("[employee_status] = @p__linq__", sql);
            Assert.Contains("[department] LIKE @p__linq__", sql);
        }

        [Fact] // the currency and release lists read live rows in their order; each form loads its own live row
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

        [Fact] // the new password typed twice differently, or an empty old password, is refused before any database call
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

        [Fact] // the old password must match the stored hash; a wrong one changes nothing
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

        [Fact] // leaving goes back to the calling form with a message type, so that form keeps its fields
        public void ChangePasswordReturnsToItsCaller()
        {
            var regions = FakeRegions.Use();
            var vm = new ChangePasswordViewModel();
            regions.NavigateTo(vm, "ChangePasswordView?caller=EmployeeView&id=u1");

            vm.CancelCommand.Execute(null);

            Assert.Equal("EmployeeView?messageInfoType=ChangePasswordView", regions.Navigated[0]);
        }

        [Fact] // system settings links to tracker settings in the same panel
        public void SystemSettingsOpensTrackerSettings()
        {
            var regions = FakeRegions.Use();
            var vm = new SystemSettingsViewModel();
            regions.NavigateTo(vm, "SystemSettingsView");

            vm.TrackerCommand.Execute(null);

            Assert.Equal("TrackerSettingsView", regions.Navigated[0]);
        }

        [Theory] // prune days must be a whole number from 1 to 180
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
