/*
 * Records an attendee as linked to a call or a meeting by upserting one row in the matching link
 * table. InsertAttendeeInfo branches first on OwnerType (calls or meetings) and then on ParentType
 * (users, contacts or leads), which gives six branches that all follow the same pattern. Each
 * looks up a live link row for the owner and parent pair, then either builds a new row and passes
 * it to the matching Insert method, or refreshes the found row and passes it to the matching
 * Update method. User links are stored with accept_status "accept", contact and lead links with
 * "none", and every branch sets required to "1".
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace FenleRex.Context
{
	using FenleRex.Web.Models;
	
	/// <summary>
	/// The 'CrmDomainContext' class.
	/// </summary>
	public partial class CrmDomainContext
	{
		/// <summary>
        /// Inserts a new 'AttendeeInfo' entity.
        /// </summary>
        public void InsertAttendeeInfo(AttendeeInfo item)
        {
			// Taken once, so a new row or an updated row gets the same UTC stamp whichever branch
			// runs; it is nullable to match date_modified on the link rows.
			DateTime? date_modified = DateTime.UtcNow;

            // String tests are exact and case-sensitive. An OwnerType other than "Calls" or
            // "Meetings", including null, falls through both branches, and the method returns
            // without writing anything.
            if (item.OwnerType == "Calls")
            {
                // The switch has no default, so a ParentType with no matching case, including
                // null, leaves every call link table untouched.
                switch (item.ParentType)
                {
                    case "Users":
                        {
                            // Only rows with deleted false count as existing, so a pair whose
                            // earlier link was soft-deleted gets a fresh row rather than being
                            // revived. If several live rows match, FirstOrDefault picks one and
                            // only that one is updated.
                            var record = this.ObjectContext.calls_users.Where(c => c.deleted == false && c.call_id == item.OwnerId && c.user_id == item.ParentId).FirstOrDefault();
                            if (record == null)
                            {
                                // item.Id becomes the key only for a newly built row; when a row
                                // already exists, its id is kept and item.Id goes unused.
                                record = new calls_user();
                                record.id = item.Id;
                                record.deleted = false;
                                record.date_modified = date_modified;
                                record.user_id = item.ParentId;
                                record.call_id = item.OwnerId;
                                // Users are stored as having accepted the call, unlike contacts
                                // and leads below, which get "none".
                                record.accept_status = "accept";
                                record.required = "1";
                                this.InsertCalls_users(record);
                            }
                            else
                            {
                                // Inserting an attendee whose live link already exists updates
                                // that row instead of adding a second one, resetting status and
                                // required flag and moving the timestamp forward.
                                record.accept_status = "accept";
                                record.required = "1";
                                record.date_modified = date_modified;
                                this.UpdateCalls_users(record);
                            }
                            break;
                        }
                    case "Contacts":
                        {
                            var record = this.ObjectContext.calls_contacts.Where(c => c.deleted == false && c.call_id == item.OwnerId && c.contact_id == item.ParentId).FirstOrDefault();
                            if (record == null)
                            {
                                record = new calls_contact();
                                record.id = item.Id;
                                record.deleted = false;
                                record.date_modified = date_modified;
                                record.contact_id = item.ParentId;
                                record.call_id = item.OwnerId;
                                // A repeat insert for the same contact also sets the status back
                                // to "none", overwriting whatever status the found row had.
                                record.accept_status = "none";
                                record.required = "1";
                                this.InsertCalls_contacts(record);
                            }
                            else
                            {
                                record.accept_status = "none";
                                record.required = "1";
                                record.date_modified = date_modified;
                                this.UpdateCalls_contacts(record);
                            }
                            break;
                        }
                    case "Leads":
                        {
                            // Same upsert as the contact branch, keyed on lead_id instead of
                            // contact_id, with the same "none" status on both paths.
                            var record = this.ObjectContext.calls_leads.Where(c => c.deleted == false && c.call_id == item.OwnerId && c.lead_id == item.ParentId).FirstOrDefault();
                            if (record == null)
                            {
                                record = new calls_lead();
                                record.id = item.Id;
                                record.deleted = false;
                                record.date_modified = date_modified;
                                record.lead_id = item.ParentId;
                                record.call_id = item.OwnerId;
                                record.accept_status = "none";
                                record.required = "1";
                                this.InsertCalls_leads(record);
                            }
                            else
                            {
                                record.accept_status = "none";
                                record.required = "1";
                                record.date_modified = date_modified;
                                this.UpdateCalls_leads(record);
                            }
                            break;
                        }
                }
            }
            else if (item.OwnerType == "Meetings")
            {
                // The meeting branches mirror the call branches one to one, using the meetings_
                // tables and meeting_id in place of call_id; an unmatched ParentType again writes
                // nothing.
                switch (item.ParentType)
                {
                    case "Users":
                        {
                            // Users linked to a meeting are stored as accepted on both the insert
                            // and the update path, as for calls.
                            var record = this.ObjectContext.meetings_users.Where(c => c.deleted == false && c.meeting_id == item.OwnerId && c.user_id == item.ParentId).FirstOrDefault();
                            if (record == null)
                            {
                                record = new meetings_user();
                                record.id = item.Id;
                                record.deleted = false;
                                record.date_modified = date_modified;
                                record.user_id = item.ParentId;
                                record.meeting_id = item.OwnerId;
                                record.accept_status = "accept";
                                record.required = "1";
                                this.InsertMeetings_users(record);
                            }
                            else
                            {
                                record.accept_status = "accept";
                                record.required = "1";
                                record.date_modified = date_modified;
                                this.UpdateMeetings_users(record);
                            }
                            break;
                        }
                    case "Contacts":
                        {
                            // Contact and lead rows for meetings get "none" on both paths,
                            // matching the call branches.
                            var record = this.ObjectContext.meetings_contacts.Where(c => c.deleted == false && c.meeting_id == item.OwnerId && c.contact_id == item.ParentId).FirstOrDefault();
                            if (record == null)
                            {
                                record = new meetings_contact();
                                record.id = item.Id;
                                record.deleted = false;
                                record.date_modified = date_modified;
                                record.contact_id = item.ParentId;
                                record.meeting_id = item.OwnerId;
                                record.accept_status = "none";
                                record.required = "1";
                                this.InsertMeetings_contacts(record);
                            }
                            else
                            {
                                record.accept_status = "none";
                                record.required = "1";
                                record.date_modified = date_modified;
                                this.UpdateMeetings_contacts(record);
                            }
                            break;
                        }
                    case "Leads":
                        {
                            var record = this.ObjectContext.meetings_leads.Where(c => c.deleted == false && c.meeting_id == item.OwnerId && c.lead_id == item.ParentId).FirstOrDefault();
                            if (record == null)
                            {
                                record = new meetings_lead();
                                record.id = item.Id;
                                record.deleted = false;
                                record.date_modified = date_modified;
                                record.lead_id = item.ParentId;
                                record.meeting_id = item.OwnerId;
                                record.accept_status = "none";
                                record.required = "1";
                                this.InsertMeetings_leads(record);
                            }
                            else
                            {
                                // As on the other update paths, id, deleted and the owner and
                                // parent keys stay as found; only the status, required flag and
                                // timestamp change.
                                record.accept_status = "none";
                                record.required = "1";
                                record.date_modified = date_modified;
                                this.UpdateMeetings_leads(record);
                            }
                            break;
                        }
                }
            }
        }
	}
}
