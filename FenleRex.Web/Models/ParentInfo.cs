using System.ComponentModel.DataAnnotations;

namespace FenleRex.Web.Models
{
    /// <summary>
    /// The record an activity hangs under: its id and display name.
    /// </summary>
    public class ParentInfo
    {
        [Key()]
        public string Id { get; set; }
        public string ParentName { get; set; }
    }
}
