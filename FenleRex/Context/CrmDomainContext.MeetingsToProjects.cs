/*
 * Data-access operations for CRM records: meeting links, notes, opportunities, outbound email and
 * projects. Get methods return the context's entity sets as IQueryable, and Insert/Update methods
 * pass entities to ObjectContext.Insert or Update. Note and opportunity methods take view items,
 * copy them into a newly built entity with the MapTo helpers, and then queue that entity. Note and
 * opportunity deletes are soft: raw SQL sets deleted = 1 and stamps date_modified rather than
 * removing rows. Deleting an opportunity also flags or detaches rows in related tables.
 */
using System.Linq;
using System.Data.Entity.Core.Objects;
using System.Data.Entity.Core.Objects.DataClasses;
using System.Linq.Expressions;
using FenleRex.Web.Models;
using FenleRex.Helpers;

namespace FenleRex.Context
{
    public partial class CrmDomainContext
    {

        public void DeleteMeetings_contacts(meetings_contact meetings_contacts)
        {
        }

        /// <summary>
        /// The set is returned without filtering, so deleted rows are included unless the caller
        /// filters them out.
        /// </summary>
        public System.Linq.IQueryable<FenleRex.Web.Models.meetings_lead> GetMeetings_leads()
        {
            return this.ObjectContext.meetings_leads;
        }

        public void InsertMeetings_leads(meetings_lead meetingsLead)
        {
            ObjectContext.Insert(meetingsLead);
        }

        public void UpdateMeetings_leads(FenleRex.Web.Models.meetings_lead currentMeetingsLead)
        {
            ObjectContext.Update(currentMeetingsLead);
        }

        public void DeleteMeetings_leads(meetings_lead meetings_leads)
        {
        }

        public System.Linq.IQueryable<FenleRex.Web.Models.meetings_user> GetMeetings_users()
        {
            return this.ObjectContext.meetings_users;
        }

        public void InsertMeetings_users(meetings_user meetingsUser)
        {
            ObjectContext.Insert(meetingsUser);
        }

        public void UpdateMeetings_users(meetings_user currentMeetingsUser)
        {
            ObjectContext.Update(currentMeetingsUser);
        }

        public void DeleteMeetings_users(meetings_user meetings_users)
        {
        }

        /// <summary>
        /// Copies the item into a new note and queues its insert. The attachment is then saved
        /// under the note's id as it stands after MapToNote.
        /// </summary>
        public void InsertNoteItem(NoteItem item)
        {
            note note = new note();
            MapToNote(item, note);
            this.ObjectContext.Insert(note);
            SaveFileData(note.id, item.Attachment);
        }

        public void UpdateNoteItem(NoteItem item)
        {
            // Builds a fresh note from the item rather than loading the stored one, so Update only
            // gets the values that MapToNote copies. The attachment is saved again under the same
            // id.
            note note = new note();
            MapToNote(item, note);
            this.ObjectContext.Update(note);
            SaveFileData(note.id, item.Attachment);
        }

        public void DeleteNoteItem(NoteItem item)
        {
            // The item's timestamp is turned into an SQL date string before it is passed as a
            // command parameter.
            string dateModified = DateTimeHelper.ConvertToSqlDateTimeString(item.DateModified);
            // Soft delete: the row stays and only the flag, the modified date and the modifying
            // user change. The {0}..{2} placeholders are filled by ExecuteSqlCommand as
            // parameters.
            string sql = "UPDATE notes SET deleted = 1, date_modified = {0}, modified_user_id = {1} WHERE id = {2};";
            ObjectContext.Database.ExecuteSqlCommand(sql, dateModified, item.ModifiedUserId, item.Id);
            // Removes the stored attachment that is keyed by the note id.
            Globals.RemoveFile(item.Id);
        }

        public void RemoveNoteAttachment(string id)
        {
            // Affects only the stored file. The note row and its fields are left unchanged.
            Globals.RemoveFile(id);
        }

