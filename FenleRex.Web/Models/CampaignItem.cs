/*
 * Holds campaign data in two shapes: CampaignInfo, a short record of name, status, type, end date
 * and user, and CampaignItem, the full record that adds audit fields, start date, assignee, money
 * figures, impressions and objective. Both are keyed by a string Id.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace FenleRex.Web.Models
{
    public class CampaignInfo
    {
        [Key()]
        public string Id { get; set; }
        public string CampaignName { get; set; }
        public string Status { get; set; }
        public string CampaignType { get; set; }
        public Nullable<DateTime> EndDate { get; set; }
        public string User { get; set; }
    }

    public class CampaignItem
    {
        [Key()]
        public string Id { get; set; }

        public string CreatedBy { get; set; }
        public string CreatedByUser { get; set; }
        public Nullable<DateTime> DateEntered { get; set; }

        public string ModifiedUserId { get; set; }
        public string ModifiedByUser { get; set; }
        public Nullable<DateTime> DateModified { get; set; }

        public string CampaignName { get; set; }
        public string Status { get; set; }
        public Nullable<DateTime> StartDate { get; set; }
        public Nullable<DateTime> EndDate { get; set; }
        public string CampaignType { get; set; }
        public string AssignedTo { get; set; }
        /// <summary>
        /// The money fields are nullable doubles stored alongside a CurrencyId string. The model
        /// does no conversion, so each amount is read in whatever currency that id names.
        /// </summary>
        public string CurrencyId { get; set; }
        public Nullable<double> Budget { get; set; }
        public Nullable<double> ExpectedRevenue { get; set; }
        public Nullable<int> Impressions { get; set; }
        public Nullable<double> ActualCost { get; set; }
        public Nullable<double> ExpectedCost { get; set; }
        public string Objective { get; set; }
        public string Description { get; set; }
    }
}
