/*
 * Room entry pairing an ID with a display name.
 */
namespace IxriRex.Models
{
	public class Room
	{
		public int RoomID { get; set; }
		public string RoomName { get; set; }
	}
}
