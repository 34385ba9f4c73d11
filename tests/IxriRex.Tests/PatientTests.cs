/*
 * Drives the patient list against the test SOAP service: booking from an empty scheduler cell or
 * the plus button, paging with Load more up to a cap, search and refresh, and dialling. Bookings
 * are also read back through SoapServiceClient to see what the service stored.
 */
using System.Globalization;
using System.Text.Json.Nodes;

namespace IxriRex.Tests
{
    /// <summary>Jobs 10 to 13: booking from the patient list, the list itself and calls.</summary>
    public class PatientTests
    {
        /// <summary>
        /// Gives a date relative to today as yyyy-MM-dd, so Day(1) is tomorrow in the form that
        /// both the scheduler tap and the date picker print.
        /// </summary>
        static string Day(int days) => DateTime.Today.AddDays(days).ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);

        /// <summary>
        /// Starts the app on the given data file or the sample one, logs in as the default user and
        /// opens the patient list; the caller disposes the device.
        /// </summary>
        static TestDevice OpenPatients(string data = null)
        {
            var device = new TestDevice(data).Start();
            device.LogIn();
            device.Do("tap Patients");
            return device;
        }

        /// <summary>
        /// Counts printed lines that begin with Item, one per shown row.
        /// </summary>
        static int Items(string screen) => screen.Split('\n').Count(l => l.StartsWith("Item "));

        [Fact]
        public async Task EmptyCellOpensThePatientsAndBooksForTheChosenOne()
        {
            using var device = new TestDevice().Start();
            device.LogIn();
            Assert.StartsWith("Page: PatientList", device.Do("tap Appointments", $"tap Scheduler {Day(1)} 14:00", "show"));

            // The second row's plus carries that patient and the tapped cell's time into the
            // editor, ending an hour later.
            string editor = device.Do("tap add_appoint_blue.png 2", "show");
            Assert.StartsWith("Page: SchedulerPage", editor);
            Assert.Contains("Entry subjectEntry: Charalambous Nikos 99101112\n", editor);
            Assert.Contains("ComboBox doctorCombo: Dr. George Nicolaou\n", editor);
            Assert.Contains($"DatePicker startDatePicker: {Day(1)}\nTimePicker startTimePicker: 14:00\n", editor);
            Assert.Contains("TimePicker endTimePicker: 15:00\n", editor);

            device.Do("pick typeCombo Filling", "pick statusCombo Booked");
            // A second tap on Save while the first save waits for the service.
            Application.Current.Dispatcher.Dispatch(() => device.Do("tap saveButton"));
            Assert.Contains("ALERT : Appointment added", device.Do("tap saveButton"));
            // Single needs exactly one appointment at 14:00 tomorrow, so the double tap on Save
            // must not have stored two.
            var booked = (await new SoapServiceClient().GetAppointments("clinic", Day(1) + " 00:00:00", Day(1) + " 23:59:59", "2", "1", "Day"))
                .Single(a => a.From == DateTime.Today.AddDays(1).AddHours(14));
            Assert.Equal((2, "Charalambous Nikos 99101112", "Filling"), (booked.CustID, booked.AppointmentTitle, booked.AppointmentType));
        }

        [Fact]
        public async Task PlusBooksForANewCustomerThatTheServiceRecords()
        {
            using var device = OpenPatients();
            string editor = device.Do("tap imgAddNew", "show");
            Assert.Contains("CheckBox newCustomerCheck: off", editor);
            Assert.Contains("Entry mobileEntry: \nEntry idNumberEntry: \n", editor);

            Assert.Contains("ALERT : Appointment added", device.Do("type subjectEntry Newman Paul", "pick doctorCombo Dr. Elena Markou",
                "pick typeCombo Surgery", "pick statusCombo Booked", "tap newCustomerCheck", "type mobileEntry 99555000",
                "type idNumberEntry X123", "type birthDatePicker 1980-05-04", "tap saveButton"));
            // The service must hold exactly one Newman, with the typed mobile and default doctor
            // 3, the third doctor, which was the one picked.
            var customer = Assert.Single(await new SoapServiceClient().GetPatientData("clinic", 1, 15, "Newman"));
            Assert.Equal(("99555000", 3), (customer.Telephone, customer.DefaultDoctor));
            Assert.Contains("Newman Paul", device.Do("back", "type searchBar Newman", "search searchBar", "show"));
        }

        [Fact]
        public void ListPagesSearchesReloadsAndRefreshes()
        {
            using var device = OpenPatients();
            string first = device.Do("show");
            // Fifteen rows come first; Load more adds the remaining five of the 20 sample
            // patients.
            Assert.Equal(15, Items(first));
            Assert.Contains("Item 1:\n  Andreou Maria\n  99100001\n  ImageButton: add_appoint_blue.png\n  ImageButton: call_blue.png", first);
            Assert.Equal(20, Items(device.Do("tap Load more", "show")));

            string found = device.Do("type searchBar petr", "search searchBar", "show");
            Assert.Equal(2, Items(found));
            Assert.Contains("Petrov Sergei", found);
            // Clearing the search text alone returns to the first 15 rows, as does a pull refresh.
            Assert.Equal(15, Items(device.Do("type searchBar", "show")));
            Assert.Equal(15, Items(device.Do("refresh patientListView", "show")));
        }

        [Fact]
        public void LoadMoreStopsAtTheItemLimit()
        {
            var data = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data.json")));
            var patients = data["databases"]["clinic"]["Patient"].AsArray();
            // Adds patients 21 to 300 to the parsed sample data, which is then written to a
            // temporary file so the shipped file stays as it is.
            for (int id = 21; id <= 300; id++)
            {
                patients.Add(new JsonObject { ["PatientID"] = id, ["FullName"] = $"Patient {id:000}", ["Telephone"] = "", ["DefaultDoctor"] = 1 });
            }
            string file = Path.GetTempFileName();
            File.WriteAllText(file, data.ToJsonString());

            using var device = OpenPatients(file);
            // Eighteen taps at 15 a page could reach 285 rows, but the list stops at 255, which is
            // seventeen pages.
            Assert.Equal(255, Items(device.Do(Enumerable.Repeat("tap Load more", 18).Append("show").ToArray())));
            File.Delete(file);
        }

        [Fact]
        public void CallDialsThePatientAndRefusesAnEmptyNumber()
        {
            using var device = OpenPatients();
            Assert.Equal("DIAL 99101112\n", device.Do("tap call_blue.png 2"));
            // Row 20 appears only after Load more; its number is empty, so an alert replaces the
            // dial.
            Assert.Equal("ALERT Error: Invalid telephone number!\n", device.Do("tap Load more", "tap call_blue.png 20"));
        }
    }
}
