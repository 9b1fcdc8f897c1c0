/*
 * Copies web-model items for bugs, calls, campaigns, cases, contacts, currencies and employees
 * onto the matching database entities, with one private mapper per entity kind. Each mapper
 * overwrites the entity's fields from the item and forces the row to be live. Several mappers turn
 * names typed on the item (user, account, campaign) into row ids by querying ObjectContext for the
 * first non-deleted row with that name. A call is spread over four mappers: MapToCall fills the
 * call row, and the three link mappers fill link rows that share the same item.Id as call_id.
 * Nothing here saves changes, so persisting is left to the caller.
 */
using System.Linq;
using FenleRex.Web.Models;

namespace FenleRex.Context
{
    public partial class CrmDomainContext
    {
        /// <summary>
        /// The id is copied too, so mapping an item onto an existing entity whose id differs from
        /// item.Id also changes that entity's key.
        /// </summary>
        private void MapToBug(BugItem item, bug entity)
        {
            entity.id = item.Id;
            // deleted is always set to false, so mapping onto a soft-deleted row brings it back as
            // a live row.
            entity.deleted = false;
            entity.created_by = item.CreatedBy;
            entity.date_entered = item.DateEntered;
            entity.modified_user_id = item.ModifiedUserId;
            entity.date_modified = item.DateModified;
            entity.bug_number = item.BugNumber;
            entity.priority = item.Priority;
            entity.type = item.BugType;
            entity.source = item.BugSource;
            entity.product_category = item.BugCategory;
            entity.name = item.Subject;
            // Turns the assignee's user name into a user id by taking the first non-deleted user
            // whose user_name equals item.AssignedTo. If no user matches, FirstOrDefault yields
            // the default value and the bug is left without an assignee. No ordering is applied,
            // so when several users share a name, whichever row the query returns first is used.
            entity.assigned_user_id = ObjectContext.users.Where(u => u.user_name == item.AssignedTo && u.deleted == false).Select(u => u.id).FirstOrDefault();
            entity.status = item.Status;
            entity.resolution = item.Resolution;
            entity.found_in_release = item.FoundInRelease;
            entity.fixed_in_release = item.FixedInRelease;
            entity.description = item.Description;
            entity.work_log = item.WorkLog;
        }

        private void MapToCall(CallItem item, call entity)
        {
            entity.id = item.Id;
            entity.deleted = false;
            entity.created_by = item.CreatedBy;
            entity.date_entered = item.DateEntered;
            entity.modified_user_id = item.ModifiedUserId;
            entity.date_modified = item.DateModified;
            entity.name = item.Subject;
            entity.date_start = item.StartDateTime;
            // StartDateTime.Value throws InvalidOperationException when the start is null, so a
            // call item must have a start. Missing durations count as zero. For example, a 09:30
            // start with 1 hour and 45 minutes reaches 11:15, but .Date then drops the time, so
            // the column holds midnight of that day. A 23:30 start with one hour instead lands on
            // the next day's date.
            entity.date_end = item.StartDateTime.Value.AddHours(item.DurationHours ?? 0).AddMinutes(item.DurationMinutes ?? 0).Date;
            entity.assigned_user_id = ObjectContext.users.Where(u => u.user_name == item.AssignedTo && u.deleted == false).Select(u => u.id).FirstOrDefault();
            entity.duration_hours = item.DurationHours;
            entity.duration_minutes = item.DurationMinutes;
            entity.reminder_time = item.ReminderTime;
            entity.direction = item.Direction;
            entity.status = item.Status;
            entity.parent_type = item.ParentType;
            // The parent id is not copied straight from the item. It comes from GetParentId, which
            // is given the parent type, id and name together.
            entity.parent_id = GetParentId(item.ParentType, item.ParentId, item.ParentName);
            entity.description = item.Description;
        }

