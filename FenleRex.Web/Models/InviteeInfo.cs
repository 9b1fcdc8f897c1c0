using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace FenleRex.Web.Models
{
	/// <summary>
	/// Candidate invitee row; IsAdded tells whether the person is already on the invite list.
	/// </summary>
	public class InviteeInfo : INotifyPropertyChanged
    {
        [Key()]
        public string Id { get; set; }
        public string ParentType { get; set; }
        public string Subject { get; set; }
        public string UserName { get; set; }
        public string EmailAddress { get; set; }
        public string PhoneWork { get; set; }
        /// <summary>
        /// A new row starts as not added; a change is announced, so the invitee grid shows it.
        /// </summary>
        public bool IsAdded
        {
            get { return isAdded; }
            set { isAdded = value; var handler = PropertyChanged; if (handler != null) handler(this, new PropertyChangedEventArgs("IsAdded")); }
        }
        private bool isAdded;

        public event PropertyChangedEventHandler PropertyChanged;
	}
}
