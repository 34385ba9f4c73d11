/*
 * Appointment type entry with duration, ordering index, color and the ID of its doctor.
 */
namespace IxriRex.Models
{
	public class AppointType
	{
		public int AppointTypeId { get; set; }
		public string Name { get; set; }
        public int DurationInMinutes { get; set; }
        public int AppointIndex { get; set; }
        public int AppointColorId { get; set; }
		public string Color { get; set; }
        public int DoctorId { get; set; }
    }
}
