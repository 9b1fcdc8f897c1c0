using System.ComponentModel.DataAnnotations;

namespace FenleRex.Web.Models
{
    /// <summary>
    /// One row of the 'tracker' config category; Id is the row's position in the result.
    /// </summary>
    public class TrackerSettingsInfo
    {
        [Key()]
        public string Id { get; set; }
        public string Name { get; set; }
        public string Value { get; set; }
    }
}
