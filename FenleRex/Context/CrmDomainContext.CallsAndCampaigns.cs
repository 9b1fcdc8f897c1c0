/*
 * Writes call and campaign records and keeps each call's link rows in step with it. Inserting or
 * updating a call maps the CallItem onto a new call entity and hands it to ObjectContext. It then
 * ensures a calls_users row for the modifying user and, when one is set, for the assigned user. It
 * also ensures one calls_contacts or calls_leads row, chosen by the call's parent_type. A link row
 * that is found is refreshed in place rather than added again. Deletes are soft: raw SQL sets
 * deleted = 1 on the call or campaign row and, for calls, on every link row, and detaches the
 * call's notes.
 */
namespace FenleRex.Context
{
    using System;
    using System.Linq;
    using System.Data.Entity;
    using FenleRex.Web.Models;
    using FenleRex.Helpers;

    public partial class CrmDomainContext
    {
        /// <summary>
        ///     Данный метод вставляет в базу запись о вызове.
        ///     Метод устанавливает какие пользователи и какие сущности видят данную запись.
        ///     То есть получается связь многие ко многим
        ///     через связующие таблицы, которые хранят идентификаторы видимых сущностей.
        /// </summary>
        public void InsertCallItem(CallItem item)
        {
            // The link lookups below key on item.Id, but the assigned user and parent come from
            // the mapped call, so MapToCall must run before any of them.
            var call = new call();

            MapToCall(item, call);

            this.ObjectContext.Insert(call);

            // Looks for a live link between this call and the user making the change. Because of
            // the deleted == false filter a soft-deleted row is never matched, so a new row is
            // added instead of reviving the old one.
            var currentCallsUser = this.ObjectContext.calls_users
                .FirstLocalOrDefault(c => c.deleted == false
                    && c.call_id == item.Id
                    && c.user_id == item.ModifiedUserId);

            if (currentCallsUser == null)
            {
                currentCallsUser = new calls_user();
                MapToCallsUser(item, currentCallsUser);
                // Each link row gets its own random Guid string as primary key, set after mapping
                // so that any id the mapping wrote is replaced.
                currentCallsUser.id = Guid.NewGuid().ToString();
                this.InsertCalls_users(currentCallsUser);
            }
            else
            {
                // A found row is refreshed rather than duplicated: it is marked accepted, live and
                // required, and takes the item's modification date.
                currentCallsUser.date_modified = item.DateModified;
                currentCallsUser.accept_status = "accept";
                currentCallsUser.deleted = false;
                currentCallsUser.required = "1";
                this.UpdateCalls_users(currentCallsUser);
            }

            // The assigned user gets a visibility link too, but only when an assigned user is set.
            // When the assigned user is the modifying user, the lookup finds the row queued just
            // above and only refreshes it.
            if (!string.IsNullOrWhiteSpace(call.assigned_user_id))
            {
                currentCallsUser = this.ObjectContext.calls_users
                    .FirstLocalOrDefault(c => c.deleted == false
                        && c.call_id == item.Id
                        && c.user_id == call.assigned_user_id);

                if (currentCallsUser == null)
                {
                    currentCallsUser = new calls_user();
                    MapToCallsUser(item, currentCallsUser);
                    currentCallsUser.id = Guid.NewGuid().ToString();
                    // user_id is set after mapping so this row points at the assigned user. For
                    // example, modifier U1 and assigned user U2 give two calls_users rows for the
                    // same call, one per user.
                    currentCallsUser.user_id = call.assigned_user_id;
                    this.InsertCalls_users(currentCallsUser);
                }
                else
                {
                    currentCallsUser.date_modified = item.DateModified;
                    currentCallsUser.accept_status = "accept";
                    currentCallsUser.deleted = false;

                    this.UpdateCalls_users(currentCallsUser);
                }
            }

            // parent_type is compared as an exact, case-sensitive string. "Contact" adds a
            // calls_contacts link to parent_id and "Lead" adds a calls_leads link, while any other
            // type, or null, adds no parent link at all.
            if (call.parent_type == "Contact")
            {
                // Unlike the user lookups, this one does not filter on deleted, so a soft-deleted
                // link to the same contact is found and revived by the else branch.
                var callsContact = this.ObjectContext.calls_contacts
                    .FirstLocalOrDefault(c => c.call_id == item.Id
                        && c.contact_id == call.parent_id);

                if (callsContact == null)
                {
                    callsContact = new calls_contact();
                    MapToCallsContact(item, callsContact);
                    callsContact.id = Guid.NewGuid().ToString();
                    callsContact.contact_id = call.parent_id;
                    this.InsertCalls_contacts(callsContact);
                }
                else
                {
                    // Contact and lead links are given the status "none", while user links get
                    // "accept".
                    callsContact.accept_status = "none";
                    callsContact.deleted = false;
                    callsContact.required = "1";
                    this.UpdateCalls_contacts(callsContact);
                }
            }

            if (call.parent_type == "Lead")
            { 
                // Same shape as the contact branch, keyed by lead_id: a found row, deleted or not,
                // is reset to live and required.
                var callsLead = this.ObjectContext.calls_leads
                    .FirstLocalOrDefault(c => c.call_id == item.Id
                        && c.lead_id == call.parent_id);

                if (callsLead == null)
                {
                    callsLead = new calls_lead();
                    MapToCallsLead(item, callsLead);
                    callsLead.id = Guid.NewGuid().ToString();
                    callsLead.lead_id = call.parent_id;
                    this.InsertCalls_leads(callsLead);
                } 
                else
                {
                    callsLead.accept_status = "none";
                    callsLead.deleted = false;
                    callsLead.required = "1";
                    this.UpdateCalls_leads(callsLead);
                }
            }
        }

