using System.Linq;

using System.ComponentModel.DataAnnotations;

using FenleRex.Helpers;
using FenleRex.Web.Models;
using System.Data.Entity;

namespace FenleRex.Context
{
    public partial class CrmDomainContext
    {
        #region Currencies

        public IQueryable<CurrencyItem> GetCurrencyItem(string id)
        {
            return from n in ObjectContext.currencies
                   where n.deleted == false && n.id == id
                   join u1 in (from u in ObjectContext.users
                               where u.deleted == false
                               select u)
                      on n.created_by equals u1.id
                   into bu1
                   from u1 in bu1.DefaultIfEmpty()
                   select new CurrencyItem
                   {
                       Id = n.id,
                       CreatedBy = n.created_by,
                       CreatedByUser = u1.user_name,
                       DateEntered = n.date_entered,
                       DateModified = n.date_modified,
                       CurrencyName = n.name,
                       ISO4217 = n.iso4217,
                       Symbol = n.symbol,
                       ConversionRate = n.conversion_rate,
                       Status = n.status
                   };
        }

        public void InsertCurrencyItem(CurrencyItem item)
        {
            var currentCurrencyItem = new currency();
            MapToCurrency(item, currentCurrencyItem);
            ObjectContext.Insert(currentCurrencyItem);
        }

        public void UpdateCurrencyItem(CurrencyItem item)
        {
            var currentCurrencyItem = new currency();
            MapToCurrency(item, currentCurrencyItem);
            ObjectContext.Update(currentCurrencyItem);
        }

        public void DeleteCurrencyItem(CurrencyItem item)
        {
            var strDateModified = DateTimeHelper.ConvertToSqlDateTimeString(item.DateModified);
            var sql = "UPDATE currencies SET deleted = 1, date_modified = {0} WHERE id = {1};";
            ObjectContext.Database.ExecuteSqlCommand(sql, strDateModified, item.Id);
        }

        #endregion

        #region Dashboards

        public IQueryable<dashboard> GetDashboards()
        {
            return ObjectContext.dashboards;
        }

        public void InsertDashboard(dashboard dashboard)
        {
        }

        public void UpdateDashboard(dashboard currentdashboard)
        {
        }

        public void DeleteDashboard(dashboard dashboard)
        {
        }

        #endregion

        #region Documents

        public IQueryable<document> GetDocuments()
        {
            return ObjectContext.documents;
        }


        public void InsertDocument(document document)
        {
        }

        public void UpdateDocument(document currentdocument)
        {
        }

        public void DeleteDocument(document document)
        {
        }
        #endregion


        #region Document_revisions

        public IQueryable<document_revisions> GetDocument_revisions()
        {
            return ObjectContext.document_revisions;
        }


        public void InsertDocument_revisions(document_revisions document_revisions)
        {
        }

        public void UpdateDocument_revisions(document_revisions currentdocument_revisions)
        {
        }

        public void DeleteDocument_revisions(document_revisions document_revisions)
        {
        }
        #endregion


        #region Emails

        public IQueryable<email> GetEmails()
        {
            return ObjectContext.emails;
        }


        public void InsertEmail(email email)
        {
        }

        public void UpdateEmail(email currentemail)
        {
        }

        public void DeleteEmail(email email)
        {
        }
        #endregion


        #region Email_addr_bean_rel

        public IQueryable<email_addr_bean_rel> GetEmail_addr_bean_rel()
        {
            return ObjectContext.email_addr_bean_rel;
        }

        public void InsertEmailAddrBeanRel(email_addr_bean_rel entity)
        {
            ObjectContext.Insert(entity);
        }

        public void UpdateEmailAddrBeanRel(email_addr_bean_rel current)
        {
            ObjectContext.Update(current);
        }

        public void DeleteEmailAddrBeanRel(email_addr_bean_rel entity)
        {
            // Just mark the record want to delete.
            entity.deleted = true;
            UpdateEmailAddrBeanRel(entity);
        }
        #endregion


        #region Email_addresses

        public IQueryable<email_addresses> GetEmail_addresses()
        {
            return ObjectContext.email_addresses;
        }

        public void InsertEmailAddress(email_addresses entity)
        {
            ObjectContext.Insert(entity);
        }

        public void DeleteEmail_addresses(email_addresses email_addresses)
        {
        }
        #endregion


        #region Email_cache

        public IQueryable<email_cache> GetEmail_cache()
        {
            return ObjectContext.email_caches;
        }


