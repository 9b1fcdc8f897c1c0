namespace FenleRex.Context
{
    using System;
    using System.Linq;
    using FenleRex.Web.Models;

    public partial class CrmDomainContext
    {
        /// <summary>
        /// Resolves the record an activity hangs under from the name the user typed or picked:
        /// the given id is kept while its live row still has that name; otherwise the first live
        /// row of the type with that name is taken. A blank name gives no parent (null). The type
        /// names are those of GetParentName; contacts, leads and users go by "First Last".
        /// </summary>
        private string GetParentId(string parentType, string parentId, string parentName)
        {
            if (string.IsNullOrWhiteSpace(parentName))
                return null;

            string name = parentName.Trim();
            var rows = GetParentRows(parentType).Where(p => p.ParentName == name);
            if (!string.IsNullOrWhiteSpace(parentId))
            {
                var sameId = rows.Where(p => p.Id == parentId).Select(p => p.Id).FirstOrDefault();
                if (sameId != null)
                    return sameId;
            }

            return rows.Select(p => p.Id).FirstOrDefault();
        }

        /// <summary>
        /// Id and display name of every live row of a parent type; an unknown type reads accounts,
        /// as GetParentName does.
        /// </summary>
        private IQueryable<ParentInfo> GetParentRows(string parentType)
        {
            switch (parentType)
            {
                case "Bug Tracker":
                    return ObjectContext.bugs.Where(b => b.deleted == false).Select(b => new ParentInfo { Id = b.id, ParentName = b.name });
                case "Call":
                    return ObjectContext.calls.Where(c => c.deleted == false).Select(c => new ParentInfo { Id = c.id, ParentName = c.name });
                case "Case":
                    return ObjectContext.cases.Where(c => c.deleted == false).Select(c => new ParentInfo { Id = c.id, ParentName = c.name });
                case "Contact":
                    return ObjectContext.contacts.Where(c => c.deleted == false).Select(c => new ParentInfo { Id = c.id, ParentName = ((c.first_name ?? "") + " " + (c.last_name ?? "")).Trim() });
                case "Lead":
                    return ObjectContext.leads.Where(l => l.deleted == false).Select(l => new ParentInfo { Id = l.id, ParentName = ((l.first_name ?? "") + " " + (l.last_name ?? "")).Trim() });
                case "Meeting":
                    return ObjectContext.meetings.Where(m => m.deleted == false).Select(m => new ParentInfo { Id = m.id, ParentName = m.name });
                case "Opportunity":
                    return ObjectContext.opportunities.Where(o => o.deleted == false).Select(o => new ParentInfo { Id = o.id, ParentName = o.name });
                case "Task":
                    return ObjectContext.tasks.Where(t => t.deleted == false).Select(t => new ParentInfo { Id = t.id, ParentName = t.name });
                case "User":
                    return ObjectContext.users.Where(u => u.deleted == false).Select(u => new ParentInfo { Id = u.id, ParentName = ((u.first_name ?? "") + " " + (u.last_name ?? "")).Trim() });
                default:
                    return ObjectContext.accounts.Where(a => a.deleted == false).Select(a => new ParentInfo { Id = a.id, ParentName = a.name });
            }
        }

        private void MapToAccount(AccountItem item, account entity)
        {
            entity.id = item.Id;
            entity.deleted = false;
            entity.created_by = item.CreatedBy;
            entity.date_entered = item.DateEntered;
            entity.modified_user_id = item.ModifiedUserId;
            entity.date_modified = item.DateModified;
            entity.name = item.AccountName;
            entity.phone_office = item.PhoneOffice;
            entity.website = item.Website;
            entity.phone_fax = item.PhoneFax;
            entity.ticker_symbol = item.TickerSymbol;
            entity.phone_alternate = item.PhoneOther;
            // ParentId carries the parent account's name (the form's MemberOf, filled by the account
            // picker and by GetAccountItem); it is resolved to that account's id.
            entity.parent_id = GetParentId("Account", string.Empty, item.ParentId);
            entity.employees = item.Employees;
            entity.ownership = item.Ownership;
            entity.rating = item.Rating;
            entity.industry = item.Industry;
            entity.sic_code = item.SICCode;
            entity.account_type = item.AccountType;
            entity.annual_revenue = item.AnnualRevenue;
            entity.assigned_user_id = ObjectContext.users.Where(u => u.user_name == item.AssignedTo && u.deleted == false).Select(u => u.id).FirstOrDefault();
            entity.billing_address_street = item.BillingStreet;
            entity.billing_address_city = item.BillingCity;
            entity.billing_address_state = item.BillingState;
            entity.billing_address_postalcode = item.BillingPostalCode;
            entity.billing_address_country = item.BillingCountry;
            entity.shipping_address_street = item.ShippingStreet;
            entity.shipping_address_city = item.ShippingCity;
            entity.shipping_address_state = item.ShippingState;
            entity.shipping_address_postalcode = item.ShippingPostalCode;
            entity.shipping_address_country = item.ShippingCountry;
            entity.description = item.Description;
        }

        /// <summary>
        /// A new link row for the contact; the caller sets account_id.
        /// </summary>
        private void MapToAccountContact(ContactItem item, accounts_contact entity)
        {
            entity.id = Guid.NewGuid().ToString();
            entity.contact_id = item.Id;
            entity.date_modified = item.DateModified;
            entity.deleted = false;
        }

        /// <summary>
        /// A new link row for the opportunity; the caller sets account_id.
        /// </summary>
        private void MapToAccountOpportunity(OpportunityItem item, accounts_opportunity entity)
        {
            entity.id = Guid.NewGuid().ToString();
            entity.opportunity_id = item.Id;
            entity.date_modified = item.DateModified;
            entity.deleted = false;
        }
    }
}
