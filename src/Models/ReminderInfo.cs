/*
 * Plain data for a reminder alert. Every field other than AlertId is a string, including the time,
 * the date and the flags.
 */
namespace IxriRex.Models
{
	public class ReminderInfo
	{
		public int AlertId { get; set; }
		public string Alert { get; set; }
		public string FromUser { get; set; }
		public string ToUser { get; set; }
		public string AlertTime { get; set; }
		public string AlertShow { get; set; }
		public string IsPrivate { get; set; }
		public string GuidId { get; set; }
		public string AlertType { get; set; }
		public string AlertDate { get; set; }

	}
}
