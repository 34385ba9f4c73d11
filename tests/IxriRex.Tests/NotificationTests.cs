/*
 * Checks the reminders page: nothing is listed until a user is picked, then that user's reminders
 * for one day show, and rightBtn and leftBtn move the day forward or back.
 */
using System.Globalization;

namespace IxriRex.Tests
{
    /// <summary>Job 14: the reminders of a chosen user, a day at a time.</summary>
    public class NotificationTests
    {
        [Fact]
        public void ChosenUsersRemindersOfTheDayAndTheDaysBeside()
        {
            using var device = new TestDevice().Start();
            device.LogIn();
            string none = device.Do("tap Notifications", "show");
            Assert.Contains("ComboBox selectedUserReminder: \n", none);
            Assert.DoesNotContain("Item 1:", none);

            string today = device.Do("pick selectedUserReminder doctor", "show");
            Assert.Contains(DateTime.Today.ToShortDateString(), today);
            Assert.Contains("Item 1:\n  reception\n  08:00\n  Editor: Call the lab about the crown for Andreou Maria\n", today);
            Assert.DoesNotContain("Item 2:", today);

            string tomorrow = device.Do("tap rightBtn", "show");
            Assert.Contains(DateTime.Today.AddDays(1).ToShortDateString(), tomorrow);
            Assert.Contains("Staff meeting at 18:00", tomorrow);

            // Two left taps from tomorrow land on yesterday, where this user has no reminders.
            string yesterday = device.Do("tap leftBtn", "tap leftBtn", "show");
            Assert.Contains(DateTime.Today.AddDays(-1).ToShortDateString(), yesterday);
            Assert.DoesNotContain("Item 1:", yesterday);

            // One right tap returns to today; switching user keeps that day and lists the other
            // user's reminders.
            Assert.Contains("Order gloves", device.Do("tap rightBtn", "pick selectedUserReminder reception", "show"));
            // Picking no value prints nothing at all, not even an alert.
            Assert.Equal("", device.Do("pick selectedUserReminder"));
        }
    }
}
