/*
 * Exposes the tables behind campaign trackers, campaign and case audits, cases, contacts, their
 * link tables and currencies as queryables, and turns case and contact items into inserts, updates
 * and soft deletes on the shared ObjectContext. Case and contact writes first copy the incoming
 * item onto a fresh entity via MapToCase or MapToContact, then hand that entity to
 * ObjectContext.Insert or Update. Deletes never remove rows: raw SQL sets deleted = 1 on the
 * record and its link rows and clears parent or reference columns on related rows, stamping each
 * with the item's DateModified. Contact writes also resolve an account by name and keep the
 * accounts_contacts link in step with it.
 */
namespace FenleRex.Context
{
    using System.Data;
    using System.Data.Entity;
    using System.Data.Entity.Core.Objects;
    using System.ComponentModel.DataAnnotations;
    using System;
    using System.Linq;
    using FenleRex.Web.Models;
    using FenleRex.Web;
    using System.Security.Cryptography;
    using FenleRex.Helpers;



    // Implements application logic using the Fenlerex_dbEntities context.
    public partial class CrmDomainContext
    {
        /// <summary>
        /// Returns the set without running it; callers can add filters, and the query executes only
        /// when enumerated.
        /// </summary>
        public IQueryable<FenleRex.Web.Models.campaign_trkrs> GetCampaign_trkrs()
        {
            return ObjectContext.campaign_trkrs;
        }
        public void InsertCampaign_trkrs(campaign_trkrs campaign_trkrs)
        {
        }
        
        public void UpdateCampaign_trkrs(campaign_trkrs currentcampaign_trkrs)
        {
            
        }
        
        public void DeleteCampaign_trkrs(campaign_trkrs campaign_trkrs)
        {
        }
        
        public IQueryable<FenleRex.Web.Models.campaigns_audit> GetCampaigns_audits()
        {
            return ObjectContext.campaigns_audits;
        }
        public void InsertCampaigns_audit(campaigns_audit campaigns_audit)
        {
            ObjectContext.Insert(campaigns_audit);
        }
        public IQueryable<FenleRex.Web.Models.Case> GetCases()
        {
            return ObjectContext.cases;
        }
        /// <summary>
        /// Builds a new Case from the item's values and queues it for insert; nothing is read from
        /// the database first.
        /// </summary>
        public void InsertCaseItem(CaseItem item)
        {
            Case c = new Case();

            MapToCase(item, c);

            ObjectContext.Insert(c);
        }
        
        public void UpdateCaseItem(CaseItem item)
        {
            // The entity is built fresh from the item rather than loaded, so Update receives the
            // mapped values, not a tracked row.
            Case c = new Case();

            MapToCase(item, c);

            ObjectContext.Update(c);

            // An audit row is written only when c.account_id and item.AccountId differ; both being
            // null counts as no change.
            if (c.account_id == null && item.AccountId == null)
            {
                // Do nothing
            }
            else if ((c.account_id == null && item.AccountId != null) ||
                (c.account_id != null && item.AccountId == null) ||
                (c.account_id != item.AccountId))
            {
                // The audit records the field name, item.AccountId as the before value,
                // c.account_id as the after value, and the item's modification time and user as
                // its creation stamp.
                cases_audit ca = new cases_audit();

                // Each audit id is a new GUID string, so every call adds a distinct row.
                string id = Guid.NewGuid().ToString();

                ca.id = id;
                ca.parent_id = item.Id;
                ca.field_name = "account_id";
                ca.data_type = "id";
                ca.before_value_string = item.AccountId;
                ca.after_value_string = c.account_id;
                ca.date_created = item.DateModified;
                ca.created_by = item.ModifiedUserId;

                InsertCases_audit(ca);
            }
        }

