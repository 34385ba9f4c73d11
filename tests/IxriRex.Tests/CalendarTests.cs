/*
 * Drives a TestDevice through the app's appointments calendar and its editor popup and asserts on
 * the text that each Do call returns. Every test first logs in and taps Appointments through
 * OpenCalendar, then sends commands such as tap, type, pick, show and back. It checks the rendered
 * controls, the scheduler's listed appointments and any "ALERT :" lines. Some tests also query the
 * service with SoapServiceClient, to confirm that a save or delete reached it and did not only
 * change the screen. The expected names, times and colours come from seed data placed relative to
 * today, so the tests build every date from DateTime.Today.
 */
using System.Globalization;
using IxriRex.Data;

namespace IxriRex.Tests
{
    /// <summary>Jobs 6 to 9: the appointments calendar and its editor.</summary>
    public class CalendarTests
    {
        /// <summary>
        /// Formats a date offset from today the way the dump prints appointment days and the way
        /// the service takes them. For example, Day(0) + " 00:00:00" to Day(0) + " 23:59:59" covers
        /// all of today.
        /// </summary>
        static string Day(int days) => DateTime.Today.AddDays(days).ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);

        /// <summary>
        /// Returns a started device that is already on the calendar page. The caller owns it and
        /// disposes it with using.
        /// </summary>
        static TestDevice OpenCalendar()
        {
            var device = new TestDevice().Start();
            device.LogIn();
            device.Do("tap Appointments");
            return device;
        }

