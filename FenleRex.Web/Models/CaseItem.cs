/*
 * Holds the full record of one case: audit fields, case number, priority, status, type, subject,
 * assignee, the related account by id and name, description and resolution. It is keyed by a
 * string Id.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace FenleRex.Web.Models
{
    public class CaseItem
    {
        [Key()]
        public string Id { get; set; }

        public string CreatedBy { get; set; }
        public string CreatedByUser { get; set; }
        public Nullable<DateTime> DateEntered { get; set; }

        public string ModifiedUserId { get; set; }
        public string ModifiedByUser { get; set; }
        public Nullable<DateTime> DateModified { get; set; }
        
        /// <summary>
        /// CaseNumber is a non-nullable int, so it reads 0 until it is set.
        /// </summary>
        public int CaseNumber { get; set; }
        public string Priority { get; set; }
        public string Status { get; set; }
        public string CaseType { get; set; }
        public string Subject { get; set; }
        public string AssignedTo { get; set; }
        public string AccountId { get; set; }
        public string AccountName { get; set; }
        public string Description { get; set; }
        public string Resolution { get; set; }
    }
}