        public void InsertOpportunities_audit(FenleRex.Web.Models.opportunities_audit opportunities_audit)
        {
            ObjectContext.Insert(opportunities_audit);
        }

        public System.Linq.IQueryable<opportunities_contacts> GetOpportunities_contacts()
        {
            return this.ObjectContext.opportunities_contacts;
        }

        public void InsertOpportunities_contacts(FenleRex.Web.Models.opportunities_contacts opportunities_contacts)
        {
        }

        public void UpdateOpportunities_contacts(FenleRex.Web.Models.opportunities_contacts currentopportunities_contacts)
        {
        }

        public void DeleteOpportunities_contacts(FenleRex.Web.Models.opportunities_contacts opportunities_contacts)
        {
        }

        public System.Linq.IQueryable<FenleRex.Web.Models.opportunity> GetOpportunities()
        {
            return this.ObjectContext.opportunities;
        }

        /// <summary>
        /// Queues the opportunity first, then a link row that ties it to an account.
        /// </summary>
        public void InsertOpportunityItem(OpportunityItem item)
        {
            opportunity opportunity = new opportunity();
            MapToOpportunity(item, opportunity);
            this.ObjectContext.Insert(opportunity);
            accounts_opportunity account_opportunity = new accounts_opportunity();
            MapToAccountOpportunity(item, account_opportunity);
            // Finds the account by name among non-deleted accounts. If several accounts share the
            // name, the first is taken. If none matches, account_id is null and the link is still
            // inserted.
            account_opportunity.account_id = ObjectContext.accounts.Where(a => a.name == item.AccountName && a.deleted == false)
                .Select(a => a.id).FirstOrDefault();
            ObjectContext.Insert(account_opportunity);
        }

        public void UpdateOpportunityItem(OpportunityItem item)
        {
            opportunity opportunity = new opportunity();
            MapToOpportunity(item, opportunity);
            ObjectContext.Update(opportunity);
            // The opportunity update is queued before this lookup. If no live account has the
            // item's name, the method returns and the links are left untouched.
            string accountId = ObjectContext.accounts.Where(a => a.name == item.AccountName && a.deleted == false)
                .Select(a => a.id).FirstOrDefault();
            if (accountId == null) return;
            string itemAccountId = string.Empty;
            // A blank or null AccountId becomes the empty string, which widens the search below.
            if (!string.IsNullOrWhiteSpace(item.AccountId)) itemAccountId = item.AccountId;
            // With an empty itemAccountId, any live link for this opportunity matches. Otherwise
            // only the link to the item's current account matches.
            accounts_opportunity currentAccountOpp = ObjectContext.accounts_opportunities.Where(ao => ao.opportunity_id == item.Id
                && (ao.account_id == itemAccountId || itemAccountId.Length == 0) && ao.deleted == false).FirstOrDefault();
            if (currentAccountOpp != null)
            {
                currentAccountOpp.date_modified = item.DateModified;
            }
            // Example: the item has AccountId "A" and its name resolves to "B". The link to A is
            // flagged deleted, and a new link to B is inserted. When AccountId is blank, the
            // resolved id differs from the empty string, so a new link is inserted and any found
            // link is flagged deleted.
            if (accountId != itemAccountId || currentAccountOpp == null)
            {
                if (currentAccountOpp != null)
                {
                    currentAccountOpp.deleted = true;
                }
                accounts_opportunity newAccountOpportunity = new accounts_opportunity();
                MapToAccountOpportunity(item, newAccountOpportunity);
                newAccountOpportunity.account_id = accountId;
                ObjectContext.Insert(newAccountOpportunity);
            }
            // Queues the existing link last, carrying its new date_modified and, if it was
            // replaced, the deleted flag.
            if (currentAccountOpp != null)
            {
                ObjectContext.Update(currentAccountOpp);
            }
        }