        public void DeleteCaseItem(CaseItem item)
        {
            // One formatted timestamp is written to every row touched below, so all changes from a
            // single delete share the same date_modified.
            string dt = DateTimeHelper.ConvertToSqlDateTimeString(item.DateModified);

            // ExecuteSqlCommand passes {0}, {1} and {2} as command parameters rather than pasting
            // the values into the text.
            string sql = @"UPDATE cases SET deleted = 1, date_modified = {0}, modified_user_id = {1} WHERE id = {2};";

            ObjectContext.Database.ExecuteSqlCommand(sql, dt, item.ModifiedUserId, item.Id);

            // Tasks, notes, meetings and calls keep their rows but lose the case as parent; only
            // rows whose parent_type is 'Cases' match, so rows of other modules with the same
            // parent_id are untouched.
            sql = @"UPDATE tasks SET parent_id = NULL, date_modified = {0}, parent_type = NULL WHERE parent_type = 'Cases' AND parent_id = {1};";
            ObjectContext.Database.ExecuteSqlCommand(sql, dt, item.Id);

            sql = @"UPDATE notes SET parent_id = NULL, date_modified = {0}, parent_type = NULL WHERE parent_type = 'Cases' AND parent_id = {1};";
            ObjectContext.Database.ExecuteSqlCommand(sql, dt, item.Id);

            sql = @"UPDATE meetings SET parent_id = NULL, date_modified = {0}, parent_type = NULL WHERE parent_type = 'Cases' AND parent_id = {1};";
            ObjectContext.Database.ExecuteSqlCommand(sql, dt, item.Id);

            // Email and contact links to the case are soft-deleted instead of being detached.
            sql = @"UPDATE emails_beans SET deleted = 1, date_modified = {0} WHERE bean_id = {1} AND bean_module = 'Cases';";
            ObjectContext.Database.ExecuteSqlCommand(sql, dt, item.Id);

            sql = @"UPDATE calls SET parent_id = NULL, date_modified = {0}, parent_type = NULL WHERE parent_type = 'Cases' AND parent_id = {1};";
            ObjectContext.Database.ExecuteSqlCommand(sql, dt, item.Id);

            sql = @"UPDATE contacts_cases SET deleted = 1, date_modified = {0} WHERE case_id = {1};";
            ObjectContext.Database.ExecuteSqlCommand(sql, dt, item.Id);
        }
        
        public IQueryable<FenleRex.Web.Models.cases_audit> GetCases_audits()
        {
            return ObjectContext.cases_audits;
        }
        public void InsertCases_audit(cases_audit cases_audit)
        {
            ObjectContext.Insert(cases_audit);
        }
        
        public void UpdateCases_audit(cases_audit currentcases_audit)
        {
            
        }
        
        public void DeleteCases_audit(cases_audit cases_audit)
        {
        }
        
        public IQueryable<FenleRex.Web.Models.cases_bugs> GetCases_bugs()
        {
            return ObjectContext.cases_bugs;
        }
        public void InsertCases_bugs(cases_bugs cases_bugs)
        {
        }
        
        public void UpdateCases_bugs(cases_bugs currentcases_bugs)
        {
            
        }
        
        public void DeleteCases_bugs(cases_bugs cases_bugs)
        {
        }

        public void InsertContactItem(ContactItem item)
        {
            contact c = new contact();

            MapToContact(item, c);

            ObjectContext.Insert(c);

            // Looks up the account by exact name among non-deleted accounts; with several matches
            // the first id the database returns is used, and with none no link is created.
            var matches = ObjectContext.accounts.Where(a => a.name == item.AccountName && a.deleted == false).Select(a => a.id);
            string account_id = matches.FirstOrDefault();

            if (!string.IsNullOrWhiteSpace(account_id))
            {
                accounts_contact ac = new accounts_contact();

                // MapToAccountContact fills the link from the item, then account_id is overwritten
                // with the id found by name.
                MapToAccountContact(item, ac);

                ac.account_id = account_id;
                ObjectContext.Insert(ac);
            }

            // Email addresses are saved under the module name "Contacts" for the item's id, after
            // the contact and any link have been queued.
            this.SaveEmailAddresses("Contacts", item.Id, item.DateModified, item.EmailAddressBeans);
        }

