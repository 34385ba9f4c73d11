/*
 * Patient record with a telephone number and a default doctor's ID.
 */
namespace IxriRex.Models
{
	public class Patient
	{
        public int PatientID { get; set; }
		public string FullName { get; set; }
		public string Telephone { get; set; }
		public int DefaultDoctor { get; set; }
    }
}
