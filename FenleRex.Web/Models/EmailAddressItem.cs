/*
 * Models email addresses linked to records. EmailAddressBeanItem ties a BeanId to an
 * EmailAddressId with a Primary flag and carries its EmailAddressItem entries, and each entry
 * holds the address with opted-out and invalid flags.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace FenleRex.Web.Models
{
    public class EmailAddressBeanItem
    {
        [Key()]
        public string Id { get; set; }
        public string BeanId { get; set; }
        public string EmailAddressId { get; set; }
        public bool Primary { get; set; }

        private IEnumerable<EmailAddressItem> emailAddresses;
        public IEnumerable<EmailAddressItem> EmailAddresses
        {
            get
            {
                // Lazily creates and stores an empty list, so the getter never returns null.
                if (emailAddresses == null)
                {
                    emailAddresses = new List<EmailAddressItem>();
                }
                return emailAddresses;
            }
            set
            {
                emailAddresses = value;
            }
        }
    }

    public class EmailAddressItem
    {
        [Key()]
        public string Id { get; set; }
        public string EmailAddress { get; set; }
        public bool OptedOut { get; set; }
        public bool Invalid { get; set; }
    }
}
