/*
 * User shapes at three sizes: UserInfo for list rows, UserItem for the full record with its audit
 * fields, contact details and e-mail address beans, and WebUserInfo for the signed-in user, which
 * is keyed on UserId rather than Id. The only logic is UserItem's lazily created e-mail list.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace FenleRex.Web.Models
{
    /// <summary>
    /// List row for users.
    /// </summary>
    public class UserInfo
    {
        [Key()]
        public string Id { get; set; }
        public string FullName { get; set; }
        public string UserName { get; set; }
        public string Department { get; set; }
        public string EmailAddress { get; set; }
        public string PhoneWork { get; set; }
        public string Status { get; set; }
        public bool IsAdmin { get; set; }
    }

    /// <summary>
    /// Full user record; ReportsTo carries the manager's user name. UserHash is the password hash.
    /// </summary>
    public class UserItem
    {
        [Key()]
        public string Id { get; set; }

        public string CreatedBy { get; set; }
        public string CreatedByUser { get; set; }
        public Nullable<DateTime> DateEntered { get; set; }

        public string ModifiedUserId { get; set; }
        public string ModifiedByUser { get; set; }
        public Nullable<DateTime> DateModified { get; set; }

        public string UserName { get; set; }
        public string UserHash { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string UserStatus { get; set; }
        /// <summary>
        /// Nullable here, while UserInfo.IsAdmin is a plain bool, so code that copies between the
        /// two shapes must pick a value for null.
        /// </summary>
        public Nullable<bool> IsAdmin { get; set; }
        public string Title { get; set; }
        public string Department { get; set; }
        public string ReportsTo { get; set; }

        public string PhoneWork { get; set; }
        public string PhoneMobile { get; set; }
        public string PhoneHome { get; set; }
        public string PhoneOther { get; set; }
        public string PhoneFax { get; set; }
        public string MessengerType { get; set; }
        public string MessengerId { get; set; }
        public string AddressStreet { get; set; }
        public string AddressCity { get; set; }
        public string AddressState { get; set; }
        public string AddressPostalCode { get; set; }
        public string AddressCountry { get; set; }
        public string Description { get; set; }

        /// <summary>
        /// Backing field for EmailAddressBeans. It stays null until the getter first runs or a
        /// value is set.
        /// </summary>
        private IEnumerable<EmailAddressBeanItem> emailAddressBeans;
        public IEnumerable<EmailAddressBeanItem> EmailAddressBeans
        {
            get
            {
                // The getter never returns null. The first read without a list creates an empty
                // one and keeps it, so callers can enumerate or add without a null check. Setting
                // null is allowed, and the next read creates a fresh empty list.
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

    /// <summary>
    /// The signed-in user (AppHelper.CurrentUser).
    /// </summary>
    public class WebUserInfo
    {
        /// <summary>
        /// Keyed on UserId, not on Id as in the other user shapes.
        /// </summary>
        [Key()]
        public string UserId { get; set; }
        public string UserName { get; set; }
        public string FullName { get; set; }
        public bool IsAdmin { get; set; }
    }
}
