/*
 * Holds currency data in two shapes: CurrencyInfo, the listing fields, and CurrencyItem, which
 * adds the creator and the entry and modification dates. ConversionRate is a non-nullable double
 * that reads 0 until set, and the dates are non-nullable DateTime values that default to
 * DateTime.MinValue.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace FenleRex.Web.Models
{
    public class CurrencyInfo
    {
        [Key()]
        public string Id { get; set; }
        public string CurrencyName { get; set; }
        public string ISO4217 { get; set; }
        public string Symbol { get; set; }
        public double ConversionRate { get; set; }
        public string Status { get; set; }
    }

    public class CurrencyItem
    {
        [Key()]
        public string Id { get; set; }

        public string CreatedBy { get; set; }
        public string CreatedByUser { get; set; }
        public DateTime DateEntered { get; set; }

        public DateTime DateModified { get; set; }

        public string CurrencyName { get; set; }
        public string ISO4217 { get; set; }
        public string Symbol { get; set; }
        public double ConversionRate { get; set; }
        public string Status { get; set; }
    }
}
