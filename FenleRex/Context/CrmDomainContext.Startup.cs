/*
 * Read queries and a few writes behind sign-in, stored preferences, the per-record change log and
 * the reminder poll, all built on ObjectContext. Each query returns an IQueryable that does not
 * run until the caller enumerates it, so callers can still add paging or filters that the database
 * then executes. Preference writes only queue the row, which reaches the database on the next
 * SubmitChanges. The change-log queries share one shape so they can be picked by table name. The
 * reminder query merges calls and meetings into a single list.
 */
using System;
using System.Data.Entity;
using System.Linq;
using FenleRex.Web.Models;

namespace FenleRex.Context
{
    /// <summary>
    /// Queries of the start-up area: sign-in, the home page preference, the change log and the
    /// reminder poll.
    /// </summary>
    public partial class CrmDomainContext
    {
        #region Users

        /// <summary>
        /// The user, not deleted, whose name and password hash both match; empty when none does.
        /// </summary>
        public IQueryable<WebUserInfo> GetWebUserInfo(string userName, string passwordHash)
        {
            // Matches on the stored hash, so the caller must hash the entered password the same
            // way first, and deleted users never match. FullName joins both names with a space and
            // then trims, so first name "Ann" with no last name gives "Ann", and both missing
            // gives an empty string. The test is_admin == true turns a null flag into false.
            return from u in ObjectContext.users
                   where u.deleted == false && u.user_name == userName && u.user_hash == passwordHash
                   select new WebUserInfo
                   {
                       UserId = u.id,
                       UserName = u.user_name,
                       FullName = ((u.first_name ?? "") + " " + (u.last_name ?? "")).Trim(),
                       IsAdmin = u.is_admin == true
                   };
        }

        #endregion

        #region User preferences

        /// <summary>
        /// The user's preference rows of one category, not deleted.
        /// </summary>
        public IQueryable<user_preference> GetUserPreferenceItem(string userId, string category)
        {
            // Can yield several rows, or none, for one user and category, since nothing here
            // limits the count. Soft-deleted rows are skipped.
            return ObjectContext.user_preferences.Where(p => p.deleted == false && p.assigned_user_id == userId && p.category == category);
        }

        /// <summary>
        /// Inserts a <see cref="user_preference" /> instance.
        /// </summary>
        public void InsertUser_preferences(user_preference user_preference)
        {
            // Only queues the row as an insert; nothing is written until the context is saved.
            this.ObjectContext.Insert(user_preference);
        }

        /// <summary>
        /// Updates a <see cref="user_preference" /> instance.
        /// </summary>
        public void UpdateUser_preferences(user_preference currentuser_preference)
        {
            // Marks the whole row modified, so every column is written on save. A row still queued
            // by InsertUser_preferences and not yet saved stays an insert.
            this.ObjectContext.Update(currentuser_preference);
        }

        #endregion

        #region Change log

        // One query per audit table, each called by name (Get{0}AuditInfo) from the change log,
        // newest change first. ChangedBy is the user name of the author.

        public IQueryable<AuditInfo> GetAccountAuditInfo(string parentId)
        {
            // ChangedBy comes from a correlated subquery on users. When created_by matches no
            // user, it is null and the audit row is still returned. Ties on date_created come back
            // in no set order.
            return from a in ObjectContext.accounts_audits
                   where a.parent_id == parentId
                   orderby a.date_created descending
                   select new AuditInfo { Id = a.id, DateCreated = a.date_created, FieldName = a.field_name, BeforeValue = a.before_value_string, AfterValue = a.after_value_string,
                       ChangedBy = ObjectContext.users.Where(u => u.id == a.created_by).Select(u => u.user_name).FirstOrDefault() };
        }

        /// <summary>
        /// Same shape as the account query, over bugs_audits. The name and signature must keep the
        /// Get{0}AuditInfo pattern for the change log to find this query.
        /// </summary>
        public IQueryable<AuditInfo> GetBugAuditInfo(string parentId)
        {
            return from a in ObjectContext.bugs_audits
                   where a.parent_id == parentId
                   orderby a.date_created descending
                   select new AuditInfo { Id = a.id, DateCreated = a.date_created, FieldName = a.field_name, BeforeValue = a.before_value_string, AfterValue = a.after_value_string,
                       ChangedBy = ObjectContext.users.Where(u => u.id == a.created_by).Select(u => u.user_name).FirstOrDefault() };
        }

        public IQueryable<AuditInfo> GetCampaignAuditInfo(string parentId)
        {
            return from a in ObjectContext.campaigns_audits
                   where a.parent_id == parentId
                   orderby a.date_created descending
                   select new AuditInfo { Id = a.id, DateCreated = a.date_created, FieldName = a.field_name, BeforeValue = a.before_value_string, AfterValue = a.after_value_string,
                       ChangedBy = ObjectContext.users.Where(u => u.id == a.created_by).Select(u => u.user_name).FirstOrDefault() };
        }

