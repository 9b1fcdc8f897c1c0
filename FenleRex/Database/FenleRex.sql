-- FenleRex database schema (SQL Server 2008 or later, SQL Server Express or LocalDB).
-- Creates the database that App.config's connection string names (Fenlerex_db) and every table
-- the program uses: one per entity set of Fenlerex_dbEntities (columns as the entity classes map
-- them; string ids are GUID text, tracker.id, cases.case_number and bugs.bug_number are numbered
-- by the database), the columns reached only by the program's own SQL, and config.
-- Run once on Windows:  sqlcmd -S "(localdb)\MSSQLLocalDB" -i FenleRex.sql
-- The program writes its own config rows (tracker settings, trial start) on first start.
IF DB_ID('Fenlerex_db') IS NULL CREATE DATABASE Fenlerex_db;
GO
USE Fenlerex_db;
GO

CREATE TABLE accounts (
    id nvarchar(36) NOT NULL PRIMARY KEY,
    deleted bit NULL DEFAULT 0,
    created_by nvarchar(36) NULL,
    date_entered datetime2 NULL,
    modified_user_id nvarchar(36) NULL,
    date_modified datetime2 NULL,
    name nvarchar(255) NULL,
    assigned_user_id nvarchar(36) NULL,
    account_type nvarchar(255) NULL,
    industry nvarchar(255) NULL,
    annual_revenue nvarchar(255) NULL,
    phone_fax nvarchar(255) NULL,
    billing_address_street nvarchar(255) NULL,
    billing_address_city nvarchar(255) NULL,
    billing_address_state nvarchar(255) NULL,
    billing_address_postalcode nvarchar(255) NULL,
    billing_address_country nvarchar(255) NULL,
    description nvarchar(max) NULL,
    rating nvarchar(255) NULL,
    phone_office nvarchar(255) NULL,
    phone_alternate nvarchar(255) NULL,
    website nvarchar(255) NULL,
    ownership nvarchar(255) NULL,
    employees nvarchar(255) NULL,
    ticker_symbol nvarchar(255) NULL,
    shipping_address_street nvarchar(255) NULL,
    shipping_address_city nvarchar(255) NULL,
    shipping_address_state nvarchar(255) NULL,
    shipping_address_postalcode nvarchar(255) NULL,
    shipping_address_country nvarchar(255) NULL,
    parent_id nvarchar(36) NULL,
    sic_code nvarchar(255) NULL
);

CREATE TABLE accounts_contacts (
    id nvarchar(36) NOT NULL PRIMARY KEY,
    contact_id nvarchar(36) NULL,
    account_id nvarchar(36) NULL,
    date_modified datetime2 NULL,
    deleted bit NULL DEFAULT 0
);

CREATE TABLE accounts_opportunities (
    id nvarchar(36) NOT NULL PRIMARY KEY,
    opportunity_id nvarchar(36) NULL,
    account_id nvarchar(36) NULL,
    date_modified datetime2 NULL,
    deleted bit NULL DEFAULT 0
);

CREATE TABLE contacts (
    id nvarchar(36) NOT NULL PRIMARY KEY,
    deleted bit NULL DEFAULT 0,
    created_by nvarchar(36) NULL,
    date_entered datetime2 NULL,
    modified_user_id nvarchar(36) NULL,
    date_modified datetime2 NULL,
    assigned_user_id nvarchar(36) NULL,
    salutation nvarchar(255) NULL,
    first_name nvarchar(255) NULL,
    last_name nvarchar(255) NULL,
    title nvarchar(255) NULL,
    department nvarchar(255) NULL,
    do_not_call bit NULL,
    phone_home nvarchar(255) NULL,
    phone_mobile nvarchar(255) NULL,
    phone_work nvarchar(255) NULL,
    phone_other nvarchar(255) NULL,
    phone_fax nvarchar(255) NULL,
    primary_address_street nvarchar(255) NULL,
    primary_address_city nvarchar(255) NULL,
    primary_address_state nvarchar(255) NULL,
    primary_address_postalcode nvarchar(255) NULL,
    primary_address_country nvarchar(255) NULL,
    alt_address_street nvarchar(255) NULL,
    alt_address_city nvarchar(255) NULL,
    alt_address_state nvarchar(255) NULL,
    alt_address_postalcode nvarchar(255) NULL,
    alt_address_country nvarchar(255) NULL,
    assistant nvarchar(255) NULL,
    assistant_phone nvarchar(255) NULL,
    lead_source nvarchar(255) NULL,
    reports_to_id nvarchar(36) NULL,
    birthdate datetime2 NULL,
    campaign_id nvarchar(36) NULL,
    description nvarchar(max) NULL
);