        [Fact]
        public void CalendarShowsTheVisibleDatesAndReloadsWhenTheyOrTheViewChange()
        {
            using var device = OpenCalendar();
            string week = device.Do("show");
            Assert.Contains($"Scheduler Scheduler: Week ", week);
            Assert.Contains($"  {Day(0)} 09:00-09:30 Andreou Maria (#1E88E5)\n  {Day(0)} 11:00-12:00 Charalambous Nikos (#FB8C00)", week);
            Assert.DoesNotContain("Demetriou Sofia", week);

            // Typing a date into the scheduler moves its display date ten days ahead. The calendar
            // must then load that range again: Demetriou Sofia appears there, and today's Andreou
            // Maria drops out.
            string later = device.Do($"type Scheduler {Day(10)}", "show");
            Assert.Contains($"  {Day(10)} 13:00-14:00 Demetriou Sofia (#8E24AA)", later);
            Assert.DoesNotContain("Andreou Maria", later);

            // The display date goes back to today before the switch to Day view, so the header
            // gives the same day as both start and end, followed by the 09:00 appointment.
            string day = device.Do($"type Scheduler {Day(0)}", "pick Scheduler Day", "show");
            Assert.Contains($"Scheduler Scheduler: Day {Day(0)} to {Day(0)}\n  {Day(0)} 09:00", day);

            // The expected month start counts back from the 1st to a Sunday. If the 1st is a
            // Wednesday (DayOfWeek 3), the view is expected to begin three days earlier.
            var first = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);
            string month = device.Do("pick Scheduler Month", "show");
            Assert.Contains($"Scheduler Scheduler: Month {first.AddDays(-(int)first.DayOfWeek):yyyy-MM-dd} to ", month);
            Assert.Contains("Andreou Maria", month);
        }

        [Fact]
        public void DoctorFilterShowsOneDoctorsAppointmentsAndTypes()
        {
            using var device = OpenCalendar();
            string filtered = device.Do("pick selectedDoctorTextFilter Dr. George Nicolaou", "show");
            Assert.Contains("Charalambous Nikos", filtered);
            Assert.DoesNotContain("Andreou Maria", filtered);
            // Picking a doctor also narrows Settings.cTypes to that doctor's appointment types, in
            // this order. Clearing the pick below restores all six.
            Assert.Equal(["Cleaning", "Filling"], Settings.cTypes.Select(t => t.Name));

            // A pick with no item clears the doctor filter, so appointments of every doctor show
            // again.
            string all = device.Do("pick selectedDoctorTextFilter", "show");
            Assert.Contains("Charalambous Nikos", all);
            Assert.Contains("Andreou Maria", all);
            Assert.Equal(6, Settings.cTypes.Count);
        }

        [Fact]
        public void TappingAnAppointmentOpensItInTheEditor()
        {
            using var device = OpenCalendar();
            // 11:30 falls inside the 11:00–12:00 appointment, so the tap opens that appointment
            // rather than an empty slot. newCustomerCheck is absent because the appointment
            // already has a customer.
            string editor = device.Do($"tap Scheduler {Day(0)} 11:30", "show");
            Assert.Contains("Popup sfPopup:", editor);
            Assert.Contains("Entry subjectEntry: Charalambous Nikos\n", editor);
            Assert.Contains("ComboBox doctorCombo: Dr. George Nicolaou\n", editor);
            Assert.Contains("ComboBox typeCombo: Cleaning\n", editor);
            Assert.Contains("ComboBox statusCombo: Confirmed\n", editor);
            Assert.Contains("ComboBox locationCombo: Limassol\n", editor);
            Assert.Contains("ComboBox roomCombo: Room 2\n", editor);
            Assert.Contains($"DatePicker startDatePicker: {Day(0)}\nTimePicker startTimePicker: 11:00\n", editor);
            Assert.Contains($"DatePicker endDatePicker: {Day(0)}\nTimePicker endTimePicker: 12:00\n", editor);
            Assert.DoesNotContain("newCustomerCheck", editor);
        }

        [Fact]
        public async Task SavingChangesTheAppointmentOnTheServiceAndTheCalendar()
        {
            using var device = OpenCalendar();
            device.Do($"tap Scheduler {Day(0)} 09:00", "type subjectEntry Andreou Maria checkup", "type startTimePicker 09:15",
                "pick typeCombo Follow-up", "type notesEditor Bring the X-rays");
            Assert.Contains("ALERT : Appointment added", device.Do("tap saveButton"));

            string calendar = device.Do("show");
            Assert.DoesNotContain("Popup sfPopup:", calendar);
            // Only the start moved, to 09:15, so the end stays 09:30. The old 09:00 entry must be
            // gone rather than shown twice.
            Assert.Contains($"  {Day(0)} 09:15-09:30 Andreou Maria checkup (#1E88E5)", calendar);
            Assert.DoesNotContain("09:00-09:30 Andreou Maria", calendar);
            // Reads back from the service, with doctor "-1" meaning all doctors. This proves that
            // the edited title, start, type and notes were stored, and that the untouched location
            // kept "Nicosia".
            var saved = (await new SoapServiceClient().GetAppointments("clinic", Day(0) + " 00:00:00", Day(0) + " 23:59:59", "-1", "1", "Day"))
                .Single(a => a.AppointmentID == 1);
            Assert.Equal(("Andreou Maria checkup", DateTime.Today.AddHours(9.25), "Follow-up", "Bring the X-rays", "Nicosia"),
                (saved.AppointmentTitle, saved.From, saved.AppointmentType, saved.Description, saved.Location));
        }

        [Fact]
        public void SaveRulesAlertAndKeepTheEditorOpen()
        {
            using var device = OpenCalendar();
            device.Do($"tap Scheduler {Day(0)} 09:00");
            // The end date is set before the start, which gives the date alert.
            Assert.Contains("ALERT : End date should be greater than start date", device.Do($"type endDatePicker {Day(-1)}", "tap saveButton"));
            // The same day with an end time equal to the 09:00 start gives the time alert instead.
            Assert.Contains("ALERT : End time should be greater than start time", device.Do($"type endDatePicker {Day(0)}", "type endTimePicker 09:00", "tap saveButton"));
            // An end time of 08:30, earlier than the start, is expected to give the date alert
            // again.
            Assert.Contains("ALERT : End date should be greater than start date", device.Do("type endTimePicker 08:30", "tap saveButton"));
            // None of the refused saves closed the editor.
            Assert.Contains("Popup sfPopup:", device.Do("show"));

            // Leaves the editor, then opens a blank booking from the Patients page so that the
            // new-customer checks can be reached.
            device.Do("tap cancelButton", "back", "tap Patients", "tap imgAddNew", "type subjectEntry Newman Paul");
            // The checks come in a fixed order (type, then status, then the new customer's
            // details), so each step fills one more field to reach the next alert.
            Assert.Contains("ALERT : Please select a type!", device.Do("tap saveButton"));
            Assert.Contains("ALERT : Please select a status!", device.Do("pick typeCombo Surgery", "tap saveButton"));
            const string newCustomer = "ALERT : Please enter the new customer's mobile and ID number!";
            Assert.Contains(newCustomer, device.Do("pick statusCombo Booked", "pick doctorCombo Dr. Elena Markou", "tap newCustomerCheck", "type idNumberEntry X123", "tap saveButton"));
            // The mobile is filled in but the ID number is cleared, so one of the two is still
            // missing and the same alert follows.
            Assert.Contains(newCustomer, device.Do("type mobileEntry 99555000", "type idNumberEntry", "tap saveButton"));
            Assert.Contains("Popup sfPopup:", device.Do("show"));
        }

        [Fact]
        public async Task DeletingRemovesTheAppointmentAndAlertsWhenTheServiceRefuses()
        {
            using var device = OpenCalendar();
            // A successful delete returns no text at all, so it shows no alert.
            Assert.Equal("", device.Do($"tap Scheduler {Day(0)} 11:00", "tap deleteButton"));
            Assert.DoesNotContain("Charalambous Nikos", device.Do("show"));
            var client = new SoapServiceClient();
            Assert.DoesNotContain(await client.GetAppointments("clinic", Day(0) + " 00:00:00", Day(0) + " 23:59:59", "-1", "1", "Day"), a => a.AppointmentID == 2);

            // Opens appointment 1 and then deletes it directly through the client. The editor's
            // own delete therefore finds nothing and must report the failure.
            device.Do("pick selectedDoctorTextFilter", $"tap Scheduler {Day(0)} 09:00");
            Assert.True(await client.DeleteAppointment("clinic", "1", "1", "", "doctor"));
            Assert.Contains("ALERT : Failed to delete Appointment", device.Do("tap deleteButton"));
        }
    }
}
