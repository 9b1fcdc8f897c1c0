/*
 * Holds a short opportunity record keyed by a string Id: name, account name, sales stage, a
 * nullable amount, a nullable close date and user.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace FenleRex.Web.Models
{
	public class OpportunityInfo
    {
        [Key()]
        public string Id { get; set; }
        public string OpportunityName { get; set; }
        public string AccountName { get; set; }
        public string SalesStage { get; set; }
        public Nullable<double> AmountUSD { get; set; }
        public Nullable<DateTime> CloseDate { get; set; }
        public string User { get; set; }
	}
}
