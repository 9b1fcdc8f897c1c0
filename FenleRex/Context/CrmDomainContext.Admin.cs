/*
 * Reads and writes the user table for two views, users and employees, plus single releases. Both
 * views share one filter, FilterUsers, which differs only in which status column Status matches
 * and in whether IsAdmin applies. The list queries (GetUserInfo, GetEmployeeInfo) stay deferred
 * IQueryables built on that filter. Single-item reads go through LoadUserRow, which materializes
 * an untracked row with the user names of its manager, creator and modifier. UpdateUserItem and
 * ChangeUserPassword change a row loaded through ObjectContext, and ChangeUserPassword leaves
 * saving to SubmitChanges.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FenleRex.Web.Models;

namespace FenleRex.Context
{
    /// <summary>
    /// Administration: users, employees (both are rows of users), password change and releases.
    /// </summary>
    public partial class CrmDomainContext
    {
        #region Users and employees

        /// <summary>
        /// searchCriteria as UsersViewModel / EmployeesViewModel build it. Names, title,
        /// department, user name, address parts, phones and e-mails match by prefix; Status is the
        /// user status for users and the employee status for employees; IsAdmin "true" keeps only
        /// administrators.
        /// </summary>
        private IQueryable<user> FilterUsers(string searchCriteria, bool employees)
        {
            // The filters below test Length > 0, so an empty value leaves that field unfiltered.
            var criteria = ReadCriteria(searchCriteria);
            string firstName = CriteriaValue(criteria, "FirstName"),
                   lastName = CriteriaValue(criteria, "LastName"),
                   title = CriteriaValue(criteria, "Title"),
                   department = CriteriaValue(criteria, "Department"),
                   userName = CriteriaValue(criteria, "UserName"),
                   status = CriteriaValue(criteria, "Status"),
                   address = CriteriaValue(criteria, "Address"),
                   city = CriteriaValue(criteria, "City"),
                   state = CriteriaValue(criteria, "State"),
                   postalCode = CriteriaValue(criteria, "PostalCode"),
                   country = CriteriaValue(criteria, "Country"),
                   anyPhone = CriteriaValue(criteria, "AnyPhone"),
                   anyEmail = CriteriaValue(criteria, "AnyEmail");

            // Soft-deleted rows are excluded first, and each later Where narrows with AND. For
            // example, FirstName "Jo" with City "Ber" keeps only rows whose first_name starts with
            // "Jo" and whose address_city starts with "Ber".
            IQueryable<user> users = ObjectContext.users.Where(u => u.deleted == false);
            if (firstName.Length > 0)
                users = users.Where(u => u.first_name.StartsWith(firstName));
            if (lastName.Length > 0)
                users = users.Where(u => u.last_name.StartsWith(lastName));
            if (title.Length > 0)
                users = users.Where(u => u.title.StartsWith(title));
            if (department.Length > 0)
                users = users.Where(u => u.department.StartsWith(department));
            if (userName.Length > 0)
                users = users.Where(u => u.user_name.StartsWith(userName));
            if (status.Length > 0)
                users = employees ? users.Where(u => u.employee_status == status) : users.Where(u => u.status == status);
            if (address.Length > 0)
                users = users.Where(u => u.address_street.StartsWith(address));
            if (city.Length > 0)
                users = users.Where(u => u.address_city.StartsWith(city));
            if (state.Length > 0)
                users = users.Where(u => u.address_state.StartsWith(state));
            if (postalCode.Length > 0)
                users = users.Where(u => u.address_postalcode.StartsWith(postalCode));
            if (country.Length > 0)
                users = users.Where(u => u.address_country.StartsWith(country));
            // A row matches when any one of the five phone columns starts with the value.
            if (anyPhone.Length > 0)
                users = users.Where(u => u.phone_work.StartsWith(anyPhone) || u.phone_mobile.StartsWith(anyPhone)
                    || u.phone_home.StartsWith(anyPhone) || u.phone_other.StartsWith(anyPhone) || u.phone_fax.StartsWith(anyPhone));
            if (anyEmail.Length > 0)
            {
                // E-mail addresses live in relation tables rather than on the user row, so the
                // matching ids are fetched for module "Users" and the query is narrowed with
                // Contains.
                var ids = BeansWithEmail("Users", anyEmail);
                users = users.Where(u => ids.Contains(u.id));
            }
            // Only the users view honours IsAdmin, compared case-insensitively, so "TRUE" also
            // filters. Any other value, such as "false", adds no filter rather than selecting
            // non-administrators.
            if (!employees && CriteriaValue(criteria, "IsAdmin").Equals("true", StringComparison.OrdinalIgnoreCase))
                users = users.Where(u => u.is_admin == true);
            return users;
        }

        public IQueryable<UserInfo> GetUserInfo(string searchCriteria)
        {
            // FullName joins the names with a space and trims, so a null first name and a last
            // name of "Smith" give "Smith". EmailAddress is the first non-deleted primary address
            // of the user, or null when there is none. A null is_admin reads as false.
            return from u in FilterUsers(searchCriteria, false)
                   orderby u.user_name
                   select new UserInfo
                   {
                       Id = u.id,
                       FullName = ((u.first_name ?? "") + " " + (u.last_name ?? "")).Trim(),
                       UserName = u.user_name,
                       Department = u.department,
                       EmailAddress = (from rel in ObjectContext.email_addr_bean_rel
                                       where rel.bean_id == u.id && rel.bean_module == "Users" && rel.deleted == false && rel.primary_address == true
                                       join e in ObjectContext.email_addresses on rel.email_address_id equals e.id
                                       select e.email_address).FirstOrDefault(),
                       PhoneWork = u.phone_work,
                       Status = u.status,
                       IsAdmin = u.is_admin ?? false
                   };
        }

        public IQueryable<EmployeeInfo> GetEmployeeInfo(string searchCriteria)
        {
            // The left join to the manager via reports_to_id keeps employees without a manager,
            // whose ReportsTo is then null. Rows are ordered by last name, then first name.
            return from u in FilterUsers(searchCriteria, true)
                   join r in ObjectContext.users on u.reports_to_id equals r.id into jr
                   from r in jr.DefaultIfEmpty()
                   orderby u.last_name, u.first_name
                   select new EmployeeInfo
                   {
                       Id = u.id,
                       FullName = ((u.first_name ?? "") + " " + (u.last_name ?? "")).Trim(),
                       Department = u.department,
                       ReportsTo = r.user_name,
                       EmailAddress = (from rel in ObjectContext.email_addr_bean_rel
                                       where rel.bean_id == u.id && rel.bean_module == "Users" && rel.deleted == false && rel.primary_address == true
                                       join e in ObjectContext.email_addresses on rel.email_address_id equals e.id
                                       select e.email_address).FirstOrDefault(),
                       PhoneWork = u.phone_work,
                       EmployeeStatus = u.employee_status,
                       User = u.user_name
                   };
        }

        /// <summary>
        /// The user row with the names of its manager, creator and modifier (ReportsTo is a user
        /// name, as MapToUser / MapToEmployee resolve it). Not tracked, so a later UpdateUserItem /
        /// UpdateEmployeeItem on this context reads the stored row afresh and keeps a password
        /// changed meanwhile.
        /// </summary>
        private List<Tuple<user, string, string, string>> LoadUserRow(string id)
        {
            // Left joins keep the row when the manager, creator or modifier is missing; their
            // names are then null. An unknown or deleted id yields an empty list.
            var rows = (from u in ObjectContext.users.AsNoTracking()
                        where u.id == id && u.deleted == false
                        join r in ObjectContext.users on u.reports_to_id equals r.id into jr
                        from r in jr.DefaultIfEmpty()
                        join cu in ObjectContext.users on u.created_by equals cu.id into jc
                        from cu in jc.DefaultIfEmpty()
                        join mu in ObjectContext.users on u.modified_user_id equals mu.id into jm
                        from mu in jm.DefaultIfEmpty()
                        select new { u, ReportsTo = r.user_name, CreatedByUser = cu.user_name, ModifiedByUser = mu.user_name }).ToList();
            // The tuples are built after ToList, in memory, not inside the query. Item2 is the
            // manager's user name, Item3 the creator's and Item4 the modifier's.
            return rows.Select(x => Tuple.Create(x.u, x.ReportsTo, x.CreatedByUser, x.ModifiedByUser)).ToList();
        }

        /// <summary>
        /// The stored password hash is not handed out; UpdateUserItem keeps it.
        /// </summary>
        public IQueryable<UserItem> GetUserItem(string id)
        {
            var items = new List<UserItem>();
            // An unknown id leaves the list empty. Each row costs one more query, made by
            // GetEmailAddressBeans.
            foreach (var row in LoadUserRow(id))
            {
                var u = row.Item1;
                items.Add(new UserItem
                {
                    Id = u.id,
                    CreatedBy = u.created_by,
                    CreatedByUser = row.Item3,
                    DateEntered = u.date_entered,
                    ModifiedUserId = u.modified_user_id,
                    ModifiedByUser = row.Item4,
                    DateModified = u.date_modified,
                    UserStatus = u.status,
                    FirstName = u.first_name,
                    LastName = u.last_name,
                    Title = u.title,
                    Department = u.department,
                    ReportsTo = row.Item2,
                    IsAdmin = u.is_admin,
                    UserName = u.user_name,
                    PhoneWork = u.phone_work,
                    PhoneMobile = u.phone_mobile,
                    PhoneHome = u.phone_home,
                    PhoneOther = u.phone_other,
                    PhoneFax = u.phone_fax,
                    MessengerType = u.messenger_type,
                    MessengerId = u.messenger_id,
                    AddressStreet = u.address_street,
                    AddressCity = u.address_city,
                    AddressState = u.address_state,
                    AddressPostalCode = u.address_postalcode,
                    AddressCountry = u.address_country,
                    Description = u.description,
                    EmailAddressBeans = GetEmailAddressBeans("Users", u.id)
                });
            }
            // The result is an in-memory list, so any operators a caller adds run in memory, not
            // in the database.
            return items.AsQueryable();
        }

        public IQueryable<EmployeeItem> GetEmployeeItem(string id)
        {
            var items = new List<EmployeeItem>();
            foreach (var row in LoadUserRow(id))
            {
                var u = row.Item1;
                // Unlike GetUserItem, a null date_entered or date_modified becomes
                // default(DateTime) here.
                items.Add(new EmployeeItem
                {
                    Id = u.id,
                    CreatedBy = u.created_by,
                    CreatedByUser = row.Item3,
                    DateEntered = u.date_entered ?? default(DateTime),
                    ModifiedUserId = u.modified_user_id,
                    ModifiedByUser = row.Item4,
                    DateModified = u.date_modified ?? default(DateTime),
                    EmployeeStatus = u.employee_status,
                    FirstName = u.first_name,
                    LastName = u.last_name,
                    Title = u.title,
                    Department = u.department,
                    ReportsTo = row.Item2,
                    UserName = u.user_name,
                    PhoneWork = u.phone_work,
                    PhoneMobile = u.phone_mobile,
                    PhoneHome = u.phone_home,
                    PhoneOther = u.phone_other,
                    PhoneFax = u.phone_fax,
                    MessengerType = u.messenger_type,
                    MessengerId = u.messenger_id,
                    AddressStreet = u.address_street,
                    AddressCity = u.address_city,
                    AddressState = u.address_state,
                    AddressPostalCode = u.address_postalcode,
                    AddressCountry = u.address_country,
                    Description = u.description,
                    EmailAddressBeans = GetEmailAddressBeans("Users", u.id)
                });
            }
            return items.AsQueryable();
        }

        /// <summary>
        /// Loads the stored row and maps onto it, as UpdateEmployeeItem does, so user_hash (which
        /// MapToUser does not write) keeps its stored value.
        /// </summary>
        public void UpdateUserItem(UserItem item)
        {
            // The row comes from the context itself rather than from LoadUserRow, so Update works
            // on this instance. An unknown id returns at once, and the e-mail addresses are not
            // saved either.
            var user = ObjectContext.users.Where(u => u.id == item.Id).FirstOrDefault();
            if (user == null) return;

            // MapToUser copies the item's fields onto the loaded row.
            MapToUser(item, user);

            ObjectContext.Update(user);
            // E-mail addresses are stored under module "Users" and stamped with the item's
            // DateModified.
            SaveEmailAddresses("Users", item.Id, item.DateModified, item.EmailAddressBeans);
        }

        /// <summary>
        /// Stores newHash as the password hash of user id when oldHash equals the stored hash.
        /// Returns false, and changes nothing, when the user is unknown or the old password is
        /// wrong. The change is saved by SubmitChanges.
        /// </summary>
        public bool ChangeUserPassword(string id, string oldHash, string newHash, string modifiedUserId, DateTime dateModified)
        {
            // Deleted users are not found, so their passwords cannot be changed.
            var user = ObjectContext.users.FirstLocalOrDefault(u => u.id == id && u.deleted == false);
            // The hashes are compared as exact strings.
            if (user == null || user.user_hash != oldHash)
                return false;

            // The modifier and the modification time are set together with the new hash.
            user.user_hash = newHash;
            user.modified_user_id = modifiedUserId;
            user.date_modified = dateModified;
            return true;
        }

        #endregion

        #region Releases

        public IQueryable<ReleaseItem> GetReleaseItem(string id)
        {
            // Left joins keep the release when its creator or modifier row is missing, giving null
            // names. A deleted or unknown id yields no rows.
            return from r in ObjectContext.releases
                   where r.deleted == false && r.id == id
                   join cu in ObjectContext.users on r.created_by equals cu.id into jc
                   from cu in jc.DefaultIfEmpty()
                   join mu in ObjectContext.users on r.modified_user_id equals mu.id into jm
                   from mu in jm.DefaultIfEmpty()
                   select new ReleaseItem
                   {
                       Id = r.id,
                       CreatedBy = r.created_by,
                       CreatedByUser = cu.user_name,
                       DateEntered = r.date_entered,
                       ModifiedUserId = r.modified_user_id,
                       ModifiedByUser = mu.user_name,
                       DateModified = r.date_modified,
                       ReleaseName = r.name,
                       Status = r.status,
                       ListOrder = r.list_order
                   };
        }

        #endregion
    }
}