CREATE TABLE leads (
    id nvarchar(36) NOT NULL PRIMARY KEY,
    deleted bit NULL DEFAULT 0,
    created_by nvarchar(36) NULL,
    date_entered datetime2 NULL,
    modified_user_id nvarchar(36) NULL,
    date_modified datetime2 NULL,
    assigned_user_id nvarchar(36) NULL,
    salutation nvarchar(255) NULL,
    first_name nvarchar(255) NULL,
    last_name nvarchar(255) NULL,
    title nvarchar(255) NULL,
    department nvarchar(255) NULL,
    do_not_call bit NULL,
    phone_home nvarchar(255) NULL,
    phone_mobile nvarchar(255) NULL,
    phone_work nvarchar(255) NULL,
    phone_other nvarchar(255) NULL,
    phone_fax nvarchar(255) NULL,
    primary_address_street nvarchar(255) NULL,
    primary_address_city nvarchar(255) NULL,
    primary_address_state nvarchar(255) NULL,
    primary_address_postalcode nvarchar(255) NULL,
    primary_address_country nvarchar(255) NULL,
    alt_address_street nvarchar(255) NULL,
    alt_address_city nvarchar(255) NULL,
    alt_address_state nvarchar(255) NULL,
    alt_address_postalcode nvarchar(255) NULL,
    alt_address_country nvarchar(255) NULL,
    lead_source nvarchar(255) NULL,
    lead_source_description nvarchar(max) NULL,
    status nvarchar(255) NULL,
    status_description nvarchar(max) NULL,
    refered_by nvarchar(255) NULL,
    account_name nvarchar(255) NULL,
    campaign_id nvarchar(36) NULL,
    description nvarchar(max) NULL,
    account_id nvarchar(36) NULL,
    contact_id nvarchar(36) NULL,
    opportunity_id nvarchar(36) NULL
);

CREATE TABLE opportunities (
    id nvarchar(36) NOT NULL PRIMARY KEY,
    deleted bit NULL DEFAULT 0,
    created_by nvarchar(36) NULL,
    date_entered datetime2 NULL,
    modified_user_id nvarchar(36) NULL,
    date_modified datetime2 NULL,
    assigned_user_id nvarchar(36) NULL,
    name nvarchar(255) NULL,
    opportunity_type nvarchar(255) NULL,
    campaign_id nvarchar(36) NULL,
    lead_source nvarchar(255) NULL,
    amount float NULL,
    amount_usdollar float NULL,
    currency_id nvarchar(36) NULL,
    date_closed datetime2 NULL,
    next_step nvarchar(255) NULL,
    sales_stage nvarchar(255) NULL,
    probability float NULL,
    description nvarchar(max) NULL
);

CREATE TABLE campaigns (
    id nvarchar(36) NOT NULL PRIMARY KEY,
    deleted bit NULL DEFAULT 0,
    created_by nvarchar(36) NULL,
    date_entered datetime2 NULL,
    modified_user_id nvarchar(36) NULL,
    date_modified datetime2 NULL,
    assigned_user_id nvarchar(36) NULL,
    name nvarchar(255) NULL,
    start_date datetime2 NULL,
    end_date datetime2 NULL,
    status nvarchar(255) NULL,
    impressions int NULL,
    currency_id nvarchar(36) NULL,
    budget float NULL,
    expected_cost float NULL,
    actual_cost float NULL,
    expected_revenue float NULL,
    campaign_type nvarchar(255) NULL,
    objective nvarchar(max) NULL,
    content nvarchar(max) NULL,
    refer_url nvarchar(255) NULL
);

