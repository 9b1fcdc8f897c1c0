/*
 * Copies the fields of web-model items (leads, meetings, notes, opportunities, releases and tasks)
 * onto their data entities, and fills the meeting link rows to contacts, leads and users. Each
 * full mapper sets the row's id and audit stamps from the item and sets deleted to false. Fields
 * the item holds as display text, such as a campaign name, user name or contact full name, are
 * turned into ids by querying ObjectContext. A lookup that matches nothing yields the default id
 * from FirstOrDefault rather than failing, and it takes the first match if several rows share a
 * name.
 */
namespace FenleRex.Context
{
    using System;
    using System.Linq;
    using FenleRex.Web.Models;
    using FenleRex.Helpers;

    public partial class CrmDomainContext
    {
        /// <summary>
        /// Writes every lead column from the item, overwriting whatever the entity held, so it
        /// serves both new and existing rows.
        /// </summary>
        private void MapToLead(LeadItem item, lead entity)
        {
            entity.id = item.Id;
            entity.deleted = false;
            entity.created_by = item.CreatedBy;
            entity.date_entered = item.DateEntered;
            entity.modified_user_id = item.ModifiedUserId;
            entity.date_modified = item.DateModified;
            entity.lead_source = item.LeadSource;
            entity.status = item.Status;
            // The item's CampaignId is compared to the campaign name, not its id. Only campaigns
            // whose deleted flag has a value of false can match.
            entity.campaign_id = (from c in this.ObjectContext.campaigns where (c.name == item.CampaignId) && (c.deleted.Value == false) select c.id).FirstOrDefault();
            entity.lead_source_description = item.LeadSourceDescription;
            entity.status_description = item.StatusDescription;
            entity.refered_by = item.ReferedBy;
            entity.salutation = item.Salutation;
            entity.first_name = item.FirstName;
            entity.last_name = item.LastName;
            entity.account_name = item.AccountName;
            entity.title = item.Title;
            entity.department = item.Department;
            entity.phone_work = item.PhoneWork;
            entity.phone_mobile = item.PhoneMobile;
            entity.phone_home = item.PhoneHome;
            entity.phone_other = item.PhoneOther;
            entity.phone_fax = item.PhoneFax;
            entity.do_not_call = item.DoNotCall;
            // Resolves the assignee by login name among users not flagged deleted. An unknown name
            // leaves assigned_user_id at its default.
            entity.assigned_user_id = (from u in this.ObjectContext.users where (u.user_name == item.AssignedTo) && (u.deleted == false) select u.id).FirstOrDefault();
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
        /// Maps the meeting row itself; the link rows to contacts, leads and users are filled by
        /// the three mappers below.
        /// </summary>
        private void MapToMeeting(MeetingItem item, meeting entity)
        {
            entity.id = item.Id;
            entity.deleted = false;
            entity.created_by = item.CreatedBy;
            entity.date_entered = item.DateEntered;
            entity.modified_user_id = item.ModifiedUserId;
            entity.date_modified = item.DateModified;
            entity.name = item.Subject;
            entity.date_start = item.StartDateTime;
            // The end time is the start plus the duration, with a missing hour or minute part
            // counted as zero; for example 10:00 with 1 hour and 30 minutes gives 11:30. This step
            // reads StartDateTime.Value, so a meeting must have a start time.
            entity.date_end = item.StartDateTime.Value.AddHours(item.DurationHours.HasValue ? item.DurationHours.Value : 0).AddMinutes(item.DurationMinutes.HasValue ? item.DurationMinutes.Value : 0);
            entity.assigned_user_id = (from u in this.ObjectContext.users where (u.user_name == item.AssignedTo) && (u.deleted == false) select u.id).FirstOrDefault();
            entity.duration_hours = item.DurationHours;
            entity.duration_minutes = item.DurationMinutes;
            entity.reminder_time = item.ReminderTime;
            entity.location = item.Location;
            entity.status = item.Status;
            entity.parent_type = item.ParentType;
            // The parent id is chosen from the item's parent type, id and name together.
            entity.parent_id = this.GetParentId(item.ParentType, item.ParentId, item.ParentName);
            entity.description = item.Description;
        }

        /// <summary>
        /// Fills only the meeting side of a contact link. Contacts start with accept_status "none"
        /// and are marked required.
        /// </summary>
        private void MapToMeetingsContact(MeetingItem item, meetings_contact entity)
        {
            entity.deleted = false;
            entity.date_modified = item.DateModified;
            entity.meeting_id = item.Id;
            entity.accept_status = "none";
            entity.required = "1";
        }

        /// <summary>
        /// Same values as the contact link, for a lead invited to the meeting.
        /// </summary>
        private void MapToMeetingsLead(MeetingItem item, meetings_lead entity)
        {
            entity.deleted = false;
            entity.date_modified = item.DateModified;
            entity.meeting_id = item.Id;
            entity.accept_status = "none";
            entity.required = "1";
        }

        /// <summary>
        /// Links the user in ModifiedUserId to the meeting with accept_status "accept", unlike
        /// contacts and leads, which start at "none".
        /// </summary>
        private void MapToMeetingsUser(MeetingItem item, meetings_user entity)
        {
            entity.deleted = false;
            entity.date_modified = item.DateModified;
            entity.user_id = item.ModifiedUserId;
            entity.meeting_id = item.Id;
            entity.accept_status = "accept";
            entity.required = "1";
        }

        /// <summary>
        /// Maps a note, resolving its parent and contact and deriving the attachment's file fields.
        /// </summary>
        private void MapToNote(NoteItem item, note entity)
        {
            entity.id = item.Id;
            entity.deleted = false;
            entity.created_by = item.CreatedBy;
            entity.date_entered = item.DateEntered;
            entity.modified_user_id = item.ModifiedUserId;
            entity.date_modified = item.DateModified;
            entity.name = item.Subject;
            entity.parent_type = item.ParentType;
            entity.parent_id = this.GetParentId(item.ParentType, item.ParentId, item.ParentName);
            // The contact is matched on the full name: the first name, a space and the last name,
            // with nulls taken as empty, then trimmed. For example, a null first name and "Ng"
            // give " Ng", which trims to "Ng".
            entity.contact_id = (from c in this.ObjectContext.contacts where (c.deleted == false) && (((c.first_name ?? "") + " " + (c.last_name ?? "")).Trim() == item.Contact) select c.id).FirstOrDefault();
            // Keeps only the file name from the attachment path, so "C:\docs\a.pdf" becomes
            // "a.pdf". The MIME type below is derived from this value, so this line must run
            // first.
            entity.filename = System.IO.Path.GetFileName(item.Attachment);
            entity.file_mime_type = Globals.GetContentTypeByFileExt(entity.filename);
            entity.description = item.Note;
        }

        private void MapToOpportunity(OpportunityItem item, opportunity entity)
        {
            entity.id = item.Id;
            entity.deleted = false;
            entity.created_by = item.CreatedBy;
            entity.date_entered = item.DateEntered;
            entity.modified_user_id = item.ModifiedUserId;
            entity.date_modified = item.DateModified;
            entity.name = item.OpportunityName;
            entity.currency_id = item.CurrencyId;
            entity.amount = item.Amount;
            // The US dollar amount is copied from the item as given, not computed from amount and
            // currency here.
            entity.amount_usdollar = item.AmountUSD;
            entity.opportunity_type = item.OpportunityType;
            entity.date_closed = item.CloseDate;
            entity.lead_source = item.LeadSource;
            entity.next_step = item.NextStep;
            // Same campaign-name lookup as for leads.
            entity.campaign_id = (from c in this.ObjectContext.campaigns where (c.name == item.CampaignId) && (c.deleted.Value == false) select c.id).FirstOrDefault();
            entity.sales_stage = item.SalesStage;
            entity.assigned_user_id = (from u in this.ObjectContext.users where (u.user_name == item.AssignedTo) && (u.deleted == false) select u.id).FirstOrDefault();
            entity.probability = item.Probability;
            entity.description = item.Description;
        }

        /// <summary>
        /// Maps a release; list_order is copied straight from the item.
        /// </summary>
        private void MapToRelease(ReleaseItem item, release entity)
        {
            entity.id = item.Id;
            entity.deleted = false;
            entity.created_by = item.CreatedBy;
            entity.date_entered = item.DateEntered;
            entity.modified_user_id = item.ModifiedUserId;
            entity.date_modified = item.DateModified;
            entity.name = item.ReleaseName;
            entity.status = item.Status;
            entity.list_order = item.ListOrder;
        }

        private void MapToTask(TaskItem item, task entity)
        {
            entity.id = item.Id;
            entity.deleted = false;
            entity.created_by = item.CreatedBy;
            entity.date_entered = item.DateEntered;
            entity.modified_user_id = item.ModifiedUserId;
            entity.date_modified = item.DateModified;
            entity.name = item.Subject;
            entity.date_due = item.DueDateTime;
            entity.date_start = item.StartDateTime;
            // The due and start flags are copied next to their dates, unchanged.
            entity.date_due_flag = item.DueDateFlag;
            entity.date_start_flag = item.StartDateFlag;
            entity.priority = item.Priority;
            entity.assigned_user_id = (from u in this.ObjectContext.users where (u.user_name == item.AssignedTo) && (u.deleted == false) select u.id).FirstOrDefault();
            entity.status = item.Status;
            entity.parent_type = item.ParentType;
            entity.parent_id = this.GetParentId(item.ParentType, item.ParentId, item.ParentName);
            // Same full-name contact match as in MapToNote, but against the task's ContactName
            // field.
            entity.contact_id = (from c in this.ObjectContext.contacts where (c.deleted == false) && (((c.first_name ?? "") + " " + (c.last_name ?? "")).Trim() == item.ContactName) select c.id).FirstOrDefault();
            entity.description = item.Description;
        }
    }
}
