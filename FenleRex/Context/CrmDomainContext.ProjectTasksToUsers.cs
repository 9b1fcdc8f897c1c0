/*
 * Exposes CRM tables from ObjectContext as composable queries and maps view-model items for
 * releases, tasks, trackers, reminders and users onto database writes. Reads return IQueryable
 * sets, so callers' filters run in the database when the query is enumerated. Release and task
 * items are copied into new entities by MapToRelease and MapToTask and passed to
 * ObjectContext.Insert or Update, while their deletes are soft deletes done with raw SQL that set
 * deleted = 1. Tracker settings live as rows of the config table with category 'tracker'; a row
 * named 'Tracker' being present means tracking is off. Reminder and user-search input arrive as
 * XML strings, and parse failures are swallowed.
 */
using System.Collections.Generic;
using System.Linq;
using FenleRex.Web.Models;
using System.Data.Entity;
using System;
using FenleRex.Helpers;
using System.Xml.Linq;

namespace FenleRex.Context
{
    public partial class CrmDomainContext
    {
        #region Project tasks
        /// <summary>
        /// Returns the whole entity set without running it; nothing is filtered here, so callers
        /// must add their own conditions, including any check on a deleted flag.
        /// </summary>
        public IQueryable<project_task> GetProject_task() { return ObjectContext.project_task; }
        public void InsertProject_task(project_task project_task) { }

        public void UpdateProject_task(project_task currentproject_task) { }

        public void DeleteProject_task(project_task project_task) { }

        #endregion

        #region Project task audits
        public IQueryable<project_task_audit> GetProject_task_audit() { return ObjectContext.project_task_audits; }
        public void InsertProject_task_audit(project_task_audit project_task_audit) { }

        public void UpdateProject_task_audit(project_task_audit currentproject_task_audit) { }

        public void DeleteProject_task_audit(project_task_audit project_task_audit) { }

        #endregion

        #region Project accounts
        public IQueryable<projects_accounts> GetProjects_accounts() { return ObjectContext.projects_accounts; }

        public void InsertProjects_accounts(projects_accounts projects_accounts) {  }

        public void UpdateProjects_accounts(projects_accounts currentprojects_accounts) { }

        public void DeleteProjects_accounts(projects_accounts projects_accounts) { }

        #endregion

        #region Project Bugs
        public IQueryable<projects_bugs> GetProjects_bugs() { return ObjectContext.projects_bugs; }

        public void InsertProjects_bugs(projects_bugs projects_bugs) { }

        public void UpdateProjects_bugs(projects_bugs currentprojects_bugs) { }

        public void DeleteProjects_bugs(projects_bugs projects_bugs) { }

        #endregion

        #region Project cases
        public IQueryable<projects_cases> GetProjects_cases() { return ObjectContext.projects_cases; }

        public void InsertProjects_cases(projects_cases projects_cases) { }

        public void UpdateProjects_cases(projects_cases currentprojects_cases) { }

        public void DeleteProjects_cases(projects_cases projects_cases) { }

        #endregion

        #region Project contacts
        public IQueryable<projects_contacts> GetProjects_contacts() { return ObjectContext.projects_contacts; }
        public void InsertProjects_contacts(projects_contacts projects_contacts) { }

        public void UpdateProjects_contacts(projects_contacts currentprojects_contacts) { }

        public void DeleteProjects_contacts(projects_contacts projects_contacts) { }

        #endregion

        #region Project opportunities
        public IQueryable<projects_opportunities> GetProjects_opportunities() { return ObjectContext.projects_opportunities; }

        public void InsertProjects_opportunities(projects_opportunities projects_opportunities) { }

        public void UpdateProjects_opportunities(projects_opportunities currentprojects_opportunities) { }

        public void DeleteProjects_opportunities(projects_opportunities projects_opportunities) { }

        #endregion

        #region Project Products
        public IQueryable<projects_products> GetProjects_products() { return ObjectContext.projects_products; }

        public void InsertProjects_products(projects_products projects_products) { }

        public void UpdateProjects_products(projects_products currentprojects_products) { }

        public void DeleteProjects_products(projects_products projects_products) { }

        #endregion

        #region Prospect
        public IQueryable<prospect> GetProspects() { return ObjectContext.prospects; }

        public void InsertProspect(prospect prospect) { }

        public void UpdateProspect(prospect currentprospect) { }

        public void DeleteProspect(prospect prospect) { }

        #endregion

        #region Prospect list campaign
        public IQueryable<prospect_list_campaigns> GetProspect_list_campaigns() { return ObjectContext.prospect_list_campaigns; }

