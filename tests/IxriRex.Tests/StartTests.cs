/*
 * Checks the login page on start, the login checks, what a good login and Remember me store in the
 * device's state file, the move of a password from preferences to secure storage, and closing
 * pages with back.
 */
using System.Text.Json;

namespace IxriRex.Tests
{
    /// <summary>Jobs 1, 2, 3 and 15: start, log in, remember me, back.</summary>
    public class StartTests
    {
        [Fact]
        public void StartShowsTheLoginPageWithTheAndroidVersion()
        {
            using var device = new TestDevice().Start();
            string screen = device.Do("show");
            Assert.StartsWith("Page: MainPage", screen);
            Assert.Contains("Entry Login: \n", screen);
            Assert.Contains("RadioButton ENG: (x) English", screen);
            Assert.Contains("Switch RememberMeID: off", screen);
            Assert.Contains("VelroBex Ltd v13", screen);
        }

        [Fact]
        public void GoodLoginSavesTheDatabaseAndLoginIdAndOpensTheMenu()
        {
            using var device = new TestDevice().Start();
            // A good login writes the database name and the user's ID to preferences, but keeps
            // the login name only when Remember me is on.
            Assert.DoesNotContain("ALERT", device.LogIn("reception", "reception123"));
            Assert.StartsWith("Page: MainMenu", device.Do("show"));
            var preferences = Stored(device)["Preferences"];
            Assert.Equal(("clinic", "2"), (preferences["Database"], preferences["LoginID"]));
            Assert.False(preferences.ContainsKey("Login"));
        }

        [Fact]
        public void LoginChecksAlertAndStayOnTheLoginPage()
        {
            using var device = new TestDevice().Start();
            Assert.Contains("ALERT Login Failed: Login is mandatory!", device.Do("tap btnLogin"));
            Assert.Contains("ALERT Login Failed: Password is mandatory!", device.Do("type Login doctor", "type Password  ", "tap btnLogin"));
            Assert.Contains("ALERT Login Failed: Please check your credentials!", device.LogIn("doctor", "wrong"));
            Assert.StartsWith("Page: MainPage", device.Do("show"));
        }

        [Fact]
        public void RememberMeFillsInTheNextStart()
        {
            using var device = new TestDevice().Start();
            // With Remember me on, the login and language go to preferences and the password goes
            // to secure storage.
            device.Do("tap RU", "tap RememberMeID");
            device.LogIn();
            var stored = Stored(device);
            Assert.Equal(("doctor", "ru-RU"), (stored["Preferences"]["Login"], stored["Preferences"]["Lang"]));
            Assert.Equal("doctor123", stored["SecureStorage"]["Pwd"]);

            string screen = device.Start().Do("show");
            // On the next start the password shows as one mask character per letter, nine for
            // doctor123.
            Assert.Contains("Entry Login: doctor\nEntry Password: *********\n", screen);
            Assert.Contains("RadioButton RU: (x) Русский", screen);
            Assert.Contains("Switch RememberMeID: on", screen);

            // Turning Remember me off and logging in again clears what was filled in for the start
            // after.
            device.Do("tap RememberMeID");
            device.LogIn();
            screen = device.Start().Do("show");
            Assert.Contains("Entry Login: \nEntry Password: \n", screen);
            Assert.Contains("Switch RememberMeID: off", screen);
        }

        [Fact]
        public void PasswordLeftInPreferencesMovesToSecureStorage()
        {
            using var device = new TestDevice();
            // Writes the password straight into preferences before the app starts, so the start
            // itself must find it and move it.
            Device.Phone.SetPreference(device.State, "Pwd", "doctor123");
            Assert.Contains("Entry Password: *********", device.Start().Do("show"));
            var stored = Stored(device);
            Assert.False(stored["Preferences"].ContainsKey("Pwd"));
            Assert.Equal("doctor123", stored["SecureStorage"]["Pwd"]);
        }

        [Fact]
        public void BackClosesEachPage()
        {
            using var device = new TestDevice().Start();
            device.LogIn();
            // Each tile opens a page whose back arrow returns to the menu; the last line checks
            // that the device back command does the same.
            foreach (string tile in new[] { "Appointments", "Patients", "Notifications" })
            {
                Assert.DoesNotContain("Page: MainMenu", device.Do($"tap {tile}", "show"));
                Assert.StartsWith("Page: MainMenu", device.Do("tap <", "show"));
            }
            Assert.StartsWith("Page: MainMenu", device.Do("tap Patients", "back", "show"));
        }

        /// <summary>
        /// Reads the device's JSON state file as a map of store name to key and value, for example
        /// Preferences to Login.
        /// </summary>
        static Dictionary<string, Dictionary<string, string>> Stored(TestDevice device) =>
            JsonSerializer.Deserialize<Dictionary<string, Dictionary<string, string>>>(File.ReadAllText(device.State));
    }
}
