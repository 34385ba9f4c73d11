/*
 * Calls SoapServiceClient directly against the service the tests configure, and once against an
 * address with nothing listening. The aim is to pin down both the parsed results and the fallback
 * values that callers check on failure. Each test creates a TestDevice with UsePreferences so the
 * client can read its settings, and disposes it at the end. The expected values (names, ids,
 * counts, colours) come from the seed data, and reminder and appointment times are set relative to
 * today. Insert, update and delete results are then checked by listing appointments or patients
 * again.
 */
using System.Globalization;

namespace IxriRex.Tests
{
    /// <summary>SoapServiceClient against the replacement service, and with none listening.</summary>
    public class ClientTests
    {
        /// <summary>
        /// The date part that the tests join with times, for example Today + " 00:00:00", when they
        /// ask for a day's reminders or appointments.
        /// </summary>
        static readonly string Today = DateTime.Today.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);

        [Fact]
        public async Task FailedCallsGiveTheFallbacksTheCallersTestFor()
        {
            using var device = new TestDevice().UsePreferences();
            // Overrides the service address with a loopback port the test expects nothing to
            // answer on, so every call below fails.
            Microsoft.Maui.Storage.Preferences.Default.Set("ServiceUrl", "http://127.0.0.1:9/SoapService");
            var client = new SoapServiceClient();

            // On failure, list calls give null, insert gives "-1", delete gives false and login
            // gives (false, "", "-1"). Callers test for exactly these values.
            Assert.Null(await client.GetDoctors("clinic", "1"));
            Assert.Null(await client.GetUsers("clinic"));
            Assert.Null(await client.GetPatientData("clinic", 1, 15, ""));
            Assert.Null(await client.GetAppointments("clinic", Today + " 00:00:00", Today + " 23:59:59", "-1", "1", "Week"));
            Assert.Equal("-1", await InsertAsync(client, "-1", "false"));
            Assert.False(await client.DeleteAppointment("clinic", "1", "1", "", "doctor"));
            Assert.Equal((false, "", "-1"), await client.GetLoginCredentialsAsync("doctor", "doctor123"));
        }

        [Fact]
        public async Task LoginGivesTheDatabaseAndLoginIdAsRefValues()
        {
            using var device = new TestDevice().UsePreferences();
            var client = new SoapServiceClient();
            string database = null;
            int loginId = 0;

            // The ref form fills the database name and the numeric login ID. The async form below
            // returns the login ID as text.
            Assert.True(await client.GetLoginCredentials("reception", "reception123", ref database, ref loginId));
            Assert.Equal(("clinic", 2), (database, loginId));
            Assert.Equal((true, "clinic", "1"), await client.GetLoginCredentialsAsync("doctor", "doctor123"));
            // A valid user name with another user's password is refused.
            Assert.False(await client.GetLoginCredentials("doctor", "reception123", ref database, ref loginId));
        }

        [Fact]
        public async Task LookupListsReachTheModelsWholeFromTheNamedDatabaseOnly()
        {
            using var device = new TestDevice().UsePreferences();
            var client = new SoapServiceClient();

            var doctors = await client.GetDoctors("clinic", "1");
            // The doctors arrive in the service's order, not sorted.
            Assert.Equal(["Dr. Anna Pavlou", "Dr. George Nicolaou", "Dr. Elena Markou"], doctors.Select(d => d.DoctorName));
            var type = (await client.GetAppointTypes("clinic")).Single(t => t.Name == "Filling");
            Assert.Equal((4, 60, "#8E24AA", 2), (type.AppointTypeId, type.DurationInMinutes, type.Color, type.DoctorId));
            Assert.Equal("Confirmed", (await client.GetAppointStatus("clinic")).Single(s => s.AppointmentStatusId == 2).AppointmentStatus);
            Assert.Equal("Room 2", (await client.GetRooms("clinic"))[1].RoomName);
            Assert.Equal("Limassol", (await client.GetLocations("clinic")).Single(l => l.LocationID == 2).LocationName);
            Assert.Equal("Confirmation", (await client.GetSMSTemp("clinic")).Single(s => s.SmsListID == 2).SmsHeader);
            var user = (await client.GetUsers("clinic")).Single(u => u.UserName == "reception");
            Assert.Equal((2, 2), (user.LoginID, user.DoctorID));

            // An unknown database gives empty lists, not null. Null is kept for failed calls.
            Assert.Empty(await client.GetDoctors("elsewhere", "1"));
            Assert.Empty(await client.GetUsers("elsewhere"));
        }

        [Fact]
        public async Task PatientsComePagedByNameAndSearchedByNameOrPhone()
        {
            using var device = new TestDevice().UsePreferences();
            var client = new SoapServiceClient();

            // Twenty patients are split into pages of 15, giving 15 and then 5. The two pages
            // joined must already be in ordinal name order.
            var first = await client.GetPatientData("clinic", 1, 15, "");
            var second = await client.GetPatientData("clinic", 2, 15, "");
            Assert.Equal(15, first.Count);
            Assert.Equal(5, second.Count);
            Assert.Equal(first.Concat(second).Select(p => p.FullName).Order(StringComparer.Ordinal), first.Concat(second).Select(p => p.FullName));
            // The search ignores case and matches inside the name, so "petr" finds both
            // "Constantinou Petros" and "Petrov Sergei".
            Assert.Equal(["Constantinou Petros", "Petrov Sergei"], (await client.GetPatientData("clinic", 1, 15, "petr")).Select(p => p.FullName));
            // The same search field also matches telephone numbers.
            var byPhone = Assert.Single(await client.GetPatientData("clinic", 1, 15, "99101112"));
            Assert.Equal((2, "Charalambous Nikos", 2), (byPhone.PatientID, byPhone.FullName, byPhone.DefaultDoctor));
        }