CREATE TABLE accounts_audit (
    id nvarchar(36) NOT NULL PRIMARY KEY,
    parent_id nvarchar(36) NULL,
    date_created datetime2 NULL,
    created_by nvarchar(36) NULL,
    field_name nvarchar(255) NULL,
    data_type nvarchar(255) NULL,
    before_value_string nvarchar(255) NULL,
    after_value_string nvarchar(255) NULL
);

CREATE TABLE contacts_audit (
    id nvarchar(36) NOT NULL PRIMARY KEY,
    parent_id nvarchar(36) NULL,
    date_created datetime2 NULL,
    created_by nvarchar(36) NULL,
    field_name nvarchar(255) NULL,
    data_type nvarchar(255) NULL,
    before_value_string nvarchar(255) NULL,
    after_value_string nvarchar(255) NULL
);

CREATE TABLE leads_audit (
    id nvarchar(36) NOT NULL PRIMARY KEY,
    parent_id nvarchar(36) NULL,
    date_created datetime2 NULL,
    created_by nvarchar(36) NULL,
    field_name nvarchar(255) NULL,
    data_type nvarchar(255) NULL,
    before_value_string nvarchar(255) NULL,
    after_value_string nvarchar(255) NULL
);

CREATE TABLE opportunities_audit (
    id nvarchar(36) NOT NULL PRIMARY KEY,
    parent_id nvarchar(36) NULL,
    date_created datetime2 NULL,
    created_by nvarchar(36) NULL,
    field_name nvarchar(255) NULL,
    data_type nvarchar(255) NULL,
    before_value_string nvarchar(255) NULL,
    after_value_string nvarchar(255) NULL
);

CREATE TABLE campaigns_audit (
    id nvarchar(36) NOT NULL PRIMARY KEY,
    parent_id nvarchar(36) NULL,
    date_created datetime2 NULL,
    created_by nvarchar(36) NULL,
    field_name nvarchar(255) NULL,
    data_type nvarchar(255) NULL,
    before_value_string nvarchar(255) NULL,
    after_value_string nvarchar(255) NULL
);

CREATE TABLE cases_audit (
    id nvarchar(36) NOT NULL PRIMARY KEY,
    parent_id nvarchar(36) NULL,
    date_created datetime2 NULL,
    created_by nvarchar(36) NULL,
    field_name nvarchar(255) NULL,
    data_type nvarchar(255) NULL,
    before_value_string nvarchar(255) NULL,
    after_value_string nvarchar(255) NULL
);

CREATE TABLE bugs_audit (
    id nvarchar(36) NOT NULL PRIMARY KEY,
    parent_id nvarchar(36) NULL,
    date_created datetime2 NULL,
    created_by nvarchar(36) NULL,
    field_name nvarchar(255) NULL,
    data_type nvarchar(255) NULL,
    before_value_string nvarchar(255) NULL,
    after_value_string nvarchar(255) NULL
);

CREATE TABLE project_task_audit (
    id nvarchar(36) NOT NULL PRIMARY KEY,
    parent_id nvarchar(36) NULL,
    date_created datetime2 NULL,
    created_by nvarchar(36) NULL,
    field_name nvarchar(255) NULL,
    data_type nvarchar(255) NULL,
    before_value_string nvarchar(255) NULL,
    after_value_string nvarchar(255) NULL
);

