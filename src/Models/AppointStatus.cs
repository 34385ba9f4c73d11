/*
 * Pairs an appointment status ID with its display text.
 */
namespace IxriRex.Models
{
	public class AppointStatus
	{
		public int AppointmentStatusId { get; set; }
		public string AppointmentStatus { get; set; }
	}
}
