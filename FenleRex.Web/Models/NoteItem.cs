/*
 * Holds note data in two shapes: NoteInfo, a short record with a nullable LastModified time, and
 * NoteItem, the full record with audit fields, a parent given as type, id and name, an attachment
 * and the note text. Both are keyed by a string Id.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace FenleRex.Web.Models
{
    public class NoteInfo
    {
        [Key()]
        public string Id { get; set; }
        public string Subject { get; set; }
        public string Contact { get; set; }
        public string RelatedTo { get; set; }
        public string Attachment { get; set; }
        public Nullable<DateTime> LastModified { get; set; }
    }

    public class NoteItem
    {
        [Key()]
        public string Id { get; set; }

        public string CreatedBy { get; set; }
        public string CreatedByUser { get; set; }
        /// <summary>
        /// These audit dates are non-nullable, so an unset one reads as DateTime.MinValue.
        /// </summary>
        public DateTime DateEntered { get; set; }

        public string ModifiedUserId { get; set; }
        public string ModifiedByUser { get; set; }
        public DateTime DateModified { get; set; }

        public string Subject { get; set; }
        public string Contact { get; set; }
        public string ParentType { get; set; }
        public string ParentId { get; set; }
        public string ParentName { get; set; }
        public string Attachment { get; set; }
        public string Note { get; set; }
    }
}
