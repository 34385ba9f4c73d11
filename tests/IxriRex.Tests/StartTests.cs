namespace IxriRex.Tests
{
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
    }
}
