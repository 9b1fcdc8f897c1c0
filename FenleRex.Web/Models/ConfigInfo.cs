/*
 * Holds one configuration entry as category, name and value strings, with no key attribute.
 */
using System.ComponentModel.DataAnnotations;

namespace FenleRex.Web.Models
{
	public class ConfigInfo
	{
		public string category { get; set; }
        public string name { get; set; }
        public string value { get; set; }
	}
}
