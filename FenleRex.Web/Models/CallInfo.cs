using System;
using System.ComponentModel.DataAnnotations;

namespace FenleRex.Web.Models
{
    /// <summary>
    /// List row for calls; StartDate is UTC and User is a display string.
    /// </summary>
    public class CallInfo
    {
        [Key()]
        public string Id { get; set; }
        public string Status { get; set; }
        public string Direction { get; set; }
        public string Subject { get; set; }
        public string Contact { get; set; }
        public string RelatedTo { get; set; }
        public Nullable<DateTime> StartDate { get; set; }
        public string User { get; set; }
    }
}