        public void InsertProspect_list_campaigns(prospect_list_campaigns prospect_list_campaigns) { }

        public void UpdateProspect_list_campaigns(prospect_list_campaigns currentprospect_list_campaigns) { }

        public void DeleteProspect_list_campaigns(prospect_list_campaigns prospect_list_campaigns) { }

        #endregion

        #region Prospect list
        public IQueryable<prospect_lists> GetProspect_lists() { return ObjectContext.prospect_lists; }

        public void InsertProspect_lists(prospect_lists prospect_lists) { }

        public void UpdateProspect_lists(prospect_lists currentprospect_lists) { }

        public void DeleteProspect_lists(prospect_lists prospect_lists) { }

        #endregion

        #region Prospect to lists
        public IQueryable<prospect_lists_prospects> GetProspect_lists_prospects() { return ObjectContext.prospect_lists_prospects; }

        public void InsertProspect_lists_prospects(prospect_lists_prospects prospect_lists_prospects) { }

        public void UpdateProspect_lists_prospects(prospect_lists_prospects currentprospect_lists_prospects) { }

        public void DeleteProspect_lists_prospects(prospect_lists_prospects prospect_lists_prospects) { }

        #endregion

        #region relationships
        public IQueryable<relationship> GetRelationships() { return ObjectContext.relationships; }

        public void InsertRelationship(relationship relationship) { }

        public void UpdateRelationship(relationship currentrelationship) { }

        public void DeleteRelationship(relationship relationship) { }

        #endregion

        #region Releases

        public IQueryable<release> GetReleases() { return ObjectContext.releases; }

        /// <summary>
        /// Builds a deferred projection: rows with deleted set are left out and the rest are
        /// ordered by list_order, so a soft delete through DeleteReleaseItem makes a release
        /// disappear from this list.
        /// </summary>
        public IQueryable<ReleaseInfo> GetReleaseInfo()
        {
            var releases =
                from r in ObjectContext.releases
                where r.deleted == false
                orderby r.list_order
                select new ReleaseInfo
                  {
                      Id = r.id,
                      ReleaseName = r.name,
                      Status = r.status,
                      ListOrder = r.list_order
                  };

            return releases;
        }

        /// <summary>
        /// A fresh entity is always created, and MapToRelease fills it from the item before it is
        /// handed to ObjectContext.Insert.
        /// </summary>
        public void InsertReleaseItem(ReleaseItem item)
        {
            release release = new release();
            MapToRelease(item, release);
            ObjectContext.Insert(release);
        }

        /// <summary>
        /// The entity is built from the item instead of being loaded from the database, so the
        /// values MapToRelease copies from the item are what ObjectContext.Update receives.
        /// </summary>
        public void UpdateReleaseItem(ReleaseItem item)
        {
            release release = new release();
            MapToRelease(item, release);
            ObjectContext.Update(release);
        }

        /// <summary>
        /// Soft delete: the row stays in the table with deleted = 1 and an updated date_modified
        /// and modified_user_id. The {0}, {1} and {2} placeholders are passed to ExecuteSqlCommand
        /// as parameters, not spliced into the text. The date is sent as the string DateTimeHelper
        /// produces from the item's DateModified.
        /// </summary>
        public void DeleteReleaseItem(ReleaseItem item)
        {
            string date_modified = DateTimeHelper.ConvertToSqlDateTimeString(item.DateModified);
            string query = "UPDATE releases SET deleted = 1, date_modified = {0}, modified_user_id = {1} WHERE id = {2};";

            ObjectContext.Database.ExecuteSqlCommand(query, new object[] { date_modified, item.ModifiedUserId, item.Id });
        }
        #endregion

        #region Reminders

