/*
 * Builds the entity queries that read calls, meetings, tasks and notes, the attendee links of
 * calls and meetings, and the people who can be invited; it also soft-deletes attendee links. Each
 * list method reads its criteria XML through ReadCriteria and CriteriaValue. It keeps only rows
 * with deleted == false, adds one AND filter for each non-empty value, and then projects rows
 * whose names come from subqueries: user names from users, contact names as trimmed "First Last",
 * and RelatedTo or ParentName from the concatenated parent query that ActivityParents builds. The
 * picker queries reuse the list queries, so their filters and ordering match. All reads return
 * IQueryable and run only when the caller enumerates them; DeleteAttendeeInfo is the one method
 * that changes rows.
 */
namespace FenleRex.Context
{
    using System;
    using System.Linq;
    using FenleRex.Web.Models;

    /// <summary>
    /// Read queries of calls, meetings, tasks and notes: the lists and pickers (searchCriteria is
    /// the &lt;Criteria&gt;&lt;Data .../&gt;&lt;/Criteria&gt; XML the view models build), the
    /// records the forms edit, and the attendees and busy times of the invitee schedule.
    /// </summary>
    public partial class CrmDomainContext
    {
        #region Shared parts

        /// <summary>
        /// Row shape of ActivityParents: the parent's id, its singular type name (matched against
        /// an activity's parent_type), and its display name.
        /// </summary>
        internal class ActivityParent
        {
            public string Id { get; set; }
            public string Type { get; set; }
            public string Name { get; set; }
        }

        /// <summary>
        /// Every record an activity can be related to, under the singular type names the forms
        /// store in parent_type, with the name GetParentName gives it (the rows of GetParentRows).
        /// </summary>
        private IQueryable<ActivityParent> ActivityParents()
        {
            // Calls GetParentRows once for each of the nine type names and tags every row with
            // that name. Aggregate(Queryable.Concat) then appends the nine queries into one
            // composed query, ((Account + Bug Tracker) + Call) + … + Task. Callers always match
            // both Type and Id, so the same id under two types stays apart. A parent_type that is
            // not in this list finds no row, and RelatedTo or ParentName then come back null.
            return new[] { "Account", "Bug Tracker", "Call", "Case", "Contact", "Lead", "Meeting", "Opportunity", "Task" }
                .Select(type => GetParentRows(type).Select(p => new ActivityParent { Id = p.Id, Type = type, Name = p.ParentName }))
                .Aggregate(Queryable.Concat);
        }

        /// <summary>
        /// Ids of live contacts whose full name or last name starts with the text.
        /// </summary>
        private IQueryable<string> ContactIdsByName(string contact)
        {
            // Matches either the trimmed full name or the last name alone. With "Le", a contact
            // named Ann Le matches through last_name, and so does a contact with no first name,
            // whose full name trims to "Le". "Ann L" matches Ann Le only through the full name.
            // Null name parts become empty strings before joining, and Trim removes the lone space
            // this leaves. Only the id query is returned, so callers embed it with Contains as a
            // subquery.
            return ObjectContext.contacts
                .Where(x => x.deleted == false
                    && (((x.first_name ?? "") + " " + (x.last_name ?? "")).Trim().StartsWith(contact) || x.last_name.StartsWith(contact)))
                .Select(x => x.id);
        }

        #endregion

        #region Calls

        /// <summary>
        /// Subject and Contact match from the start; UserID (only my items) and AssignedTo are
        /// user ids matched against the assigned user; Status matches exactly.
        /// </summary>
        private IQueryable<call> FilterCalls(string searchCriteria)
        {
            var o = ObjectContext;
            // Each criterion is read once. Every non-empty value below adds one Where and the
            // Wheres combine with AND, so when all values are empty every live call remains.
            var criteria = ReadCriteria(searchCriteria);
            string subject = CriteriaValue(criteria, "Subject");
            string contact = CriteriaValue(criteria, "Contact");
            string userId = CriteriaValue(criteria, "UserID");
            string assignedTo = CriteriaValue(criteria, "AssignedTo");
            string status = CriteriaValue(criteria, "Status");

            // Soft-deleted calls are removed before any criterion applies.
            var calls = o.calls.Where(c => c.deleted == false);
            if (subject.Length > 0)
                calls = calls.Where(c => c.name.StartsWith(subject));
            if (contact.Length > 0)
            {
                var contactIds = ContactIdsByName(contact);
                // A call passes when at least one of its live calls_contacts links points to a
                // matching contact. Once Contact is given, calls with no linked contact drop out.
                calls = calls.Where(c => o.calls_contacts.Any(cc => cc.call_id == c.id && cc.deleted == false && contactIds.Contains(cc.contact_id)));
            }
            // UserID and AssignedTo both compare with assigned_user_id. If both are given with
            // different ids, no call passes.
            if (userId.Length > 0)
                calls = calls.Where(c => c.assigned_user_id == userId);
            if (assignedTo.Length > 0)
                calls = calls.Where(c => c.assigned_user_id == assignedTo);
            if (status.Length > 0)
                calls = calls.Where(c => c.status == status);
            return calls;
        }

