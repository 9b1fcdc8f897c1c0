/*
 * Maps activity tables to plain classes through data annotations: Table names each table, Key
 * marks the id, and every property binds by name to a column. Call and meeting rows share most of
 * one column layout. Six link classes each pair an activity id with one contact, lead or user id,
 * and carry an accept status, a required value and their own deleted flag. No class declares
 * navigation properties, so related rows are matched by their id strings.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace FenleRex.Web.Models
{
    // Entity classes of Fenlerex_dbEntities: Call, meeting, note and task rows and the call/meeting attendee link rows.
    [Table("calls")]
    public class call
    {
        /// <summary>
        /// The string key has no DatabaseGenerated attribute, so the id must be set before a new
        /// row is saved; the same holds for every class in this file.
        /// </summary>
        [Key()]
        public string id { get; set; }
        public Nullable<bool> deleted { get; set; }
        public string created_by { get; set; }
        public Nullable<DateTime> date_entered { get; set; }
        public string modified_user_id { get; set; }
        public Nullable<DateTime> date_modified { get; set; }
        public string assigned_user_id { get; set; }
        public string name { get; set; }
        /// <summary>
        /// Duration sits in two nullable columns beside date_start and date_end. Nothing in the
        /// class derives one from the other, so a writer changing one must keep the rest in step.
        /// </summary>
        public Nullable<int> duration_hours { get; set; }
        public Nullable<int> duration_minutes { get; set; }
        public Nullable<DateTime> date_start { get; set; }
        public Nullable<DateTime> date_end { get; set; }
        /// <summary>
        /// parent_type and parent_id are plain strings with no foreign-key attribute, so no
        /// constraint or navigation in these classes ties them to another row.
        /// </summary>
        public string parent_type { get; set; }
        public string parent_id { get; set; }
        public string status { get; set; }
        public string direction { get; set; }
        public Nullable<int> reminder_time { get; set; }
        public string description { get; set; }
    }

    /// <summary>
    /// No unique index is declared on call_id and contact_id, so nothing here stops two link rows
    /// for the same pair.
    /// </summary>
    [Table("calls_contacts")]
    public class calls_contact
    {
        [Key()]
        public string id { get; set; }
        public string call_id { get; set; }
        public string contact_id { get; set; }
        public string accept_status { get; set; }
        /// <summary>
        /// required is a string, not a bool, in every link class, so readers compare its text.
        /// </summary>
        public string required { get; set; }
        public Nullable<DateTime> date_modified { get; set; }
        /// <summary>
        /// Links carry their own deleted flag, so a link can be marked removed while the call and
        /// contact rows stay. The mapping filters nothing, so readers must test the flag.
        /// </summary>
        public Nullable<bool> deleted { get; set; }
    }

    /// <summary>
    /// Same shape as calls_contact, with lead_id in place of contact_id.
    /// </summary>
    [Table("calls_leads")]
    public class calls_lead
    {
        [Key()]
        public string id { get; set; }
        public string call_id { get; set; }
        public string lead_id { get; set; }
        public string accept_status { get; set; }
        public string required { get; set; }
        public Nullable<DateTime> date_modified { get; set; }
        public Nullable<bool> deleted { get; set; }
    }

    [Table("calls_users")]
    public class calls_user
    {
        [Key()]
        public string id { get; set; }
        public string call_id { get; set; }
        public string user_id { get; set; }
        public string accept_status { get; set; }
        public string required { get; set; }
        public Nullable<DateTime> date_modified { get; set; }
        public Nullable<bool> deleted { get; set; }
    }

    /// <summary>
    /// Same columns as call, except that meeting adds location and has no direction.
    /// </summary>
    [Table("meetings")]
    public class meeting
    {
        [Key()]
        public string id { get; set; }
        public Nullable<bool> deleted { get; set; }
        public string created_by { get; set; }
        public Nullable<DateTime> date_entered { get; set; }
        public string modified_user_id { get; set; }
        public Nullable<DateTime> date_modified { get; set; }
        public string assigned_user_id { get; set; }
        public string name { get; set; }
        public string location { get; set; }
        public Nullable<int> duration_hours { get; set; }
        public Nullable<int> duration_minutes { get; set; }
        public Nullable<DateTime> date_start { get; set; }
        public Nullable<DateTime> date_end { get; set; }
        public string parent_type { get; set; }
        public string parent_id { get; set; }
        public string status { get; set; }
        public Nullable<int> reminder_time { get; set; }
        public string description { get; set; }
    }

    [Table("meetings_contacts")]
    public class meetings_contact
    {
        [Key()]
        public string id { get; set; }
        public string meeting_id { get; set; }
        public string contact_id { get; set; }
        public string accept_status { get; set; }
        public string required { get; set; }
        public Nullable<DateTime> date_modified { get; set; }
        public Nullable<bool> deleted { get; set; }
    }

    [Table("meetings_leads")]
    public class meetings_lead
    {
        [Key()]
        public string id { get; set; }
        public string meeting_id { get; set; }
        public string lead_id { get; set; }
        public string accept_status { get; set; }
        public string required { get; set; }
        public Nullable<DateTime> date_modified { get; set; }
        public Nullable<bool> deleted { get; set; }
    }

    [Table("meetings_users")]
    public class meetings_user
    {
        [Key()]
        public string id { get; set; }
        public string meeting_id { get; set; }
        public string user_id { get; set; }
        public string accept_status { get; set; }
        public string required { get; set; }
        public Nullable<DateTime> date_modified { get; set; }
        /// <summary>
        /// Unlike the other link classes, deleted is a plain bool: a NULL in the column cannot be
        /// loaded into it, and a new row saves false unless set.
        /// </summary>
        public bool deleted { get; set; }
    }

    /// <summary>
    /// Notes have no assigned_user_id, duration or status, and they add contact_id, filename and
    /// file_mime_type. Their date_entered and date_modified are non-nullable, so a NULL there
    /// cannot load, and a new note saves DateTime.MinValue unless they are set.
    /// </summary>
    [Table("notes")]
    public class note
    {
        [Key()]
        public string id { get; set; }
        public Nullable<bool> deleted { get; set; }
        public string created_by { get; set; }
        public DateTime date_entered { get; set; }
        public string modified_user_id { get; set; }
        public DateTime date_modified { get; set; }
        public string name { get; set; }
        public string filename { get; set; }
        public string file_mime_type { get; set; }
        public string parent_type { get; set; }
        public string parent_id { get; set; }
        public string contact_id { get; set; }
        public string description { get; set; }
    }

    [Table("tasks")]
    public class task
    {
        [Key()]
        public string id { get; set; }
        public Nullable<bool> deleted { get; set; }
        public string created_by { get; set; }
        public Nullable<DateTime> date_entered { get; set; }
        public string modified_user_id { get; set; }
        public Nullable<DateTime> date_modified { get; set; }
        public string assigned_user_id { get; set; }
        public string name { get; set; }
        public string status { get; set; }
        /// <summary>
        /// Each of the two dates has its own nullable flag beside it; the class does not tie a flag
        /// to whether its date holds a value.
        /// </summary>
        public Nullable<bool> date_due_flag { get; set; }
        public Nullable<DateTime> date_due { get; set; }
        public Nullable<bool> date_start_flag { get; set; }
        public Nullable<DateTime> date_start { get; set; }
        public string parent_type { get; set; }
        public string parent_id { get; set; }
        public string contact_id { get; set; }
        public string priority { get; set; }
        public string description { get; set; }
    }
}