        /// <summary>
        /// Expects XML shaped as root, then t, then child elements with id and type attributes. For
        /// example, two children with id "a1" type "Calls" and id "b2" type "Meetings" give two
        /// dictionary entries. Each entry then causes one UPDATE on calls or meetings, setting
        /// reminder_time to -1 and stamping the modifying user.
        /// </summary>
        public void UpdateReminder(string userId, string value)
        {
            Dictionary<string, string> reminders = new Dictionary<string, string>();
            // Any exception is caught and dropped, and entries added before it stay. A missing
            // root or t element throws before any entry is added, so nothing is updated. A missing
            // attribute, or a repeated id that makes Dictionary.Add throw, stops the loop but
            // keeps the earlier entries.
            try
            {
                XDocument doc = XDocument.Parse(value);
                XElement root = doc.Element("root").Element("t");

                var items = from d in root.Elements()
                            select d;
                foreach (var item in items) {

                    reminders.Add(item.Attribute("id").Value, item.Attribute("type").Value);
                }
            }
            catch (Exception)
            {

                
            }
            // Empty or unparsable input ends here without touching the database.
            if (reminders.Count == 0)
            {
                return;
            }

            string query;
            // One UTC timestamp is taken, so every row updated in this call gets the same
            // date_modified.
            string date_modified = DateTimeHelper.ConvertToSqlDateTimeString(DateTime.UtcNow);

            foreach (var reminder in reminders)
            {
                // The type must be exactly "Calls" or "Meetings", matched case-sensitively; any
                // other value is skipped without an error.
                if (reminder.Value == "Calls")
                {
                    query = "UPDATE calls SET reminder_time = -1, date_modified = {0}, modified_user_id = {1} WHERE id = {2};";
                    ObjectContext.Database.ExecuteSqlCommand(query, new object[] { date_modified, userId, reminder.Key });
                }
                else if (reminder.Value == "Meetings")
                {
                    query = "UPDATE meetings SET reminder_time = -1, date_modified = {0}, modified_user_id = {1} WHERE id = {2};";
                    ObjectContext.Database.ExecuteSqlCommand(query, new object[] { date_modified, userId, reminder.Key });
                }
            }
        }

        #endregion

        #region Roles

        public IQueryable<role> GetRoles() { return ObjectContext.roles; }

        public void InsertRole(role role) { }

        public void UpdateRole(role currentrole) { }

        public void DeleteRole(role role) { }

        #endregion

        #region role modules

        public IQueryable<roles_modules> GetRoles_modules() { return ObjectContext.roles_modules; }

        public void InsertRoles_modules(roles_modules roles_modules) { }

        public void UpdateRoles_modules(roles_modules currentroles_modules) { }

        public void DeleteRoles_modules(roles_modules roles_modules) { }

        #endregion

        #region Roles users

        public IQueryable<roles_users> GetRoles_users() { return ObjectContext.roles_users; }

        public void InsertRoles_users(roles_users roles_users) { }

        public void UpdateRoles_users(roles_users currentroles_users) { }

        public void DeleteRoles_users(roles_users roles_users) { }

        #endregion

        #region saved search

        public IQueryable<saved_search> GetSaved_search() { return ObjectContext.saved_search; }

        public void InsertSaved_search(saved_search saved_search) { }

        public void UpdateSaved_search(saved_search currentsaved_search) { }

        public void DeleteSaved_search(saved_search saved_search) { }

        #endregion

        #region schedulers
        public IQueryable<scheduler> GetSchedulers() { return ObjectContext.schedulers; }

        public void InsertScheduler(scheduler scheduler) { }

        public void UpdateScheduler(scheduler currentscheduler) { }

        public void DeleteScheduler(scheduler scheduler) { }

        #endregion

        #region schedulers_times

        public IQueryable<schedulers_times> GetSchedulers_times() { return ObjectContext.schedulers_times; }

        public void InsertSchedulers_times(schedulers_times schedulers_times) { }

        public void UpdateSchedulers_times(schedulers_times currentschedulers_times) { }

        public void DeleteSchedulers_times(schedulers_times schedulers_times) { }

        #endregion

        #region sugar feed

        public IQueryable<sugarfeed> GetSugarfeeds() { return ObjectContext.sugarfeeds; }

        public void InsertSugarfeed(sugarfeed sugarfeed) { }

        public void UpdateSugarfeed(sugarfeed currentsugarfeed) { }

        public void DeleteSugarfeed(sugarfeed sugarfeed) { }

        #endregion

        #region Task methods

        /// <summary>
        /// Returns every task row, including soft-deleted ones; filtering on deleted is left to the
        /// caller.
        /// </summary>
        public IQueryable<task> GetTasks() { return ObjectContext.tasks; }

        /// <summary>
        /// Same pattern as releases: MapToTask fills a new entity from the item, which is then
        /// inserted.
        /// </summary>
        public void InsertTaskItem(TaskItem item)
        {
            task newitem = new task();
            MapToTask(item, newitem);
            ObjectContext.Insert(newitem);
        }

        /// <summary>
        /// The entity is rebuilt from the item rather than loaded, so ObjectContext.Update gets
        /// only what MapToTask copies.
        /// </summary>
        public void UpdateTaskItem(TaskItem item)
        {
            task current = new task();
            MapToTask(item, current);
            ObjectContext.Update(current);
        }