        /// <summary>
        /// Newest start first. Id breaks ties, so calls with equal start times keep a fixed order
        /// from one query to the next.
        /// </summary>
        public IQueryable<CallInfo> GetCallInfo(string searchCriteria)
        {
            var o = ObjectContext;
            // Built once and referenced inside the projection, where it becomes a subquery per
            // row.
            var parents = ActivityParents();
            return from c in FilterCalls(searchCriteria)
                   orderby c.date_start descending, c.id
                   select new CallInfo
                   {
                       // Contact is the name of one live, linked, live contact. FirstOrDefault
                       // runs without an ordering, so for a call with several contacts it is not
                       // fixed which one shows. RelatedTo and User are null when their lookups
                       // find nothing.
                       Id = c.id,
                       Status = c.status,
                       Direction = c.direction,
                       Subject = c.name,
                       Contact = (from cc in o.calls_contacts
                                  join ct in o.contacts on cc.contact_id equals ct.id
                                  where cc.call_id == c.id && cc.deleted == false && ct.deleted == false
                                  select ((ct.first_name ?? "") + " " + (ct.last_name ?? "")).Trim()).FirstOrDefault(),
                       RelatedTo = parents.Where(p => p.Type == c.parent_type && p.Id == c.parent_id).Select(p => p.Name).FirstOrDefault(),
                       StartDate = c.date_start,
                       User = o.users.Where(u => u.id == c.assigned_user_id).Select(u => u.user_name).FirstOrDefault()
                   };
        }

        /// <summary>
        /// Copies the list row column by column except Direction, so the picker shares FilterCalls
        /// and the newest-start order.
        /// </summary>
        public IQueryable<SelectCallInfo> GetSelectCallInfo(string searchCriteria)
        {
            return GetCallInfo(searchCriteria)
                .Select(x => new SelectCallInfo { Id = x.Id, Status = x.Status, Subject = x.Subject, Contact = x.Contact, RelatedTo = x.RelatedTo, StartDate = x.StartDate, User = x.User });
        }

        /// <summary>
        /// AssignedTo, CreatedByUser and ModifiedByUser are user names, and ParentName is the name
        /// of the related record, as the mappers and the form expect them back on save.
        /// </summary>
        public IQueryable<CallItem> GetCallItem(string id)
        {
            var o = ObjectContext;
            var parents = ActivityParents();
            // Filters on the id and on deleted == false, so an unknown or deleted id gives an
            // empty query, not null. Callers take the record by enumerating it.
            return from c in o.calls
                   where c.id == id && c.deleted == false
                   select new CallItem
                   {
                       // Ids are copied straight from the row. CreatedByUser, ModifiedByUser and
                       // AssignedTo each look up users by their id and become null when that id
                       // has no user row.
                       Id = c.id,
                       CreatedBy = c.created_by,
                       CreatedByUser = o.users.Where(u => u.id == c.created_by).Select(u => u.user_name).FirstOrDefault(),
                       DateEntered = c.date_entered,
                       ModifiedUserId = c.modified_user_id,
                       ModifiedByUser = o.users.Where(u => u.id == c.modified_user_id).Select(u => u.user_name).FirstOrDefault(),
                       DateModified = c.date_modified,
                       Subject = c.name,
                       StartDateTime = c.date_start,
                       AssignedTo = o.users.Where(u => u.id == c.assigned_user_id).Select(u => u.user_name).FirstOrDefault(),
                       DurationHours = c.duration_hours,
                       DurationMinutes = c.duration_minutes,
                       ReminderTime = c.reminder_time,
                       Direction = c.direction,
                       Status = c.status,
                       ParentType = c.parent_type,
                       ParentId = c.parent_id,
                       ParentName = parents.Where(p => p.Type == c.parent_type && p.Id == c.parent_id).Select(p => p.Name).FirstOrDefault(),
                       Description = c.description
                   };
        }

        #endregion

        #region Meetings

