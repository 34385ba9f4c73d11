/*
 * Process-wide static holders for the doctor, appointment type, status, room, location and SMS
 * template lists, plus one bool flag. Each starts null until code assigns it, and
 * AppointmentEditorModel copies these references when it is constructed.
 */
using System.Collections.ObjectModel;
using IxriRex.Models;
using Location = IxriRex.Models.Location;

namespace IxriRex.Data
{
	public static class Settings
	{
		
		public static ObservableCollection<Doctor> cDoctorEmpty { get; set; }

		public static ObservableCollection<Doctor> cDoctor { get; set; }

		public static ObservableCollection<AppointType> cTypes { get; set; }

		public static ObservableCollection<AppointType> cTypesAll { get; set; }

		public static ObservableCollection<AppointStatus> cStatus { get; set; }

		public static ObservableCollection<Room> cRooms { get; set; }

		public static ObservableCollection<Location> cLocations { get; set; }

		public static ObservableCollection<SMSTemp> cSMS { get; set; }

		public static bool bComingFromMainMenu { get; set; }

	}
}
