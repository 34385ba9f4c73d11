/*
 * Location entry pairing an ID with a display name.
 */
namespace IxriRex.Models
{
	public class Location
	{
		public int LocationID { get; set; }
		public string LocationName { get; set; }
	}
}
