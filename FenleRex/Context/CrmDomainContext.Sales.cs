/*
 * Builds the read side of the sales screens as deferred LINQ queries over the ObjectContext sets
 * for accounts, contacts, leads, opportunities and campaigns. A list call starts with the criteria
 * XML, which ReadCriteria turns into a map of names to values. A query method for the module, or
 * inline code for campaigns, then starts from the non-deleted rows and ANDs one Where for each
 * criterion present, and an ordered projection shapes the result into Info or export rows.
 * ContactRows and OpportunityRows left-join contacts and opportunities to their live account link,
 * and both the lists and the form loaders use those rows. The account, contact and lead loaders
 * first materialize the record, then attach its e-mail addresses with a second query for each
 * item.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Xml.Linq;
using FenleRex.Helpers;
using FenleRex.Web.Models;

namespace FenleRex.Context
{
    /// <summary>
    /// Read methods of the sales screens: the lists (called by name through PagedCollectionView
    /// with the criteria XML the list view models build), the report and export rows, and the
    /// records the forms load.
    /// </summary>
    public partial class CrmDomainContext
    {
        #region Criteria

        /// <summary>
        /// Reads &lt;Criteria&gt;&lt;Data a=".." .../&gt;&lt;/Criteria&gt; into a map of the
        /// attributes that carry a value. An empty or unreadable string gives no filter.
        /// </summary>
        private static Dictionary<string, string> ReadCriteria(string searchCriteria)
        {
            // The map is keyed by the attribute's local name. It is created first, so the early
            // return and the swallowed exception below both hand back a usable map with no filters
            // in it.
            var result = new Dictionary<string, string>();
            // A null, empty or blank string returns before parsing, because XDocument.Parse would
            // throw on it anyway.
            if (string.IsNullOrWhiteSpace(searchCriteria))
                return result;
            try
            {
                // When the root is not Criteria or it has no Data child, Element returns null and
                // reading its attributes throws; the catch then returns the still-empty map.
                // Malformed XML, including a repeated attribute, fails in Parse and ends the same
                // way, since both throws come before the loop adds anything.
                var data = XDocument.Parse(searchCriteria).Element("Criteria").Element("Data");
                // Element returns the first match only, so the attributes of any later Data
                // sibling are ignored.
                foreach (var a in data.Attributes())
                {
                    // Blank values are dropped here, so Criterion never sees an empty or
                    // whitespace value. SelectedIndex is skipped whatever its value, so it never
                    // narrows a query. Values are trimmed: " Acme " is stored as "Acme". If two
                    // attributes share a local name under different namespaces, the later one
                    // overwrites the earlier.
                    if (!string.IsNullOrWhiteSpace(a.Value) && a.Name.LocalName != "SelectedIndex")
                        result[a.Name.LocalName] = a.Value.Trim();
                }
            }
            catch (Exception)
            {
            }
            // Reached both after a clean parse and after a swallowed exception; callers cannot
            // tell the two apart and simply get fewer or no filters.
            return result;
        }

        /// <summary>
        /// Returns the trimmed, non-blank value of a criterion, or null when the attribute was
        /// absent or blank, so a caller only has to test for null.
        /// </summary>
        private static string Criterion(Dictionary<string, string> criteria, string name)
        {
            string value;
            // TryGetValue avoids the KeyNotFoundException that the indexer would raise for a
            // missing name.
            return criteria.TryGetValue(name, out value) ? value : null;
        }

        /// <summary>
        /// Narrows the query by the criterion when it has a value. Each call captures its own
        /// value, so the filters of one list keep their own values when the query runs.
        /// </summary>
        private static IQueryable<T> Filter<T>(IQueryable<T> query, Dictionary<string, string> criteria, string name, Func<string, Expression<Func<T, bool>>> predicate)
        {
            // The predicate factory is called only when the criterion has a value. An absent
            // criterion adds no Where at all rather than an always-true condition.
            string value = Criterion(criteria, name);
            // Example: with AccountName="Ac", predicate("Ac") builds a => a.name.StartsWith("Ac"),
            // and the query gains that condition ANDed to the earlier ones. Nothing runs against
            // the database here.
            return value == null ? query : query.Where(predicate(value));
        }

        /// <summary>
        /// DoNotCall is sent as "Yes" or "No"; anything else gives no filter.
        /// </summary>
        private static bool? YesNo(string value)
        {
            // The match is exact and case-sensitive: "yes" or "Y" falls through to null and leaves
            // do_not_call unfiltered.
            if (value == "Yes") return true;
            if (value == "No") return false;
            return null;
        }

        /// <summary>
        /// Ids of the records of a module that have a live e-mail address starting with the text.
        /// </summary>
        private IQueryable<string> BeansWithEmail(string module, string email)
        {
            // Returns a query that has not run. Callers that embed it in Contains get it composed
            // into their own query as a subquery instead of a loaded list of ids. Both the link
            // and the address must be live. StartsWith makes "jo" match every address that begins
            // with jo. A record with several matching addresses yields its id more than once,
            // which does not matter inside Contains.
            return from r in ObjectContext.email_addr_bean_rel
                   join e in ObjectContext.email_addresses on r.email_address_id equals e.id
                   where r.bean_module == module && r.deleted == false && e.deleted == false && e.email_address.StartsWith(email)
                   select r.bean_id;
        }

        /// <summary>
        /// E-mail addresses of a record, primary first, in the shape the forms read.
        /// </summary>
        private List<EmailAddressBeanItem> GetEmailAddressBeans(string module, string id)
        {
            // ToList runs the join here because the nested lists built below are assembled in
            // memory, and only the flat columns are fetched. Sorting primary_address descending
            // puts primary links before the others. Within each group, links are ordered by
            // date_created, oldest first.
            var rows = (from r in ObjectContext.email_addr_bean_rel
                        join e in ObjectContext.email_addresses on r.email_address_id equals e.id
                        where r.bean_id == id && r.bean_module == module && r.deleted == false && e.deleted == false
                        orderby r.primary_address descending, r.date_created
                        select new
                        {
                            // Comparing the flags with true turns them into plain bools that are
                            // false for anything but true.
                            r.id,
                            r.email_address_id,
                            Primary = r.primary_address == true,
                            e.email_address,
                            OptedOut = e.opt_out == true,
                            Invalid = e.invalid_email == true
                        }).ToList();
            // Each live link becomes one item that holds exactly one EmailAddressItem, whose Id
            // repeats EmailAddressId; BeanId is the id passed in. A record with no live links
            // gives an empty list, not null.
            return rows.Select(x => new EmailAddressBeanItem
            {
                Id = x.id,
                BeanId = id,
                EmailAddressId = x.email_address_id,
                Primary = x.Primary,
                EmailAddresses = new List<EmailAddressItem>
                {
                    new EmailAddressItem { Id = x.email_address_id, EmailAddress = x.email_address, OptedOut = x.OptedOut, Invalid = x.Invalid }
                }
            }).ToList();
        }

        #endregion

        #region Accounts

        /// <summary>
        /// Each criterion adds its own Where, so every criterion present must hold at once. Names
        /// are compared by prefix, except UserID, AccountType and Industry, which must match the
        /// whole value.
        /// </summary>
        private IQueryable<account> QueryAccounts(string searchCriteria)
        {
            var c = ReadCriteria(searchCriteria);
            // Soft-deleted accounts are excluded from the start, before any filter applies.
            IQueryable<account> q = ObjectContext.accounts.Where(a => a.deleted == false);
            // Holds the AnyEmail value. That criterion is read by hand because its condition is a
            // subquery rather than a test on an account column.
            string v;
            q = Filter(q, c, "AccountName", v => a => a.name.StartsWith(v));
            q = Filter(q, c, "BillingCity", v => a => a.billing_address_city.StartsWith(v));
            q = Filter(q, c, "PhoneOffice", v => a => a.phone_office.StartsWith(v));
            q = Filter(q, c, "BillingStreet", v => a => a.billing_address_street.StartsWith(v));
            q = Filter(q, c, "BillingCountry", v => a => a.billing_address_country.StartsWith(v));
            // AnyAddress checks only the two street lines, billing or shipping; city, state,
            // postal code and country have their own paired filters below.
            q = Filter(q, c, "AnyAddress", v => a => a.billing_address_street.StartsWith(v) || a.shipping_address_street.StartsWith(v));
            q = Filter(q, c, "AnyPhone", v => a => a.phone_office.StartsWith(v) || a.phone_alternate.StartsWith(v) || a.phone_fax.StartsWith(v));
            q = Filter(q, c, "Website", v => a => a.website.StartsWith(v));
            // City and BillingCity can both be set. The billing city must then start with
            // BillingCity, while City can still be met by either the billing or the shipping city.
            q = Filter(q, c, "City", v => a => a.billing_address_city.StartsWith(v) || a.shipping_address_city.StartsWith(v));
            q = Filter(q, c, "State", v => a => a.billing_address_state.StartsWith(v) || a.shipping_address_state.StartsWith(v));
            q = Filter(q, c, "PostalCode", v => a => a.billing_address_postalcode.StartsWith(v) || a.shipping_address_postalcode.StartsWith(v));
            q = Filter(q, c, "Country", v => a => a.billing_address_country.StartsWith(v) || a.shipping_address_country.StartsWith(v));
            // The assignment inside the condition reuses v for the value. The matching ids are
            // looked up only when the final query runs.
            if ((v = Criterion(c, "AnyEmail")) != null)
            {
                var ids = BeansWithEmail("Accounts", v);
                // Contains over the subquery keeps an account only if its id has a live e-mail
                // link whose address starts with the value.
                q = q.Where(a => ids.Contains(a.id));
            }
            // These columns are compared as text prefixes, so "10" matches a stored "100" as well
            // as "10".
            q = Filter(q, c, "AnnualRevenue", v => a => a.annual_revenue.StartsWith(v));
            q = Filter(q, c, "Employees", v => a => a.employees.StartsWith(v));
            q = Filter(q, c, "TickerSymbol", v => a => a.ticker_symbol.StartsWith(v));
            q = Filter(q, c, "SICCode", v => a => a.sic_code.StartsWith(v));
            q = Filter(q, c, "Rating", v => a => a.rating.StartsWith(v));
            q = Filter(q, c, "Ownership", v => a => a.ownership.StartsWith(v));
            // UserID is compared whole against assigned_user_id, so it must be a user id, not the
            // user name the lists show.
            q = Filter(q, c, "UserID", v => a => a.assigned_user_id == v);
            q = Filter(q, c, "AccountType", v => a => a.account_type == v);
            q = Filter(q, c, "Industry", v => a => a.industry == v);
            // Returned unsorted and unprojected, so the list, report and export methods each apply
            // their own order and shape.
            return q;
        }

        /// <summary>
        /// Account list and report rows (AccountsView, SelectAccountView, report 1).
        /// </summary>
        public IQueryable<AccountInfo> GetAccountInfo(string searchCriteria)
        {
            // Sorting by id after name gives accounts with the same name a fixed order, so paging
            // through the result neither repeats nor skips a row.
            return from a in QueryAccounts(searchCriteria)
                   orderby a.name, a.id
                   select new AccountInfo
                   {
                       // User comes from a correlated lookup on users and is null when
                       // assigned_user_id matches no user.
                       Id = a.id,
                       AccountName = a.name,
                       City = a.billing_address_city,
                       Phone = a.phone_office,
                       User = ObjectContext.users.Where(u => u.id == a.assigned_user_id).Select(u => u.user_name).FirstOrDefault()
                   };
        }

        /// <summary>
        /// CSV rows of the account list: the property names become the header.
        /// </summary>
        public IEnumerable<object> GetAccountExport(string searchCriteria)
        {
            // The rows stay an unexecuted query typed as IEnumerable<object>. The sort matches
            // GetAccountInfo, so the export lists rows in the order the screen shows them.
            return from a in QueryAccounts(searchCriteria)
                   orderby a.name, a.id
                   select new
                   {
                       // Only these values reach the export; the id, ticker, SIC code, rating,
                       // ownership and description are left out.
                       Name = a.name,
                       Type = a.account_type,
                       Industry = a.industry,
                       PhoneOffice = a.phone_office,
                       PhoneFax = a.phone_fax,
                       PhoneOther = a.phone_alternate,
                       Website = a.website,
                       BillingStreet = a.billing_address_street,
                       BillingCity = a.billing_address_city,
                       BillingState = a.billing_address_state,
                       BillingPostalCode = a.billing_address_postalcode,
                       BillingCountry = a.billing_address_country,
                       ShippingStreet = a.shipping_address_street,
                       ShippingCity = a.shipping_address_city,
                       ShippingState = a.shipping_address_state,
                       ShippingPostalCode = a.shipping_address_postalcode,
                       ShippingCountry = a.shipping_address_country,
                       AnnualRevenue = a.annual_revenue,
                       Employees = a.employees,
                       AssignedTo = ObjectContext.users.Where(u => u.id == a.assigned_user_id).Select(u => u.user_name).FirstOrDefault()
                   };
        }

        /// <summary>
        /// One account for the form. ParentId carries the parent account's name and AssignedTo
        /// the user name, as MapToAccount resolves them back.
        /// </summary>
        public IEnumerable<AccountItem> GetAccountItem(string id)
        {
            // The id alone selects the row; unlike the list query, this method does not consult
            // the deleted flag.
            var items = (from a in ObjectContext.accounts
                         where a.id == id
                         select new AccountItem
                         {
                             // Creator, modifier, parent and assignee are each resolved by their
                             // own correlated lookup, and a dangling id leaves that name null.
                             Id = a.id,
                             CreatedBy = a.created_by,
                             CreatedByUser = ObjectContext.users.Where(u => u.id == a.created_by).Select(u => u.user_name).FirstOrDefault(),
                             DateEntered = a.date_entered,
                             ModifiedUserId = a.modified_user_id,
                             ModifiedByUser = ObjectContext.users.Where(u => u.id == a.modified_user_id).Select(u => u.user_name).FirstOrDefault(),
                             DateModified = a.date_modified,
                             AccountName = a.name,
                             PhoneOffice = a.phone_office,
                             Website = a.website,
                             PhoneFax = a.phone_fax,
                             TickerSymbol = a.ticker_symbol,
                             PhoneOther = a.phone_alternate,
                             ParentId = ObjectContext.accounts.Where(p => p.id == a.parent_id).Select(p => p.name).FirstOrDefault(),
                             Employees = a.employees,
                             Ownership = a.ownership,
                             Rating = a.rating,
                             Industry = a.industry,
                             SICCode = a.sic_code,
                             AccountType = a.account_type,
                             AnnualRevenue = a.annual_revenue,
                             AssignedTo = ObjectContext.users.Where(u => u.id == a.assigned_user_id).Select(u => u.user_name).FirstOrDefault(),
                             BillingStreet = a.billing_address_street,
                             BillingCity = a.billing_address_city,
                             BillingState = a.billing_address_state,
                             BillingPostalCode = a.billing_address_postalcode,
                             BillingCountry = a.billing_address_country,
                             ShippingStreet = a.shipping_address_street,
                             ShippingCity = a.shipping_address_city,
                             ShippingState = a.shipping_address_state,
                             ShippingPostalCode = a.shipping_address_postalcode,
                             ShippingCountry = a.shipping_address_country,
                             Description = a.description
                         }).ToList();
            // E-mail addresses are attached after ToList because GetEmailAddressBeans runs its own
            // query and builds nested lists. This costs one extra query per item returned.
            foreach (var item in items)
                item.EmailAddressBeans = GetEmailAddressBeans("Accounts", item.Id);
            // An unknown id yields an empty list rather than null.
            return items;
        }

        #endregion

        #region Contacts

        /// <summary>
        /// Pairs a contact with the account fields found through its link, so filters and
        /// projections can reach both without repeating the joins.
        /// </summary>
        private class ContactRow
        {
            public contact Contact { get; set; }
            /// <summary>
            /// AccountId and AccountName are null when the contact has no live link or the linked
            /// account is deleted.
            /// </summary>
            public string AccountId { get; set; }
            public string AccountName { get; set; }
        }

        /// <summary>
        /// Contacts with their live account link (a contact without one has no account).
        /// </summary>
        private IQueryable<ContactRow> ContactRows()
        {
            // The two DefaultIfEmpty lookups act as left joins, so a contact without a live link
            // still appears, with null account fields. A contact with several live links yields
            // one row per link. A live link to a deleted account also yields a row, with null
            // account fields.
            return from c in ObjectContext.contacts
                   where c.deleted == false
                   from ac in ObjectContext.accounts_contacts.Where(x => x.contact_id == c.id && x.deleted == false).DefaultIfEmpty()
                   from a in ObjectContext.accounts.Where(x => x.id == ac.account_id && x.deleted == false).DefaultIfEmpty()
                   select new ContactRow { Contact = c, AccountId = a.id, AccountName = a.name };
        }

        private IQueryable<ContactRow> QueryContacts(string searchCriteria)
        {
            var c = ReadCriteria(searchCriteria);
            var q = ContactRows();
            string v;
            q = Filter(q, c, "FirstName", v => r => r.Contact.first_name.StartsWith(v));
            q = Filter(q, c, "LastName", v => r => r.Contact.last_name.StartsWith(v));
            // The prefix test runs on the joined account name. Rows without an account have a null
            // name, which the store comparison does not match, so those contacts drop out when
            // this criterion is set.
            q = Filter(q, c, "AccountName", v => r => r.AccountName.StartsWith(v));
            q = Filter(q, c, "Assistant", v => r => r.Contact.assistant.StartsWith(v));
            // As with accounts, AnyAddress checks only the primary and alternate street lines.
            q = Filter(q, c, "AnyAddress", v => r => r.Contact.primary_address_street.StartsWith(v) || r.Contact.alt_address_street.StartsWith(v));
            q = Filter(q, c, "City", v => r => r.Contact.primary_address_city.StartsWith(v) || r.Contact.alt_address_city.StartsWith(v));
            q = Filter(q, c, "State", v => r => r.Contact.primary_address_state.StartsWith(v) || r.Contact.alt_address_state.StartsWith(v));
            q = Filter(q, c, "PostalCode", v => r => r.Contact.primary_address_postalcode.StartsWith(v) || r.Contact.alt_address_postalcode.StartsWith(v));
            q = Filter(q, c, "Country", v => r => r.Contact.primary_address_country.StartsWith(v) || r.Contact.alt_address_country.StartsWith(v));
            // DoNotCall bypasses Filter because its text is first turned into a bool. Any value
            // other than "Yes" or "No" leaves the flag unfiltered.
            bool? doNotCall = YesNo(Criterion(c, "DoNotCall"));
            if (doNotCall.HasValue)
            {
                // Copying the value into a plain local lets the expression capture a bool. "Yes"
                // keeps rows with do_not_call true, and "No" keeps rows with do_not_call false.
                bool d = doNotCall.Value;
                q = q.Where(r => r.Contact.do_not_call == d);
            }
            // A prefix match in any one of the five phone fields is enough.
            q = Filter(q, c, "AnyPhone", v => r => r.Contact.phone_work.StartsWith(v) || r.Contact.phone_mobile.StartsWith(v) || r.Contact.phone_home.StartsWith(v) || r.Contact.phone_other.StartsWith(v) || r.Contact.phone_fax.StartsWith(v));
            if ((v = Criterion(c, "AnyEmail")) != null)
            {
                // "Contacts" is the bean_module of contact links, so only ids from contact links
                // can match.
                var ids = BeansWithEmail("Contacts", v);
                q = q.Where(r => ids.Contains(r.Contact.id));
            }
            // LeadSource and UserID must match the whole value.
            q = Filter(q, c, "LeadSource", v => r => r.Contact.lead_source == v);
            q = Filter(q, c, "UserID", v => r => r.Contact.assigned_user_id == v);
            return q;
        }

        /// <summary>
        /// Contact list and report rows (ContactsView, SelectContactView, report 2). FullName is
        /// "First Last", the form the contact pickers hand back.
        /// </summary>
        public IQueryable<ContactInfo> GetContactInfo(string searchCriteria)
        {
            // Sorted by last name, then first name, then id, so equal names keep a fixed order
            // across pages. A contact linked to several accounts appears once for each account.
            return from r in QueryContacts(searchCriteria)
                   orderby r.Contact.last_name, r.Contact.first_name, r.Contact.id
                   select new ContactInfo
                   {
                       // FullName joins the two names with a space and trims: first null and last
                       // "Doe" gives " Doe", which becomes "Doe"; both null gives an empty string.
                       // EmailAddress sorts the contact's live addresses with primary first and
                       // takes the first one, or null when there are none.
                       Id = r.Contact.id,
                       FullName = ((r.Contact.first_name ?? "") + " " + (r.Contact.last_name ?? "")).Trim(),
                       Title = r.Contact.title,
                       AccountName = r.AccountName,
                       EmailAddress = (from er in ObjectContext.email_addr_bean_rel
                                       join e in ObjectContext.email_addresses on er.email_address_id equals e.id
                                       where er.bean_id == r.Contact.id && er.bean_module == "Contacts" && er.deleted == false && e.deleted == false
                                       orderby er.primary_address descending
                                       select e.email_address).FirstOrDefault(),
                       PhoneWork = r.Contact.phone_work,
                       User = ObjectContext.users.Where(u => u.id == r.Contact.assigned_user_id).Select(u => u.user_name).FirstOrDefault()
                   };
        }

        /// <summary>
        /// CSV rows of the contact list: the property names become the header.
        /// </summary>
        public IEnumerable<object> GetContactExport(string searchCriteria)
        {
            // Uses the same query and sort as the list. Only the primary address is exported; the
            // alternate address, assistant, birthdate and description are left out.
            return from r in QueryContacts(searchCriteria)
                   orderby r.Contact.last_name, r.Contact.first_name, r.Contact.id
                   select new
                   {
                       // EmailAddress holds one address per contact, chosen as in GetContactInfo:
                       // a primary address when one exists.
                       Salutation = r.Contact.salutation,
                       FirstName = r.Contact.first_name,
                       LastName = r.Contact.last_name,
                       Title = r.Contact.title,
                       Department = r.Contact.department,
                       AccountName = r.AccountName,
                       EmailAddress = (from er in ObjectContext.email_addr_bean_rel
                                       join e in ObjectContext.email_addresses on er.email_address_id equals e.id
                                       where er.bean_id == r.Contact.id && er.bean_module == "Contacts" && er.deleted == false && e.deleted == false
                                       orderby er.primary_address descending
                                       select e.email_address).FirstOrDefault(),
                       PhoneWork = r.Contact.phone_work,
                       PhoneMobile = r.Contact.phone_mobile,
                       PhoneHome = r.Contact.phone_home,
                       PhoneOther = r.Contact.phone_other,
                       PhoneFax = r.Contact.phone_fax,
                       PrimaryStreet = r.Contact.primary_address_street,
                       PrimaryCity = r.Contact.primary_address_city,
                       PrimaryState = r.Contact.primary_address_state,
                       PrimaryPostalCode = r.Contact.primary_address_postalcode,
                       PrimaryCountry = r.Contact.primary_address_country,
                       LeadSource = r.Contact.lead_source,
                       AssignedTo = ObjectContext.users.Where(u => u.id == r.Contact.assigned_user_id).Select(u => u.user_name).FirstOrDefault()
                   };
        }

        /// <summary>
        /// One contact for the form: account, campaign, reports-to and assigned user as names,
        /// AccountId as the currently linked account.
        /// </summary>
        public IEnumerable<ContactItem> GetContactItem(string id)
        {
            // Loading through ContactRows supplies AccountId and AccountName from a live link, and
            // a deleted contact gives an empty list. Take(1) keeps a single row when the contact
            // has several live account links; the query sets no order, so which link comes back is
            // not fixed.
            var items = (from r in ContactRows()
                         where r.Contact.id == id
                         let c = r.Contact
                         select new ContactItem
                         {
                             // CampaignId and ReportsTo hold names, not ids: the campaign's name,
                             // and the "First Last" of the contact reported to, trimmed as in
                             // GetContactInfo. Either is null when its id matches nothing.
                             Id = c.id,
                             CreatedBy = c.created_by,
                             CreatedByUser = ObjectContext.users.Where(u => u.id == c.created_by).Select(u => u.user_name).FirstOrDefault(),
                             DateEntered = c.date_entered,
                             ModifiedUserId = c.modified_user_id,
                             ModifiedByUser = ObjectContext.users.Where(u => u.id == c.modified_user_id).Select(u => u.user_name).FirstOrDefault(),
                             DateModified = c.date_modified,
                             Salutation = c.salutation,
                             FirstName = c.first_name,
                             LastName = c.last_name,
                             AccountId = r.AccountId,
                             AccountName = r.AccountName,
                             LeadSource = c.lead_source,
                             CampaignId = ObjectContext.campaigns.Where(x => x.id == c.campaign_id).Select(x => x.name).FirstOrDefault(),
                             Title = c.title,
                             Department = c.department,
                             ReportsTo = ObjectContext.contacts.Where(x => x.id == c.reports_to_id)
                                 .Select(x => ((x.first_name ?? "") + " " + (x.last_name ?? "")).Trim()).FirstOrDefault(),
                             DoNotCall = c.do_not_call,
                             PhoneWork = c.phone_work,
                             PhoneMobile = c.phone_mobile,
                             PhoneHome = c.phone_home,
                             PhoneOther = c.phone_other,
                             PhoneFax = c.phone_fax,
                             Birthdate = c.birthdate,
                             Assistant = c.assistant,
                             AssistantPhone = c.assistant_phone,
                             AssignedTo = ObjectContext.users.Where(u => u.id == c.assigned_user_id).Select(u => u.user_name).FirstOrDefault(),
                             PrimaryStreet = c.primary_address_street,
                             PrimaryCity = c.primary_address_city,
                             PrimaryState = c.primary_address_state,
                             PrimaryPostalCode = c.primary_address_postalcode,
                             PrimaryCountry = c.primary_address_country,
                             AltStreet = c.alt_address_street,
                             AltCity = c.alt_address_city,
                             AltState = c.alt_address_state,
                             AltPostalCode = c.alt_address_postalcode,
                             AltCountry = c.alt_address_country,
                             Description = c.description
                         }).Take(1).ToList();
            // As for accounts, the addresses are fetched in a separate query after
            // materialization, once for each item.
            foreach (var item in items)
                item.EmailAddressBeans = GetEmailAddressBeans("Contacts", item.Id);
            // Empty for an unknown or deleted id.
            return items;
        }

        #endregion

        #region Leads

        /// <summary>
        /// Leads keep account_name as their own column, so this query needs no account join and the
        /// AccountName filter tests that column directly.
        /// </summary>
        private IQueryable<lead> QueryLeads(string searchCriteria)
        {
            var c = ReadCriteria(searchCriteria);
            // Soft-deleted leads are excluded before any filter applies.
            IQueryable<lead> q = ObjectContext.leads.Where(l => l.deleted == false);
            string v;
            q = Filter(q, c, "FirstName", v => l => l.first_name.StartsWith(v));
            q = Filter(q, c, "LastName", v => l => l.last_name.StartsWith(v));
            q = Filter(q, c, "AccountName", v => l => l.account_name.StartsWith(v));
            // AnyAddress checks only the primary and alternate street lines; the other address
            // parts are paired below.
            q = Filter(q, c, "AnyAddress", v => l => l.primary_address_street.StartsWith(v) || l.alt_address_street.StartsWith(v));
            q = Filter(q, c, "City", v => l => l.primary_address_city.StartsWith(v) || l.alt_address_city.StartsWith(v));
            q = Filter(q, c, "State", v => l => l.primary_address_state.StartsWith(v) || l.alt_address_state.StartsWith(v));
            q = Filter(q, c, "Country", v => l => l.primary_address_country.StartsWith(v) || l.alt_address_country.StartsWith(v));
            q = Filter(q, c, "PostalCode", v => l => l.primary_address_postalcode.StartsWith(v) || l.alt_address_postalcode.StartsWith(v));
            // Same handling as for contacts: only "Yes" or "No" adds a condition on do_not_call.
            bool? doNotCall = YesNo(Criterion(c, "DoNotCall"));
            if (doNotCall.HasValue)
            {
                bool d = doNotCall.Value;
                q = q.Where(l => l.do_not_call == d);
            }
            q = Filter(q, c, "AnyPhone", v => l => l.phone_work.StartsWith(v) || l.phone_mobile.StartsWith(v) || l.phone_home.StartsWith(v) || l.phone_other.StartsWith(v) || l.phone_fax.StartsWith(v));
            // Only links whose bean_module is "Leads" are searched, so a contact with the same
            // address does not affect this list.
            if ((v = Criterion(c, "AnyEmail")) != null)
            {
                var ids = BeansWithEmail("Leads", v);
                q = q.Where(l => ids.Contains(l.id));
            }
            q = Filter(q, c, "LeadSource", v => l => l.lead_source == v);
            // Status, LeadSource and UserID must match the whole value.
            q = Filter(q, c, "Status", v => l => l.status == v);
            q = Filter(q, c, "UserID", v => l => l.assigned_user_id == v);
            return q;
        }

        /// <summary>
        /// Lead list and report rows (LeadsView, report 4).
        /// </summary>
        public IQueryable<LeadInfo> GetLeadInfo(string searchCriteria)
        {
            // Sorted by last name, first name and id, so paging is stable. FullName and
            // EmailAddress are built as for contacts, with primary addresses first.
            return from l in QueryLeads(searchCriteria)
                   orderby l.last_name, l.first_name, l.id
                   select new LeadInfo
                   {
                       Id = l.id,
                       FullName = ((l.first_name ?? "") + " " + (l.last_name ?? "")).Trim(),
                       Status = l.status,
                       AccountName = l.account_name,
                       EmailAddress = (from er in ObjectContext.email_addr_bean_rel
                                       join e in ObjectContext.email_addresses on er.email_address_id equals e.id
                                       where er.bean_id == l.id && er.bean_module == "Leads" && er.deleted == false && e.deleted == false
                                       orderby er.primary_address descending
                                       select e.email_address).FirstOrDefault(),
                       User = ObjectContext.users.Where(u => u.id == l.assigned_user_id).Select(u => u.user_name).FirstOrDefault()
                   };
        }

        /// <summary>
        /// Rows of the lead picker; FullName is what it hands back.
        /// </summary>
        public IQueryable<SelectLeadInfo> GetSelectLeadInfo(string searchCriteria)
        {
            // Same query, sort and columns as GetLeadInfo, projected into SelectLeadInfo for the
            // picker.
            return from l in QueryLeads(searchCriteria)
                   orderby l.last_name, l.first_name, l.id
                   select new SelectLeadInfo
                   {
                       Id = l.id,
                       FullName = ((l.first_name ?? "") + " " + (l.last_name ?? "")).Trim(),
                       Status = l.status,
                       AccountName = l.account_name,
                       EmailAddress = (from er in ObjectContext.email_addr_bean_rel
                                       join e in ObjectContext.email_addresses on er.email_address_id equals e.id
                                       where er.bean_id == l.id && er.bean_module == "Leads" && er.deleted == false && e.deleted == false
                                       orderby er.primary_address descending
                                       select e.email_address).FirstOrDefault(),
                       User = ObjectContext.users.Where(u => u.id == l.assigned_user_id).Select(u => u.user_name).FirstOrDefault()
                   };
        }

        /// <summary>
        /// One lead for the form: campaign and assigned user as names.
        /// </summary>
        public IEnumerable<LeadItem> GetLeadItem(string id)
        {
            // The id alone selects the row; the deleted flag is not checked here.
            var items = (from l in ObjectContext.leads
                         where l.id == id
                         select new LeadItem
                         {
                             // CampaignId holds the campaign's name, resolved by a correlated
                             // lookup, and is null when campaign_id matches nothing.
                             Id = l.id,
                             CreatedBy = l.created_by,
                             CreatedByUser = ObjectContext.users.Where(u => u.id == l.created_by).Select(u => u.user_name).FirstOrDefault(),
                             DateEntered = l.date_entered,
                             ModifiedUserId = l.modified_user_id,
                             ModifiedByUser = ObjectContext.users.Where(u => u.id == l.modified_user_id).Select(u => u.user_name).FirstOrDefault(),
                             DateModified = l.date_modified,
                             LeadSource = l.lead_source,
                             Status = l.status,
                             CampaignId = ObjectContext.campaigns.Where(x => x.id == l.campaign_id).Select(x => x.name).FirstOrDefault(),
                             LeadSourceDescription = l.lead_source_description,
                             StatusDescription = l.status_description,
                             ReferedBy = l.refered_by,
                             Salutation = l.salutation,
                             FirstName = l.first_name,
                             LastName = l.last_name,
                             AccountName = l.account_name,
                             Title = l.title,
                             Department = l.department,
                             PhoneWork = l.phone_work,
                             PhoneMobile = l.phone_mobile,
                             PhoneHome = l.phone_home,
                             PhoneOther = l.phone_other,
                             PhoneFax = l.phone_fax,
                             DoNotCall = l.do_not_call,
                             AssignedTo = ObjectContext.users.Where(u => u.id == l.assigned_user_id).Select(u => u.user_name).FirstOrDefault(),
                             PrimaryStreet = l.primary_address_street,
                             PrimaryCity = l.primary_address_city,
                             PrimaryState = l.primary_address_state,
                             PrimaryPostalCode = l.primary_address_postalcode,
                             PrimaryCountry = l.primary_address_country,
                             AltStreet = l.alt_address_street,
                             AltCity = l.alt_address_city,
                             AltState = l.alt_address_state,
                             AltPostalCode = l.alt_address_postalcode,
                             AltCountry = l.alt_address_country,
                             Description = l.description
                         }).ToList();
            // One extra query per item fetches the lead's live e-mail links under bean_module
            // "Leads".
            foreach (var item in items)
                item.EmailAddressBeans = GetEmailAddressBeans("Leads", item.Id);
            return items;
        }

        #endregion

        #region Opportunities

        /// <summary>
        /// Pairs an opportunity with the account found through accounts_opportunities, the same
        /// shape as ContactRow.
        /// </summary>
        private class OpportunityRow
        {
            public opportunity Opportunity { get; set; }
            public string AccountId { get; set; }
            public string AccountName { get; set; }
        }

        /// <summary>
        /// The left joins keep opportunities without a live account link, with null account fields.
        /// Several live links yield one row each, and a link to a deleted account yields a row with
        /// a null account.
        /// </summary>
        private IQueryable<OpportunityRow> OpportunityRows()
        {
            return from o in ObjectContext.opportunities
                   where o.deleted == false
                   from ao in ObjectContext.accounts_opportunities.Where(x => x.opportunity_id == o.id && x.deleted == false).DefaultIfEmpty()
                   from a in ObjectContext.accounts.Where(x => x.id == ao.account_id && x.deleted == false).DefaultIfEmpty()
                   select new OpportunityRow { Opportunity = o, AccountId = a.id, AccountName = a.name };
        }

        private IQueryable<OpportunityRow> QueryOpportunities(string searchCriteria)
        {
            var c = ReadCriteria(searchCriteria);
            var q = OpportunityRows();
            string v;
            // OpportunityName is matched by prefix and OpportunityType as a whole value.
            q = Filter(q, c, "OpportunityName", v => r => r.Opportunity.name.StartsWith(v));
            q = Filter(q, c, "OpportunityType", v => r => r.Opportunity.opportunity_type == v);
            q = Filter(q, c, "AccountName", v => r => r.AccountName.StartsWith(v));
            // Amount is parsed in the current culture with NumberStyles.Any, so group separators
            // and a currency symbol are accepted: under en-US, "1,500.50" gives 1500.5. An
            // unparseable value adds no filter. The match is exact equality on amount, not on the
            // amount_usdollar the list shows.
            double number;
            if ((v = Criterion(c, "Amount")) != null && double.TryParse(v, NumberStyles.Any, CultureInfo.CurrentCulture, out number))
                q = q.Where(r => r.Opportunity.amount == number);
            DateTime date;
            // Parsed with InvariantCulture, so the yyyy-MM-dd text reads the same whatever the
            // server culture is. An unparseable value adds no filter.
            if ((v = Criterion(c, "CloseDate")) != null && DateTime.TryParse(v, CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
            {
                // The list sends the day as yyyy-MM-dd; the form stores the close date as the UTC
                // time of local midnight, so the local day is searched as its UTC range.
                DateTime from = DateTimeHelper.ConvertToUtcDateTime(date.Date) ?? date.Date;
                // If the helper returns null, the bounds fall back to the unconverted midnights.
                // The range is half-open, so a close date exactly at the next midnight belongs to
                // the following day.
                DateTime to = DateTimeHelper.ConvertToUtcDateTime(date.Date.AddDays(1)) ?? date.Date.AddDays(1);
                // The computed bounds are captured as values and go into the query as parameters.
                q = q.Where(r => r.Opportunity.date_closed >= from && r.Opportunity.date_closed < to);
            }
            double probability;
            // Probability is parsed like Amount and matched by exact equality.
            if ((v = Criterion(c, "Probability")) != null && double.TryParse(v, NumberStyles.Any, CultureInfo.CurrentCulture, out probability))
                q = q.Where(r => r.Opportunity.probability == probability);
            // NextStep is matched by prefix; LeadSource, SalesStage and UserID must match the
            // whole value.
            q = Filter(q, c, "NextStep", v => r => r.Opportunity.next_step.StartsWith(v));
            q = Filter(q, c, "LeadSource", v => r => r.Opportunity.lead_source == v);
            q = Filter(q, c, "SalesStage", v => r => r.Opportunity.sales_stage == v);
            q = Filter(q, c, "UserID", v => r => r.Opportunity.assigned_user_id == v);
            return q;
        }

        /// <summary>
        /// Opportunity list and report rows (OpportunitiesView, report 3).
        /// </summary>
        public IQueryable<OpportunityInfo> GetOpportunityInfo(string searchCriteria)
        {
            // Sorting by id after name keeps opportunities with the same name in a fixed order
            // across pages. An opportunity linked to several accounts appears once for each
            // account.
            return from r in QueryOpportunities(searchCriteria)
                   orderby r.Opportunity.name, r.Opportunity.id
                   select new OpportunityInfo
                   {
                       // AmountUSD comes from amount_usdollar and CloseDate is the stored value as
                       // it is; User is null when no user matches.
                       Id = r.Opportunity.id,
                       OpportunityName = r.Opportunity.name,
                       AccountName = r.AccountName,
                       SalesStage = r.Opportunity.sales_stage,
                       AmountUSD = r.Opportunity.amount_usdollar,
                       CloseDate = r.Opportunity.date_closed,
                       User = ObjectContext.users.Where(u => u.id == r.Opportunity.assigned_user_id).Select(u => u.user_name).FirstOrDefault()
                   };
        }

        /// <summary>
        /// Rows of the opportunity picker; OpportunityName is what it hands back.
        /// </summary>
        public IQueryable<SelectOpportunityInfo> GetSelectOpportunityInfo(string searchCriteria)
        {
            // Same query, sort and columns as GetOpportunityInfo, projected into
            // SelectOpportunityInfo for the picker.
            return from r in QueryOpportunities(searchCriteria)
                   orderby r.Opportunity.name, r.Opportunity.id
                   select new SelectOpportunityInfo
                   {
                       Id = r.Opportunity.id,
                       OpportunityName = r.Opportunity.name,
                       AccountName = r.AccountName,
                       SalesStage = r.Opportunity.sales_stage,
                       AmountUSD = r.Opportunity.amount_usdollar,
                       CloseDate = r.Opportunity.date_closed,
                       User = ObjectContext.users.Where(u => u.id == r.Opportunity.assigned_user_id).Select(u => u.user_name).FirstOrDefault()
                   };
        }

        /// <summary>
        /// One opportunity for the form: account, campaign and assigned user as names, AccountId as
        /// the currently linked account.
        /// </summary>
        public IEnumerable<OpportunityItem> GetOpportunityItem(string id)
        {
            // Loading through OpportunityRows gives an empty list for a deleted opportunity.
            // Take(1) keeps one row when there are several account links, and no e-mail addresses
            // are attached.
            return (from r in OpportunityRows()
                    where r.Opportunity.id == id
                    let o = r.Opportunity
                    select new OpportunityItem
                    {
                        // Both amount and amount_usdollar are returned, along with currency_id.
                        // CampaignId carries the campaign's name rather than its id.
                        Id = o.id,
                        CreatedBy = o.created_by,
                        CreatedByUser = ObjectContext.users.Where(u => u.id == o.created_by).Select(u => u.user_name).FirstOrDefault(),
                        DateEntered = o.date_entered,
                        ModifiedUserId = o.modified_user_id,
                        ModifiedByUser = ObjectContext.users.Where(u => u.id == o.modified_user_id).Select(u => u.user_name).FirstOrDefault(),
                        DateModified = o.date_modified,
                        OpportunityName = o.name,
                        AccountId = r.AccountId,
                        AccountName = r.AccountName,
                        CurrencyId = o.currency_id,
                        Amount = o.amount,
                        AmountUSD = o.amount_usdollar,
                        OpportunityType = o.opportunity_type,
                        CloseDate = o.date_closed,
                        LeadSource = o.lead_source,
                        NextStep = o.next_step,
                        CampaignId = ObjectContext.campaigns.Where(x => x.id == o.campaign_id).Select(x => x.name).FirstOrDefault(),
                        SalesStage = o.sales_stage,
                        AssignedTo = ObjectContext.users.Where(u => u.id == o.assigned_user_id).Select(u => u.user_name).FirstOrDefault(),
                        Probability = o.probability,
                        Description = o.description
                    }).Take(1).ToList();
        }

        #endregion

        #region Campaigns

        /// <summary>
        /// Campaign list and report rows (CampaignsView, SelectCampaignView, report 5).
        /// </summary>
        public IQueryable<CampaignInfo> GetCampaignInfo(string searchCriteria)
        {
            // Campaigns have no separate query method: the criteria are read, the filters applied
            // and the rows projected all in this method.
            var c = ReadCriteria(searchCriteria);
            // Soft-deleted campaigns are excluded before any filter applies.
            IQueryable<campaign> q = ObjectContext.campaigns.Where(x => x.deleted == false);
            q = Filter(q, c, "CampaignName", v => x => x.name.StartsWith(v));
            // Status, CampaignType and UserID must match the whole value; CampaignName is matched
            // by prefix.
            q = Filter(q, c, "Status", v => x => x.status == v);
            q = Filter(q, c, "CampaignType", v => x => x.campaign_type == v);
            q = Filter(q, c, "UserID", v => x => x.assigned_user_id == v);
            // Sorting by id after name keeps paging stable for campaigns with the same name.
            return from x in q
                   orderby x.name, x.id
                   select new CampaignInfo
                   {
                       // User is resolved by name from assigned_user_id and is null when no user
                       // matches.
                       Id = x.id,
                       CampaignName = x.name,
                       Status = x.status,
                       CampaignType = x.campaign_type,
                       EndDate = x.end_date,
                       User = ObjectContext.users.Where(u => u.id == x.assigned_user_id).Select(u => u.user_name).FirstOrDefault()
                   };
        }

        /// <summary>
        /// One campaign for the form; AssignedTo is the user name.
        /// </summary>
        public IEnumerable<CampaignItem> GetCampaignItem(string id)
        {
            // The id alone selects the row, with neither a deleted check nor Take(1), so the
            // result holds every stored campaign with this id.
            return (from x in ObjectContext.campaigns
                    where x.id == id
                    select new CampaignItem
                    {
                        // Description is filled from the content column. CreatedByUser,
                        // ModifiedByUser and AssignedTo are user names looked up from their ids.
                        Id = x.id,
                        CreatedBy = x.created_by,
                        CreatedByUser = ObjectContext.users.Where(u => u.id == x.created_by).Select(u => u.user_name).FirstOrDefault(),
                        DateEntered = x.date_entered,
                        ModifiedUserId = x.modified_user_id,
                        ModifiedByUser = ObjectContext.users.Where(u => u.id == x.modified_user_id).Select(u => u.user_name).FirstOrDefault(),
                        DateModified = x.date_modified,
                        CampaignName = x.name,
                        Status = x.status,
                        StartDate = x.start_date,
                        EndDate = x.end_date,
                        CampaignType = x.campaign_type,
                        AssignedTo = ObjectContext.users.Where(u => u.id == x.assigned_user_id).Select(u => u.user_name).FirstOrDefault(),
                        CurrencyId = x.currency_id,
                        Budget = x.budget,
                        ExpectedRevenue = x.expected_revenue,
                        Impressions = x.impressions,
                        ActualCost = x.actual_cost,
                        ExpectedCost = x.expected_cost,
                        Objective = x.objective,
                        Description = x.content
                    }).ToList();
        }

        #endregion
    }
}
