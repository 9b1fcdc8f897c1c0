/*
 * Builds the case and bug lists, pickers and detail rows from one XML search string, and carries
 * out bug inserts, updates and a soft delete. The XML is read once into a dictionary, and
 * FilterCases or FilterBugs adds one condition per non-empty criterion. The list and picker
 * queries of each kind share that filter, so both always agree on which rows match. Reads return
 * deferred IQueryables with left joins, so a missing account, user or release gives a null name
 * instead of hiding the row. Bug inserts and updates are queued for the next save, whereas the
 * delete runs its SQL at once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using FenleRex.Helpers;
using FenleRex.Web.Models;

namespace FenleRex.Context
{
    /// <summary>
    /// Cases and bugs: the list, item and picker queries and the bug writes the support screens
    /// call.
    /// </summary>
    public partial class CrmDomainContext
    {
        /// <summary>
        /// A criterion of the list's XML (ReadCriteria, in the sales part); an absent or empty one
        /// reads as "" (no filter).
        /// </summary>
        private static string CriteriaValue(Dictionary<string, string> criteria, string name)
        {
            // Turning a missing criterion into "" lets the filters test Length alone, with no null
            // check on each value.
            return Criterion(criteria, name) ?? string.Empty;
        }

        #region Cases

        private IQueryable<Case> FilterCases(string searchCriteria)
        {
            // Parsed once per query; every filter below looks up this dictionary.
            var criteria = ReadCriteria(searchCriteria);
            string subject = CriteriaValue(criteria, "Subject"),
                   accountName = CriteriaValue(criteria, "AccountName"),
                   status = CriteriaValue(criteria, "Status"),
                   priority = CriteriaValue(criteria, "Priority"),
                   userId = CriteriaValue(criteria, "UserID");

            // The base set leaves out soft-deleted cases, and each test below adds one more AND
            // condition. An empty criteria string therefore lists every live case.
            IQueryable<Case> cases = ObjectContext.cases.Where(c => c.deleted == false);
            int number;
            // Only a value that parses as an int filters by number. "42" keeps case 42, while ""
            // or "42a" adds no condition at all rather than matching nothing.
            if (int.TryParse(CriteriaValue(criteria, "CaseNumber"), out number))
                cases = cases.Where(c => c.case_number == number);
            // StartsWith gives a prefix match, so "Print" finds "Printer jam".
            if (subject.Length > 0)
                cases = cases.Where(c => c.name.StartsWith(subject));
            // The account name is tested through a subquery on accounts, so a case with no account
            // drops out once this filter is set.
            if (accountName.Length > 0)
                cases = cases.Where(c => ObjectContext.accounts.Any(a => a.id == c.account_id && a.name.StartsWith(accountName)));
            if (status.Length > 0)
                cases = cases.Where(c => c.status == status);
            if (priority.Length > 0)
                cases = cases.Where(c => c.priority == priority);
            // UserID is compared with the assigned user's id, not the user name.
            if (userId.Length > 0)
                cases = cases.Where(c => c.assigned_user_id == userId);
            return cases;
        }

        /// <summary>
        /// Cases list: searchCriteria as CasesViewModel builds it (CaseNumber, Subject and
        /// AccountName prefix, Status, Priority, UserID = assigned user id).
        /// </summary>
        public IQueryable<CaseInfo> GetCaseInfo(string searchCriteria)
        {
            // Left joins keep cases whose account or assigned user is missing, with a null
            // AccountName or User. Rows are ordered by case number.
            return from c in FilterCases(searchCriteria)
                   join a in ObjectContext.accounts on c.account_id equals a.id into ja
                   from a in ja.DefaultIfEmpty()
                   join u in ObjectContext.users on c.assigned_user_id equals u.id into ju
                   from u in ju.DefaultIfEmpty()
                   orderby c.case_number
                   select new CaseInfo
                   {
                       Id = c.id,
                       CaseNumber = c.case_number,
                       Subject = c.name,
                       AccountName = a.name,
                       Priority = c.priority,
                       Status = c.status,
                       User = u.user_name
                   };
        }

        /// <summary>
        /// Picker form of the cases list, with the same filter, joins and order as GetCaseInfo,
        /// projected into SelectCaseInfo.
        /// </summary>
        public IQueryable<SelectCaseInfo> GetSelectCaseInfo(string searchCriteria)
        {
            return from c in FilterCases(searchCriteria)
                   join a in ObjectContext.accounts on c.account_id equals a.id into ja
                   from a in ja.DefaultIfEmpty()
                   join u in ObjectContext.users on c.assigned_user_id equals u.id into ju
                   from u in ju.DefaultIfEmpty()
                   orderby c.case_number
                   select new SelectCaseInfo
                   {
                       Id = c.id,
                       CaseNumber = c.case_number,
                       Subject = c.name,
                       AccountName = a.name,
                       Priority = c.priority,
                       Status = c.status,
                       User = u.user_name
                   };
        }

        /// <summary>
        /// AssignedTo and AccountName come back as the names MapToCase resolves; AccountId is the
        /// linked account, which UpdateCaseItem compares to record the account change.
        /// </summary>
        public IQueryable<CaseItem> GetCaseItem(string id)
        {
            // The id and deleted tests come before the joins, so a deleted or unknown id yields an
            // empty result. Each user join is a left join, so an unset author, modifier or
            // assignee leaves only that name null.
            return from c in ObjectContext.cases
                   where c.id == id && c.deleted == false
                   join a in ObjectContext.accounts on c.account_id equals a.id into ja
                   from a in ja.DefaultIfEmpty()
                   join u in ObjectContext.users on c.assigned_user_id equals u.id into ju
                   from u in ju.DefaultIfEmpty()
                   join cu in ObjectContext.users on c.created_by equals cu.id into jc
                   from cu in jc.DefaultIfEmpty()
                   join mu in ObjectContext.users on c.modified_user_id equals mu.id into jm
                   from mu in jm.DefaultIfEmpty()
                   select new CaseItem
                   {
                       Id = c.id,
                       CreatedBy = c.created_by,
                       CreatedByUser = cu.user_name,
                       DateEntered = c.date_entered,
                       ModifiedUserId = c.modified_user_id,
                       ModifiedByUser = mu.user_name,
                       DateModified = c.date_modified,
                       CaseNumber = c.case_number,
                       Priority = c.priority,
                       Status = c.status,
                       CaseType = c.type,
                       Subject = c.name,
                       AssignedTo = u.user_name,
                       AccountId = c.account_id,
                       AccountName = a.name,
                       Description = c.description,
                       Resolution = c.resolution
                   };
        }

        #endregion

        #region Bugs

        /// <summary>
        /// Builds the bug filter the same way as FilterCases: every non-empty criterion adds one
        /// AND condition on top of the non-deleted base set.
        /// </summary>
        private IQueryable<bug> FilterBugs(string searchCriteria)
        {
            var criteria = ReadCriteria(searchCriteria);
            string subject = CriteriaValue(criteria, "Subject"),
                   resolution = CriteriaValue(criteria, "Resolution"),
                   foundIn = CriteriaValue(criteria, "FoundInRelease"),
                   fixedIn = CriteriaValue(criteria, "FixedInRelease"),
                   bugType = CriteriaValue(criteria, "BugType"),
                   status = CriteriaValue(criteria, "Status"),
                   priority = CriteriaValue(criteria, "Priority"),
                   userId = CriteriaValue(criteria, "UserID");

            IQueryable<bug> bugs = ObjectContext.bugs.Where(b => b.deleted == false);
            int number;
            // BugNumber filters only when it parses as an int; text that does not parse adds no
            // condition.
            if (int.TryParse(CriteriaValue(criteria, "BugNumber"), out number))
                bugs = bugs.Where(b => b.bug_number == number);
            if (subject.Length > 0)
                bugs = bugs.Where(b => b.name.StartsWith(subject));
            if (resolution.Length > 0)
                bugs = bugs.Where(b => b.resolution == resolution);
            // The release criteria are matched exactly against the stored release ids, not against
            // release names.
            if (foundIn.Length > 0)
                bugs = bugs.Where(b => b.found_in_release == foundIn);
            if (fixedIn.Length > 0)
                bugs = bugs.Where(b => b.fixed_in_release == fixedIn);
            if (bugType.Length > 0)
                bugs = bugs.Where(b => b.type == bugType);
            if (status.Length > 0)
                bugs = bugs.Where(b => b.status == status);
            if (priority.Length > 0)
                bugs = bugs.Where(b => b.priority == priority);
            if (userId.Length > 0)
                bugs = bugs.Where(b => b.assigned_user_id == userId);
            return bugs;
        }

        /// <summary>
        /// Bugs list: searchCriteria as BugsViewModel builds it; the release filters are release
        /// ids, and FixedInRelease is shown by name.
        /// </summary>
        public IQueryable<BugInfo> GetBugInfo(string searchCriteria)
        {
            // The release join uses fixed_in_release only and is a left join. A bug with no fixed
            // release still shows, with a null FixedInRelease.
            return from b in FilterBugs(searchCriteria)
                   join r in ObjectContext.releases on b.fixed_in_release equals r.id into jr
                   from r in jr.DefaultIfEmpty()
                   join u in ObjectContext.users on b.assigned_user_id equals u.id into ju
                   from u in ju.DefaultIfEmpty()
                   orderby b.bug_number
                   select new BugInfo
                   {
                       Id = b.id,
                       BugNumber = b.bug_number,
                       Subject = b.name,
                       Status = b.status,
                       BugType = b.type,
                       Priority = b.priority,
                       FixedInRelease = r.name,
                       User = u.user_name
                   };
        }

        /// <summary>
        /// Picker form of the bugs list: the same filter and order, with no release join and no
        /// release column.
        /// </summary>
        public IQueryable<SelectBugInfo> GetSelectBugInfo(string searchCriteria)
        {
            return from b in FilterBugs(searchCriteria)
                   join u in ObjectContext.users on b.assigned_user_id equals u.id into ju
                   from u in ju.DefaultIfEmpty()
                   orderby b.bug_number
                   select new SelectBugInfo
                   {
                       Id = b.id,
                       BugNumber = b.bug_number,
                       Subject = b.name,
                       Status = b.status,
                       BugType = b.type,
                       Priority = b.priority,
                       User = u.user_name
                   };
        }

        /// <summary>
        /// FoundInRelease and FixedInRelease are release ids, as the form's release combos and
        /// MapToBug use them; AssignedTo is the user name MapToBug resolves.
        /// </summary>
        public IQueryable<BugItem> GetBugItem(string id)
        {
            // Release fields come straight from the bug row with no join; only the three user
            // names need lookups, and each is a left join.
            return from b in ObjectContext.bugs
                   where b.id == id && b.deleted == false
                   join u in ObjectContext.users on b.assigned_user_id equals u.id into ju
                   from u in ju.DefaultIfEmpty()
                   join cu in ObjectContext.users on b.created_by equals cu.id into jc
                   from cu in jc.DefaultIfEmpty()
                   join mu in ObjectContext.users on b.modified_user_id equals mu.id into jm
                   from mu in jm.DefaultIfEmpty()
                   select new BugItem
                   {
                       Id = b.id,
                       CreatedBy = b.created_by,
                       CreatedByUser = cu.user_name,
                       DateEntered = b.date_entered,
                       ModifiedUserId = b.modified_user_id,
                       ModifiedByUser = mu.user_name,
                       DateModified = b.date_modified,
                       BugNumber = b.bug_number,
                       Priority = b.priority,
                       BugType = b.type,
                       BugSource = b.source,
                       BugCategory = b.product_category,
                       Subject = b.name,
                       AssignedTo = u.user_name,
                       Status = b.status,
                       Resolution = b.resolution,
                       FoundInRelease = b.found_in_release,
                       FixedInRelease = b.fixed_in_release,
                       Description = b.description,
                       WorkLog = b.work_log
                   };
        }

        public void InsertBugItem(BugItem item)
        {
            // A fresh bug is filled from the item by MapToBug, then queued as a new row; nothing
            // is written until the next save.
            bug b = new bug();
            MapToBug(item, b);
            ObjectContext.Insert(b);
        }

        public void UpdateBugItem(BugItem item)
        {
            // A new instance, not one loaded from the database, is attached as Modified. On save,
            // the row therefore takes every mapped column from what MapToBug copied onto it.
            bug b = new bug();
            MapToBug(item, b);
            ObjectContext.Update(b);
        }

        /// <summary>
        /// Soft delete, as for cases: the bug is flagged, activities pointing at it are unlinked
        /// and its link rows are flagged deleted.
        /// </summary>
        public void DeleteBugItem(BugItem item)
        {
            // DateModified becomes the SQL date string that every statement below uses as
            // date_modified, so all touched rows share one timestamp.
            string dt = DateTimeHelper.ConvertToSqlDateTimeString(item.DateModified);

            string sql = @"UPDATE bugs SET deleted = 1, date_modified = {0}, modified_user_id = {1} WHERE id = {2};";
            // Runs at once through Database.ExecuteSqlCommand, unlike the queued Insert and
            // Update, and the {n} placeholders are sent as parameters. The bug row is only
            // flagged, not removed.
            ObjectContext.Database.ExecuteSqlCommand(sql, dt, item.ModifiedUserId, item.Id);

            foreach (var table in new[] { "tasks", "notes", "meetings", "calls" })
            {
                // Table names come from the fixed list above. Each activity pointing at this bug
                // has its parent cleared, and the activity itself is kept.
                sql = "UPDATE " + table + " SET parent_id = NULL, date_modified = {0}, parent_type = NULL WHERE parent_type = 'Bugs' AND parent_id = {1};";
                ObjectContext.Database.ExecuteSqlCommand(sql, dt, item.Id);
            }

            // Email links to the bug are flagged deleted rather than removed.
            sql = @"UPDATE emails_beans SET deleted = 1, date_modified = {0} WHERE bean_id = {1} AND bean_module = 'Bugs';";
            ObjectContext.Database.ExecuteSqlCommand(sql, dt, item.Id);

            foreach (var table in new[] { "accounts_bugs", "cases_bugs", "contacts_bugs", "projects_bugs" })
            {
                // Each link-table row naming this bug is flagged deleted, leaving the record on
                // the other side of the link untouched.
                sql = "UPDATE " + table + " SET deleted = 1, date_modified = {0} WHERE bug_id = {1};";
                ObjectContext.Database.ExecuteSqlCommand(sql, dt, item.Id);
            }
        }

        public void InsertBugs_audit(bugs_audit bugs_audit)
        {
            // Queues a bug audit row, the kind GetBugAuditInfo reads back; it is written on the
            // next save.
            ObjectContext.Insert(bugs_audit);
        }

        #endregion
    }
}
