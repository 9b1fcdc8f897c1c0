/*
 * Two shapes of a release: ReleaseInfo, the light row of the release list, and ReleaseItem, the
 * full record, which adds creator and modifier fields with their timestamps.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace FenleRex.Web.Models
{
    /// <summary>
    /// List row for releases, in list order.
    /// </summary>
    public class ReleaseInfo
    {
        [Key()]
        public string Id { get; set; }
        public string ReleaseName { get; set; }
        public string Status { get; set; }
        /// <summary>
        /// Nullable, so a release can have no list position at all.
        /// </summary>
        public Nullable<int> ListOrder { get; set; }
    }

    public class ReleaseItem
    {
        [Key()]
        public string Id { get; set; }

        public string CreatedBy { get; set; }
        public string CreatedByUser { get; set; }
        public Nullable<DateTime> DateEntered { get; set; }

        public string ModifiedUserId { get; set; }
        public string ModifiedByUser { get; set; }
        public Nullable<DateTime> DateModified { get; set; }

        public string ReleaseName { get; set; }
        public string Status { get; set; }
        /// <summary>
        /// The same nullable position as on the list row.
        /// </summary>
        public Nullable<int> ListOrder { get; set; }
    }
}
