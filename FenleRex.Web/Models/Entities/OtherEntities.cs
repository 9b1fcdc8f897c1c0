/*
 * Declares one class per table, each mapping only a string id and naming its table through
 * [Table]. Entity Framework reads and writes only declared properties, so every other column of
 * these tables stays out of reach of these classes until a property is added for it. Several class
 * names are singular while the table is plural (dashboard, document, email, feed and more), and
 * the attribute is what keeps those names matched.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace FenleRex.Web.Models
{
    // Entity classes of Fenlerex_dbEntities: Tables the context exposes as sets but reads no column of (raw SQL reaches a few of them); each class carries its key so that the model builds.
    [Table("accounts_bugs")]
    public class accounts_bugs
    {
        /// <summary>
        /// Link tables such as accounts_bugs are mapped as entities of their own, keyed by a row id
        /// rather than by the pair of ids they join, and those pair columns are not mapped at all.
        /// </summary>
        [Key()]
        public string id { get; set; }
    }

    [Table("accounts_cases")]
    public class accounts_cases
    {
        [Key()]
        public string id { get; set; }
    }

    [Table("acl_actions")]
    public class acl_actions
    {
        [Key()]
        public string id { get; set; }
    }

    [Table("acl_roles")]
    public class acl_roles
    {
        [Key()]
        public string id { get; set; }
    }

    [Table("acl_roles_actions")]
    public class acl_roles_actions
    {
        [Key()]
        public string id { get; set; }
    }

    [Table("acl_roles_users")]
    public class acl_roles_users
    {
        [Key()]
        public string id { get; set; }
    }

    [Table("address_book")]
    public class address_book
    {
        [Key()]
        public string id { get; set; }
    }

    /// <summary>
    /// With only id mapped, a query through campaign_log or campaign_trkrs can filter or sort by id
    /// alone; any other condition needs raw SQL or a new property on the class.
    /// </summary>
    [Table("campaign_log")]
    public class campaign_log
    {
        [Key()]
        public string id { get; set; }
    }

    [Table("campaign_trkrs")]
    public class campaign_trkrs
    {
        [Key()]
        public string id { get; set; }
    }

    [Table("cases_bugs")]
    public class cases_bugs
    {
        [Key()]
        public string id { get; set; }
    }

    [Table("contacts_bugs")]
    public class contacts_bugs
    {
        [Key()]
        public string id { get; set; }
    }

    [Table("contacts_cases")]
    public class contacts_cases
    {
        [Key()]
        public string id { get; set; }
    }

    [Table("contacts_users")]
    public class contacts_users
    {
        [Key()]
        public string id { get; set; }
    }

    /// <summary>
    /// Class dashboard maps table dashboards; renaming the class leaves the mapping intact, but
    /// removing [Table] would leave the table name to the framework's naming convention.
    /// </summary>
    [Table("dashboards")]
    public class dashboard
    {
        [Key()]
        public string id { get; set; }
    }

    [Table("document_revisions")]
    public class document_revisions
    {
        [Key()]
        public string id { get; set; }
    }

    [Table("documents")]
    public class document
    {
        [Key()]
        public string id { get; set; }
    }

    [Table("email_cache")]
    public class email_cache
    {
        [Key()]
        public string id { get; set; }
    }

    [Table("email_marketing")]
    public class email_marketing
    {
        [Key()]
        public string id { get; set; }
    }

    [Table("email_marketing_prospect_lists")]
    public class email_marketing_prospect_lists
    {
        /// <summary>
        /// email_marketing_prospect_lists, like every link table here, exposes only its own id and
        /// none of the ids it joins.
        /// </summary>
        [Key()]
        public string id { get; set; }
    }

    [Table("email_templates")]
    public class email_templates
    {
        [Key()]
        public string id { get; set; }
    }

    [Table("emailman")]
    public class emailman
    {
        [Key()]
        public string id { get; set; }
    }

    /// <summary>
    /// email, emails_text and emails_beans are separate sets with no relation declared between
    /// them, so any join between them has to be written out in the query.
    /// </summary>
    [Table("emails")]
    public class email
    {
        [Key()]
        public string id { get; set; }
    }

    [Table("emails_beans")]
    public class emails_beans
    {
        [Key()]
        public string id { get; set; }
    }

    [Table("emails_email_addr_rel")]
    public class emails_email_addr_rel
    {
        [Key()]
        public string id { get; set; }
    }

    [Table("emails_text")]
    public class emails_text
    {
        [Key()]
        public string id { get; set; }
    }

    /// <summary>
    /// Class feed maps feeds and users_feed maps users_feeds; each set is reached through its own
    /// class, with no link declared between them.
    /// </summary>
    [Table("feeds")]
    public class feed
    {
        [Key()]
        public string id { get; set; }
    }

    [Table("fields_meta_data")]
    public class fields_meta_data
    {
        [Key()]
        public string id { get; set; }
    }

    [Table("folders")]
    public class folder
    {
        [Key()]
        public string id { get; set; }
    }

    [Table("folders_rel")]
    public class folders_rel
    {
        [Key()]
        public string id { get; set; }
    }

    [Table("folders_subscriptions")]
    public class folders_subscriptions
    {
        [Key()]
        public string id { get; set; }
    }

    [Table("iframes")]
    public class iframe
    {
        [Key()]
        public string id { get; set; }
    }

    [Table("import_maps")]
    public class import_maps
    {
        [Key()]
        public string id { get; set; }
    }

    [Table("inbound_email")]
    public class inbound_email
    {
        [Key()]
        public string id { get; set; }
    }

    [Table("inbound_email_autoreply")]
    public class inbound_email_autoreply
    {
        [Key()]
        public string id { get; set; }
    }

    [Table("inbound_email_cache_ts")]
    public class inbound_email_cache_ts
    {
        [Key()]
        public string id { get; set; }
    }

    [Table("linked_documents")]
    public class linked_documents
    {
        [Key()]
        public string id { get; set; }
    }

    /// <summary>
    /// opportunities_contacts maps only id, unlike accounts_contact and accounts_opportunity among
    /// the sales entities, which map both joined ids and a deleted flag.
    /// </summary>
    [Table("opportunities_contacts")]
    public class opportunities_contacts
    {
        [Key()]
        public string id { get; set; }
    }

    [Table("outbound_email")]
    public class outbound_email
    {
        [Key()]
        public string id { get; set; }
    }

    /// <summary>
    /// Class project maps table projects; the projects_* link classes that follow are keyed on
    /// their own id like the other link tables.
    /// </summary>
    [Table("projects")]
    public class project
    {
        [Key()]
        public string id { get; set; }
    }

    /// <summary>
    /// Keeps the singular table name, the same form project_task_audit uses.
    /// </summary>
    [Table("project_task")]
    public class project_task
    {
        [Key()]
        public string id { get; set; }
    }

    [Table("projects_accounts")]
    public class projects_accounts
    {
        [Key()]
        public string id { get; set; }
    }

    [Table("projects_bugs")]
    public class projects_bugs
    {
        [Key()]
        public string id { get; set; }
    }

    [Table("projects_cases")]
    public class projects_cases
    {
        [Key()]
        public string id { get; set; }
    }

    [Table("projects_contacts")]
    public class projects_contacts
    {
        [Key()]
        public string id { get; set; }
    }

    [Table("projects_opportunities")]
    public class projects_opportunities
    {
        [Key()]
        public string id { get; set; }
    }

    [Table("projects_products")]
    public class projects_products
    {
        [Key()]
        public string id { get; set; }
    }

    [Table("prospect_list_campaigns")]
    public class prospect_list_campaigns
    {
        [Key()]
        public string id { get; set; }
    }

    [Table("prospect_lists")]
    public class prospect_lists
    {
        [Key()]
        public string id { get; set; }
    }

    [Table("prospect_lists_prospects")]
    public class prospect_lists_prospects
    {
        [Key()]
        public string id { get; set; }
    }

    [Table("prospects")]
    public class prospect
    {
        [Key()]
        public string id { get; set; }
    }

    [Table("relationships")]
    public class relationship
    {
        [Key()]
        public string id { get; set; }
    }

    /// <summary>
    /// roles, roles_modules and roles_users sit beside the acl_roles tables as separate sets; no
    /// relation is declared between the two groups.
    /// </summary>
    [Table("roles")]
    public class role
    {
        [Key()]
        public string id { get; set; }
    }

    [Table("roles_modules")]
    public class roles_modules
    {
        [Key()]
        public string id { get; set; }
    }

    [Table("roles_users")]
    public class roles_users
    {
        [Key()]
        public string id { get; set; }
    }

    [Table("saved_search")]
    public class saved_search
    {
        [Key()]
        public string id { get; set; }
    }

    /// <summary>
    /// Class scheduler maps schedulers and schedulers_times has its own set; with only id mapped,
    /// neither exposes any other column.
    /// </summary>
    [Table("schedulers")]
    public class scheduler
    {
        [Key()]
        public string id { get; set; }
    }

    [Table("schedulers_times")]
    public class schedulers_times
    {
        [Key()]
        public string id { get; set; }
    }

    [Table("sugarfeed")]
    public class sugarfeed
    {
        [Key()]
        public string id { get; set; }
    }

    [Table("users_feeds")]
    public class users_feed
    {
        [Key()]
        public string id { get; set; }
    }

    [Table("users_last_import")]
    public class users_last_import
    {
        [Key()]
        public string id { get; set; }
    }

    [Table("users_signatures")]
    public class users_signatures
    {
        [Key()]
        public string id { get; set; }
    }

    [Table("vcals")]
    public class vcal
    {
        [Key()]
        public string id { get; set; }
    }

    /// <summary>
    /// Class version maps table versions; it does not clash with System.Version, imported by the
    /// using directive, because C# names are case-sensitive.
    /// </summary>
    [Table("versions")]
    public class version
    {
        [Key()]
        public string id { get; set; }
    }

    /// <summary>
    /// Class and table share the name upgrade_history; [Table] pins that name so that no
    /// pluralizing convention can alter it.
    /// </summary>
    [Table("upgrade_history")]
    public class upgrade_history
    {
        [Key()]
        public string id { get; set; }
    }
}
