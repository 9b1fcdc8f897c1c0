/*
 * Maps user and setting tables the same way as the activity classes: Table names the table, Key
 * marks the id and properties bind to columns by name. Only tracker has a key the database
 * generates, an int identity. Every other class keys on a string that must be set before a new row
 * is saved.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace FenleRex.Web.Models
{
    // Entity classes of Fenlerex_dbEntities: User, preference, tracker, currency and e-mail address rows.
    [Table("users")]
    public class user
    {
        [Key()]
        public string id { get; set; }
        public Nullable<bool> deleted { get; set; }
        public string created_by { get; set; }
        public Nullable<DateTime> date_entered { get; set; }
        public string modified_user_id { get; set; }
        public Nullable<DateTime> date_modified { get; set; }
        public string user_name { get; set; }
        public string user_hash { get; set; }
        public string first_name { get; set; }
        public string last_name { get; set; }
        public string status { get; set; }
        public string employee_status { get; set; }
        public string title { get; set; }
        public string department { get; set; }
        public string reports_to_id { get; set; }
        /// <summary>
        /// These flags are nullable, so each has three states: true, false and NULL. Code that
        /// treats NULL as false must do so itself.
        /// </summary>
        public Nullable<bool> is_admin { get; set; }
        public Nullable<bool> is_group { get; set; }
        public Nullable<bool> portal_only { get; set; }
        public Nullable<bool> sugar_login { get; set; }
        public Nullable<bool> receive_notifications { get; set; }
        public string phone_home { get; set; }
        public string phone_mobile { get; set; }
        public string phone_work { get; set; }
        public string phone_other { get; set; }
        public string phone_fax { get; set; }
        public string messenger_type { get; set; }
        public string messenger_id { get; set; }
        public string address_street { get; set; }
        public string address_city { get; set; }
        public string address_state { get; set; }
        public string address_postalcode { get; set; }
        public string address_country { get; set; }
        public string description { get; set; }
    }

    [Table("user_preferences")]
    public class user_preference
    {
        [Key()]
        public string id { get; set; }
        public Nullable<bool> deleted { get; set; }
        public Nullable<DateTime> date_entered { get; set; }
        public Nullable<DateTime> date_modified { get; set; }
        public string assigned_user_id { get; set; }
        public string category { get; set; }
        /// <summary>
        /// category and contents are free strings; the class defines no format for contents and no
        /// uniqueness per user and category.
        /// </summary>
        public string contents { get; set; }
    }

    [Table("tracker")]
    public class tracker
    {
        /// <summary>
        /// With DatabaseGeneratedOption.Identity the database assigns id on insert. A value set
        /// before saving is not written, and the generated one is read back into the object.
        /// </summary>
        [Key(), DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int id { get; set; }
        public string monitor_id { get; set; }
        public string user_id { get; set; }
        public string module_name { get; set; }
        public string item_id { get; set; }
        public string item_summary { get; set; }
        public Nullable<DateTime> date_modified { get; set; }
        public string action { get; set; }
        public string session_id { get; set; }
        public Nullable<bool> visible { get; set; }
    }

    [Table("currencies")]
    public class currency
    {
        [Key()]
        public string id { get; set; }
        public Nullable<bool> deleted { get; set; }
        public string created_by { get; set; }
        /// <summary>
        /// Unlike most tables here, the dates and conversion_rate are non-nullable. A NULL in those
        /// columns cannot load, and a new row saves DateTime.MinValue and 0 unless they are set.
        /// </summary>
        public DateTime date_entered { get; set; }
        public DateTime date_modified { get; set; }
        public string name { get; set; }
        public string symbol { get; set; }
        /// <summary>
        /// There is no length or format attribute, so this class does not check the form of the
        /// code.
        /// </summary>
        public string iso4217 { get; set; }
        public double conversion_rate { get; set; }
        public string status { get; set; }
    }

    [Table("email_addresses")]
    public class email_addresses
    {
        [Key()]
        public string id { get; set; }
        public string email_address { get; set; }
        /// <summary>
        /// Kept in its own column; nothing in this class derives it from email_address, so a writer
        /// changing one sets both.
        /// </summary>
        public string email_address_caps { get; set; }
        public Nullable<bool> invalid_email { get; set; }
        public Nullable<bool> opt_out { get; set; }
        public Nullable<DateTime> date_created { get; set; }
        public Nullable<DateTime> date_modified { get; set; }
        public Nullable<bool> deleted { get; set; }
    }

    /// <summary>
    /// Link row tying one email_address_id to the row named by bean_id and bean_module, with
    /// nullable primary and reply-to flags. Nothing here stops several primary addresses for one
    /// bean_id.
    /// </summary>
    [Table("email_addr_bean_rel")]
    public class email_addr_bean_rel
    {
        [Key()]
        public string id { get; set; }
        public string email_address_id { get; set; }
        public string bean_id { get; set; }
        public string bean_module { get; set; }
        public Nullable<bool> primary_address { get; set; }
        public Nullable<bool> reply_to_address { get; set; }
        public Nullable<DateTime> date_created { get; set; }
        public Nullable<DateTime> date_modified { get; set; }
        public Nullable<bool> deleted { get; set; }
    }
}
