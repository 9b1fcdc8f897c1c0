using System.ComponentModel.DataAnnotations;

namespace FenleRex.Web.Models
{
    /// <summary>
    /// List row for cases; User is a display string.
    /// </summary>
    public class CaseInfo
    {
        [Key()]
        public string Id { get; set; }
        public int CaseNumber { get; set; }
        public string Subject { get; set; }
        public string AccountName { get; set; }
        public string Priority { get; set; }
        public string Status { get; set; }
        public string User { get; set; }
    }
}