        /// <summary>
        /// Same rules as FilterCalls, with meetings_contacts as the link table. Subject and Contact
        /// match from the start, UserID and AssignedTo compare with assigned_user_id, and Status
        /// matches exactly. Each non-empty value adds an AND filter.
        /// </summary>
        private IQueryable<meeting> FilterMeetings(string searchCriteria)
        {
            var o = ObjectContext;
            var criteria = ReadCriteria(searchCriteria);
            string subject = CriteriaValue(criteria, "Subject");
            string contact = CriteriaValue(criteria, "Contact");
            string userId = CriteriaValue(criteria, "UserID");
            string assignedTo = CriteriaValue(criteria, "AssignedTo");
            string status = CriteriaValue(criteria, "Status");

            var meetings = o.meetings.Where(m => m.deleted == false);
            if (subject.Length > 0)
                meetings = meetings.Where(m => m.name.StartsWith(subject));
            if (contact.Length > 0)
            {
                var contactIds = ContactIdsByName(contact);
                // A meeting passes when any of its live links points to a contact that
                // ContactIdsByName returns.
                meetings = meetings.Where(m => o.meetings_contacts.Any(mc => mc.meeting_id == m.id && mc.deleted == false && contactIds.Contains(mc.contact_id)));
            }
            if (userId.Length > 0)
                meetings = meetings.Where(m => m.assigned_user_id == userId);
            if (assignedTo.Length > 0)
                meetings = meetings.Where(m => m.assigned_user_id == assignedTo);
            if (status.Length > 0)
                meetings = meetings.Where(m => m.status == status);
            return meetings;
        }

        /// <summary>
        /// Same ordering and name lookups as GetCallInfo: newest start first, id as the
        /// tie-breaker, and one linked contact's name. Meeting rows have no Direction.
        /// </summary>
        public IQueryable<MeetingInfo> GetMeetingInfo(string searchCriteria)
        {
            var o = ObjectContext;
            var parents = ActivityParents();
            return from m in FilterMeetings(searchCriteria)
                   orderby m.date_start descending, m.id
                   select new MeetingInfo
                   {
                       // Contact, RelatedTo and User are null when their subqueries find no
                       // matching row.
                       Id = m.id,
                       Status = m.status,
                       Subject = m.name,
                       Contact = (from mc in o.meetings_contacts
                                  join ct in o.contacts on mc.contact_id equals ct.id
                                  where mc.meeting_id == m.id && mc.deleted == false && ct.deleted == false
                                  select ((ct.first_name ?? "") + " " + (ct.last_name ?? "")).Trim()).FirstOrDefault(),
                       RelatedTo = parents.Where(p => p.Type == m.parent_type && p.Id == m.parent_id).Select(p => p.Name).FirstOrDefault(),
                       StartDate = m.date_start,
                       User = o.users.Where(u => u.id == m.assigned_user_id).Select(u => u.user_name).FirstOrDefault()
                   };
        }

        /// <summary>
        /// Copies every list column, so the picker keeps FilterMeetings and the newest-start order.
        /// </summary>
        public IQueryable<SelectMeetingInfo> GetSelectMeetingInfo(string searchCriteria)
        {
            return GetMeetingInfo(searchCriteria)
                .Select(x => new SelectMeetingInfo { Id = x.Id, Status = x.Status, Subject = x.Subject, Contact = x.Contact, RelatedTo = x.RelatedTo, StartDate = x.StartDate, User = x.User });
        }

        /// <summary>
        /// Like GetCallItem, but carries Location instead of Direction. Empty when the id is
        /// unknown or the meeting is deleted.
        /// </summary>
        public IQueryable<MeetingItem> GetMeetingItem(string id)
        {
            var o = ObjectContext;
            var parents = ActivityParents();
            return from m in o.meetings
                   where m.id == id && m.deleted == false
                   select new MeetingItem
                   {
                       // The user-name lookups and the parent lookup work as in GetCallItem.
                       Id = m.id,
                       CreatedBy = m.created_by,
                       CreatedByUser = o.users.Where(u => u.id == m.created_by).Select(u => u.user_name).FirstOrDefault(),
                       DateEntered = m.date_entered,
                       ModifiedUserId = m.modified_user_id,
                       ModifiedByUser = o.users.Where(u => u.id == m.modified_user_id).Select(u => u.user_name).FirstOrDefault(),
                       DateModified = m.date_modified,
                       Subject = m.name,
                       StartDateTime = m.date_start,
                       AssignedTo = o.users.Where(u => u.id == m.assigned_user_id).Select(u => u.user_name).FirstOrDefault(),
                       DurationHours = m.duration_hours,
                       DurationMinutes = m.duration_minutes,
                       ReminderTime = m.reminder_time,
                       Location = m.location,
                       Status = m.status,
                       ParentType = m.parent_type,
                       ParentId = m.parent_id,
                       ParentName = parents.Where(p => p.Type == m.parent_type && p.Id == m.parent_id).Select(p => p.Name).FirstOrDefault(),
                       Description = m.description
                   };
        }

