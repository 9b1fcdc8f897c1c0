/*
 * Maps the main sales tables and two link tables to classes whose properties carry the column
 * names as they stand, keyed on string ids. Records point at each other only through plain string
 * id columns such as assigned_user_id, campaign_id and reports_to_id, with no navigation
 * properties, so any join is written out in queries. accounts_contact and accounts_opportunity tie
 * an account to a contact or opportunity with one row per link, and like the main rows carry a
 * nullable deleted flag.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace FenleRex.Web.Models
{
    // Entity classes of Fenlerex_dbEntities: Account, contact, lead, opportunity and campaign rows and their link rows.
    [Table("accounts")]
    public class account
    {
        /// <summary>
        /// As in every class here, id is a string with no generation attribute, so callers must
        /// assign it before inserting.
        /// </summary>
        [Key()]
        public string id { get; set; }
        /// <summary>
        /// deleted has three states: in C# a null value fails both deleted == true and deleted ==
        /// false. A live-row filter written as deleted == false therefore skips rows where it is
        /// NULL, while deleted != true keeps them.
        /// </summary>
        public Nullable<bool> deleted { get; set; }
        public string created_by { get; set; }
        public Nullable<DateTime> date_entered { get; set; }
        public string modified_user_id { get; set; }
        public Nullable<DateTime> date_modified { get; set; }
        public string name { get; set; }
        public string assigned_user_id { get; set; }
        public string account_type { get; set; }
        public string industry { get; set; }
        /// <summary>
        /// annual_revenue and employees are text, not numbers, so sorting on them orders by
        /// characters: "900" sorts after "1000".
        /// </summary>
        public string annual_revenue { get; set; }
        public string phone_fax { get; set; }
        public string billing_address_street { get; set; }
        public string billing_address_city { get; set; }
        public string billing_address_state { get; set; }
        public string billing_address_postalcode { get; set; }
        public string billing_address_country { get; set; }
        public string description { get; set; }
        public string rating { get; set; }
        public string phone_office { get; set; }
        public string phone_alternate { get; set; }
        public string website { get; set; }
        public string ownership { get; set; }
        public string employees { get; set; }
        public string ticker_symbol { get; set; }
        public string shipping_address_street { get; set; }
        public string shipping_address_city { get; set; }
        public string shipping_address_state { get; set; }
        public string shipping_address_postalcode { get; set; }
        public string shipping_address_country { get; set; }
        /// <summary>
        /// parent_id is a plain string column on the account row; nothing in this class declares
        /// what it refers to or checks it.
        /// </summary>
        public string parent_id { get; set; }
        public string sic_code { get; set; }
    }

    [Table("accounts_contacts")]
    public class accounts_contact
    {
        [Key()]
        public string id { get; set; }
        /// <summary>
        /// Meant as one row per account-contact pair, but the key is the row id, so the model does
        /// not stop two rows from joining the same pair.
        /// </summary>
        public string contact_id { get; set; }
        public string account_id { get; set; }
        public Nullable<DateTime> date_modified { get; set; }
        /// <summary>
        /// The link's own deleted flag is separate from the flags on the account and contact rows;
        /// a link not marked deleted can still join a deleted account unless both flags are
        /// checked.
        /// </summary>
        public Nullable<bool> deleted { get; set; }
    }

    [Table("accounts_opportunities")]
    public class accounts_opportunity
    {
        [Key()]
        public string id { get; set; }
        /// <summary>
        /// Same shape as accounts_contact, with opportunity_id in place of contact_id.
        /// </summary>
        public string opportunity_id { get; set; }
        public string account_id { get; set; }
        public Nullable<DateTime> date_modified { get; set; }
        public Nullable<bool> deleted { get; set; }
    }

    [Table("contacts")]
    public class contact
    {
        [Key()]
        public string id { get; set; }
        public Nullable<bool> deleted { get; set; }
        public string created_by { get; set; }
        public Nullable<DateTime> date_entered { get; set; }
        public string modified_user_id { get; set; }
        public Nullable<DateTime> date_modified { get; set; }
        public string assigned_user_id { get; set; }
        public string salutation { get; set; }
        public string first_name { get; set; }
        public string last_name { get; set; }
        public string title { get; set; }
        public string department { get; set; }
        /// <summary>
        /// do_not_call is nullable, so null is a third state apart from true and false; a test for
        /// == true treats null the same as false.
        /// </summary>
        public Nullable<bool> do_not_call { get; set; }
        public string phone_home { get; set; }
        public string phone_mobile { get; set; }
        public string phone_work { get; set; }
        public string phone_other { get; set; }
        public string phone_fax { get; set; }
        public string primary_address_street { get; set; }
        public string primary_address_city { get; set; }
        public string primary_address_state { get; set; }
        public string primary_address_postalcode { get; set; }
        public string primary_address_country { get; set; }
        public string alt_address_street { get; set; }
        public string alt_address_city { get; set; }
        public string alt_address_state { get; set; }
        public string alt_address_postalcode { get; set; }
        public string alt_address_country { get; set; }
        public string assistant { get; set; }
        public string assistant_phone { get; set; }
        public string lead_source { get; set; }
        /// <summary>
        /// reports_to_id holds another record's id as a string; no navigation property follows it.
        /// </summary>
        public string reports_to_id { get; set; }
        public Nullable<DateTime> birthdate { get; set; }
        public string campaign_id { get; set; }
        public string description { get; set; }
    }

    [Table("leads")]
    public class lead
    {
        [Key()]
        public string id { get; set; }
        public Nullable<bool> deleted { get; set; }
        public string created_by { get; set; }
        public Nullable<DateTime> date_entered { get; set; }
        public string modified_user_id { get; set; }
        public Nullable<DateTime> date_modified { get; set; }
        public string assigned_user_id { get; set; }
        public string salutation { get; set; }
        public string first_name { get; set; }
        public string last_name { get; set; }
        public string title { get; set; }
        public string department { get; set; }
        public Nullable<bool> do_not_call { get; set; }
        public string phone_home { get; set; }
        public string phone_mobile { get; set; }
        public string phone_work { get; set; }
        public string phone_other { get; set; }
        public string phone_fax { get; set; }
        public string primary_address_street { get; set; }
        public string primary_address_city { get; set; }
        public string primary_address_state { get; set; }
        public string primary_address_postalcode { get; set; }
        public string primary_address_country { get; set; }
        public string alt_address_street { get; set; }
        public string alt_address_city { get; set; }
        public string alt_address_state { get; set; }
        public string alt_address_postalcode { get; set; }
        public string alt_address_country { get; set; }
        public string lead_source { get; set; }
        public string lead_source_description { get; set; }
        public string status { get; set; }
        public string status_description { get; set; }
        public string refered_by { get; set; }
        /// <summary>
        /// account_name is a plain string kept on the lead, apart from any account row's id.
        /// </summary>
        public string account_name { get; set; }
        public string campaign_id { get; set; }
        public string description { get; set; }
    }

    [Table("opportunities")]
    public class opportunity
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
        public string opportunity_type { get; set; }
        public string campaign_id { get; set; }
        public string lead_source { get; set; }
        /// <summary>
        /// amount and amount_usdollar are separate nullable doubles; the class does not derive one
        /// from the other, so any conversion happens wherever they are set.
        /// </summary>
        public Nullable<double> amount { get; set; }
        public Nullable<double> amount_usdollar { get; set; }
        public string currency_id { get; set; }
        public Nullable<DateTime> date_closed { get; set; }
        public string next_step { get; set; }
        public string sales_stage { get; set; }
        /// <summary>
        /// No range is checked here.
        /// </summary>
        public Nullable<double> probability { get; set; }
        public string description { get; set; }
    }

    [Table("campaigns")]
    public class campaign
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
        /// <summary>
        /// Both dates are nullable, and nothing here requires end_date to fall after start_date.
        /// </summary>
        public Nullable<DateTime> start_date { get; set; }
        public Nullable<DateTime> end_date { get; set; }
        public string status { get; set; }
        /// <summary>
        /// impressions holds whole counts as a nullable int, so a missing count reads as null
        /// rather than 0.
        /// </summary>
        public Nullable<int> impressions { get; set; }
        public string currency_id { get; set; }
        /// <summary>
        /// The four money fields are nullable doubles, so a sum built with + in C# is null if any
        /// operand is null: 100 + null gives null, not 100.
        /// </summary>
        public Nullable<double> budget { get; set; }
        public Nullable<double> expected_cost { get; set; }
        public Nullable<double> actual_cost { get; set; }
        public Nullable<double> expected_revenue { get; set; }
        public string campaign_type { get; set; }
        public string objective { get; set; }
        public string content { get; set; }
        /// <summary>
        /// refer_url is a plain string; no format check applies to it.
        /// </summary>
        public string refer_url { get; set; }
    }
}