        public void UpdateContactItem(ContactItem item)
        {
            contact c = new contact();

            MapToContact(item, c);

            ObjectContext.Update(c);

            this.SaveEmailAddresses("Contacts", item.Id, item.DateModified, item.EmailAddressBeans);

            string dt = DateTimeHelper.ConvertToSqlDateTimeString(item.DateModified);

            // This soft-delete targets the link between the contact and its current
            // item.AccountId; it is reused in two branches below.
            string sql = @"UPDATE accounts_contacts SET deleted = 1, date_modified = {0} WHERE contact_id = {1} AND account_id = {2};";

            var matches = ObjectContext.accounts.Where(a => a.name == item.AccountName && a.deleted == false).Select(a => a.id);
            string account_id = matches.FirstOrDefault();

            // Example: if AccountName matches no live account, the link to item.AccountId is
            // soft-deleted and no new link is made.
            if (string.IsNullOrWhiteSpace(account_id))
            {
                // account name is not good -> remove existing accounts_contact relationship
                ObjectContext.Database.ExecuteSqlCommand(sql, dt, item.Id, item.AccountId);
            }
            else
            {
                // Looks for a live link to the old item.AccountId. Example: AccountId "A", name
                // resolves to "B", live link to A exists: A's link is soft-deleted and a link to B
                // inserted. If no live link exists, one to the resolved account is inserted.
                accounts_contact ac = ObjectContext.accounts_contacts.Where(x => x.contact_id == item.Id && x.account_id == item.AccountId && x.deleted == false).FirstOrDefault();

                if (ac == null)
                {
                    ac = new accounts_contact();

                    MapToAccountContact(item, ac);

                    ac.account_id = account_id;
                    ObjectContext.Insert(ac);
                }
                else if (item.AccountId == account_id)
                {
                    // Same account as before: the link is kept and only its date_modified is
                    // refreshed.
                    sql = @"UPDATE accounts_contacts SET date_modified = {0} WHERE contact_id = {1} AND account_id = {2};";
                    ObjectContext.Database.ExecuteSqlCommand(sql, dt, item.Id, item.AccountId);
                }
                else
                {
                    // Retires the link to the previous account before adding one to the newly
                    // resolved account.
                    ObjectContext.Database.ExecuteSqlCommand(sql, dt, item.Id, item.AccountId);

                    accounts_contact ac2 = new accounts_contact();

                    MapToAccountContact(item, ac2);

                    ac2.account_id = account_id;
                    ObjectContext.Insert(ac2);
                }
            }
        }