        /// <summary>
        /// Only call_id is filled from the item, and no contact id is set here. The accept and
        /// required values are fixed strings rather than taken from the item.
        /// </summary>
        private void MapToCallsContact(CallItem item, calls_contact entity)
        {
            entity.deleted = false;
            entity.date_modified = item.DateModified;
            entity.call_id = item.Id;
            entity.accept_status = "none";
            entity.required = "1";
        }

        /// <summary>
        /// Follows the same pattern as the contact link. The lead id is not set here, and the fixed
        /// "none" and "1" values are used.
        /// </summary>
        private void MapToCallsLead(CallItem item, calls_lead entity)
        {
            entity.deleted = false;
            entity.date_modified = item.DateModified;
            entity.call_id = item.Id;
            entity.accept_status = "none";
            entity.required = "1";
        }

        private void MapToCallsUser(CallItem item, calls_user entity)
        {
            entity.deleted = false;
            entity.date_modified = item.DateModified;
            // The user linked to the call is the item's ModifiedUserId, not the assignee. That
            // user is recorded with accept_status "accept", while the contact and lead links get
            // "none".
            entity.user_id = item.ModifiedUserId;
            entity.call_id = item.Id;
            entity.accept_status = "accept";
            entity.required = "1";
        }

        /// <summary>
        /// The assignee is resolved by user name in the same way as for bugs. The remaining fields
        /// are copied one to one.
        /// </summary>
        private void MapToCampaign(CampaignItem item, campaign entity)
        {
            entity.id = item.Id;
            entity.deleted = false;
            entity.created_by = item.CreatedBy;
            entity.date_entered = item.DateEntered;
            entity.modified_user_id = item.ModifiedUserId;
            entity.date_modified = item.DateModified;
            entity.name = item.CampaignName;
            entity.status = item.Status;
            entity.start_date = item.StartDate;
            entity.end_date = item.EndDate;
            entity.campaign_type = item.CampaignType;
            entity.assigned_user_id = ObjectContext.users.Where(u => u.user_name == item.AssignedTo && u.deleted == false).Select(u => u.id).FirstOrDefault();
            entity.currency_id = item.CurrencyId;
            entity.budget = item.Budget;
            entity.expected_revenue = item.ExpectedRevenue;
            entity.impressions = item.Impressions;
            entity.actual_cost = item.ActualCost;
            entity.expected_cost = item.ExpectedCost;
            entity.objective = item.Objective;
            // The item's Description is stored in the campaign's content column, not in a
            // description column.
            entity.content = item.Description;
            // refer_url is overwritten with a fixed literal on every mapping, so whatever the
            // entity held before is replaced.
            entity.refer_url = "http://";
        }

        private void MapToCase(CaseItem item, Case entity)
        {
            entity.id = item.Id;
            entity.deleted = false;
            entity.created_by = item.CreatedBy;
            entity.date_entered = item.DateEntered;
            entity.modified_user_id = item.ModifiedUserId;
            entity.date_modified = item.DateModified;
            entity.case_number = item.CaseNumber;
            entity.priority = item.Priority;
            entity.status = item.Status;
            entity.type = item.CaseType;
            entity.name = item.Subject;
            entity.assigned_user_id = ObjectContext.users.Where(u => u.user_name == item.AssignedTo && u.deleted == false).Select(u => u.id).FirstOrDefault();
            // The account is found by exact name among rows whose nullable deleted flag is false.
            // If no account matches, account_id gets the default value and the case is left
            // unlinked.
            entity.account_id = ObjectContext.accounts.Where(a => a.name == item.AccountName && a.deleted.Value == false).Select(a => a.id).FirstOrDefault();
            entity.description = item.Description;
            entity.resolution = item.Resolution;
        }

