/*
 * Doctor entry pairing an ID with a display name.
 */
namespace IxriRex.Models
{
	public class Doctor
	{
		public int DoctorID { get; set; }
		public string DoctorName { get; set; }
	}
}