CREATE TABLE calls (
    id nvarchar(36) NOT NULL PRIMARY KEY,
    deleted bit NULL DEFAULT 0,
    created_by nvarchar(36) NULL,
    date_entered datetime2 NULL,
    modified_user_id nvarchar(36) NULL,
    date_modified datetime2 NULL,
    assigned_user_id nvarchar(36) NULL,
    name nvarchar(255) NULL,
    duration_hours int NULL,
    duration_minutes int NULL,
    date_start datetime2 NULL,
    date_end datetime2 NULL,
    parent_type nvarchar(255) NULL,
    parent_id nvarchar(36) NULL,
    status nvarchar(255) NULL,
    direction nvarchar(255) NULL,
    reminder_time int NULL,
    description nvarchar(max) NULL
);

CREATE TABLE calls_contacts (
    id nvarchar(36) NOT NULL PRIMARY KEY,
    call_id nvarchar(36) NULL,
    contact_id nvarchar(36) NULL,
    accept_status nvarchar(255) NULL,
    required nvarchar(255) NULL,
    date_modified datetime2 NULL,
    deleted bit NULL DEFAULT 0
);

CREATE TABLE calls_leads (
    id nvarchar(36) NOT NULL PRIMARY KEY,
    call_id nvarchar(36) NULL,
    lead_id nvarchar(36) NULL,
    accept_status nvarchar(255) NULL,
    required nvarchar(255) NULL,
    date_modified datetime2 NULL,
    deleted bit NULL DEFAULT 0
);

CREATE TABLE calls_users (
    id nvarchar(36) NOT NULL PRIMARY KEY,
    call_id nvarchar(36) NULL,
    user_id nvarchar(36) NULL,
    accept_status nvarchar(255) NULL,
    required nvarchar(255) NULL,
    date_modified datetime2 NULL,
    deleted bit NULL DEFAULT 0
);

CREATE TABLE meetings (
    id nvarchar(36) NOT NULL PRIMARY KEY,
    deleted bit NULL DEFAULT 0,
    created_by nvarchar(36) NULL,
    date_entered datetime2 NULL,
    modified_user_id nvarchar(36) NULL,
    date_modified datetime2 NULL,
    assigned_user_id nvarchar(36) NULL,
    name nvarchar(255) NULL,
    location nvarchar(255) NULL,
    duration_hours int NULL,
    duration_minutes int NULL,
    date_start datetime2 NULL,
    date_end datetime2 NULL,
    parent_type nvarchar(255) NULL,
    parent_id nvarchar(36) NULL,
    status nvarchar(255) NULL,
    reminder_time int NULL,
    description nvarchar(max) NULL
);

CREATE TABLE meetings_contacts (
    id nvarchar(36) NOT NULL PRIMARY KEY,
    meeting_id nvarchar(36) NULL,
    contact_id nvarchar(36) NULL,
    accept_status nvarchar(255) NULL,
    required nvarchar(255) NULL,
    date_modified datetime2 NULL,
    deleted bit NULL DEFAULT 0
);

CREATE TABLE meetings_leads (
    id nvarchar(36) NOT NULL PRIMARY KEY,
    meeting_id nvarchar(36) NULL,
    lead_id nvarchar(36) NULL,
    accept_status nvarchar(255) NULL,
    required nvarchar(255) NULL,
    date_modified datetime2 NULL,
    deleted bit NULL DEFAULT 0
);

CREATE TABLE meetings_users (
    id nvarchar(36) NOT NULL PRIMARY KEY,
    meeting_id nvarchar(36) NULL,
    user_id nvarchar(36) NULL,
    accept_status nvarchar(255) NULL,
    required nvarchar(255) NULL,
    date_modified datetime2 NULL,
    deleted bit NOT NULL DEFAULT 0
);

CREATE TABLE notes (
    id nvarchar(36) NOT NULL PRIMARY KEY,
    deleted bit NULL DEFAULT 0,
    created_by nvarchar(36) NULL,
    date_entered datetime2 NOT NULL,
    modified_user_id nvarchar(36) NULL,
    date_modified datetime2 NOT NULL,
    name nvarchar(255) NULL,
    filename nvarchar(255) NULL,
    file_mime_type nvarchar(255) NULL,
    parent_type nvarchar(255) NULL,
    parent_id nvarchar(36) NULL,
    contact_id nvarchar(36) NULL,
    description nvarchar(max) NULL
);

