namespace FenleRex.Web.Models
{
    using System.Data.Entity;
    using System.Data.Entity.Infrastructure;

    public class Fenlerex_dbEntities : DbContext
    {
        public Fenlerex_dbEntities()
            : base("name=Fenlerex_dbEntities")
        {
            base.Configuration.LazyLoadingEnabled = false;
            Database.SetInitializer<Fenlerex_dbEntities>(null);
        }
    
        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
        }
    
        public DbSet<account> accounts { get; set; }
        public DbSet<accounts_audit> accounts_audits { get; set; }
        public DbSet<accounts_bugs> accounts_bugs { get; set; }
        public DbSet<accounts_cases> accounts_cases { get; set; }
        public DbSet<accounts_contact> accounts_contacts { get; set; }
        public DbSet<accounts_opportunity> accounts_opportunities { get; set; }
        public DbSet<acl_actions> acl_actions { get; set; }
        public DbSet<acl_roles> acl_roles { get; set; }
        public DbSet<acl_roles_actions> acl_roles_actions { get; set; }
        public DbSet<acl_roles_users> acl_roles_users { get; set; }
        public DbSet<address_book> address_books { get; set; }
        public DbSet<bug> bugs { get; set; }
        public DbSet<bugs_audit> bugs_audits { get; set; }
        public DbSet<call> calls { get; set; }
        public DbSet<calls_contact> calls_contacts { get; set; }
        public DbSet<calls_lead> calls_leads { get; set; }
        public DbSet<calls_user> calls_users { get; set; }
        public DbSet<campaign_log> campaign_log { get; set; }
        public DbSet<campaign_trkrs> campaign_trkrs { get; set; }
        public DbSet<campaign> campaigns { get; set; }
        public DbSet<campaigns_audit> campaigns_audits { get; set; }
        public DbSet<Case> cases { get; set; }
        public DbSet<cases_audit> cases_audits { get; set; }
        public DbSet<cases_bugs> cases_bugs { get; set; }
        public DbSet<contact> contacts { get; set; }
        public DbSet<contacts_audit> contacts_audits { get; set; }
        public DbSet<contacts_bugs> contacts_bugs { get; set; }
        public DbSet<contacts_cases> contacts_cases { get; set; }
        public DbSet<contacts_users> contacts_users { get; set; }
        public DbSet<currency> currencies { get; set; }
        public DbSet<dashboard> dashboards { get; set; }
        public DbSet<document_revisions> document_revisions { get; set; }
        public DbSet<document> documents { get; set; }
        public DbSet<email_addr_bean_rel> email_addr_bean_rel { get; set; }
        public DbSet<email_addresses> email_addresses { get; set; }
        public DbSet<email_cache> email_caches { get; set; }
        public DbSet<email_marketing> email_marketing { get; set; }
        public DbSet<email_marketing_prospect_lists> email_marketing_prospect_lists { get; set; }
        public DbSet<email_templates> email_templates { get; set; }
        public DbSet<emailman> emailmen { get; set; }
        public DbSet<email> emails { get; set; }
        public DbSet<emails_beans> emails_beans { get; set; }
        public DbSet<emails_email_addr_rel> emails_email_addr_rel { get; set; }
        public DbSet<emails_text> emails_text { get; set; }
        public DbSet<feed> feeds { get; set; }
        public DbSet<fields_meta_data> fields_meta_data { get; set; }
        public DbSet<folder> folders { get; set; }
        public DbSet<folders_rel> folders_rel { get; set; }
        public DbSet<folders_subscriptions> folders_subscriptions { get; set; }
        public DbSet<iframe> iframes { get; set; }
        public DbSet<import_maps> import_maps { get; set; }
        public DbSet<inbound_email> inbound_email { get; set; }
        public DbSet<inbound_email_autoreply> inbound_email_autoreply { get; set; }
        public DbSet<inbound_email_cache_ts> inbound_email_cache_ts { get; set; }
        public DbSet<lead> leads { get; set; }
        public DbSet<leads_audit> leads_audits { get; set; }
        public DbSet<linked_documents> linked_documents { get; set; }
        public DbSet<meeting> meetings { get; set; }
        public DbSet<meetings_contact> meetings_contacts { get; set; }
        public DbSet<meetings_lead> meetings_leads { get; set; }
        public DbSet<meetings_user> meetings_users { get; set; }
        public DbSet<note> notes { get; set; }
        public DbSet<opportunity> opportunities { get; set; }
        public DbSet<opportunities_audit> opportunities_audits { get; set; }
        public DbSet<opportunities_contacts> opportunities_contacts { get; set; }
        public DbSet<outbound_email> outbound_email { get; set; }
        public DbSet<project> projects { get; set; }
        public DbSet<project_task> project_task { get; set; }
        public DbSet<project_task_audit> project_task_audits { get; set; }
        public DbSet<projects_accounts> projects_accounts { get; set; }
        public DbSet<projects_bugs> projects_bugs { get; set; }
        public DbSet<projects_cases> projects_cases { get; set; }
        public DbSet<projects_contacts> projects_contacts { get; set; }
        public DbSet<projects_opportunities> projects_opportunities { get; set; }
        public DbSet<projects_products> projects_products { get; set; }
        public DbSet<prospect_list_campaigns> prospect_list_campaigns { get; set; }
        public DbSet<prospect_lists> prospect_lists { get; set; }
        public DbSet<prospect_lists_prospects> prospect_lists_prospects { get; set; }
        public DbSet<prospect> prospects { get; set; }
        public DbSet<relationship> relationships { get; set; }
        public DbSet<release> releases { get; set; }
        public DbSet<role> roles { get; set; }
        public DbSet<roles_modules> roles_modules { get; set; }
        public DbSet<roles_users> roles_users { get; set; }
        public DbSet<saved_search> saved_search { get; set; }
        public DbSet<scheduler> schedulers { get; set; }
        public DbSet<schedulers_times> schedulers_times { get; set; }
        public DbSet<sugarfeed> sugarfeeds { get; set; }
        public DbSet<task> tasks { get; set; }
        public DbSet<tracker> trackers { get; set; }
        public DbSet<upgrade_history> upgrade_history { get; set; }
        public DbSet<user_preference> user_preferences { get; set; }
        public DbSet<user> users { get; set; }
        public DbSet<users_feed> users_feeds { get; set; }
        public DbSet<users_last_import> users_last_import { get; set; }
        public DbSet<users_signatures> users_signatures { get; set; }
        public DbSet<vcal> vcals { get; set; }
        public DbSet<version> versions { get; set; }
    }
}
