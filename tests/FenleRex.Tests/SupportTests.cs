using FenleRex.Context;
using Xunit;

namespace FenleRex.Tests
{
    /// <summary>
    /// Cases and bugs: the criteria XML the list and picker screens build becomes the WHERE of
    /// the query their PagedCollectionView runs (SQL text through TestDb, no server).
    /// </summary>
    public class SupportTests
    {
        static readonly CrmDomainContext Db = TestDb.NewContext();

        [Fact] // job 34: cases list search
        public void CaseSearchCriteriaBecomeTheFilter()
        {
            string sql = Db.GetCaseInfo("<Criteria><Data SelectedIndex=\"1\" CaseNumber=\"12\" Subject=\"Disk\" AccountName=\"\" Status=\"New\" Priority=\"\" UserID=\"u1\" /></Criteria>").ToString();

            Assert.Contains("[case_number] = @p__linq__", sql);
            Assert.Contains("[name] LIKE @p__linq__", sql);
            Assert.Contains("[status] = @p__linq__", sql);
            Assert.Contains("[assigned_user_id] = @p__linq__", sql);
            Assert.DoesNotContain("[priority] = @p__linq__", sql);
        }

        [Fact] // blank fields of a search list every live case
        public void CaseSearchWithoutValuesHasNoFilter()
        {
            Assert.DoesNotContain("@p__linq__", Db.GetCaseInfo("<Criteria><Data SelectedIndex=\"0\" CaseNumber=\"\" Subject=\"  \" AccountName=\"\" UserID=\"\" /></Criteria>").ToString());
        }

        [Fact] // job 36: bugs list search; releases are filtered by id, the list shows the fixed release by name
        public void BugSearchCriteriaBecomeTheFilter()
        {
            string sql = Db.GetBugInfo("<Criteria><Data SelectedIndex=\"1\" BugNumber=\"\" Subject=\"\" Resolution=\"\" FoundInRelease=\"r1\" FixedInRelease=\"r2\" BugType=\"Defect\" Status=\"\" Priority=\"\" UserID=\"\" /></Criteria>").ToString();

            Assert.Contains("[found_in_release] = @p__linq__", sql);
            Assert.Contains("[fixed_in_release] = @p__linq__", sql);
            Assert.Contains("[type] = @p__linq__", sql);
            Assert.DoesNotContain("[bug_number] = @p__linq__", sql);
            Assert.Contains("[releases]", sql);
        }

        [Fact] // jobs 35 and 37: the case and bug forms load only their own live record, with the account by name
        public void CaseAndBugFormsLoadOnlyTheirLiveRecord()
        {
            string caseSql = Db.GetCaseItem("c1").ToString(), bugSql = Db.GetBugItem("b1").ToString();

            Assert.Contains("[Extent1].[id] = @p__linq__0", caseSql);
            Assert.Contains("0 = [Extent1].[deleted]", caseSql);
            Assert.Contains("LEFT OUTER JOIN [dbo].[accounts]", caseSql);
            Assert.Contains("[Extent1].[id] = @p__linq__0", bugSql);
            Assert.Contains("0 = [Extent1].[deleted]", bugSql);
        }

        [Fact] // job 38: the case picker sends no SelectedIndex; its account name matches through the accounts table
        public void CasePickerFiltersByAccountName()
        {
            string sql = Db.GetSelectCaseInfo("<Criteria><Data CaseNumber=\"\" Subject=\"\" AccountName=\"Acme\" Status=\"\" Priority=\"P1\" UserID=\"\" /></Criteria>").ToString();

            Assert.Contains("EXISTS", sql);
            Assert.Contains("[priority] = @p__linq__", sql);
        }

        [Fact] // a case or bug number that is not a whole number does not filter (the screens refuse it before)
        public void NonNumericBugNumberIsIgnored()
        {
            Assert.DoesNotContain("@p__linq__", Db.GetSelectBugInfo("<Criteria><Data BugNumber=\"1x\" /></Criteria>").ToString());
        }
    }
}