CREATE TABLE tasks (
    id nvarchar(36) NOT NULL PRIMARY KEY,
    deleted bit NULL DEFAULT 0,
    created_by nvarchar(36) NULL,
    date_entered datetime2 NULL,
    modified_user_id nvarchar(36) NULL,
    date_modified datetime2 NULL,
    assigned_user_id nvarchar(36) NULL,
    name nvarchar(255) NULL,
    status nvarchar(255) NULL,
    date_due_flag bit NULL,
    date_due datetime2 NULL,
    date_start_flag bit NULL,
    date_start datetime2 NULL,
    parent_type nvarchar(255) NULL,
    parent_id nvarchar(36) NULL,
    contact_id nvarchar(36) NULL,
    priority nvarchar(255) NULL,
    description nvarchar(max) NULL
);

CREATE TABLE cases (
    id nvarchar(36) NOT NULL PRIMARY KEY,
    deleted bit NULL DEFAULT 0,
    created_by nvarchar(36) NULL,
    date_entered datetime2 NULL,
    modified_user_id nvarchar(36) NULL,
    date_modified datetime2 NULL,
    case_number int IDENTITY(1,1) NOT NULL,
    name nvarchar(255) NULL,
    assigned_user_id nvarchar(36) NULL,
    account_id nvarchar(36) NULL,
    type nvarchar(255) NULL,
    status nvarchar(255) NULL,
    priority nvarchar(255) NULL,
    resolution nvarchar(max) NULL,
    description nvarchar(max) NULL
);

CREATE TABLE bugs (
    id nvarchar(36) NOT NULL PRIMARY KEY,
    deleted bit NULL DEFAULT 0,
    created_by nvarchar(36) NULL,
    date_entered datetime2 NULL,
    modified_user_id nvarchar(36) NULL,
    date_modified datetime2 NULL,
    bug_number int IDENTITY(1,1) NOT NULL,
    name nvarchar(255) NULL,
    assigned_user_id nvarchar(36) NULL,
    type nvarchar(255) NULL,
    status nvarchar(255) NULL,
    priority nvarchar(255) NULL,
    resolution nvarchar(255) NULL,
    found_in_release nvarchar(255) NULL,
    fixed_in_release nvarchar(255) NULL,
    source nvarchar(255) NULL,
    product_category nvarchar(255) NULL,
    description nvarchar(max) NULL,
    work_log nvarchar(max) NULL
);

CREATE TABLE releases (
    id nvarchar(36) NOT NULL PRIMARY KEY,
    deleted bit NULL DEFAULT 0,
    created_by nvarchar(36) NULL,
    date_entered datetime2 NULL,
    modified_user_id nvarchar(36) NULL,
    date_modified datetime2 NULL,
    name nvarchar(255) NULL,
    list_order int NULL,
    status nvarchar(255) NULL
);

CREATE TABLE users (
    id nvarchar(36) NOT NULL PRIMARY KEY,
    deleted bit NULL DEFAULT 0,
    created_by nvarchar(36) NULL,
    date_entered datetime2 NULL,
    modified_user_id nvarchar(36) NULL,
    date_modified datetime2 NULL,
    user_name nvarchar(255) NULL,
    user_hash nvarchar(255) NULL,
    first_name nvarchar(255) NULL,
    last_name nvarchar(255) NULL,
    status nvarchar(255) NULL,
    employee_status nvarchar(255) NULL,
    title nvarchar(255) NULL,
    department nvarchar(255) NULL,
    reports_to_id nvarchar(36) NULL,
    is_admin bit NULL,
    is_group bit NULL,
    portal_only bit NULL,
    sugar_login bit NULL,
    receive_notifications bit NULL,
    phone_home nvarchar(255) NULL,
    phone_mobile nvarchar(255) NULL,
    phone_work nvarchar(255) NULL,
    phone_other nvarchar(255) NULL,
    phone_fax nvarchar(255) NULL,
    messenger_type nvarchar(255) NULL,
    messenger_id nvarchar(255) NULL,
    address_street nvarchar(255) NULL,
    address_city nvarchar(255) NULL,
    address_state nvarchar(255) NULL,
    address_postalcode nvarchar(255) NULL,
    address_country nvarchar(255) NULL,
    description nvarchar(max) NULL
);

