using System;
using System.ComponentModel.DataAnnotations;

namespace FenleRex.Web.Models
{
    /// <summary>
    /// Full opportunity record. AccountId is the account currently linked (used to find the old
    /// link on update); AccountName is the one to link; CampaignId carries the campaign name.
    /// </summary>
    public class OpportunityItem
    {
        [Key()]
        public string Id { get; set; }

        public string CreatedBy { get; set; }
        public string CreatedByUser { get; set; }
        public Nullable<DateTime> DateEntered { get; set; }

        public string ModifiedUserId { get; set; }
        public string ModifiedByUser { get; set; }
        public Nullable<DateTime> DateModified { get; set; }

        public string OpportunityName { get; set; }
        public string AccountId { get; set; }
        public string AccountName { get; set; }
        public string CurrencyId { get; set; }
        public Nullable<double> Amount { get; set; }
        public Nullable<double> AmountUSD { get; set; }
        public string OpportunityType { get; set; }
        public Nullable<DateTime> CloseDate { get; set; }
        public string LeadSource { get; set; }
        public string NextStep { get; set; }
        public string CampaignId { get; set; }
        public string SalesStage { get; set; }
        public string AssignedTo { get; set; }
        public Nullable<double> Probability { get; set; }
        public string Description { get; set; }
    }
}
