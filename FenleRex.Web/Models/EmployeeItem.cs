/*
 * Holds employee data in two shapes: EmployeeInfo, a short record of name, department, manager,
 * email, work phone, status and user, and EmployeeItem, the full record with audit fields, name
 * parts, title, phones, messenger details, one address and linked email-address entries. Both are
 * keyed by a string Id.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace FenleRex.Web.Models
{
    public class EmployeeInfo
    {
        [Key()]
        public string Id { get; set; }
        public string FullName { get; set; }
        public string Department { get; set; }
        public string ReportsTo { get; set; }
        public string EmailAddress { get; set; }
        public string PhoneWork { get; set; }
        public string EmployeeStatus { get; set; }
        public string User { get; set; }
    }

    public class EmployeeItem
    {
        [Key()]
        public string Id { get; set; }

        public string CreatedBy { get; set; }
        public string CreatedByUser { get; set; }
        /// <summary>
        /// Unlike the audit dates in AccountItem and ContactItem, these are non-nullable, so an
        /// unset date reads as DateTime.MinValue rather than null.
        /// </summary>
        public DateTime DateEntered { get; set; }
        
        public string ModifiedUserId { get; set; }
        public string ModifiedByUser { get; set; }
        public DateTime DateModified { get; set; }
        
        
        public string EmployeeStatus { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Title { get; set; }
        public string Department { get; set; }
        public string ReportsTo { get; set; }
        
        public string UserName { get; set; }
        public string PhoneWork { get; set; }
        public string PhoneMobile { get; set; }
        public string PhoneHome { get; set; }
        public string PhoneOther { get; set; }
        public string PhoneFax { get; set; }
        /// <summary>
        /// MessengerType and MessengerId are free strings, and nothing here ties one to the other.
        /// </summary>
        public string MessengerType { get; set; }
        public string MessengerId { get; set; }
        public string AddressStreet { get; set; }
        public string AddressCity { get; set; }
        public string AddressState { get; set; }
        public string AddressPostalCode { get; set; }
        public string AddressCountry { get; set; }
        public string Description { get; set; }


        private IEnumerable<EmailAddressBeanItem> emailAddressBeans;
        public IEnumerable<EmailAddressBeanItem> EmailAddressBeans
        {
            get
            {
                // As in the other full records, the getter creates, stores and returns an empty
                // list on first access, so it never returns null.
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