        public void InsertEmail_cache(email_cache email_cache)
        {
        }

        public void UpdateEmail_cache(email_cache currentemail_cache)
        {
        }

        public void DeleteEmail_cache(email_cache email_cache)
        {
        }
        #endregion


        #region Email_marketing

        public IQueryable<email_marketing> GetEmail_marketing()
        {
            return ObjectContext.email_marketing;
        }


        public void InsertEmail_marketing(email_marketing email_marketing)
        {
        }

        public void UpdateEmail_marketing(email_marketing currentemail_marketing)
        {
        }

        public void DeleteEmail_marketing(email_marketing email_marketing)
        {
        }
        #endregion


        #region Email_marketing_prospect_lists

        public IQueryable<email_marketing_prospect_lists> GetEmail_marketing_prospect_lists()
        {
            return ObjectContext.email_marketing_prospect_lists;
        }


        public void InsertEmail_marketing_prospect_lists(email_marketing_prospect_lists email_marketing_prospect_lists)
        {
        }

        public void UpdateEmail_marketing_prospect_lists(email_marketing_prospect_lists currentemail_marketing_prospect_lists)
        {
        }

        public void DeleteEmail_marketing_prospect_lists(email_marketing_prospect_lists email_marketing_prospect_lists)
        {
        }
        #endregion


        #region Email_templates

        public IQueryable<email_templates> GetEmail_templates()
        {
            return ObjectContext.email_templates;
        }


        public void InsertEmail_templates(email_templates email_templates)
        {
        }

        public void UpdateEmail_templates(email_templates currentemail_templates)
        {
        }

        public void DeleteEmail_templates(email_templates email_templates)
        {
        }
        #endregion


        #region Emailmen

        public IQueryable<emailman> GetEmailmen()
        {
            return ObjectContext.emailmen;
        }


        public void InsertEmailman(emailman emailman)
        {
        }

        public void UpdateEmailman(emailman currentemailman)
        {
        }

        public void DeleteEmailman(emailman emailman)
        {
        }
        #endregion


        #region Emails_beans

        public IQueryable<emails_beans> GetEmails_beans()
        {
            return ObjectContext.emails_beans;
        }


        public void InsertEmails_beans(emails_beans emails_beans)
        {
        }

        public void UpdateEmails_beans(emails_beans currentemails_beans)
        {
        }

        public void DeleteEmails_beans(emails_beans emails_beans)
        {
        }
        #endregion


        #region Emails_email_addr_rel

        public IQueryable<emails_email_addr_rel> GetEmails_email_addr_rel()
        {
            return ObjectContext.emails_email_addr_rel;
        }


        public void InsertEmails_email_addr_rel(emails_email_addr_rel emails_email_addr_rel)
        {
        }

        public void UpdateEmails_email_addr_rel(emails_email_addr_rel currentemails_email_addr_rel)
        {
        }

        public void DeleteEmails_email_addr_rel(emails_email_addr_rel emails_email_addr_rel)
        {
        }
        #endregion


        #region Emails_text

        public IQueryable<emails_text> GetEmails_text()
        {
            return ObjectContext.emails_text;
        }


        public void InsertEmails_text(emails_text emails_text)
        {
        }

        public void UpdateEmails_text(emails_text currentemails_text)
        {
        }

        public void DeleteEmails_text(emails_text emails_text)
        {
        }
        #endregion

        public void InsertEmployeeItem(EmployeeItem item)
        {
            var emp = new user();
            MapToEmployee(item, emp);

            ObjectContext.Insert(emp);
            SaveEmailAddresses("Users", item.Id, item.DateModified, item.EmailAddressBeans);
        }

        public void UpdateEmployeeItem(EmployeeItem item)
        {
            var emp = (from u in ObjectContext.users
                          where u.id == item.Id
                       select u).FirstOrDefault();
            if (emp == null) return;

            MapToEmployee(item, emp);

            ObjectContext.Update(emp);
            SaveEmailAddresses("Users", item.Id, item.DateModified, item.EmailAddressBeans);
        }

        #region Feeds

        public IQueryable<feed> GetFeeds()
        {
            return ObjectContext.feeds;
        }


        public void InsertFeed(feed feed)
        {
        }

        public void UpdateFeed(feed currentfeed)
        {
        }

        public void DeleteFeed(feed feed)
        {
        }
        #endregion


        #region Fields_meta_data

