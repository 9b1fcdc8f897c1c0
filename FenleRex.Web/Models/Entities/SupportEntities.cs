/*
 * Maps the case, bug and release tables, keyed on string ids like the other entities. Their number
 * columns carry DatabaseGenerated(Identity), so Entity Framework leaves them out of inserts and
 * reads the value back after saving. A new Case or bug therefore shows case_number or bug_number
 * as 0 until SaveChanges returns.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace FenleRex.Web.Models
{
    // Entity classes of Fenlerex_dbEntities: Case, bug and release rows; case_number and bug_number are numbered by the database.
    [Table("cases")]
    public class Case
    {
        [Key()]
        public string id { get; set; }
        public Nullable<bool> deleted { get; set; }
        public string created_by { get; set; }
        public Nullable<DateTime> date_entered { get; set; }
        public string modified_user_id { get; set; }
        public Nullable<DateTime> date_modified { get; set; }
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int case_number { get; set; }
        public string name { get; set; }
        public string assigned_user_id { get; set; }
        /// <summary>
        /// account_id links a case to an account by string id; the bug class has no such column.
        /// </summary>
        public string account_id { get; set; }
        public string type { get; set; }
        public string status { get; set; }
        public string priority { get; set; }
        public string resolution { get; set; }
        public string description { get; set; }
    }

    [Table("bugs")]
    public class bug
    {
        [Key()]
        public string id { get; set; }
        public Nullable<bool> deleted { get; set; }
        public string created_by { get; set; }
        public Nullable<DateTime> date_entered { get; set; }
        public string modified_user_id { get; set; }
        public Nullable<DateTime> date_modified { get; set; }
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int bug_number { get; set; }
        public string name { get; set; }
        public string assigned_user_id { get; set; }
        public string type { get; set; }
        public string status { get; set; }
        public string priority { get; set; }
        public string resolution { get; set; }
        /// <summary>
        /// found_in_release and fixed_in_release are plain strings with no navigation property, so
        /// nothing here matches them against release rows.
        /// </summary>
        public string found_in_release { get; set; }
        public string fixed_in_release { get; set; }
        public string source { get; set; }
        public string product_category { get; set; }
        public string description { get; set; }
        public string work_log { get; set; }
    }

    [Table("releases")]
    public class release
    {
        [Key()]
        public string id { get; set; }
        public Nullable<bool> deleted { get; set; }
        public string created_by { get; set; }
        public Nullable<DateTime> date_entered { get; set; }
        public string modified_user_id { get; set; }
        public Nullable<DateTime> date_modified { get; set; }
        public string name { get; set; }
        /// <summary>
        /// list_order is nullable, so a sort on it puts releases without an order value together at
        /// one end.
        /// </summary>
        public Nullable<int> list_order { get; set; }
        public string status { get; set; }
    }
}