        #endregion

        #region Attendees and invitees

        /// <summary>
        /// One row per attendance of a user, contact or lead at a live call or meeting: Id is the
        /// link row, OwnerId/OwnerType the call or meeting, ParentId/ParentType the person
        /// ("Users", "Contacts", "Leads", as InsertAttendeeInfo takes them), StartTime and
        /// duration the time the person is busy.
        /// </summary>
        private IQueryable<AttendeeInfo> Attendances()
        {
            var o = ObjectContext;
            // Each of the six parts joins a link table to its call or meeting and to the person,
            // keeping only live links of live owners. StartTime and the duration come from the
            // owner, because the person is busy for the owner's time slot.
            var callUsers = from l in o.calls_users
                            join c in o.calls on l.call_id equals c.id
                            join p in o.users on l.user_id equals p.id
                            where l.deleted == false && c.deleted == false
                            select new AttendeeInfo { Id = l.id, OwnerId = c.id, OwnerType = "Calls", ParentId = p.id, ParentType = "Users", Subject = ((p.first_name ?? "") + " " + (p.last_name ?? "")).Trim(), UserName = p.user_name, StartTime = c.date_start, DurationHours = c.duration_hours, DurationMinutes = c.duration_minutes };
            // UserName is null for contacts and leads. All six parts therefore set the same
            // members in the same order, which Concat over entity projections requires.
            var callContacts = from l in o.calls_contacts
                               join c in o.calls on l.call_id equals c.id
                               join p in o.contacts on l.contact_id equals p.id
                               where l.deleted == false && c.deleted == false
                               select new AttendeeInfo { Id = l.id, OwnerId = c.id, OwnerType = "Calls", ParentId = p.id, ParentType = "Contacts", Subject = ((p.first_name ?? "") + " " + (p.last_name ?? "")).Trim(), UserName = null, StartTime = c.date_start, DurationHours = c.duration_hours, DurationMinutes = c.duration_minutes };
            var callLeads = from l in o.calls_leads
                            join c in o.calls on l.call_id equals c.id
                            join p in o.leads on l.lead_id equals p.id
                            where l.deleted == false && c.deleted == false
                            select new AttendeeInfo { Id = l.id, OwnerId = c.id, OwnerType = "Calls", ParentId = p.id, ParentType = "Leads", Subject = ((p.first_name ?? "") + " " + (p.last_name ?? "")).Trim(), UserName = null, StartTime = c.date_start, DurationHours = c.duration_hours, DurationMinutes = c.duration_minutes };
            // The meeting parts mirror the call parts, with OwnerType "Meetings" and the
            // meetings_* link tables.
            var meetingUsers = from l in o.meetings_users
                               join m in o.meetings on l.meeting_id equals m.id
                               join p in o.users on l.user_id equals p.id
                               where l.deleted == false && m.deleted == false
                               select new AttendeeInfo { Id = l.id, OwnerId = m.id, OwnerType = "Meetings", ParentId = p.id, ParentType = "Users", Subject = ((p.first_name ?? "") + " " + (p.last_name ?? "")).Trim(), UserName = p.user_name, StartTime = m.date_start, DurationHours = m.duration_hours, DurationMinutes = m.duration_minutes };
            var meetingContacts = from l in o.meetings_contacts
                                  join m in o.meetings on l.meeting_id equals m.id
                                  join p in o.contacts on l.contact_id equals p.id
                                  where l.deleted == false && m.deleted == false
                                  select new AttendeeInfo { Id = l.id, OwnerId = m.id, OwnerType = "Meetings", ParentId = p.id, ParentType = "Contacts", Subject = ((p.first_name ?? "") + " " + (p.last_name ?? "")).Trim(), UserName = null, StartTime = m.date_start, DurationHours = m.duration_hours, DurationMinutes = m.duration_minutes };
            var meetingLeads = from l in o.meetings_leads
                               join m in o.meetings on l.meeting_id equals m.id
                               join p in o.leads on l.lead_id equals p.id
                               where l.deleted == false && m.deleted == false
                               select new AttendeeInfo { Id = l.id, OwnerId = m.id, OwnerType = "Meetings", ParentId = p.id, ParentType = "Leads", Subject = ((p.first_name ?? "") + " " + (p.last_name ?? "")).Trim(), UserName = null, StartTime = m.date_start, DurationHours = m.duration_hours, DurationMinutes = m.duration_minutes };
            // Concat keeps duplicates, so a person linked twice to the same owner yields two rows.
            return callUsers.Concat(callContacts).Concat(callLeads).Concat(meetingUsers).Concat(meetingContacts).Concat(meetingLeads);
        }

