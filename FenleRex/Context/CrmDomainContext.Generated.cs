/*
 * Soft-deletes leads and meetings and writes meetings along with their links to users, contacts
 * and leads. The delete methods send a series of raw SQL UPDATE statements through
 * ObjectContext.Database: they flag the parent row and its link rows as deleted and unhook notes
 * and tasks rather than removing any row. Insert and update first map a MeetingItem onto a meeting
 * entity and save it through ObjectContext. They then look for the matching meetings_users,
 * meetings_contacts or meetings_leads row with FirstLocalOrDefault and either add a new row with a
 * fresh GUID id or refresh the one found.
 */
namespace FenleRex.Context
{
    using System;
    using System.Linq;
    using FenleRex.Web.Models;
    using FenleRex.Helpers;
    
    
    // The CrmDomainContext contains all server methods (query, insert, update and delete methods)
    public partial class CrmDomainContext
    {
        #region Methods
        
        // Deletes all the child items of the given Leads.
        public void DeleteLeadItem(LeadItem item)
        {
            string queryFormat;
            // The timestamp is formatted once, so every statement below writes the same
            // date_modified string. The {0}-style placeholders in ExecuteSqlCommand are sent as
            // parameters, not pasted into the SQL text.
            string dateModified = DateTimeHelper.ConvertToSqlDateTimeString(item.DateModified);
            // The lead row is flagged deleted and stamped with the modifying user rather than
            // removed, and the later statements do the same for rows that point at it.
            queryFormat = "UPDATE leads SET deleted = 1, date_modified = {0}, modified_user_id = {1} WHERE id = {2};";
            ObjectContext.Database.ExecuteSqlCommand(queryFormat, dateModified, item.ModifiedUserId, item.Id);
            
            // Email address links are keyed only by bean_id, so no module filter is applied here.
            queryFormat = "UPDATE email_addr_bean_rel SET deleted = 1, date_modified = {0} WHERE bean_id = {1};";
            ObjectContext.Database.ExecuteSqlCommand(queryFormat, dateModified, item.Id);
            // Tasks and notes are detached rather than deleted: both parent columns are cleared.
            // The parent_type 'Leads' filter keeps rows of other modules that share the same id
            // untouched.
            queryFormat = "UPDATE tasks SET parent_id = NULL, date_modified = {0}, parent_type = NULL WHERE parent_type = 'Leads' AND parent_id = {1};";
            ObjectContext.Database.ExecuteSqlCommand(queryFormat, dateModified, item.Id);
            queryFormat = "UPDATE notes SET parent_id = NULL, date_modified = {0}, parent_type = NULL WHERE parent_type = 'Leads' AND parent_id = {1};";
            ObjectContext.Database.ExecuteSqlCommand(queryFormat, dateModified, item.Id);
            queryFormat = "UPDATE meetings_leads SET deleted = 1, date_modified = {0} WHERE lead_id = {1};";
            ObjectContext.Database.ExecuteSqlCommand(queryFormat, dateModified, item.Id);
            queryFormat = "UPDATE calls_leads SET deleted = 1, date_modified = {0} WHERE lead_id = {1};";
            ObjectContext.Database.ExecuteSqlCommand(queryFormat, dateModified, item.Id);
            // Email links carry a bean_module column, so this statement is limited to 'Leads' rows
            // for this id.
            queryFormat = "UPDATE emails_beans SET deleted = 1, date_modified = {0} WHERE bean_id = {1} AND bean_module = 'Leads';";
            ObjectContext.Database.ExecuteSqlCommand(queryFormat, dateModified, item.Id);
        }

        public void InsertLeads_audit(leads_audit leads_audit)
        {
            // The audit row is handed straight to ObjectContext.Insert with no mapping or checks.
            ObjectContext.Insert(leads_audit);
        }

        public IQueryable<linked_documents> GetLinked_documents()
        {
            // Returns the set unexecuted, so callers can add filters, sorting or paging before it
            // runs.
            return this.ObjectContext.linked_documents;
        }

        public void InsertLinked_documents(linked_documents linked_documents)
        {
        }

        public void UpdateLinked_documents(linked_documents currentlinked_documents)
        {
        }

        public void DeleteLinked_documents(linked_documents linked_documents)
        {
        }

        public IQueryable<meeting> GetMeetings()
        {
            return ObjectContext.meetings;
        }

