using System;
using System.ComponentModel.DataAnnotations;

namespace FenleRex.Web.Models
{
    /// <summary>
    /// Change-log row of a record: the field changed (its stored name), the values before and
    /// after, who changed it (user name) and when (UTC).
    /// </summary>
    public class AuditInfo
    {
        [Key()]
        public string Id { get; set; }
        public string FieldName { get; set; }
        public string BeforeValue { get; set; }
        public string AfterValue { get; set; }
        public string ChangedBy { get; set; }
        public Nullable<DateTime> DateCreated { get; set; }
    }
}