        /// <summary>
        /// The attendees of one call or meeting, one row for each time they are busy at any call
        /// or meeting. Every row carries the attendee's own link to this owner, so the form can
        /// remove it through DeleteAttendeeInfo.
        /// </summary>
        private IQueryable<AttendeeInfo> OwnerAttendees(string ownerType, string ownerId)
        {
            // Used on both sides of the self join below. The left side selects this owner's
            // attendees; the right side supplies every attendance of the same person, matched on
            // both ParentId and ParentType.
            var all = Attendances();
            // Example: user U is linked to meeting M at 9:00 and to call C at 14:00.
            // GetMeetingAttendeeInfo(M) gives two rows for U, both carrying the Id and OwnerId of
            // the U–M link, with StartTime 9:00 and 14:00. An attendee with no other booking gives
            // one row, its own. Rows sort by name, then by busy start.
            return from a in all
                   where a.OwnerType == ownerType && a.OwnerId == ownerId
                   join b in all on new { a.ParentId, a.ParentType } equals new { b.ParentId, b.ParentType }
                   orderby a.Subject, b.StartTime
                   select new AttendeeInfo { Id = a.Id, OwnerId = a.OwnerId, OwnerType = a.OwnerType, ParentId = a.ParentId, ParentType = a.ParentType, Subject = a.Subject, UserName = a.UserName, StartTime = b.StartTime, DurationHours = b.DurationHours, DurationMinutes = b.DurationMinutes };
        }

        /// <summary>
        /// The times one person (parentType "Users", "Contacts" or "Leads") is busy at calls and
        /// meetings.
        /// </summary>
        private IQueryable<AttendeeInfo> PersonAttendances(string parentId, string parentType)
        {
            // Compares both id and type, so a contact and a lead that share an id are not mixed
            // up.
            return Attendances().Where(a => a.ParentId == parentId && a.ParentType == parentType);
        }

        /// <summary>
        /// Calls and meetings share OwnerAttendees; only the owner type string differs.
        /// </summary>
        public IQueryable<AttendeeInfo> GetCallAttendeeInfo(string callId)
        {
            return OwnerAttendees("Calls", callId);
        }

        public IQueryable<AttendeeInfo> GetMeetingAttendeeInfo(string meetingId)
        {
            return OwnerAttendees("Meetings", meetingId);
        }

        /// <summary>
        /// The same query as GetMeetingAttendeeInfoByType. Both return the person's busy times at
        /// calls and meetings alike, not only at calls.
        /// </summary>
        public IQueryable<AttendeeInfo> GetCallAttendeeInfoByType(string parentId, string parentType)
        {
            return PersonAttendances(parentId, parentType);
        }

        public IQueryable<AttendeeInfo> GetMeetingAttendeeInfoByType(string parentId, string parentType)
        {
            return PersonAttendances(parentId, parentType);
        }