        public IQueryable<AuditInfo> GetCaseAuditInfo(string parentId)
        {
            return from a in ObjectContext.cases_audits
                   where a.parent_id == parentId
                   orderby a.date_created descending
                   select new AuditInfo { Id = a.id, DateCreated = a.date_created, FieldName = a.field_name, BeforeValue = a.before_value_string, AfterValue = a.after_value_string,
                       ChangedBy = ObjectContext.users.Where(u => u.id == a.created_by).Select(u => u.user_name).FirstOrDefault() };
        }

        public IQueryable<AuditInfo> GetContactAuditInfo(string parentId)
        {
            return from a in ObjectContext.contacts_audits
                   where a.parent_id == parentId
                   orderby a.date_created descending
                   select new AuditInfo { Id = a.id, DateCreated = a.date_created, FieldName = a.field_name, BeforeValue = a.before_value_string, AfterValue = a.after_value_string,
                       ChangedBy = ObjectContext.users.Where(u => u.id == a.created_by).Select(u => u.user_name).FirstOrDefault() };
        }

        public IQueryable<AuditInfo> GetLeadAuditInfo(string parentId)
        {
            return from a in ObjectContext.leads_audits
                   where a.parent_id == parentId
                   orderby a.date_created descending
                   select new AuditInfo { Id = a.id, DateCreated = a.date_created, FieldName = a.field_name, BeforeValue = a.before_value_string, AfterValue = a.after_value_string,
                       ChangedBy = ObjectContext.users.Where(u => u.id == a.created_by).Select(u => u.user_name).FirstOrDefault() };
        }

        public IQueryable<AuditInfo> GetOpportunityAuditInfo(string parentId)
        {
            return from a in ObjectContext.opportunities_audits
                   where a.parent_id == parentId
                   orderby a.date_created descending
                   select new AuditInfo { Id = a.id, DateCreated = a.date_created, FieldName = a.field_name, BeforeValue = a.before_value_string, AfterValue = a.after_value_string,
                       ChangedBy = ObjectContext.users.Where(u => u.id == a.created_by).Select(u => u.user_name).FirstOrDefault() };
        }

        #endregion

        #region Reminders

        /// <summary>
        /// Planned calls and meetings of the user (assigned or invited), not deleted, whose reminder
        /// is set, not dismissed (reminder_time -1) and due (start less reminder seconds), started
        /// or not: the dispatcher shows those past their start as overdue. ReminderType is "Calls" or
        /// "Meetings", as UpdateReminder expects; the dispatcher decides which are due.
        /// </summary>
        public IQueryable<ReminderInfo> GetReminderInfo(string userId, DateTime nowUtc)
        {
            // A call is due once its start minus its reminder seconds is at or before nowUtc. For
            // example, a start of 10:00 with reminder_time 900 is due from 09:45, so a poll at
            // 09:50 returns it, and a poll at 10:30 still returns it as overdue. Null and -1
            // reminders are left out. A call counts for the user either as assignee or through a
            // non-deleted calls_users row.
            var calls = from c in ObjectContext.calls
                        where c.deleted == false && c.status == "Planned" && DbFunctions.AddSeconds(c.date_start, -c.reminder_time) <= nowUtc
                              && c.reminder_time != null && c.reminder_time != -1
                              && (c.assigned_user_id == userId
                                  || ObjectContext.calls_users.Any(r => r.call_id == c.id && r.user_id == userId && r.deleted == false))
                        select new ReminderInfo { Id = c.id, ReminderType = "Calls", Subject = c.name, StartDateTime = c.date_start, ReminderTime = c.reminder_time };

            // Same test for meetings, with invitations read from meetings_users.
            var meetings = from m in ObjectContext.meetings
                           where m.deleted == false && m.status == "Planned" && DbFunctions.AddSeconds(m.date_start, -m.reminder_time) <= nowUtc
                                 && m.reminder_time != null && m.reminder_time != -1
                                 && (m.assigned_user_id == userId
                                     || ObjectContext.meetings_users.Any(r => r.meeting_id == m.id && r.user_id == userId && r.deleted == false))
                           select new ReminderInfo { Id = m.id, ReminderType = "Meetings", Subject = m.name, StartDateTime = m.date_start, ReminderTime = m.reminder_time };

            // Concat keeps duplicates and adds no ordering, so both sets reach the dispatcher
            // unsorted.
            return calls.Concat(meetings);
        }

        #endregion
    }
}
