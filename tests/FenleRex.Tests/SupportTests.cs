using System.Xml.Linq;
using FenleRex.Context;
using FenleRex.ViewModels;
using Xunit;

namespace FenleRex.Tests
{
    /// <summary>
    /// Cases and bugs: the criteria the list and picker view models build become the WHERE of
    /// the query their PagedCollectionView runs (SQL text through TestDb, no server).
    /// </summary>
    public class SupportTests
    {
        static readonly CrmDomainContext Db = TestDb.NewContext();

        [Fact] // cases list search; the account name matches through the accounts table
        public void CaseSearchCriteriaBecomeTheFilter()
        {
            var vm = new CasesViewModel { SelectedIndex = 1, CaseNumber2 = "12", Subject2 = "Disk", AccountName2 = "Acme", Status = "New", AssignedTo = "u1" };
            string sql = Db.GetCaseInfo(TestDb.SearchCriteria(vm)).ToString();

            Assert.Contains("[case_number] = @p__linq__", sql);
            Assert.Contains("[name] LIKE @p__linq__", sql);
            Assert.Contains("EXISTS", sql);
            Assert.Contains("[status] = @p__linq__", sql);
            Assert.Contains("[assigned_user_id] = @p__linq__", sql);
            Assert.DoesNotContain("[priority] = @p__linq__", sql);
        }

        [Fact] // blank fields of a search list every live case
        public void CaseSearchWithoutValuesHasNoFilter()
        {
            var vm = new CasesViewModel { SelectedIndex = 0, Subject1 = "  " };
            Assert.DoesNotContain("@p__linq__", Db.GetCaseInfo(TestDb.SearchCriteria(vm)).ToString());
        }

        [Fact] // bugs list search; releases are filtered by id, the list shows the fixed release by name
        public void BugSearchCriteriaBecomeTheFilter()
        {
            var vm = new BugsViewModel { SelectedIndex = 1, FoundInRelease = "r1", FixedInRelease = "r2", BugType = "Defect" };
            var query = Db.GetBugInfo(TestDb.SearchCriteria(vm));
            string sql = query.ToString();

            Assert.Contains("[found_in_release] = @p__linq__", sql);
            Assert.Contains("[fixed_in_release] = @p__linq__", sql);
            Assert.Contains("[type] = @p__linq__", sql);
            Assert.DoesNotContain("[bug_number] = @p__linq__", sql);
            Assert.Contains("[releases]", sql);
            Assert.Equal(new object[] { "r1", "r2", "Defect" }, TestDb.ParameterValues(query));
        }

        [Fact] // the case and bug forms load only their own live record, with the account by name
        public void CaseAndBugFormsLoadOnlyTheirLiveRecord()
        {
            string caseSql = Db.GetCaseItem("c1").ToString(), bugSql = Db.GetBugItem("b1").ToString();

            Assert.Contains("[Extent1].[id] = @p__linq__0", caseSql);
            Assert.Contains("0 = [Extent1].[deleted]", caseSql);
            Assert.Contains("LEFT OUTER JOIN [dbo].[accounts]", caseSql);
            Assert.Contains("[Extent1].[id] = @p__linq__0", bugSql);
            Assert.Contains("0 = [Extent1].[deleted]", bugSql);
        }

        [Fact] // the case picker sends its account name and priority, and "---None---" as no status
        public void CasePickerSendsItsFields()
        {
            var vm = new SelectCaseViewModel { AccountName = "Acme", Priority = "P1", Status = "---None---" };
            var data = XElement.Parse(TestDb.SearchCriteria(vm)).Element("Data");

            Assert.Equal("Acme", (string)data.Attribute("AccountName"));
            Assert.Equal("P1", (string)data.Attribute("Priority"));
            Assert.Equal("", (string)data.Attribute("Status"));
        }

        [Fact] // the bug picker refuses a bug number that is not a whole number; a whole one filters
        public void BugPickerRefusesABugNumberThatIsNoNumber()
        {
            var vm = new SelectBugViewModel { BugNumber = "1x" };
            Assert.Equal("", TestDb.SearchCriteria(vm));
            Assert.True(vm.HasErrors);

            vm.BugNumber = "7";
            Assert.Contains("[bug_number] = @p__linq__", Db.GetSelectBugInfo(TestDb.SearchCriteria(vm)).ToString());
        }
    }
}
