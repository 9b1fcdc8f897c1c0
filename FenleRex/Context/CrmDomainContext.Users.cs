using System;
using System.Data;
using System.Data.Entity;
using System.Linq;
using FenleRex.Helpers;
using FenleRex.Web.Models;

namespace FenleRex.Context
{
    public partial class CrmDomainContext
    {
        /// <summary>
        /// Maps <see cref="UserItem" /> to <see cref="user" />.
        /// </summary>
        private void MapToUser(UserItem item, user entity)
        {
            entity.id = item.Id;
            // A mapped user is always written as active, whatever state the item carries.
            entity.deleted = false;
            entity.created_by = item.CreatedBy;
            entity.date_entered = item.DateEntered;
            entity.modified_user_id = item.ModifiedUserId;
            entity.date_modified = item.DateModified;
            entity.status = item.UserStatus;
            entity.first_name = item.FirstName;
            entity.last_name = item.LastName;
            entity.title = item.Title;
            entity.department = item.Department;
            // The manager is looked up by user name among users not flagged deleted; when none
            // matches, FirstOrDefault gives the default id, so reports_to_id is cleared rather
            // than an error being raised.
            entity.reports_to_id = ObjectContext.users.Where(u => u.user_name == item.ReportsTo && u.deleted == false).Select(u => u.id).FirstOrDefault();
            entity.user_name = item.UserName;
            entity.is_admin = item.IsAdmin;
            entity.phone_work = item.PhoneWork;
            entity.phone_mobile = item.PhoneMobile;
            entity.phone_home = item.PhoneHome;
            entity.phone_other = item.PhoneOther;
            entity.phone_fax = item.PhoneFax;
            entity.messenger_type = item.MessengerType;
            entity.messenger_id = item.MessengerId;
            entity.address_street = item.AddressStreet;
            entity.address_city = item.AddressCity;
            entity.address_state = item.AddressState;
            entity.address_postalcode = item.AddressPostalCode;
            entity.address_country = item.AddressCountry;
            entity.description = item.Description;
            // These flags are fixed for every mapped user and do not come from the item, so values
            // already stored in them are overwritten on each mapping.
            entity.portal_only = false;
            entity.is_group = false;
            entity.sugar_login = true;
            entity.receive_notifications = true;
        }
    }

