/*
 * Holds a short lead record keyed by a string Id: full name, status, account name, one email
 * address and user.
 */
using System.ComponentModel.DataAnnotations;

namespace FenleRex.Web.Models
{
    public class LeadInfo
	{
        [Key()]
        public string Id { get; set; }
        public string FullName { get; set; }
        public string Status { get; set; }
        public string AccountName { get; set; }
        public string EmailAddress { get; set; }
        public string User { get; set; }
	}
}
