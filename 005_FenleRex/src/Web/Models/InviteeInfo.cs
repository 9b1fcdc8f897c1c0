using System.ComponentModel.DataAnnotations;

namespace FenleRex.Web.Models
{
	/// <summary>
	/// Candidate invitee row; IsAdded tells whether the person is already on the invite list.
	/// </summary>
	public class InviteeInfo
    {
        [Key()]
        public string Id { get; set; }
        public string ParentType { get; set; }
        public string Subject { get; set; }
        public string UserName { get; set; }
        public string EmailAddress { get; set; }
        public string PhoneWork { get; set; }
        /// <summary>
        /// Plain bool, so a new row starts as not added.
        /// </summary>
        public bool IsAdded { get; set; }
	}
}