        [Fact]
        public async Task RemindersAreThoseToTheUserBetweenTheTimes()
        {
            using var device = new TestDevice().UsePreferences();
            var client = new SoapServiceClient();
            string tomorrow = DateTime.Today.AddDays(1).ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);

            var today = Assert.Single(await client.GetReminders("clinic", "doctor", "1", Today + " 00:00:00", Today + " 23:59:59"));
            Assert.Equal((1, "reception", "08:00", Today), (today.AlertId, today.FromUser, today.AlertTime, today.AlertDate));
            Assert.Equal(3, Assert.Single(await client.GetReminders("clinic", "doctor", "1", tomorrow + " 00:00:00", tomorrow + " 23:59:59")).AlertId);
            // Starting the window at 08:30 excludes today's 08:00 reminder, so reminders are
            // filtered by time of day and not only by date.
            Assert.Empty(await client.GetReminders("clinic", "doctor", "1", Today + " 08:30:00", Today + " 23:59:59"));
        }

        [Fact]
        public async Task AppointmentsAreListedAddedUpdatedAndDeleted()
        {
            using var device = new TestDevice().UsePreferences();
            var client = new SoapServiceClient();
            string from = Today + " 00:00:00", to = Today + " 23:59:59";

            var today = await client.GetAppointments("clinic", from, to, "-1", "1", "Day");
            var first = today.Single(a => a.AppointmentID == 1);
            Assert.Equal(DateTime.Today.AddHours(9), first.From);
            Assert.Equal(DateTime.Today.AddHours(9.5), first.To);
            Assert.Equal(("Dr. Anna Pavlou", "Consultation", "Booked", "#1E88E5", "Nicosia", "Room 1", "Andreou Maria", ""),
                (first.DoctorName, first.AppointmentType, first.AppointmentStatus, first.Color, first.Location, first.Room, first.CustomerName, first.GoogleCalendarId));
            Assert.Equal([2], (await client.GetAppointments("clinic", from, to, "2", "1", "Day")).Select(a => a.AppointmentID));

            string added = await InsertAsync(client, "-1", "false");
            // A new appointment (id "-1") gets "6", one past the highest existing appointment id.
            Assert.Equal("6", added);
            // Updating an existing appointment returns its own id. An id that does not exist, such
            // as 99, is refused with "-1".
            Assert.Equal("1", await InsertAsync(client, "1", "false"));
            Assert.Equal("-1", await InsertAsync(client, "99", "false"));
            var changed = (await client.GetAppointments("clinic", from, to, "-1", "1", "Day")).Single(a => a.AppointmentID == 1);
            Assert.Equal(("Checkup", DateTime.Today.AddHours(16), "Surgery", "Andreou Maria"), (changed.AppointmentTitle, changed.From, changed.AppointmentType, changed.CustomerName));

            // With the new-customer flag set, a patient is created from the booking: the title
            // becomes the name and the doctor becomes the default doctor. It is found by its
            // mobile number, and the booked appointment must point at it through CustID.
            string booked = await InsertAsync(client, "-1", "true");
            var customer = Assert.Single(await client.GetPatientData("clinic", 1, 15, "99555000"));
            Assert.Equal(("Checkup", 3), (customer.FullName, customer.DefaultDoctor));
            Assert.Equal(customer.PatientID, (await client.GetAppointments("clinic", from, to, "3", "1", "Day")).Single(a => a.AppointmentID.ToString() == booked).CustID);

            Assert.True(await client.DeleteAppointment("clinic", added, "3", "", "doctor"));
            // Deleting the same id a second time fails because it is already gone.
            Assert.False(await client.DeleteAppointment("clinic", added, "3", "", "doctor"));
            Assert.DoesNotContain(await client.GetAppointments("clinic", from, to, "-1", "1", "Day"), a => a.AppointmentID.ToString() == added);
        }

        /// <summary>
        /// Books the same 16:00–17:30 "Checkup" slot today with fixed details (mobile 99555000, ID
        /// number X123, Nicosia Room 1). Only the appointment id and the new-customer flag vary
        /// between calls.
        /// </summary>
        static Task<string> InsertAsync(SoapServiceClient client, string appointmentId, string newCustomer) =>
            client.InsertNewAppointment("clinic", "-1", appointmentId, Today + " 16:00", Today + " 17:30", "Checkup", "Notes", "1", "6",
                "N", "N", "", "", "", -1, newCustomer, "", "3", "doctor", "false", "", "X123", "1980-05-04 00:00", "Nicosia", "Room 1",
                "99555000", "", "", "", "", "", "", "", "", "", "0", "N");
    }
}