        private void MapToContact(ContactItem item, contact entity)
        {
            entity.id = item.Id;
            entity.deleted = false;
            entity.created_by = item.CreatedBy;
            entity.date_entered = item.DateEntered;
            entity.modified_user_id = item.ModifiedUserId;
            entity.date_modified = item.DateModified;
            entity.salutation = item.Salutation;
            entity.first_name = item.FirstName;
            entity.last_name = item.LastName;
            entity.lead_source = item.LeadSource; 
            // item.CampaignId is compared with the campaign name, so it holds a campaign name.
            // That name is translated into the campaign's id here.
            entity.campaign_id = ObjectContext.campaigns.Where(c => c.name == item.CampaignId && c.deleted.Value == false).Select(c => c.id).FirstOrDefault();
            entity.title = item.Title;
            entity.department = item.Department;
            // Reports-to is resolved through GetParentId with the fixed type "Contact", an empty
            // id, and the ReportsTo value as the name.
            entity.reports_to_id = GetParentId("Contact", string.Empty, item.ReportsTo);
            entity.do_not_call = item.DoNotCall;
            entity.phone_work = item.PhoneWork;
            entity.phone_mobile = item.PhoneMobile;
            entity.phone_home = item.PhoneHome;
            entity.phone_other = item.PhoneOther;
            entity.phone_fax = item.PhoneFax;
            entity.birthdate = item.Birthdate;
            entity.assistant = item.Assistant;
            entity.assistant_phone = item.AssistantPhone;
            entity.assigned_user_id = ObjectContext.users.Where(u => u.user_name == item.AssignedTo && u.deleted == false).Select(u => u.id).FirstOrDefault();
            entity.primary_address_street = item.PrimaryStreet;
            entity.primary_address_city = item.PrimaryCity;
            entity.primary_address_state = item.PrimaryState;
            entity.primary_address_postalcode = item.PrimaryPostalCode;
            entity.primary_address_country = item.PrimaryCountry;
            entity.alt_address_street = item.AltStreet;
            entity.alt_address_city = item.AltCity;
            entity.alt_address_state = item.AltState;
            entity.alt_address_postalcode = item.AltPostalCode;
            entity.alt_address_country = item.AltCountry;
            entity.description = item.Description;
        }

        /// <summary>
        /// Currencies carry no modified-user or assignee columns, so no lookups are needed. The
        /// fields are copied as they are.
        /// </summary>
        private void MapToCurrency(CurrencyItem item, currency entity)
        {
            entity.id = item.Id;
            entity.deleted = false;
            entity.created_by = item.CreatedBy;
            entity.date_entered = item.DateEntered;
            entity.date_modified = item.DateModified;
            entity.name = item.CurrencyName;
            entity.iso4217 = item.ISO4217;
            entity.symbol = item.Symbol;
            entity.conversion_rate = item.ConversionRate;
            entity.status = item.Status;
        }

        /// <summary>
        /// Employees are stored as rows of the user entity, so the same table also serves the
        /// user-name lookups in the other mappers.
        /// </summary>
        private void MapToEmployee(EmployeeItem item, user entity)
        {
            entity.id = item.Id;
            entity.deleted = false;
            entity.created_by = item.CreatedBy;
            entity.date_entered = item.DateEntered;
            entity.modified_user_id = item.ModifiedUserId;
            entity.date_modified = item.DateModified;
            entity.employee_status = item.EmployeeStatus;
            entity.first_name = item.FirstName;
            entity.last_name = item.LastName;
            entity.title = item.Title;
            entity.department = item.Department;
            // ReportsTo is matched against user_name, so the item names the manager by login name.
            // The value stored is the manager's user id, or the default value when no user
            // matches.
            entity.reports_to_id = ObjectContext.users.Where(u => u.user_name == item.ReportsTo && u.deleted == false).Select(u => u.id).FirstOrDefault();
            entity.user_name = item.UserName;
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
            // These four flags are set to fixed values on every mapping. Any different value
            // already on the entity is overwritten.
            entity.portal_only = false;
            entity.is_group = false;
            entity.sugar_login = true;
            entity.receive_notifications = true;
        }
    }
}