        public void InsertMeetingItem(MeetingItem item)
        {
            // The meeting row is mapped and inserted first. Later steps read assigned_user_id,
            // parent_type and parent_id from this mapped entity, not from item.
            meeting entity = new meeting();
            MapToMeeting(item, entity);
            ObjectContext.Insert(entity);
            // Finds the modifying user's active attendance row for this meeting. The filter skips
            // rows already flagged deleted.
            meetings_user meetingsUser = ObjectContext.meetings_users.FirstLocalOrDefault(c => !c.deleted
                                          && c.meeting_id == item.Id
                                          && c.user_id == item.ModifiedUserId);
            if (meetingsUser == null)
            {
                meetingsUser = new meetings_user();
                MapToMeetingsUser(item, meetingsUser);
                // Link ids are new GUID strings, so each insert gets a distinct key.
                meetingsUser.id = Guid.NewGuid().ToString();
                this.InsertMeetings_users(meetingsUser);
            }
            else
            {
                // An existing row is refreshed with the item's timestamp, marked accepted and made
                // required.
                meetingsUser.date_modified = item.DateModified;
                meetingsUser.accept_status = "accept";
                meetingsUser.deleted = false;
                meetingsUser.required = "1";
                this.UpdateMeetings_users(meetingsUser);
            }

            // Null, empty or whitespace-only assigned user ids skip this block, so no second
            // attendance row is made.
            if (!string.IsNullOrWhiteSpace(entity.assigned_user_id))
            {
                meetingsUser = ObjectContext.meetings_users.FirstLocalOrDefault(c => !c.deleted
                                && c.meeting_id == item.Id
                                && c.user_id == entity.assigned_user_id);
                if (meetingsUser == null)
                {
                    meetingsUser = new meetings_user();
                    MapToMeetingsUser(item, meetingsUser);
                    meetingsUser.id = Guid.NewGuid().ToString();
                    // MapToMeetingsUser fills the row from item first, and user_id is then
                    // overwritten so this row belongs to the assigned user, not the modifier.
                    meetingsUser.user_id = entity.assigned_user_id;
                    this.InsertMeetings_users(meetingsUser);
                }
                else
                {
                    meetingsUser.date_modified = item.DateModified;
                    meetingsUser.accept_status = "accept";
                    meetingsUser.deleted = false;
                    this.UpdateMeetings_users(meetingsUser);
                }
            }

            // The comparison is ordinal and case-sensitive, so a parent_type such as "contact" or
            // "Contacts" matches neither this branch nor the Lead branch.
            if (entity.parent_type == "Contact")
            {
                // Unlike the user lookups, this one has no deleted filter. A soft-deleted contact
                // link is therefore found and revived below instead of duplicated.
                meetings_contact meetingsContact = ObjectContext.meetings_contacts.FirstLocalOrDefault(c => c.meeting_id == item.Id
                                                    && c.contact_id == entity.parent_id);
                if (meetingsContact == null)
                {
                    meetingsContact = new meetings_contact();
                    MapToMeetingsContact(item, meetingsContact);
                    meetingsContact.id = Guid.NewGuid().ToString();
                    meetingsContact.contact_id = entity.parent_id;
                    this.InsertMeetings_contacts(meetingsContact);
                }
                else
                {
                    // A contact link starts at accept_status "none", while user links are set to
                    // "accept".
                    meetingsContact.accept_status = "none";
                    meetingsContact.deleted = false;
                    meetingsContact.required = "1";
                    this.UpdateMeetings_contacts(meetingsContact);
                }
            }

            // Same pattern as the Contact branch, keyed on lead_id. A soft-deleted lead link is
            // found and revived because the lookup ignores the deleted flag.
            if (entity.parent_type == "Lead")
            {
                meetings_lead meetingsLead = ObjectContext.meetings_leads.FirstLocalOrDefault(c => c.meeting_id == item.Id
                                              && c.lead_id == entity.parent_id);
                if (meetingsLead == null)
                {
                    meetingsLead = new meetings_lead();
                    MapToMeetingsLead(item, meetingsLead);
                    meetingsLead.id = Guid.NewGuid().ToString();
                    meetingsLead.lead_id = entity.parent_id;
                    this.InsertMeetings_leads(meetingsLead);
                }
                else
                {
                    meetingsLead.accept_status = "none";
                    meetingsLead.deleted = false;
                    meetingsLead.required = "1";
                    this.UpdateMeetings_leads(meetingsLead);
                }
            }
        }