        /// <summary>
        /// Soft delete on the tasks table, using the item's DateModified and ModifiedUserId as the
        /// audit values.
        /// </summary>
        public void DeleteTaskItem(TaskItem item)
        {
            string date_modified = DateTimeHelper.ConvertToSqlDateTimeString(item.DateModified);
            string query = "UPDATE tasks SET deleted = 1, date_modified = {0}, modified_user_id = {1} WHERE id = {2};";

            ObjectContext.Database.ExecuteSqlCommand(query, new object[] { date_modified, item.ModifiedUserId, item.Id });
        }

        #endregion

        #region Trackers
        public IQueryable<tracker> GetTrackers() { return ObjectContext.trackers; }

        /// <summary>
        /// The caller's entity is passed to ObjectContext.Insert unchanged, with no mapping step.
        /// </summary>
        public void InsertTracker(tracker tracker) 
        {
            ObjectContext.Insert(tracker);
        }

        public void UpdateTracker(tracker currenttracker) 
        {
            ObjectContext.Update(currenttracker);
        }

        /// <summary>
        /// Reads every config row in the 'tracker' category and numbers the results 1, 2, 3 and so
        /// on in the order the database returns them. With three rows the Ids are "1", "2" and "3".
        /// These Ids are positions in this result only and are not stored anywhere. The category
        /// column is read but not copied.
        /// </summary>
        public IEnumerable<TrackerSettingsInfo> GetTrackerSettings()
        {
            string query = "SELECT category, name, value FROM config WHERE category = 'tracker';";

            IEnumerable<ConfigInfo> settings = ObjectContext.Database.SqlQuery<ConfigInfo>(query);

            var items = new List<TrackerSettingsInfo>();
            int id = 1;
            foreach (var setting in settings)
            {
                items.Add(new TrackerSettingsInfo
                {
                    Id = id.ToString(),
                    Name = setting.name,
                    Value = setting.value
                });
                id++;
            }

            return items;
        }

        /// <summary>
        /// COUNT(*) always returns one row; FirstOrDefault would give 0 only if no row came back.
        /// The result is true when no 'Tracker' row exists, matching UpdateTrackerSettings, which
        /// deletes that row to enable tracking and inserts it to disable it.
        /// </summary>
        public bool GetTrackerValue()
        {
            string query = "SELECT COUNT(*) FROM config WHERE category = 'tracker' AND name = 'Tracker';";
            int count = ObjectContext.Database.SqlQuery<int>(query).FirstOrDefault();

            return count == 0 ? true : false;
        }

        /// <summary>
        /// Always inserts a new row; it does not check whether a setting with the same name already
        /// exists in the 'tracker' category.
        /// </summary>
        public void InsertTrackerSetting(string name, string value)
        {
            string query = "INSERT INTO config (value, category, name) VALUES ({0}, 'tracker', {1});";
            ObjectContext.Database.ExecuteSqlCommand(query, new object[] { value, name });
        }

        /// <summary>
        /// The enabled flag is stored as whether a 'Tracker' row exists: enabling removes it and
        /// disabling adds one with value '1'. Both branches first check the current count, so a
        /// repeated call with the same flag changes nothing.
        /// </summary>
        public void UpdateTrackerSettings(bool enabled, int numberOfDays)
        {
            //Determine and save Track enabled
            string query = "SELECT category, name, value FROM config WHERE category = 'tracker';";
            // configInfos is a raw SQL query object, so each enumeration, such as each Count
            // below, runs the SELECT again against the database.
            IEnumerable<ConfigInfo> configInfos = ObjectContext.Database.SqlQuery<ConfigInfo>(query);
            int count = configInfos.Where(x => x.name == "Tracker").Count();
            if (enabled)
            {
                if (count > 0)
                {
                    query = "DELETE FROM config WHERE category = 'tracker' AND name = 'Tracker';";
                    ObjectContext.Database.ExecuteSqlCommand(query);
                }
            }
            else
            {
                if (count == 0)
                {
                    query = "INSERT INTO config (value, category, name) VALUES ('1', 'tracker', 'Tracker');";
                    ObjectContext.Database.ExecuteSqlCommand(query);
                }
            }

            //determine and save number of days
            if (numberOfDays > 0 && numberOfDays < 181)
            {
                // An existing prune_interval row is updated in place; otherwise one is inserted.
                // For 30 days the row's value becomes the string "30".
                count = configInfos.Where(x => x.name == "prune_interval").Count();
                if (count > 0)
                {
                    query = "UPDATE config SET value = {0} WHERE category = 'tracker' AND name = 'prune_interval';";
                }
                else
                {
                    query = "INSERT INTO config (value, category, name) VALUES ({0}, 'tracker', 'prune_interval');";
                }
                ObjectContext.Database.ExecuteSqlCommand(query, new object[] { numberOfDays.ToString() });
            }
        }


