/*
 * Holds contact data in two shapes: ContactInfo, a short record of full name, title, account, one
 * email address, work phone and user, and ContactItem, the full record with audit fields, name
 * parts, phones, primary and alternate addresses and linked email-address entries. The short
 * record carries a single EmailAddress string, while the full one reaches its addresses through
 * EmailAddressBeans.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace FenleRex.Web.Models
{
    public class ContactInfo
    {
        [Key()]
        public string Id { get; set; }
        /// <summary>
        /// FullName is a single string here, while ContactItem splits the name into Salutation,
        /// FirstName and LastName. Nothing in these classes builds one form from the other.
        /// </summary>
        public string FullName { get; set; }
        public string Title { get; set; }
        public string AccountName { get; set; }
        public string EmailAddress { get; set; }
        public string PhoneWork { get; set; }
        public string User { get; set; }
    }

    public class ContactItem
    {
        [Key()]
        public string Id { get; set; }

        public string CreatedBy { get; set; }
        public string CreatedByUser { get; set; }
        public Nullable<DateTime> DateEntered { get; set; }

        public string ModifiedUserId { get; set; }
        public string ModifiedByUser { get; set; }
        public Nullable<DateTime> DateModified { get; set; }

        public string Salutation { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string AccountId { get; set; }
        public string AccountName { get; set; }
        public string LeadSource { get; set; }
        public string CampaignId { get; set; }
        public string Title { get; set; }
        public string Department { get; set; }
        public string ReportsTo { get; set; }
        /// <summary>
        /// DoNotCall is a nullable bool, so it has three states: true, false and unset.
        /// </summary>
        public Nullable<bool> DoNotCall { get; set; }
        public string PhoneWork { get; set; }
        public string PhoneMobile { get; set; }
        public string PhoneHome { get; set; }
        public string PhoneOther { get; set; }
        public string PhoneFax { get; set; }
        public Nullable<DateTime> Birthdate { get; set; }
        public string Assistant { get; set; }
        public string AssistantPhone { get; set; }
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


        private IEnumerable<EmailAddressBeanItem> emailAddressBeans;
        public IEnumerable<EmailAddressBeanItem> EmailAddressBeans
        {
            get
            {
                // The getter never returns null. On first access it stores and returns a new empty
                // list, so repeated gets yield the same instance, and after null is set the next
                // get creates a new one.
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