        public void UpdateMeetingItem(MeetingItem item)
        {
            // A fresh entity is built from item rather than loaded, so every column that Update
            // writes comes from what MapToMeeting copies out of item.
            meeting currentItem = new meeting();
            MapToMeeting(item, currentItem);
            ObjectContext.Update(currentItem);
            // From here on, the steps mirror InsertMeetingItem and use the same lookups and the
            // same insert-or-refresh choice for each link table.
            meetings_user meetingsUser = ObjectContext.meetings_users.FirstLocalOrDefault(c => !c.deleted
                                          && c.meeting_id == item.Id
                                          && c.user_id == item.ModifiedUserId);
            if (meetingsUser == null)
            {
                meetingsUser = new meetings_user();
                MapToMeetingsUser(item, meetingsUser);
                meetingsUser.id = Guid.NewGuid().ToString();
                this.InsertMeetings_users(meetingsUser);
            }
            else
            {
                // Unlike the insert path, refreshing the modifier's row here leaves required as it
                // was.
                meetingsUser.date_modified = item.DateModified;
                meetingsUser.accept_status = "accept";
                meetingsUser.deleted = false;
                this.UpdateMeetings_users(meetingsUser);
            }

            if (!string.IsNullOrWhiteSpace(currentItem.assigned_user_id))
            {
                meetingsUser = ObjectContext.meetings_users.FirstLocalOrDefault(c => !c.deleted
                                && c.meeting_id == item.Id
                                && c.user_id == currentItem.assigned_user_id);
                if (meetingsUser == null)
                {
                    meetingsUser = new meetings_user();
                    MapToMeetingsUser(item, meetingsUser);
                    meetingsUser.id = Guid.NewGuid().ToString();
                    // As on insert, the mapped user_id is replaced with the assigned user's id.
                    meetingsUser.user_id = currentItem.assigned_user_id;
                    this.InsertMeetings_users(meetingsUser);
                }
                else
                {
                    meetingsUser.date_modified = item.DateModified;
                    meetingsUser.accept_status = "accept";
                    meetingsUser.deleted = false;
                    this.UpdateMeetings_users(meetingsUser);
                }
            }

            if (currentItem.parent_type == "Contact")
            {
                // As on insert, a deleted contact link is found and revived, because the lookup
                // has no deleted filter.
                meetings_contact meetingsContact = ObjectContext.meetings_contacts.FirstLocalOrDefault(c => c.meeting_id == item.Id
                                                    && c.contact_id == currentItem.parent_id);
                if (meetingsContact == null)
                {
                    meetingsContact = new meetings_contact();
                    MapToMeetingsContact(item, meetingsContact);
                    meetingsContact.id = Guid.NewGuid().ToString();
                    meetingsContact.contact_id = currentItem.parent_id;
                    this.InsertMeetings_contacts(meetingsContact);
                }
                else
                {
                    meetingsContact.accept_status = "none";
                    meetingsContact.deleted = false;
                    meetingsContact.required = "1";
                    this.UpdateMeetings_contacts(meetingsContact);
                }
            }

            if (currentItem.parent_type == "Lead")
            {
                // A link to the lead named by parent_id is added or revived, with accept_status
                // reset to "none" and required set to "1".
                meetings_lead meetingsLead = ObjectContext.meetings_leads.FirstLocalOrDefault(c => c.meeting_id == item.Id
                                              && c.lead_id == currentItem.parent_id);
                if (meetingsLead == null)
                {
                    meetingsLead = new meetings_lead();
                    MapToMeetingsLead(item, meetingsLead);
                    meetingsLead.id = Guid.NewGuid().ToString();
                    meetingsLead.lead_id = currentItem.parent_id;
                    this.InsertMeetings_leads(meetingsLead);
                }
                else
                {
                    meetingsLead.accept_status = "none";
                    meetingsLead.deleted = false;
                    meetingsLead.required = "1";
                    this.UpdateMeetings_leads(meetingsLead);
                }
            }
        }

        // Deletes all the child items of the given Meetings.
        public void DeleteMeetingItem(MeetingItem item)
        {
            string queryFormat;
            // All statements share this one timestamp string, passed as a parameter.
            string dateModified = DateTimeHelper.ConvertToSqlDateTimeString(item.DateModified);
            // The meeting row is flagged first, then its contact, user and lead links, matched by
            // meeting_id.
            queryFormat = "UPDATE meetings SET deleted = 1, date_modified = {0}, modified_user_id = {1} WHERE id = {2};";
            ObjectContext.Database.ExecuteSqlCommand(queryFormat, dateModified, item.ModifiedUserId, item.Id);
            
            queryFormat = "UPDATE meetings_contacts SET deleted = 1, date_modified = {0} WHERE meeting_id = {1};";
            ObjectContext.Database.ExecuteSqlCommand(queryFormat, dateModified, item.Id);
            queryFormat = "UPDATE meetings_users SET deleted = 1, date_modified = {0} WHERE meeting_id = {1};";
            ObjectContext.Database.ExecuteSqlCommand(queryFormat, dateModified, item.Id);
            queryFormat = "UPDATE meetings_leads SET deleted = 1, date_modified = {0} WHERE meeting_id = {1};";
            ObjectContext.Database.ExecuteSqlCommand(queryFormat, dateModified, item.Id);
            // Notes are unhooked from the meeting rather than deleted. The 'Meetings' filter keeps
            // notes of other modules with the same parent_id as they are.
            queryFormat = "UPDATE notes SET parent_id = NULL, date_modified = {0}, parent_type = NULL WHERE parent_type = 'Meetings' AND parent_id = {1};";
            ObjectContext.Database.ExecuteSqlCommand(queryFormat, dateModified, item.Id);
        }

        public IQueryable<meetings_contact> GetMeetings_contacts()
        {
            // Returns the set unexecuted, so callers can refine the query before it runs.
            return this.ObjectContext.meetings_contacts;
        }

        public void InsertMeetings_contacts(meetings_contact meetingsContact)
        {
            // Used by the meeting insert and update paths. The row is passed through as given,
            // with the id the caller set.
            ObjectContext.Insert(meetingsContact);
        }

        public void UpdateMeetings_contacts(meetings_contact currentMeetingsContact)
        {
            // Receives rows found by FirstLocalOrDefault after the caller has changed their
            // fields, and hands them to ObjectContext.Update.
            ObjectContext.Update(currentMeetingsContact);
        }
        #endregion
    }
}