        public void DeleteOpportunityItem(OpportunityItem item)
        {
            string dateModified = item.DateModified.ConvertToSqlDateTimeString();
            // Soft-deletes the opportunity itself. The statements after it each run separately,
            // all with the same timestamp.
            string sql = "UPDATE opportunities SET deleted = 1, date_modified = {0}, modified_user_id = {1} WHERE id = {2};";
            ObjectContext.Database.ExecuteSqlCommand(sql, dateModified, item.ModifiedUserId, item.Id);
            // Account and contact links are flagged deleted, not removed.
            sql = "UPDATE accounts_opportunities SET deleted = 1, date_modified = {0} WHERE opportunity_id = {1};";
            ObjectContext.Database.ExecuteSqlCommand(sql, dateModified, item.Id);
            sql = "UPDATE opportunities_contacts SET deleted = 1, date_modified = {0} WHERE opportunity_id= {1};";
            ObjectContext.Database.ExecuteSqlCommand(sql, dateModified, item.Id);
            // Tasks, notes, meetings and calls are detached from the opportunity, not deleted, by
            // clearing parent_id and parent_type. Only rows whose parent_type is 'Opportunities'
            // are matched.
            sql = "UPDATE tasks SET parent_id = NULL, date_modified = {0}, parent_type = NULL WHERE parent_type = 'Opportunities' AND parent_id = {1};";
            ObjectContext.Database.ExecuteSqlCommand(sql, dateModified, item.Id);
            sql = "UPDATE notes SET parent_id = NULL, date_modified = {0}, parent_type = NULL WHERE parent_type = 'Opportunities' AND parent_id = {1};";
            ObjectContext.Database.ExecuteSqlCommand(sql, dateModified, item.Id);
            sql = "UPDATE meetings SET parent_id = NULL, date_modified = {0}, parent_type = NULL WHERE parent_type = 'Opportunities' AND parent_id = {1};";
            ObjectContext.Database.ExecuteSqlCommand(sql, dateModified, item.Id);
            sql = "UPDATE calls SET parent_id = NULL, date_modified = {0}, parent_type = NULL WHERE parent_type = 'Opportunities' AND parent_id = {1};";
            ObjectContext.Database.ExecuteSqlCommand(sql, dateModified, item.Id);
            // Email links for the opportunity are flagged deleted.
            sql = "UPDATE emails_beans SET deleted = 1, date_modified = {0} WHERE bean_id = {1} AND bean_module = 'Opportunities';";
            ObjectContext.Database.ExecuteSqlCommand(sql, dateModified, item.Id);
            // Project links for the opportunity are flagged deleted.
            sql = "UPDATE projects_opportunities SET deleted = 1, date_modified = {0} WHERE opportunity_id = {1};";
            ObjectContext.Database.ExecuteSqlCommand(sql, dateModified, item.Id);
            // Leads keep their rows but lose their reference to the opportunity.
            sql = "UPDATE leads SET opportunity_id = NULL, date_modified = {0} WHERE opportunity_id = {1};";
            ObjectContext.Database.ExecuteSqlCommand(sql, dateModified, item.Id);
        }

        public System.Linq.IQueryable<FenleRex.Web.Models.outbound_email> GetOutbound_email()
        {
            return this.ObjectContext.outbound_email;
        }

        public void InsertOutbound_email(FenleRex.Web.Models.outbound_email outbound_email)
        {
        }

        public void UpdateOutbound_email(outbound_email currentoutbound_email)
        {
        }

        public void DeleteOutbound_email(outbound_email outbound_email)
        {
        }

        /// <summary>
        /// Returns all projects, including deleted ones, for callers to filter and compose.
        /// </summary>
        public System.Linq.IQueryable<project> GetProjects()
        {
            return this.ObjectContext.projects;
        }

        public void InsertProject(FenleRex.Web.Models.project project)
        {
        }

        public void UpdateProject(FenleRex.Web.Models.project currentproject)
        {
        }

        public void DeleteProject(FenleRex.Web.Models.project project)
        {
        }
    }
}
