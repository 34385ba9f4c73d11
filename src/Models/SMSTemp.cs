/*
 * SMS template entry pairing a list ID with header text.
 */
namespace IxriRex.Models
{
	public class SMSTemp
	{
		public int SmsListID { get; set; }
		public string SmsHeader { get; set; }
	}
}