        /// <summary>
        /// Counterpart of InsertAttendeeInfo: marks the person's live link to the call or meeting
        /// deleted. Saved with SubmitChanges.
        /// </summary>
        public void DeleteAttendeeInfo(AttendeeInfo item)
        {
            // A single timestamp is used for every link changed in this call.
            DateTime? date_modified = DateTime.UtcNow;
            var o = ObjectContext;
            // Matches on OwnerId and ParentId, not on item.Id, so every live link between this
            // person and this owner is marked, duplicates included. An OwnerType other than
            // "Calls" or "Meetings", or a ParentType other than the three handled, changes
            // nothing.
            if (item.OwnerType == "Calls")
            {
                switch (item.ParentType)
                {
                    case "Users":
                        // ToList loads the matching rows first, so the query has finished before
                        // each row is changed and handed to UpdateCalls_users.
                        foreach (var record in o.calls_users.Where(c => c.deleted == false && c.call_id == item.OwnerId && c.user_id == item.ParentId).ToList())
                        {
                            // The row is only flagged, so it stays in the table but drops out of
                            // every deleted == false query in this file, Attendances included.
                            record.deleted = true;
                            record.date_modified = date_modified;
                            UpdateCalls_users(record);
                        }
                        break;
                    case "Contacts":
                        foreach (var record in o.calls_contacts.Where(c => c.deleted == false && c.call_id == item.OwnerId && c.contact_id == item.ParentId).ToList())
                        {
                            record.deleted = true;
                            record.date_modified = date_modified;
                            UpdateCalls_contacts(record);
                        }
                        break;
                    case "Leads":
                        foreach (var record in o.calls_leads.Where(c => c.deleted == false && c.call_id == item.OwnerId && c.lead_id == item.ParentId).ToList())
                        {
                            record.deleted = true;
                            record.date_modified = date_modified;
                            UpdateCalls_leads(record);
                        }
                        break;
                }
            }
            else if (item.OwnerType == "Meetings")
            {
                // The same three cases, against meetings_users, meetings_contacts and
                // meetings_leads.
                switch (item.ParentType)
                {
                    case "Users":
                        foreach (var record in o.meetings_users.Where(c => c.deleted == false && c.meeting_id == item.OwnerId && c.user_id == item.ParentId).ToList())
                        {
                            record.deleted = true;
                            record.date_modified = date_modified;
                            UpdateMeetings_users(record);
                        }
                        break;
                    case "Contacts":
                        foreach (var record in o.meetings_contacts.Where(c => c.deleted == false && c.meeting_id == item.OwnerId && c.contact_id == item.ParentId).ToList())
                        {
                            record.deleted = true;
                            record.date_modified = date_modified;
                            UpdateMeetings_contacts(record);
                        }
                        break;
                    case "Leads":
                        foreach (var record in o.meetings_leads.Where(c => c.deleted == false && c.meeting_id == item.OwnerId && c.lead_id == item.ParentId).ToList())
                        {
                            record.deleted = true;
                            record.date_modified = date_modified;
                            UpdateMeetings_leads(record);
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Users, contacts and leads to invite, found by the start of their first name, last name
        /// and e-mail address (criteria FirstName, LastName, Email).
        /// </summary>
        public IQueryable<InviteeInfo> GetInviteeInfo(string searchCriteria)
        {
            var o = ObjectContext;
            var criteria = ReadCriteria(searchCriteria);
            string firstName = CriteriaValue(criteria, "FirstName");
            string lastName = CriteriaValue(criteria, "LastName");
            string email = CriteriaValue(criteria, "Email");

            // Only live users, contacts and leads are considered. When all three criteria are
            // empty, every one of them is returned.
            var users = o.users.Where(x => x.deleted == false);
            var contacts = o.contacts.Where(x => x.deleted == false);
            var leads = o.leads.Where(x => x.deleted == false);
            // The name filters apply to all three kinds alike and combine with AND when both are
            // given.
            if (firstName.Length > 0)
            {
                users = users.Where(x => x.first_name.StartsWith(firstName));
                contacts = contacts.Where(x => x.first_name.StartsWith(firstName));
                leads = leads.Where(x => x.first_name.StartsWith(firstName));
            }
            if (lastName.Length > 0)
            {
                users = users.Where(x => x.last_name.StartsWith(lastName));
                contacts = contacts.Where(x => x.last_name.StartsWith(lastName));
                leads = leads.Where(x => x.last_name.StartsWith(lastName));
            }

            // Live links from any record to live e-mail addresses, with the module name and
            // primary flag. The three projections pick from this query by bean_id and bean_module.
            var emails = from r in o.email_addr_bean_rel
                         join e in o.email_addresses on r.email_address_id equals e.id
                         where r.deleted == false && e.deleted == false
                         select new { r.bean_id, r.bean_module, r.primary_address, e.email_address };

            // Each invitee gets one address: its links ordered by primary_address descending, with
            // the first one taken, or null when it has none. Users also get UserName; contacts and
            // leads get null, so the three projections set the same members for Concat. Every row
            // starts with IsAdded = false.
            var invitees =
                users.Select(x => new InviteeInfo { Id = x.id, ParentType = "Users", Subject = ((x.first_name ?? "") + " " + (x.last_name ?? "")).Trim(), UserName = x.user_name, EmailAddress = emails.Where(e => e.bean_id == x.id && e.bean_module == "Users").OrderByDescending(e => e.primary_address).Select(e => e.email_address).FirstOrDefault(), PhoneWork = x.phone_work, IsAdded = false })
                .Concat(contacts.Select(x => new InviteeInfo { Id = x.id, ParentType = "Contacts", Subject = ((x.first_name ?? "") + " " + (x.last_name ?? "")).Trim(), UserName = null, EmailAddress = emails.Where(e => e.bean_id == x.id && e.bean_module == "Contacts").OrderByDescending(e => e.primary_address).Select(e => e.email_address).FirstOrDefault(), PhoneWork = x.phone_work, IsAdded = false }))
                .Concat(leads.Select(x => new InviteeInfo { Id = x.id, ParentType = "Leads", Subject = ((x.first_name ?? "") + " " + (x.last_name ?? "")).Trim(), UserName = null, EmailAddress = emails.Where(e => e.bean_id == x.id && e.bean_module == "Leads").OrderByDescending(e => e.primary_address).Select(e => e.email_address).FirstOrDefault(), PhoneWork = x.phone_work, IsAdded = false }));
            // Runs after the union and tests only the chosen address. A person whose other
            // addresses match but whose chosen one does not is left out.
            if (email.Length > 0)
                invitees = invitees.Where(x => x.EmailAddress.StartsWith(email));
            // Sorted by name; Id keeps people with the same name in a fixed order.
            return invitees.OrderBy(x => x.Subject).ThenBy(x => x.Id);
        }

        #endregion

        #region Tasks

        /// <summary>
        /// Same criteria as calls. Contact, however, is matched against the task's own contact_id
        /// instead of a link table, so only that one contact counts.
        /// </summary>
        private IQueryable<task> FilterTasks(string searchCriteria)
        {
            var criteria = ReadCriteria(searchCriteria);
            string subject = CriteriaValue(criteria, "Subject");
            string contact = CriteriaValue(criteria, "Contact");
            string userId = CriteriaValue(criteria, "UserID");
            string assignedTo = CriteriaValue(criteria, "AssignedTo");
            string status = CriteriaValue(criteria, "Status");

            // Soft-deleted tasks are removed first. Every non-empty value below adds an AND
            // filter.
            var tasks = ObjectContext.tasks.Where(t => t.deleted == false);
            if (subject.Length > 0)
                tasks = tasks.Where(t => t.name.StartsWith(subject));
            if (contact.Length > 0)
            {
                var contactIds = ContactIdsByName(contact);
                tasks = tasks.Where(t => contactIds.Contains(t.contact_id));
            }
            // UserID and AssignedTo both compare with assigned_user_id, as for calls and meetings.
            if (userId.Length > 0)
                tasks = tasks.Where(t => t.assigned_user_id == userId);
            if (assignedTo.Length > 0)
                tasks = tasks.Where(t => t.assigned_user_id == assignedTo);
            if (status.Length > 0)
                tasks = tasks.Where(t => t.status == status);
            return tasks;
        }

        /// <summary>
        /// Latest due date first, with id as the tie-breaker.
        /// </summary>
        public IQueryable<TaskInfo> GetTaskInfo(string searchCriteria)
        {
            var o = ObjectContext;
            var parents = ActivityParents();
            return from t in FilterTasks(searchCriteria)
                   orderby t.date_due descending, t.id
                   select new TaskInfo
                   {
                       // Contact is the name of the contact in contact_id, and null when that id
                       // is unset or has no contact. RelatedTo and User are resolved as for calls.
                       Id = t.id,
                       Status = t.status,
                       Subject = t.name,
                       Contact = o.contacts.Where(ct => ct.id == t.contact_id).Select(ct => ((ct.first_name ?? "") + " " + (ct.last_name ?? "")).Trim()).FirstOrDefault(),
                       RelatedTo = parents.Where(p => p.Type == t.parent_type && p.Id == t.parent_id).Select(p => p.Name).FirstOrDefault(),
                       DueDate = t.date_due,
                       User = o.users.Where(u => u.id == t.assigned_user_id).Select(u => u.user_name).FirstOrDefault()
                   };
        }

        /// <summary>
        /// Copies every list column, so the picker keeps FilterTasks and the due-date order.
        /// </summary>
        public IQueryable<SelectTaskInfo> GetSelectTaskInfo(string searchCriteria)
        {
            return GetTaskInfo(searchCriteria)
                .Select(x => new SelectTaskInfo { Id = x.Id, Status = x.Status, Subject = x.Subject, Contact = x.Contact, RelatedTo = x.RelatedTo, DueDate = x.DueDate, User = x.User });
        }

        /// <summary>
        /// Besides the fields calls carry, it holds the due and start dates with their flags,
        /// Priority, and ContactName resolved from contact_id. Empty when the id is unknown or the
        /// task is deleted.
        /// </summary>
        public IQueryable<TaskItem> GetTaskItem(string id)
        {
            var o = ObjectContext;
            var parents = ActivityParents();
            return from t in o.tasks
                   where t.id == id && t.deleted == false
                   select new TaskItem
                   {
                       // The user-name lookups and the parent lookup work as in GetCallItem.
                       Id = t.id,
                       CreatedBy = t.created_by,
                       CreatedByUser = o.users.Where(u => u.id == t.created_by).Select(u => u.user_name).FirstOrDefault(),
                       DateEntered = t.date_entered,
                       ModifiedUserId = t.modified_user_id,
                       ModifiedByUser = o.users.Where(u => u.id == t.modified_user_id).Select(u => u.user_name).FirstOrDefault(),
                       DateModified = t.date_modified,
                       Subject = t.name,
                       DueDateTime = t.date_due,
                       DueDateFlag = t.date_due_flag,
                       StartDateTime = t.date_start,
                       StartDateFlag = t.date_start_flag,
                       Priority = t.priority,
                       AssignedTo = o.users.Where(u => u.id == t.assigned_user_id).Select(u => u.user_name).FirstOrDefault(),
                       Status = t.status,
                       ParentType = t.parent_type,
                       ParentId = t.parent_id,
                       ParentName = parents.Where(p => p.Type == t.parent_type && p.Id == t.parent_id).Select(p => p.Name).FirstOrDefault(),
                       ContactName = o.contacts.Where(ct => ct.id == t.contact_id).Select(ct => ((ct.first_name ?? "") + " " + (ct.last_name ?? "")).Trim()).FirstOrDefault(),
                       Description = t.description
                   };
        }

        #endregion

        #region Notes

        /// <summary>
        /// Subject, Contact and Attachment (the file name) match from the start.
        /// </summary>
        public IQueryable<NoteInfo> GetNoteInfo(string searchCriteria)
        {
            var o = ObjectContext;
            var criteria = ReadCriteria(searchCriteria);
            string subject = CriteriaValue(criteria, "Subject");
            string contact = CriteriaValue(criteria, "Contact");
            string attachment = CriteriaValue(criteria, "Attachment");

            // Notes have no status or assignee criteria. The three filters below combine with AND,
            // and an empty value adds none.
            var notes = o.notes.Where(n => n.deleted == false);
            if (subject.Length > 0)
                notes = notes.Where(n => n.name.StartsWith(subject));
            if (contact.Length > 0)
            {
                // Matched against the note's own contact_id, as for tasks.
                var contactIds = ContactIdsByName(contact);
                notes = notes.Where(n => contactIds.Contains(n.contact_id));
            }
            if (attachment.Length > 0)
                notes = notes.Where(n => n.filename.StartsWith(attachment));

            var parents = ActivityParents();
            // Most recently modified first, with id as the tie-breaker. LastModified shows the
            // same date_modified that orders the rows.
            return from n in notes
                   orderby n.date_modified descending, n.id
                   select new NoteInfo
                   {
                       // Contact and RelatedTo are null when their lookups find no row.
                       Id = n.id,
                       Subject = n.name,
                       Contact = o.contacts.Where(ct => ct.id == n.contact_id).Select(ct => ((ct.first_name ?? "") + " " + (ct.last_name ?? "")).Trim()).FirstOrDefault(),
                       RelatedTo = parents.Where(p => p.Type == n.parent_type && p.Id == n.parent_id).Select(p => p.Name).FirstOrDefault(),
                       Attachment = n.filename,
                       LastModified = n.date_modified
                   };
        }

        /// <summary>
        /// Attachment is the stored file name; the file itself lies in the upload folder under
        /// the note's id.
        /// </summary>
        public IQueryable<NoteItem> GetNoteItem(string id)
        {
            var o = ObjectContext;
            var parents = ActivityParents();
            // Empty when the id is unknown or the note is deleted. Note is filled from
            // description, and Contact carries only the contact's name.
            return from n in o.notes
                   where n.id == id && n.deleted == false
                   select new NoteItem
                   {
                       Id = n.id,
                       CreatedBy = n.created_by,
                       CreatedByUser = o.users.Where(u => u.id == n.created_by).Select(u => u.user_name).FirstOrDefault(),
                       DateEntered = n.date_entered,
                       ModifiedUserId = n.modified_user_id,
                       ModifiedByUser = o.users.Where(u => u.id == n.modified_user_id).Select(u => u.user_name).FirstOrDefault(),
                       DateModified = n.date_modified,
                       Subject = n.name,
                       Contact = o.contacts.Where(ct => ct.id == n.contact_id).Select(ct => ((ct.first_name ?? "") + " " + (ct.last_name ?? "")).Trim()).FirstOrDefault(),
                       ParentType = n.parent_type,
                       ParentId = n.parent_id,
                       ParentName = parents.Where(p => p.Type == n.parent_type && p.Id == n.parent_id).Select(p => p.Name).FirstOrDefault(),
                       Attachment = n.filename,
                       Note = n.description
                   };
        }

        #endregion
    }
}