        /// <summary>
        ///     Данный метод обновляет в базе запись о вызове.
        ///     Метод устанавливает какие пользователи и какие сущности видят данную запись.
        ///     То есть получается связь многие ко многим
        ///     через связующие таблицы, которые хранят идентификаторы видимых сущностей.
        /// </summary>
        public void UpdateCallItem(CallItem item)
        {
            // As in InsertCallItem, the entity is built from the item rather than read from the
            // database. The link steps below mirror the insert path step for step.
            var currentItem = new call();

            MapToCall(item, currentItem);

            this.ObjectContext.Update(currentItem);

            var currentCallsUser = this.ObjectContext.calls_users
                .FirstLocalOrDefault(c => c.deleted == false
                    && c.call_id == item.Id
                    && c.user_id == item.ModifiedUserId);

            if (currentCallsUser == null)
            {
                currentCallsUser = new calls_user();
                MapToCallsUser(item, currentCallsUser);
                currentCallsUser.id = Guid.NewGuid().ToString();
                this.InsertCalls_users(currentCallsUser);
            }
            else
            {
                // This refresh leaves required unchanged, unlike the same branch in
                // InsertCallItem.
                currentCallsUser.date_modified = item.DateModified;
                currentCallsUser.accept_status = "accept";
                currentCallsUser.deleted = false;
                this.UpdateCalls_users(currentCallsUser);
            }

            if (!string.IsNullOrWhiteSpace(currentItem.assigned_user_id))
            {
                currentCallsUser = this.ObjectContext.calls_users
                    .FirstLocalOrDefault(c => c.deleted == false
                        && c.call_id == item.Id
                        && c.user_id == currentItem.assigned_user_id);

                if (currentCallsUser == null)
                {
                    currentCallsUser = new calls_user();
                    MapToCallsUser(item, currentCallsUser);
                    currentCallsUser.id = Guid.NewGuid().ToString();
                    currentCallsUser.user_id = currentItem.assigned_user_id;
                    this.InsertCalls_users(currentCallsUser);
                }
                else
                {
                    currentCallsUser.date_modified = item.DateModified;
                    currentCallsUser.accept_status = "accept";
                    currentCallsUser.deleted = false;

                    this.UpdateCalls_users(currentCallsUser);
                }
            }

            // A change of parent only adds a link for the new parent; links to a previous contact
            // or lead are not touched here.
            if (currentItem.parent_type == "Contact")
            {
                var callsContact = this.ObjectContext.calls_contacts
                    .FirstLocalOrDefault(c => c.call_id == item.Id
                        && c.contact_id == currentItem.parent_id);

                if (callsContact == null)
                {
                    callsContact = new calls_contact();
                    MapToCallsContact(item, callsContact);
                    callsContact.id = Guid.NewGuid().ToString();
                    callsContact.contact_id = currentItem.parent_id;
                    this.InsertCalls_contacts(callsContact);
                }
                else
                {
                    callsContact.accept_status = "none";
                    callsContact.deleted = false;
                    callsContact.required = "1";
                    this.UpdateCalls_contacts(callsContact);
                }
            }

            if (currentItem.parent_type == "Lead")
            {
                var callsLead = this.ObjectContext.calls_leads
                    .FirstLocalOrDefault(c => c.call_id == item.Id
                        && c.lead_id == currentItem.parent_id);

                if (callsLead == null)
                {
                    callsLead = new calls_lead();
                    MapToCallsLead(item, callsLead);
                    callsLead.id = Guid.NewGuid().ToString();
                    callsLead.lead_id = currentItem.parent_id;
                    this.InsertCalls_leads(callsLead);
                }
                else
                {
                    callsLead.accept_status = "none";
                    callsLead.deleted = false;
                    callsLead.required = "1";
                    this.UpdateCalls_leads(callsLead);
                }
            }
        }