        public IQueryable<fields_meta_data> GetFields_meta_data()
        {
            return ObjectContext.fields_meta_data;
        }


        public void InsertFields_meta_data(fields_meta_data fields_meta_data)
        {
        }

        public void UpdateFields_meta_data(fields_meta_data currentfields_meta_data)
        {
        }

        public void DeleteFields_meta_data(fields_meta_data fields_meta_data)
        {
        }
        #endregion


        #region Folders

        public IQueryable<folder> GetFolders()
        {
            return ObjectContext.folders;
        }


        public void InsertFolder(folder folder)
        {
        }

        public void UpdateFolder(folder currentfolder)
        {
        }

        public void DeleteFolder(folder folder)
        {
        }
        #endregion


        #region Folders_rel

        public IQueryable<folders_rel> GetFolders_rel()
        {
            return ObjectContext.folders_rel;
        }


        public void InsertFolders_rel(folders_rel folders_rel)
        {
        }

        public void UpdateFolders_rel(folders_rel currentfolders_rel)
        {
        }

        public void DeleteFolders_rel(folders_rel folders_rel)
        {
        }
        #endregion


        #region Folders_subscriptions

        public IQueryable<folders_subscriptions> GetFolders_subscriptions()
        {
            return ObjectContext.folders_subscriptions;
        }


        public void InsertFolders_subscriptions(folders_subscriptions folders_subscriptions)
        {
        }

        public void UpdateFolders_subscriptions(folders_subscriptions currentfolders_subscriptions)
        {
        }

        public void DeleteFolders_subscriptions(folders_subscriptions folders_subscriptions)
        {
        }
        #endregion


        #region Iframe

        public IQueryable<iframe> GetIframes()
        {
            return ObjectContext.iframes;
        }


        public void InsertIframe(iframe iframe)
        {
        }

        public void UpdateIframe(iframe currentiframe)
        {
        }

        public void DeleteIframe(iframe iframe)
        {
        }
        #endregion


        #region Import_maps

        public IQueryable<import_maps> GetImport_maps()
        {
            return ObjectContext.import_maps;
        }


        public void InsertImport_maps(import_maps import_maps)
        {
        }

        public void UpdateImport_maps(import_maps currentimport_maps)
        {
        }

        public void DeleteImport_maps(import_maps import_maps)
        {
        }
        #endregion


        #region Inbound_email

        public IQueryable<inbound_email> GetInbound_email()
        {
            return ObjectContext.inbound_email;
        }


        public void InsertInbound_email(inbound_email inbound_email)
        {
        }

        public void UpdateInbound_email(inbound_email currentinbound_email)
        {
        }

        public void DeleteInbound_email(inbound_email inbound_email)
        {
        }
        #endregion


        #region Inbound_email_autoreply

        public IQueryable<inbound_email_autoreply> GetInbound_email_autoreply()
        {
            return ObjectContext.inbound_email_autoreply;
        }


        public void InsertInbound_email_autoreply(inbound_email_autoreply inbound_email_autoreply)
        {
        }

        public void UpdateInbound_email_autoreply(inbound_email_autoreply currentinbound_email_autoreply)
        {
        }

        public void DeleteInbound_email_autoreply(inbound_email_autoreply inbound_email_autoreply)
        {
        }
        #endregion


        #region Inbound_email_cache_ts

        public IQueryable<inbound_email_cache_ts> GetInbound_email_cache_ts()
        {
            return ObjectContext.inbound_email_cache_ts;
        }


        public void InsertInbound_email_cache_ts(inbound_email_cache_ts inbound_email_cache_ts)
        {
        }

        public void UpdateInbound_email_cache_ts(inbound_email_cache_ts currentinbound_email_cache_ts)
        {
        }

        public void DeleteInbound_email_cache_ts(inbound_email_cache_ts inbound_email_cache_ts)
        {
        }
        #endregion


        public void UpdateInviteeInfo(InviteeInfo item)
        {
        }


        public void InsertLeadItem(LeadItem item)
        {
            var lead = new lead();
            MapToLead(item, lead);

            ObjectContext.Insert(lead);
            SaveEmailAddresses("Leads", item.Id, item.DateModified, item.EmailAddressBeans);
        }

        public void UpdateLeadItem(LeadItem item)
        {
            var lead = new lead();
            MapToLead(item, lead);

            ObjectContext.Update(lead);
            SaveEmailAddresses("Leads", item.Id, item.DateModified, item.EmailAddressBeans);
        }

    }
}
