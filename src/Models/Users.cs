/*
 * User record linking a user name to a login ID and a doctor ID.
 */
namespace IxriRex.Models
{
	public class Users
	{
		public int DoctorID { get; set; }
		public string UserName { get; set; }
		public int LoginID { get; set; }
	}
}