        /// <summary>
        ///     Данный метод помечает в базе запись о вызове как удалённую.
        ///     Метод удаляет информацию о связи между сущностями, т.е. пользователями и
        ///     сущностями, которые в системе могут видеть данную запись.
        ///     А также отвязывает от записи её заметки.
        /// </summary>
        public void DeleteCallItem(CallItem item)
        {
            // One timestamp string, made from the item's DateModified, is reused for every
            // statement below, so all rows flagged by one delete share the same date_modified.
            var date = DateTimeHelper.ConvertToSqlDateTimeString(item.DateModified);

            // The {0}, {1} and {2} placeholders are passed to ExecuteSqlCommand as parameters
            // rather than spliced into the SQL text.
            var query = 
                "UPDATE calls " +
                "SET deleted = 1, date_modified = {0}, modified_user_id = {1} " +
                "WHERE id = {2};";

            // Soft delete: the calls row stays in the table with deleted = 1 and records the
            // deleting user. The link tables below only get a date, with no modified_user_id.
            ObjectContext.Database.ExecuteSqlCommand(query, date, item.ModifiedUserId, item.Id);

            // Every link row for the call is flagged whatever its current state, and none of them
            // is loaded into the context.
            query =
                "UPDATE calls_leads " +
                "SET deleted = 1, date_modified = {0} " +
                "WHERE call_id = {1};";

            ObjectContext.Database.ExecuteSqlCommand(query, date, item.Id);

            query =
                "UPDATE calls_contacts " +
                "SET deleted = 1, date_modified = {0} " +
                "WHERE call_id = {1};";

            ObjectContext.Database.ExecuteSqlCommand(query, date, item.Id);

            query =
                "UPDATE calls_users " +
                "SET deleted = 1, date_modified = {0} " +
                "WHERE call_id = {1};";

            ObjectContext.Database.ExecuteSqlCommand(query, date, item.Id);

            // Notes are kept but detached: any note whose parent_id equals the call id loses its
            // parent, whatever parent type it was filed under.
            query =
                "UPDATE notes " +
                "SET parent_id = NULL, date_modified = {0} " +
                "WHERE parent_id = {1};";

            ObjectContext.Database.ExecuteSqlCommand(query, date, item.Id);
        } 

        public IQueryable<calls_contact> GetCalls_contacts() 
        {
            return this.ObjectContext.calls_contacts;;
        }

        public void InsertCalls_contacts(calls_contact calls_contact)
        {
            this.ObjectContext.Insert(calls_contact);
        }

        public void UpdateCalls_contacts(calls_contact currentcalls_contact)
        {
            this.ObjectContext.Update(currentcalls_contact);
        }

        public void DeleteCalls_contacts(calls_contact calls_contacts)
        {
        }

        public IQueryable<calls_lead> GetCalls_leads() 
        {
            return this.ObjectContext.calls_leads;;
        }

        public void InsertCalls_leads(calls_lead calls_lead)
        {
            this.ObjectContext.Insert(calls_lead);
        }

        public void UpdateCalls_leads(calls_lead currentcalls_lead)
        {
            this.ObjectContext.Update(currentcalls_lead);
        }

        public void DeleteCalls_leads(calls_lead calls_leads)
        {
        }

        public IQueryable<calls_user> GetCalls_users() 
        {
            return this.ObjectContext.calls_users;;
        }

        public void InsertCalls_users(calls_user callsUser)
        {
            this.ObjectContext.Insert(callsUser);
        }

        public void UpdateCalls_users(calls_user currentCallsUser)
        {
            this.ObjectContext.Update(currentCallsUser);
        }

        public void DeleteCalls_users(calls_user calls_users)
        {
        }

        public void InsertCampaignItem(CampaignItem item)
        {
            // Campaigns carry no link rows, so inserting one is only map-and-queue.
            var campaign = new campaign();

            MapToCampaign(item, campaign);

            this.ObjectContext.Insert(campaign);
        }

        public void UpdateCampaignItem(CampaignItem item)
        {
            // Update likewise builds a new campaign from the item rather than loading the stored
            // one.
            var campaign = new campaign();

            MapToCampaign(item, campaign);

            this.ObjectContext.Update(campaign);
        }

        public void DeleteCampaignItem(CampaignItem item)
        {
            // Soft-deletes the campaign row alone, with the same parameterised UPDATE shape as
            // DeleteCallItem. Related campaign_log rows are left untouched.
            var date = DateTimeHelper.ConvertToSqlDateTimeString(item.DateModified);

            var query =
                "UPDATE campaigns " +
                "SET deleted = 1, date_modified = {0}, modified_user_id = {1} " +
                "WHERE id = {2};";

            ObjectContext.Database.ExecuteSqlCommand(query, date, item.ModifiedUserId, item.Id);
        }

        /// <summary>
        /// Exposes the campaign_log set for querying; filtering is left to the caller.
        /// </summary>
        public IQueryable<campaign_log> GetCampaign_log() 
        {
            return this.ObjectContext.campaign_log;;
        }

        public void InsertCampaign_log(campaign_log campaign_log)
        {
        }

        public void UpdateCampaign_log(campaign_log currentcampaign_log)
        {
        }

        public void DeleteCampaign_log(campaign_log campaign_log)
        {
        }
    }
}