        public void DeleteContactItem(ContactItem item)
        {
            string dt = DateTimeHelper.ConvertToSqlDateTimeString(item.DateModified);

            // Contact and all its link rows are soft-deleted with one shared timestamp; references
            // from other records are cleared further down.
            string sql = @"UPDATE contacts SET deleted = 1, date_modified = {0}, modified_user_id = {1} WHERE id = {2};";
            ObjectContext.Database.ExecuteSqlCommand(sql, dt, item.ModifiedUserId, item.Id);

            sql = @"UPDATE email_addr_bean_rel SET deleted = 1, date_modified = {0} WHERE bean_id = {1};";
            ObjectContext.Database.ExecuteSqlCommand(sql, dt, item.Id);

            sql = @"UPDATE accounts_contacts SET deleted = 1, date_modified = {0} WHERE contact_id = {1};";
            ObjectContext.Database.ExecuteSqlCommand(sql, dt, item.Id);

            sql = @"UPDATE opportunities_contacts SET deleted = 1, date_modified = {0} WHERE contact_id = {1};";
            ObjectContext.Database.ExecuteSqlCommand(sql, dt, item.Id);

            sql = @"UPDATE calls_contacts SET deleted = 1, date_modified = {0} WHERE contact_id = {1};";
            ObjectContext.Database.ExecuteSqlCommand(sql, dt, item.Id);

            sql = @"UPDATE contacts_cases SET deleted = 1, date_modified = {0} WHERE contact_id = {1};";
            ObjectContext.Database.ExecuteSqlCommand(sql, dt, item.Id);

            // Contacts that reported to this one keep their rows with reports_to_id set to NULL.
            sql = @"UPDATE contacts SET reports_to_id = NULL, date_modified = {0} WHERE reports_to_id = {1};";
            ObjectContext.Database.ExecuteSqlCommand(sql, dt, item.Id);

            sql = @"UPDATE emails_beans SET deleted = 1, date_modified = {0} WHERE bean_id = {1} AND bean_module = 'Contacts';";
            ObjectContext.Database.ExecuteSqlCommand(sql, dt, item.Id);

            // Leads, notes and tasks keep their rows; only their contact_id reference is cleared.
            sql = @"UPDATE leads SET contact_id = NULL, date_modified = {0} WHERE contact_id = {1};";
            ObjectContext.Database.ExecuteSqlCommand(sql, dt, item.Id);

            sql = @"UPDATE meetings_contacts SET deleted = 1, date_modified = {0} WHERE contact_id = {1};";
            ObjectContext.Database.ExecuteSqlCommand(sql, dt, item.Id);

            sql = @"UPDATE notes SET contact_id = NULL, date_modified = {0} WHERE contact_id = {1};";
            ObjectContext.Database.ExecuteSqlCommand(sql, dt, item.Id);

            sql = @"UPDATE tasks SET contact_id = NULL, date_modified = {0} WHERE contact_id = {1};";
            ObjectContext.Database.ExecuteSqlCommand(sql, dt, item.Id);
        }
        
        public IQueryable<FenleRex.Web.Models.contacts_audit> GetContacts_audits()
        {
            return ObjectContext.contacts_audits;
        }
        public void InsertContacts_audit(contacts_audit contacts_audit)
        {
            ObjectContext.Insert(contacts_audit);
        }
        
        public IQueryable<FenleRex.Web.Models.contacts_bugs> GetContacts_bugs()
        {
            return ObjectContext.contacts_bugs;
        }
        public void InsertContacts_bugs(contacts_bugs contacts_bugs)
        {
        }
        
        public void UpdateContacts_bugs(contacts_bugs currentcontacts_bugs)
        {
            
        }
        
        public void DeleteContacts_bugs(contacts_bugs contacts_bugs)
        {
        }
        
        public IQueryable<FenleRex.Web.Models.contacts_cases> GetContacts_cases()
        {
            return ObjectContext.contacts_cases;
        }
        public void InsertContacts_cases(contacts_cases contacts_cases)
        {
        }
        
        public void UpdateContacts_cases(contacts_cases currentcontacts_cases)
        {
            
        }
        
        public void DeleteContacts_cases(contacts_cases contacts_cases)
        {
        }
        
        public IQueryable<FenleRex.Web.Models.contacts_users> GetContacts_users()
        {
            return ObjectContext.contacts_users;
        }
        public void InsertContacts_users(contacts_users contacts_users)
        {
        }
        
        public void UpdateContacts_users(contacts_users currentcontacts_users)
        {
            
        }
        
        public void DeleteContacts_users(contacts_users contacts_users)
        {
        }
        
        public IQueryable<FenleRex.Web.Models.currency> GetCurrencies()
        {
            return ObjectContext.currencies;
        }

        public IQueryable<CurrencyInfo> GetCurrencyInfo()
        {
            // Returns non-deleted currencies sorted by name; the projection into CurrencyInfo is
            // part of the query, so only these columns are selected when it runs.
            return ObjectContext.currencies.Where(x => x.deleted == false)
                .OrderBy(c => c.name)
                .Select(c => new CurrencyInfo
                {
                    Id = c.id,
                    CurrencyName = c.name,
                    ISO4217 = c.iso4217,
                    Symbol = c.symbol,
                    ConversionRate = c.conversion_rate,
                    Status = c.status
                });
        }
    }
}