CREATE TABLE user_preferences (
    id nvarchar(36) NOT NULL PRIMARY KEY,
    deleted bit NULL DEFAULT 0,
    date_entered datetime2 NULL,
    date_modified datetime2 NULL,
    assigned_user_id nvarchar(36) NULL,
    category nvarchar(255) NULL,
    contents nvarchar(max) NULL
);

CREATE TABLE tracker (
    id int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    monitor_id nvarchar(36) NULL,
    user_id nvarchar(36) NULL,
    module_name nvarchar(255) NULL,
    item_id nvarchar(36) NULL,
    item_summary nvarchar(255) NULL,
    date_modified datetime2 NULL,
    action nvarchar(255) NULL,
    session_id nvarchar(255) NULL,
    visible bit NULL
);

CREATE TABLE currencies (
    id nvarchar(36) NOT NULL PRIMARY KEY,
    deleted bit NULL DEFAULT 0,
    created_by nvarchar(36) NULL,
    date_entered datetime2 NOT NULL,
    date_modified datetime2 NOT NULL,
    name nvarchar(255) NULL,
    symbol nvarchar(255) NULL,
    iso4217 nvarchar(255) NULL,
    conversion_rate float NOT NULL,
    status nvarchar(255) NULL
);

CREATE TABLE email_addresses (
    id nvarchar(36) NOT NULL PRIMARY KEY,
    email_address nvarchar(255) NULL,
    email_address_caps nvarchar(255) NULL,
    invalid_email bit NULL,
    opt_out bit NULL,
    date_created datetime2 NULL,
    date_modified datetime2 NULL,
    deleted bit NULL DEFAULT 0
);

CREATE TABLE email_addr_bean_rel (
    id nvarchar(36) NOT NULL PRIMARY KEY,
    email_address_id nvarchar(36) NULL,
    bean_id nvarchar(36) NULL,
    bean_module nvarchar(255) NULL,
    primary_address bit NULL,
    reply_to_address bit NULL,
    date_created datetime2 NULL,
    date_modified datetime2 NULL,
    deleted bit NULL DEFAULT 0
);

CREATE TABLE accounts_bugs (
    id nvarchar(36) NOT NULL PRIMARY KEY,
    deleted bit NULL DEFAULT 0,
    date_modified datetime2 NULL,
    bug_id nvarchar(36) NULL
);

CREATE TABLE accounts_cases (
    id nvarchar(36) NOT NULL PRIMARY KEY
);

CREATE TABLE acl_actions (
    id nvarchar(36) NOT NULL PRIMARY KEY
);

CREATE TABLE acl_roles (
    id nvarchar(36) NOT NULL PRIMARY KEY
);

CREATE TABLE acl_roles_actions (
    id nvarchar(36) NOT NULL PRIMARY KEY
);

CREATE TABLE acl_roles_users (
    id nvarchar(36) NOT NULL PRIMARY KEY
);

CREATE TABLE address_book (
    id nvarchar(36) NOT NULL PRIMARY KEY
);

CREATE TABLE campaign_log (
    id nvarchar(36) NOT NULL PRIMARY KEY
);

CREATE TABLE campaign_trkrs (
    id nvarchar(36) NOT NULL PRIMARY KEY
);

CREATE TABLE cases_bugs (
    id nvarchar(36) NOT NULL PRIMARY KEY,
    deleted bit NULL DEFAULT 0,
    date_modified datetime2 NULL,
    bug_id nvarchar(36) NULL
);

