/*
 * Checks the main menu after login: the lookup lists loaded into Settings on first appearing, the
 * bell for a reminder of today not yet seen, and that the tiles only open their pages while
 * online.
 */
using IxriRex.Data;

namespace IxriRex.Tests
{
    /// <summary>Job 5: the main menu.</summary>
    public class MenuTests
    {
        [Fact]
        public void FirstAppearingLoadsTheListsIntoSettings()
        {
            using var device = new TestDevice().Start();
            device.LogIn();
            // The list meant for an empty choice begins with a blank name before the three doctors
            // held in Settings.cDoctor.
            Assert.Equal(["", "Dr. Anna Pavlou", "Dr. George Nicolaou", "Dr. Elena Markou"], Settings.cDoctorEmpty.Select(d => d.DoctorName));
            Assert.Equal(3, Settings.cDoctor.Count);
            Assert.Equal((6, 6), (Settings.cTypes.Count, Settings.cTypesAll.Count));
            // The counts are equal, but the two type lists must be separate instances.
            Assert.NotSame(Settings.cTypes, Settings.cTypesAll);
            Assert.Equal((3, 2, 2, 2), (Settings.cStatus.Count, Settings.cRooms.Count, Settings.cLocations.Count, Settings.cSMS.Count));
        }

        [Fact]
        public void BellTurnsForANewReminderOfTodayAndNotAgainForTheSameOne()
        {
            using var device = new TestDevice().Start();
            device.LogIn();
            Assert.Contains("Image imgAlarm: alarmbellsmall", device.Do("show"));
            // The seen reminder's ID is stored, so after a restart the same reminder gives the
            // plain bell image.
            Assert.Contains("\"LastNotificationID\":\"1\"", File.ReadAllText(device.State));

            device.Start().LogIn();
            Assert.Contains("Image imgAlarm: alarmsmallwhite.svg", device.Do("show"));
        }

        [Fact]
        public void TilesOpenTheirPagesOnlyWithNetworkAccess()
        {
            using var device = new TestDevice().Start();
            device.LogIn();
            device.Do("offline");
            // While offline, none of the four taps leaves the menu.
            Assert.StartsWith("Page: MainMenu", device.Do("tap Appointments", "tap Patients", "tap Notifications", "tap imgNotifications", "show"));
            device.Do("online");
            Assert.StartsWith("Page: SchedulerPage", device.Do("tap Appointments", "show"));
            Assert.StartsWith("Page: PatientList", device.Do("back", "tap Patients", "show"));
            Assert.StartsWith("Page: RemindersPage", device.Do("back", "tap imgNotifications", "show"));
        }
    }
}