        #endregion

        #region Upgrade history

        public IQueryable<upgrade_history> GetUpgrade_history() { return ObjectContext.upgrade_history; }

        public void InsertUpgrade_history(upgrade_history upgrade_history) { }

        public void UpdateUpgrade_history(upgrade_history currentupgrade_history) { }

        public void DeleteUpgrade_history(upgrade_history upgrade_history) { }

        #endregion

        #region User methods

        /// <summary>
        /// Criteria arrive as XML with a Criteria element holding a Data element whose FirstName,
        /// LastName, UserName and GroupUser attributes are read in that order. Each value is used
        /// as a prefix filter. An empty or whitespace string means no criteria, so all active,
        /// non-deleted users are returned, ordered by user_name.
        /// </summary>
        public IQueryable<SelectUserInfo> GetSelectUserInfo(string searchCriteria)
        {
            bool? groupUser;
            string firstName = string.Empty, 
                   lastName = firstName, 
                   userName = firstName;
            groupUser = null;
            if (!string.IsNullOrWhiteSpace(searchCriteria))
            {
                // Parse errors are swallowed, and values read before the failure are kept. If only
                // GroupUser is missing, reading it throws after the three names are set, so the
                // name filters still apply and groupUser stays null.
                try
                {
                    XDocument doc = XDocument.Parse(searchCriteria);
                    var data = doc.Element("Criteria").Element("Data");
                    firstName = data.Attribute("FirstName").Value;
                    lastName = data.Attribute("LastName").Value;
                    userName = data.Attribute("UserName").Value;
                    bool ru = false;
                    if (bool.TryParse(data.Attribute("GroupUser").Value, out ru))
                    {
                        groupUser = ru;
                    }
                }
                catch (Exception)
                {

                }
            }

            // The base set is users whose status is "Active", compared without regard to case, and
            // whose deleted flag is false; each condition below narrows this set further with AND.
            IQueryable<user> users = ObjectContext.users.Where(u => u.status.Equals("Active", StringComparison.OrdinalIgnoreCase) && u.deleted == false);
            if (!string.IsNullOrWhiteSpace(firstName))
            {
                // Prefix match: "Jo" matches "John" and "Joanna" but not "Mojo".
                users = users.Where(u => u.first_name.StartsWith(firstName));
            }

            if (!string.IsNullOrWhiteSpace(lastName))
            {
                users = users.Where(u => u.last_name.StartsWith(lastName));
            }

            if (!string.IsNullOrWhiteSpace(userName))
            {
                users = users.Where(u => u.user_name.StartsWith(userName));
            }

            // Only a true GroupUser restricts the results to group users. False or an unparsable
            // value adds no filter, so both group and non-group users are returned.
            if (groupUser.HasValue && groupUser.Value)
            {
                users = users.Where(c => c.is_group == groupUser.Value);
            }

            var selectusers =
                from u in users
                orderby u.user_name
                select new SelectUserInfo
                  {
                      // A null is_group is reported as false. FullName joins the parts with a
                      // space and trims, so first name "Ann" with a null last name gives "Ann",
                      // not "Ann ".
                      Id = u.id,
                      GroupUser = u.is_group ?? false,
                      FirstName = u.first_name,
                      FullName = ((u.first_name ?? "") + " " + (u.last_name ?? "")).Trim(),
                      LastName = u.last_name,
                      UserName = u.user_name
                  };
            return selectusers;
        }

        /// <summary>
        /// Looks for an existing user with the item's Id first. If one is found, the item's values
        /// are mapped onto that loaded entity and it is still passed to ObjectContext.Insert.
        /// employee_status is set only when a new user is created. user_hash is copied after
        /// MapToUser, so the item's hash is the value that is kept. Email addresses are saved for
        /// module "Users" after the user row is handed to Insert.
        /// </summary>
        public void InsertUserItem(UserItem item)
        {
            var user = ObjectContext.users.Where(u => u.id == item.Id).FirstOrDefault();
            if (user == null)
            {
                user = new user();
                user.employee_status = "Active"; // has to be set here to comply with the dats base
            }

            MapToUser(item, user);
            user.user_hash = item.UserHash;

            ObjectContext.Insert(user);
            SaveEmailAddresses("Users", item.Id, item.DateModified, item.EmailAddressBeans);
        }

        #endregion
    }
}