CREATE TABLE contacts_bugs (
    id nvarchar(36) NOT NULL PRIMARY KEY,
    deleted bit NULL DEFAULT 0,
    date_modified datetime2 NULL,
    bug_id nvarchar(36) NULL
);

CREATE TABLE contacts_cases (
    id nvarchar(36) NOT NULL PRIMARY KEY,
    deleted bit NULL DEFAULT 0,
    date_modified datetime2 NULL,
    case_id nvarchar(36) NULL,
    contact_id nvarchar(36) NULL
);

CREATE TABLE contacts_users (
    id nvarchar(36) NOT NULL PRIMARY KEY
);

CREATE TABLE dashboards (
    id nvarchar(36) NOT NULL PRIMARY KEY
);

CREATE TABLE document_revisions (
    id nvarchar(36) NOT NULL PRIMARY KEY
);

CREATE TABLE documents (
    id nvarchar(36) NOT NULL PRIMARY KEY
);

CREATE TABLE email_cache (
    id nvarchar(36) NOT NULL PRIMARY KEY
);

CREATE TABLE email_marketing (
    id nvarchar(36) NOT NULL PRIMARY KEY
);

CREATE TABLE email_marketing_prospect_lists (
    id nvarchar(36) NOT NULL PRIMARY KEY
);

CREATE TABLE email_templates (
    id nvarchar(36) NOT NULL PRIMARY KEY
);

CREATE TABLE emailman (
    id nvarchar(36) NOT NULL PRIMARY KEY
);

CREATE TABLE emails (
    id nvarchar(36) NOT NULL PRIMARY KEY
);

CREATE TABLE emails_beans (
    id nvarchar(36) NOT NULL PRIMARY KEY,
    deleted bit NULL DEFAULT 0,
    date_modified datetime2 NULL,
    bean_id nvarchar(36) NULL,
    bean_module nvarchar(100) NULL
);

CREATE TABLE emails_email_addr_rel (
    id nvarchar(36) NOT NULL PRIMARY KEY
);

CREATE TABLE emails_text (
    id nvarchar(36) NOT NULL PRIMARY KEY
);

CREATE TABLE feeds (
    id nvarchar(36) NOT NULL PRIMARY KEY
);

CREATE TABLE fields_meta_data (
    id nvarchar(36) NOT NULL PRIMARY KEY
);

CREATE TABLE folders (
    id nvarchar(36) NOT NULL PRIMARY KEY
);

CREATE TABLE folders_rel (
    id nvarchar(36) NOT NULL PRIMARY KEY
);

CREATE TABLE folders_subscriptions (
    id nvarchar(36) NOT NULL PRIMARY KEY
);

CREATE TABLE iframes (
    id nvarchar(36) NOT NULL PRIMARY KEY
);

CREATE TABLE import_maps (
    id nvarchar(36) NOT NULL PRIMARY KEY
);

CREATE TABLE inbound_email (
    id nvarchar(36) NOT NULL PRIMARY KEY
);

CREATE TABLE inbound_email_autoreply (
    id nvarchar(36) NOT NULL PRIMARY KEY
);

CREATE TABLE inbound_email_cache_ts (
    id nvarchar(36) NOT NULL PRIMARY KEY
);

CREATE TABLE linked_documents (
    id nvarchar(36) NOT NULL PRIMARY KEY
);

CREATE TABLE opportunities_contacts (
    id nvarchar(36) NOT NULL PRIMARY KEY,
    deleted bit NULL DEFAULT 0,
    date_modified datetime2 NULL,
    opportunity_id nvarchar(36) NULL,
    contact_id nvarchar(36) NULL
);

CREATE TABLE outbound_email (
    id nvarchar(36) NOT NULL PRIMARY KEY
);

CREATE TABLE projects (
    id nvarchar(36) NOT NULL PRIMARY KEY
);

CREATE TABLE project_task (
    id nvarchar(36) NOT NULL PRIMARY KEY
);

