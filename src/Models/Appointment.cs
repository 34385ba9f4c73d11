/*
 * Row shape for an appointment stored with sqlite-net. It holds both the numeric IDs and the
 * display names of the doctor, type, status, location and room, plus customer, SMS and calendar
 * details.
 */
using SQLite;

namespace IxriRex.Models
{
    public class Appointment
    {
        /// <summary>
        /// SQLite assigns this key on insert, and sqlite-net writes it back to the property.
        /// </summary>
        [PrimaryKey, AutoIncrement, Unique]
        public int AppointmentID { get; set; }
        public int CustID { get; set; }
        public string AppointDateTimeStartEnd { get; set; }
        /// <summary>
        /// Kept as text, unlike the int duration on AppointType.
        /// </summary>
        public string DurationInMinutes { get; set; }
        public string CustomerName { get; set; }
        public string AppointmentTitle { get; set; }
        /// <summary>
        /// From and To are DateTime values beside the text date fields below, and nothing here
        /// keeps the two forms in step.
        /// </summary>
        public DateTime From { get; set; }
        public DateTime To { get; set; }
        public string AppointDateTime { get; set; }
        public string AppointDateTimeEnd { get; set; }
        public string Description { get; set; }

        public int DoctorID { get; set; }

        public string DoctorName { get; set; }

        public int AppointTypeID { get; set; }

        public string AppointmentType { get; set; }

        public int AppointStatusID { get; set; }

        public string AppointmentStatus { get; set; }

        public int LocationID { get; set; }

        public string Location { get; set; }

        public int RoomID { get; set; }

        public string Room { get; set; }

        public int SMSID { get; set; }

        public bool newCustomer { get; set; }

        public string Mobile { get; set; }

        public string CustomerIDNo { get; set; }

        public string DateOfBirth { get; set; }

        public bool sendSMS { get; set; }

        public string HasSMS { get; set; }

        public bool HasPatient { get; set; }

        public string Color { get; set; }

        public string SmsGuid { get; set; }

        public string GoogleCalendarId { get; set; }

    }
}