    public partial class CrmDomainContext
    {
        /// <summary>
        /// Gets or sets the underlying database context.
        /// </summary>
        private Fenlerex_dbEntities ObjectContext { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="CrmDomainContext" /> class.
        /// </summary>
        public CrmDomainContext()
        {
            // One database context serves the whole instance, so changes queued through any method
            // wait together until SubmitChanges saves them.
            ObjectContext = new Fenlerex_dbEntities();
        }

        #region Accounts

        /// <summary>
        /// Inserts a new account item.
        /// </summary>
        public void InsertAccountItem(AccountItem item)
        {
            // A new entity is filled from the item and handed to Insert; the email addresses are
            // saved after it under the "Accounts" module with the item's id and modification date.
            var dbItem = new account();
            MapToAccount(item, dbItem);
            ObjectContext.Insert(dbItem);
            SaveEmailAddresses("Accounts", item.Id, item.DateModified, item.EmailAddressBeans);
        }

        /// <summary>
        /// Updates an existing account item.
        /// </summary>
        public void UpdateAccountItem(AccountItem item)
        {
            // A new entity rather than a loaded one is passed to Update, so every column
            // MapToAccount sets is taken from the item as it stands.
            var dbItem = new account();
            MapToAccount(item, dbItem);
            ObjectContext.Update(dbItem);
            SaveEmailAddresses("Accounts", item.Id, item.DateModified, item.EmailAddressBeans);
        }

        /// <summary>
        /// Deletes an account item.
        /// </summary>
        // <remarks>
        // Additional tables:
        // cases          - account_id is NULLified
        // tasks          - parent_id and parent_type is NULLified
        // notes          - parent_id and parent_type is NULLified
        // meetings       - parent_id and parent_type is NULLified
        // calls          - parent_id and parent_type is NULLified
        // emails_beans   - bean_id and bean_module; record is marked as deleted
        // leads          - account_id is NULLified
        // </remarks>
        public void DeleteAccountItem(AccountItem item)
        {
            // The same timestamp string is written to the account and to every detached row, so
            // one delete leaves a single shared date_modified across all the tables it touches.
            var dbDateModified = DateTimeHelper.ConvertToSqlDateTimeString(item.DateModified);

            // The account row is kept and only flagged deleted; parent_id is cleared here as well,
            // so the account no longer hangs under another account once deleted.
            var sqlDeleted = "UPDATE accounts SET deleted = 1, parent_id = NULL, date_modified = {0}, modified_user_id = {1} WHERE id = {2};";
            // Each statement runs at once against the database, outside SaveChanges, and the shown
            // code wraps them in no transaction; if one fails, the updates before it stay applied.
            ObjectContext.Database.ExecuteSqlCommand(sqlDeleted, new object[] { dbDateModified, item.ModifiedUserId, item.Id });

            // Address links are matched on bean_id alone, without a module filter, so any relation
            // row whose bean_id equals this account id is flagged deleted.
            var sqlAddrDeleted = "UPDATE email_addr_bean_rel SET deleted = 1, date_modified = {0} WHERE bean_id = {1};";
            ObjectContext.Database.ExecuteSqlCommand(sqlAddrDeleted, new object[] { dbDateModified, item.Id });

            // Cases stay in place with no account; they are not flagged deleted.
            var sqlCases = "UPDATE cases SET account_id = NULL, date_modified = {0} WHERE account_id = {1};";
            ObjectContext.Database.ExecuteSqlCommand(sqlCases, new object[] { dbDateModified, item.Id });

            // Tasks, notes, meetings and calls point at their parent through parent_type and
            // parent_id; the 'Accounts' filter keeps rows of another module that happen to share
            // the id from being detached.
            var sqlTasks = "UPDATE tasks SET parent_id = NULL, date_modified = {0}, parent_type = NULL WHERE parent_type = 'Accounts' AND parent_id = {1};";
            ObjectContext.Database.ExecuteSqlCommand(sqlTasks, new object[] { dbDateModified, item.Id });

            var sqlNotes = "UPDATE notes SET parent_id = NULL, date_modified = {0}, parent_type = NULL WHERE parent_type = 'Accounts' AND parent_id = {1};";
            ObjectContext.Database.ExecuteSqlCommand(sqlNotes, new object[] { dbDateModified, item.Id });

            var sqlMeetings = "UPDATE meetings SET parent_id = NULL, date_modified = {0}, parent_type = NULL WHERE parent_type = 'Accounts' AND parent_id = {1};";
            ObjectContext.Database.ExecuteSqlCommand(sqlMeetings, new object[] { dbDateModified, item.Id });

            var sqlCalls = "UPDATE calls SET parent_id = NULL, date_modified = {0}, parent_type = NULL WHERE parent_type = 'Accounts' AND parent_id = {1};";
            ObjectContext.Database.ExecuteSqlCommand(sqlCalls, new object[] { dbDateModified, item.Id });

            // Unlike the activity tables, email links are flagged deleted rather than detached,
            // and bean_id and bean_module keep their values.
            var sqlEmailBeans = "UPDATE emails_beans SET deleted = 1, date_modified = {0} WHERE bean_id = {1} AND bean_module = 'Accounts';";
            ObjectContext.Database.ExecuteSqlCommand(sqlEmailBeans, new object[] { dbDateModified, item.Id });

            // Contact and opportunity links are join rows, so they are flagged deleted; the
            // contacts and opportunities themselves are not changed.
            var sqlAccContRel = "UPDATE accounts_contacts SET deleted = 1, date_modified = {0} WHERE account_id = {1};";
            ObjectContext.Database.ExecuteSqlCommand(sqlAccContRel, new object[] { dbDateModified, item.Id });

            var sqlAccOppRel = "UPDATE accounts_opportunities SET deleted = 1, date_modified = {0} WHERE account_id = {1};";
            ObjectContext.Database.ExecuteSqlCommand(sqlAccOppRel, new object[] { dbDateModified, item.Id });

            // Leads keep existing but lose their account reference.
            var sqlLeads = "UPDATE leads SET account_id = NULL, date_modified = {0} WHERE account_id = {1};";
            ObjectContext.Database.ExecuteSqlCommand(sqlLeads, new object[] { dbDateModified, item.Id });
        }

        /// <summary>
        /// The audit row is only queued on the context and is saved by the next SubmitChanges.
        /// </summary>
        public void InsertAccounts_audit(accounts_audit accounts_audit)
        {
            this.ObjectContext.Insert(accounts_audit);
        }

        #endregion

        #region Accounts_bugs

        /// <summary>
        /// Gets a queryable collection of <see cref="accounts_bugs" /> instances for all items which can be queried.
        /// </summary>
        public IQueryable<accounts_bugs> GetAccounts_bugs()
        {
            // The set is returned unfiltered, including rows flagged deleted, and the query runs
            // only when it is enumerated.
            return this.ObjectContext.accounts_bugs;
        }

        /// <summary>
        /// Inserts an <see cref="accounts_bugs" /> instance.
        /// </summary>
        /// <param name="accounts_bugs"><see cref="accounts_bugs" /> instance.</param>
        public void InsertAccounts_bugs(accounts_bugs accounts_bugs)
        {
            
        }

        /// <summary>
        /// Updates an <see cref="accounts_bugs" /> instance.
        /// </summary>
        /// <param name="currentaccounts_bugs">Current <see cref="accounts_bugs" /> instance.</param>
        public void UpdateAccounts_bugs(accounts_bugs currentaccounts_bugs)
        {
            
        }

        /// <summary>
        /// Deletes an <see cref="accounts_bugs" /> instance.
        /// </summary>
        /// <param name="accounts_bugs"><see cref="accounts_bugs" /> instance.</param>
        public void DeleteAccounts_bugs(accounts_bugs accounts_bugs)
        {
         
        }


        #endregion

        #region Accounts_cases

        /// <summary>
        /// Gets a queryable collection of <see cref="accounts_cases" /> instances for all items which can be queried.
        /// </summary>
        public IQueryable<accounts_cases> GetAccounts_cases()
        {
            return this.ObjectContext.accounts_cases;
        }

        /// <summary>
        /// Inserts an <see cref="accounts_cases" /> instance.
        /// </summary>
        /// <param name="accounts_cases"><see cref="accounts_cases" /> instance.</param>
        public void InsertAccounts_cases(accounts_cases accounts_cases)
        {
            
        }

        /// <summary>
        /// Updates an <see cref="accounts_cases" /> instance.
        /// </summary>
        /// <param name="currentaccounts_cases">Current <see cref="accounts_cases" /> instance.</param>
        public void UpdateAccounts_cases(accounts_cases currentaccounts_cases)
        {
            
        }

        /// <summary>
        /// Deletes an <see cref="accounts_cases" /> instance.
        /// </summary>
        /// <param name="accounts_cases"><see cref="accounts_cases" /> instance.</param>
        public void DeleteAccounts_cases(accounts_cases accounts_cases)
        {
            
        }

        #endregion

        #region Accounts_contacts

        /// <summary>
        /// Gets a queryable collection of <see cref="accounts_contact" /> instances for all items which can be queried.
        /// </summary>
        public IQueryable<accounts_contact> GetAccounts_contacts()
        {
            return this.ObjectContext.accounts_contacts;
        }

        /// <summary>
        /// Inserts an <see cref="accounts_contact" /> instance.
        /// </summary>
        /// <param name="accounts_contact"><see cref="accounts_contact" /> instance.</param>
        public void InsertAccounts_contacts(accounts_contact accounts_contact)
        {
            
        }

        /// <summary>
        /// Updates an <see cref="accounts_contact" /> instance.
        /// </summary>
        /// <param name="currentaccounts_contact">Current <see cref="accounts_contact" /> instance.</param>
        public void UpdateAccounts_contacts(accounts_contact currentaccounts_contact)
        {
            
        }

        /// <summary>
        /// Deletes an <see cref="accounts_contact" /> instance.
        /// </summary>
        /// <param name="accounts_contact"><see cref="accounts_contact" /> instance.</param>
        public void DeleteAccounts_contacts(accounts_contact accounts_contact)
        {
            
        }

        #endregion

        #region Accounts_opportunities

        /// <summary>
        /// Gets a queryable collection of <see cref="accounts_opportunity" /> instances for all items which can be queried. 
        /// </summary>
        public IQueryable<accounts_opportunity> GetAccounts_opportunities()
        {
            return this.ObjectContext.accounts_opportunities;
        }


        #endregion

        #region Acl_actions

        /// <summary>
        /// Gets a queryable collection of <see cref="acl_actions" /> instances for all items which can be queried.
        /// </summary>
        public IQueryable<acl_actions> GetAcl_actions()
        {
            return this.ObjectContext.acl_actions;
        }

        /// <summary>
        /// Inserts an <see cref="acl_actions" /> instance.
        /// </summary>
        /// <param name="acl_actions"><see cref="acl_actions" /> instance.</param>
        public void InsertAcl_actions(acl_actions acl_actions)
        {
            
        }

        /// <summary>
        /// Updates an <see cref="acl_actions" /> instance.
        /// </summary>
        /// <param name="currentacl_actions">Current <see cref="acl_actions" /> instance.</param>
        public void UpdateAcl_actions(acl_actions currentacl_actions)
        {
            
        }

        /// <summary>
        /// Deletes an <see cref="acl_actions" /> instance.
        /// </summary>
        /// <param name="acl_actions"><see cref="acl_actions" /> instance.</param>
        public void DeleteAcl_actions(acl_actions acl_actions)
        {
            
        }

        #endregion

        #region Acl_roles

        /// <summary>
        /// Gets a queryable collection of <see cref="acl_roles" /> instances for all items which can be queried.
        /// </summary>
        public IQueryable<acl_roles> GetAcl_roles()
        {
            return this.ObjectContext.acl_roles;
        }

        /// <summary>
        /// Inserts an <see cref="acl_roles" /> instance.
        /// </summary>
        /// <param name="acl_roles"><see cref="acl_roles" /> instance.</param>
        public void InsertAcl_roles(acl_roles acl_roles)
        {
            
        }

        /// <summary>
        /// Updates an <see cref="acl_roles" /> instance.
        /// </summary>
        /// <param name="currentacl_roles">Current <see cref="acl_roles" /> instance.</param>
        public void UpdateAcl_roles(acl_roles currentacl_roles)
        {
            
        }

        /// <summary>
        /// Deletes an <see cref="acl_roles" /> instance.
        /// </summary>
        /// <param name="acl_roles"><see cref="acl_roles" /> instance.</param>
        public void DeleteAcl_roles(acl_roles acl_roles)
        {
            
        }

        #endregion

        #region Acl_roles_actions

        /// <summary>
        /// Gets a queryable collection of <see cref="acl_roles_actions" /> instances for all items which can be queried.
        /// </summary>
        public IQueryable<acl_roles_actions> GetAcl_roles_actions()
        {
            return this.ObjectContext.acl_roles_actions;
        }

        /// <summary>
        /// Inserts an <see cref="acl_roles_actions" /> instance.
        /// </summary>
        /// <param name="acl_roles_actions"><see cref="acl_roles_actions" /> instance.</param>
        public void InsertAcl_roles_actions(acl_roles_actions acl_roles_actions)
        {
            
        }

        /// <summary>
        /// Updates an <see cref="acl_roles_actions" /> instance.
        /// </summary>
        /// <param name="currentacl_roles_actions">Current <see cref="acl_roles_actions" /> instance.</param>
        public void UpdateAcl_roles_actions(acl_roles_actions currentacl_roles_actions)
        {
            
        }

        /// <summary>
        /// Deletes an <see cref="acl_roles_actions" /> instance.
        /// </summary>
        /// <param name="acl_roles_actions"><see cref="acl_roles_actions" /> instance.</param>
        public void DeleteAcl_roles_actions(acl_roles_actions acl_roles_actions)
        {
            
        }

        #endregion

        #region Acl_roles_users

        /// <summary>
        /// Gets a queryable collection of <see cref="acl_roles_users" /> instances for all items which can be queried.
        /// </summary>
        public IQueryable<acl_roles_users> GetAcl_roles_users()
        {
            return this.ObjectContext.acl_roles_users;
        }

        /// <summary>
        /// Inserts an <see cref="acl_roles_users" /> instance.
        /// </summary>
        /// <param name="acl_roles_users"><see cref="acl_roles_users" /> instance.</param>
        public void InsertAcl_roles_users(acl_roles_users acl_roles_users)
        {
            
        }

        /// <summary>
        /// Updates an <see cref="acl_roles_users" /> instance.
        /// </summary>
        /// <param name="currentacl_roles_users">Current <see cref="acl_roles_users" /> instance.</param>
        public void UpdateAcl_roles_users(acl_roles_users currentacl_roles_users)
        {
            
        }

        /// <summary>
        /// Deletes an <see cref="acl_roles_users" /> instance.
        /// </summary>
        /// <param name="acl_roles_users"><see cref="acl_roles_users" /> instance.</param>
        public void DeleteAcl_roles_users(acl_roles_users acl_roles_users)
        {
            
        }

        #endregion

        #region Address_book

        /// <summary>
        /// Gets a queryable collection of <see cref="address_book" /> instances for all items which can be queried.
        /// </summary>
        public IQueryable<address_book> GetAddress_book()
        {
            return this.ObjectContext.address_books;
        }

        /// <summary>
        /// Inserts an <see cref="address_book" /> instance.
        /// </summary>
        /// <param name="address_book"><see cref="address_book" /> instance.</param>
        public void InsertAddress_book(address_book address_book)
        {
            
        }

        /// <summary>
        /// Updates an <see cref="address_book" /> instance.
        /// </summary>
        /// <param name="currentaddress_book">Current <see cref="address_book" /> instance.</param>
        public void UpdateAddress_book(address_book currentaddress_book)
        {
            
        }

        /// <summary>
        /// Deletes an <see cref="address_book" /> instance.
        /// </summary>
        /// <param name="address_book"><see cref="address_book" /> instance.</param>
        public void DeleteAddress_book(address_book address_book)
        {
            
        }

        #endregion

        #region Submit changes callback

        /// <summary>
        /// Saves all pending changes and reports the result to the callback.
        /// </summary>
        /// <param name="callback">Callback operation.</param>
        /// <returns>Submit operation.</returns>
        public SubmitOperation SubmitChanges(Action<SubmitOperation> callback)
        {
            try
            {
                // Any exception from saving is caught and returned in the operation instead of
                // being rethrown, so callers must check HasError or Error.
                this.ObjectContext.SaveChanges();
                var submitOp = new SubmitOperation() { HasError = false };
                // The callback is optional; when it is null, the returned operation is the only
                // way to learn the result.
                if (callback != null)
                {
                    callback(submitOp);
                }

                return submitOp;
            }
            catch (Exception ex)
            {
                // Error is set only on failure; on success it is left unset and HasError is false.
                var submitOp = new SubmitOperation() { Error = ex, HasError = true };
                if (callback != null)
                {
                    callback(submitOp);
                }

                return submitOp;
            }
        }

        #endregion
    }
}
