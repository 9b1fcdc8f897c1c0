/*
 * Holds one lead as flat Pascal-cased properties, together with its email address items. Besides
 * the id columns of the lead table, it carries CreatedByUser and ModifiedByUser, which have no
 * counterpart among the lead entity's columns. The EmailAddressBeans getter never returns null,
 * because it creates an empty list when the backing field is unset.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace FenleRex.Web.Models
{
    /// <summary>
    /// Full lead record; CampaignId carries the campaign name and AssignedTo the user name, which
    /// the context resolves to ids when it saves.
    /// </summary>
    public class LeadItem
    {
        [Key()]
        public string Id { get; set; }

        public string CreatedBy { get; set; }
        public string CreatedByUser { get; set; }
        public Nullable<DateTime> DateEntered { get; set; }

        public string ModifiedUserId { get; set; }
        public string ModifiedByUser { get; set; }
        public Nullable<DateTime> DateModified { get; set; }

        public string LeadSource { get; set; }
        public string Status { get; set; }
        public string CampaignId { get; set; }
        public string LeadSourceDescription { get; set; }
        public string StatusDescription { get; set; }
        public string ReferedBy { get; set; }
        public string Salutation { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string AccountName { get; set; }
        public string Title { get; set; }
        public string Department { get; set; }
        public string PhoneWork { get; set; }
        public string PhoneMobile { get; set; }
        public string PhoneHome { get; set; }
        public string PhoneOther { get; set; }
        public string PhoneFax { get; set; }
        public Nullable<bool> DoNotCall { get; set; }
        public string AssignedTo { get; set; }

        public string PrimaryStreet { get; set; }
        public string PrimaryCity { get; set; }
        public string PrimaryState { get; set; }
        public string PrimaryPostalCode { get; set; }
        public string PrimaryCountry { get; set; }

        public string AltStreet { get; set; }
        public string AltCity { get; set; }
        public string AltState { get; set; }
        public string AltPostalCode { get; set; }
        public string AltCountry { get; set; }
        public string Description { get; set; }

        /// <summary>
        /// Backing field for EmailAddressBeans; it stays null until the getter runs or a value is
        /// assigned.
        /// </summary>
        private IEnumerable<EmailAddressBeanItem> emailAddressBeans;
        public IEnumerable<EmailAddressBeanItem> EmailAddressBeans
        {
            get
            {
                // After the property is set to null, the next read yields a new empty list, so
                // callers can enumerate without a null check. That list is stored in the field, so
                // later reads return the same instance.
                if (emailAddressBeans == null)
                {
                    emailAddressBeans = new List<EmailAddressBeanItem>();
                }
                return emailAddressBeans;
            }
            set
            {
                // Only the reference is stored, so later changes made to the caller's collection
                // show through this property.
                emailAddressBeans = value;
            }
        }
    }
}