CREATE TABLE projects_accounts (
    id nvarchar(36) NOT NULL PRIMARY KEY
);

CREATE TABLE projects_bugs (
    id nvarchar(36) NOT NULL PRIMARY KEY,
    deleted bit NULL DEFAULT 0,
    date_modified datetime2 NULL,
    bug_id nvarchar(36) NULL
);

CREATE TABLE projects_cases (
    id nvarchar(36) NOT NULL PRIMARY KEY
);

CREATE TABLE projects_contacts (
    id nvarchar(36) NOT NULL PRIMARY KEY
);

CREATE TABLE projects_opportunities (
    id nvarchar(36) NOT NULL PRIMARY KEY,
    deleted bit NULL DEFAULT 0,
    date_modified datetime2 NULL,
    opportunity_id nvarchar(36) NULL
);

CREATE TABLE projects_products (
    id nvarchar(36) NOT NULL PRIMARY KEY
);

CREATE TABLE prospect_list_campaigns (
    id nvarchar(36) NOT NULL PRIMARY KEY
);

CREATE TABLE prospect_lists (
    id nvarchar(36) NOT NULL PRIMARY KEY
);

CREATE TABLE prospect_lists_prospects (
    id nvarchar(36) NOT NULL PRIMARY KEY
);

CREATE TABLE prospects (
    id nvarchar(36) NOT NULL PRIMARY KEY
);

CREATE TABLE relationships (
    id nvarchar(36) NOT NULL PRIMARY KEY
);

CREATE TABLE roles (
    id nvarchar(36) NOT NULL PRIMARY KEY
);

CREATE TABLE roles_modules (
    id nvarchar(36) NOT NULL PRIMARY KEY
);

CREATE TABLE roles_users (
    id nvarchar(36) NOT NULL PRIMARY KEY
);

CREATE TABLE saved_search (
    id nvarchar(36) NOT NULL PRIMARY KEY
);

CREATE TABLE schedulers (
    id nvarchar(36) NOT NULL PRIMARY KEY
);

CREATE TABLE schedulers_times (
    id nvarchar(36) NOT NULL PRIMARY KEY
);

CREATE TABLE sugarfeed (
    id nvarchar(36) NOT NULL PRIMARY KEY
);

CREATE TABLE users_feeds (
    id nvarchar(36) NOT NULL PRIMARY KEY
);

CREATE TABLE users_last_import (
    id nvarchar(36) NOT NULL PRIMARY KEY
);

CREATE TABLE users_signatures (
    id nvarchar(36) NOT NULL PRIMARY KEY
);

CREATE TABLE vcals (
    id nvarchar(36) NOT NULL PRIMARY KEY
);

CREATE TABLE versions (
    id nvarchar(36) NOT NULL PRIMARY KEY
);

CREATE TABLE upgrade_history (
    id nvarchar(36) NOT NULL PRIMARY KEY
);

CREATE TABLE config (
    category nvarchar(32) NULL,
    name nvarchar(32) NULL,
    value nvarchar(max) NULL
);

-- The first user, so that somebody can log in: user name admin, password admin (change it under
-- My Account). user_hash is AppHelper.GetPasswordHash("admin"): MD5 of the UTF-8 bytes, lowercase hex.
INSERT INTO users (id, deleted, created_by, date_entered, modified_user_id, date_modified, user_name, user_hash,
    first_name, last_name, status, employee_status, is_admin, is_group, portal_only, sugar_login, receive_notifications)
VALUES ('1', 0, '1', SYSUTCDATETIME(), '1', SYSUTCDATETIME(), 'admin', '21232f297a57a5a743894a0e4a801fc3',
    NULL, 'Administrator', 'Active', 'Active', 1, 0, 0, 1, 1);

-- Tracking starts switched off (a 'Tracker' row in category 'tracker'); the tracker settings
-- screen turns it on by removing this row.
INSERT INTO config (category, name, value) VALUES ('tracker', 'Tracker', '1');
