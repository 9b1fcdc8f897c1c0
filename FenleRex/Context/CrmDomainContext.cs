/*
 * Keeps the email addresses linked to one record in step with an incoming list. For each item,
 * AddUpdateEmailAddress finds or creates a shared email_addresses row keyed by the uppercased
 * address and returns its id. SaveEmailAddresses then updates or inserts the link row tying that
 * id to the module and record id. After the loop, it passes any earlier non-deleted link that went
 * unmatched to DeleteEmailAddrBeanRel. SaveFileData copies a source file to the path returned by
 * Globals.GetFileFullPath.
 */
using System.Collections.Generic;
using System.Data;
using System.Data.Entity;
using System.Data.Entity.Core.Objects;
using System.Linq;
using FenleRex.Helpers;
using FenleRex.Web.Models;
using System.Data.Entity.Infrastructure;
using System;
using System.IO;

namespace FenleRex.Context
{
    public partial class CrmDomainContext
    {
        private void SaveEmailAddresses(string module, string id, DateTime? dateModified, IEnumerable<EmailAddressBeanItem> addresses)
        {
            // Loads the record's non-deleted links once, before any change; these are both the
            // candidates for matching and, at the end, for removal.
            var relemailAddresses = ObjectContext.email_addr_bean_rel.Where(e => e.bean_id == id && e.bean_module == module && e.deleted == false).ToList();
            // Holds ids of links matched by an incoming address, so the final loop can tell which
            // existing links are no longer wanted.
            List<string> processedBeans = new List<string>();
            foreach (EmailAddressBeanItem address in addresses)
            {
                var emailAddressId = AddUpdateEmailAddress(module, dateModified, address.EmailAddresses);
                // An empty id means the item had no usable address, so it creates no link; any
                // earlier link for it is removed below.
                if (!string.IsNullOrEmpty(emailAddressId))
                {
                    var belrel = relemailAddresses.Where(e => e.email_address_id == emailAddressId).FirstOrDefault();
                    if (belrel != null)
                    {
                        processedBeans.Add(belrel.id);
                        // Rewrites the link when the primary flag differs or reply-to is set, and
                        // reply-to is always cleared. For example, stored primary=true and
                        // reply_to=false with incoming Primary=true leads to no update.
                        if (belrel.primary_address.Value != address.Primary || belrel.reply_to_address.Value)
                        {
                            belrel.primary_address = address.Primary;
                            belrel.reply_to_address = false;
                            UpdateEmailAddrBeanRel(belrel);
                        }
                    }
                    else
                    {
                        // A new link gets a fresh GUID and uses dateModified for both timestamps.
                        belrel = new email_addr_bean_rel();
                        belrel.id = Guid.NewGuid().ToString();
                        belrel.email_address_id = emailAddressId;
                        belrel.bean_id = id;
                        belrel.bean_module = module;
                        belrel.primary_address = address.Primary;
                        belrel.reply_to_address = false;
                        belrel.date_created = dateModified;
                        belrel.date_modified = dateModified;
                        belrel.deleted = false;
                        InsertEmailAddrBeanRel(belrel);
                    }
                }
            }

            // Links loaded at the start whose id was never collected, such as one for an address
            // dropped from the list, are deleted.
            foreach (var element in relemailAddresses)
            {
                if (!processedBeans.Contains(element.id))
                    DeleteEmailAddrBeanRel(element);
            }
        }
        private string AddUpdateEmailAddress(string module, DateTime? dateModified, IEnumerable<EmailAddressItem> items)
        {
            // A null or empty list returns an empty id, which the caller treats as no address.
            if (items == null || items.Count() == 0)
            {
                return string.Empty;
            }
            // Only the first item is used and any further items are ignored.
            var address = items.FirstOrDefault();
            if (string.IsNullOrWhiteSpace(address.EmailAddress))
            {
                return string.Empty;
            }
            string emailAddrCaps = address.EmailAddress.ToUpper();
            var emailAddress = ObjectContext.email_addresses.Where(e => e.email_address_caps == emailAddrCaps && e.deleted == false).FirstOrDefault();
            // A found row with a blank id is treated as missing, and a new row is inserted.
            if (emailAddress == null || string.IsNullOrWhiteSpace(emailAddress.id))
            {
                emailAddress = new email_addresses();
                emailAddress.id = System.Guid.NewGuid().ToString();
                emailAddress.email_address = address.EmailAddress;
                emailAddress.email_address_caps = emailAddrCaps;
                emailAddress.date_created = dateModified;
                emailAddress.date_modified = dateModified;
                emailAddress.deleted = false;
                emailAddress.invalid_email = address.Invalid;
                emailAddress.opt_out = address.OptedOut;
                InsertEmailAddress(emailAddress);
            }
            else if (emailAddress.invalid_email != address.Invalid || emailAddress.opt_out != address.OptedOut)
            {
                // An existing row is written only when the invalid or opt-out flag changes; its
                // stored address text keeps its original casing.
                emailAddress.date_modified = dateModified;
                emailAddress.invalid_email = address.Invalid;
                emailAddress.opt_out = address.OptedOut;
                ObjectContext.Update(emailAddress);
            }
            return emailAddress.id;
        }
        private void SaveFileData(string fileName, string attachment)
        {
            // Nothing is copied when either the file name or the source path is blank.
            if (string.IsNullOrWhiteSpace(fileName) || string.IsNullOrWhiteSpace(attachment))
                return;
            try
            {
                var fullPath = Globals.GetFileFullPath(fileName);
                // Overwrites any file already at the target path; exceptions from resolving the
                // path or copying are caught and dropped, so the caller gets no failure signal.
                System.IO.File.Copy(attachment, fullPath, true);
            }
            catch (Exception)
            {
            }
        }
    }
    
}
