/*
 * Holds account data in two shapes: AccountInfo, a short record of name, city, phone and user, and
 * AccountItem, the full record with audit fields, billing and shipping addresses and linked
 * email-address entries. Both are plain property bags keyed by a string Id through the
 * DataAnnotations Key attribute, and neither checks its values.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace FenleRex.Web.Models
{
    public class AccountInfo
    {
        [Key()]
        public string Id { get; set; }
        public string AccountName { get; set; }
        public string City { get; set; }
        public string Phone { get; set; }
        public string User { get; set; }
    }

    /// <summary>
    /// Audit dates are nullable, so an unset DateEntered or DateModified reads as null rather than
    /// DateTime.MinValue. Employees and AnnualRevenue are strings, so no numeric checks apply to
    /// them.
    /// </summary>
    public class AccountItem
    {
        [Key()]
        public string Id { get; set; }

        public string CreatedBy { get; set; }
        public string CreatedByUser { get; set; }
        public Nullable<DateTime> DateEntered { get; set; }

        public string ModifiedUserId { get; set; }
        public string ModifiedByUser { get; set; }
        public Nullable<DateTime> DateModified { get; set; }

        public string AccountName { get; set; }
        public string PhoneOffice { get; set; }
        public string Website { get; set; }
        public string PhoneFax { get; set; }
        public string TickerSymbol { get; set; }
        public string PhoneOther { get; set; }
        public string ParentId { get; set; }
        public string Employees { get; set; }
        public string Ownership { get; set; }
        public string Rating { get; set; }
        public string Industry { get; set; }
        public string SICCode { get; set; }
        public string AccountType { get; set; }
        public string AnnualRevenue { get; set; }
        public string AssignedTo { get; set; }

        public string BillingStreet { get; set; }
        public string BillingCity { get; set; }
        public string BillingState { get; set; }
        public string BillingPostalCode { get; set; }
        public string BillingCountry { get; set; }

        public string ShippingStreet { get; set; }
        public string ShippingCity { get; set; }
        public string ShippingState { get; set; }
        public string ShippingPostalCode { get; set; }
        public string ShippingCountry { get; set; }
        public string Description { get; set; }

        private IEnumerable<EmailAddressBeanItem> emailAddressBeans;
        public IEnumerable<EmailAddressBeanItem> EmailAddressBeans
        {
            get
            {
                // Lazily creates an empty list so callers can enumerate without a null check. The
                // list is stored, so later gets return that same instance, and setting null makes
                // the next get create a fresh empty one.
                if (emailAddressBeans == null)
                {
                    emailAddressBeans = new List<EmailAddressBeanItem>();
                }
                return emailAddressBeans;
            }
            set
            {
                emailAddressBeans = value;
            }
        }
    }
}
