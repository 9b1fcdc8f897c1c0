/*
 * Declares eight change-log classes with the same eight columns, each tied by [Table] to its own
 * audit table and keyed on a string id. A row records one field change of the record named by
 * parent_id. It holds who made the change (created_by), when (date_created), the field name, a
 * data_type string, and the before and after values as text. The classes share no base type, so a
 * column added to one audit table has to be added by hand to each class that maps it.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace FenleRex.Web.Models
{
    // Entity classes of Fenlerex_dbEntities: Change-log rows: one row per audited field change of a record (parent_id).
    [Table("accounts_audit")]
    public class accounts_audit
    {
        /// <summary>
        /// No attribute asks the database to generate id, so each new audit row needs its id set
        /// before saving; two rows given the same id clash on the key.
        /// </summary>
        [Key()]
        public string id { get; set; }
        /// <summary>
        /// parent_id holds the audited record's id as a plain string; no foreign key or navigation
        /// property ties it to that record, so nothing here checks that the record exists.
        /// </summary>
        public string parent_id { get; set; }
        /// <summary>
        /// Nullable, so a row may carry no timestamp; ordering a change log by date_created puts
        /// all such rows together at one end.
        /// </summary>
        public Nullable<DateTime> date_created { get; set; }
        public string created_by { get; set; }
        public string field_name { get; set; }
        public string data_type { get; set; }
        /// <summary>
        /// Values are held as strings whatever the field's own type, so a number or date comes back
        /// as text and has to be parsed; either side may be null.
        /// </summary>
        public string before_value_string { get; set; }
        public string after_value_string { get; set; }
    }

    [Table("contacts_audit")]
    public class contacts_audit
    {
        [Key()]
        public string id { get; set; }
        public string parent_id { get; set; }
        public Nullable<DateTime> date_created { get; set; }
        public string created_by { get; set; }
        public string field_name { get; set; }
        public string data_type { get; set; }
        public string before_value_string { get; set; }
        public string after_value_string { get; set; }
    }

    [Table("leads_audit")]
    public class leads_audit
    {
        [Key()]
        public string id { get; set; }
        public string parent_id { get; set; }
        public Nullable<DateTime> date_created { get; set; }
        public string created_by { get; set; }
        public string field_name { get; set; }
        public string data_type { get; set; }
        public string before_value_string { get; set; }
        public string after_value_string { get; set; }
    }

    [Table("opportunities_audit")]
    public class opportunities_audit
    {
        [Key()]
        public string id { get; set; }
        public string parent_id { get; set; }
        public Nullable<DateTime> date_created { get; set; }
        public string created_by { get; set; }
        public string field_name { get; set; }
        public string data_type { get; set; }
        public string before_value_string { get; set; }
        public string after_value_string { get; set; }
    }

    [Table("campaigns_audit")]
    public class campaigns_audit
    {
        [Key()]
        public string id { get; set; }
        public string parent_id { get; set; }
        public Nullable<DateTime> date_created { get; set; }
        public string created_by { get; set; }
        public string field_name { get; set; }
        public string data_type { get; set; }
        public string before_value_string { get; set; }
        public string after_value_string { get; set; }
    }

    [Table("cases_audit")]
    public class cases_audit
    {
        [Key()]
        public string id { get; set; }
        public string parent_id { get; set; }
        public Nullable<DateTime> date_created { get; set; }
        public string created_by { get; set; }
        public string field_name { get; set; }
        public string data_type { get; set; }
        public string before_value_string { get; set; }
        public string after_value_string { get; set; }
    }

    [Table("bugs_audit")]
    public class bugs_audit
    {
        [Key()]
        public string id { get; set; }
        public string parent_id { get; set; }
        public Nullable<DateTime> date_created { get; set; }
        public string created_by { get; set; }
        public string field_name { get; set; }
        public string data_type { get; set; }
        public string before_value_string { get; set; }
        public string after_value_string { get; set; }
    }

    /// <summary>
    /// Same shape as the seven classes above, but its table name is singular, while the other seven
    /// use plural names.
    /// </summary>
    [Table("project_task_audit")]
    public class project_task_audit
    {
        [Key()]
        public string id { get; set; }
        public string parent_id { get; set; }
        public Nullable<DateTime> date_created { get; set; }
        public string created_by { get; set; }
        public string field_name { get; set; }
        public string data_type { get; set; }
        public string before_value_string { get; set; }
        public string after_value_string { get; set; }
    }
}
