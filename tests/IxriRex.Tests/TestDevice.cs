using Device;
using Microsoft.AspNetCore.Builder;
using SoapService;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace IxriRex.Tests
{
    /// <summary>
    /// The replacement SOAP service on a free loopback port, with a fresh copy of the sample data,
    /// and the device stand-in that starts the app against it, as the README's start does.
    /// </summary>
    public sealed class TestDevice : IDisposable
    {
        readonly WebApplication service;
        readonly StringWriter output = new StringWriter();
        Phone phone;

        public TestDevice(string data = null)
        {
            service = SoapServer.Start("http://127.0.0.1:0", data ?? Path.Combine(AppContext.BaseDirectory, "data.json"));
            ServiceUrl = service.Urls.First() + "/SoapService";
            Phone.SetPreference(State, "ServiceUrl", ServiceUrl);
        }

        public string State { get; } = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".json");

        public string ServiceUrl { get; }

        /// <summary>Starts the app, or starts it again as after closing it, with the stored preferences.</summary>
        public TestDevice Start()
        {
            phone = new Phone(State, output);
            return this;
        }

        /// <summary>Carries out the commands and gives what the phone printed meanwhile.</summary>
        public string Do(params string[] commands)
        {
            int from = output.GetStringBuilder().Length;
            foreach (string command in commands)
            {
                phone.Do(command);
            }
            return output.ToString().Substring(from);
        }

        /// <summary>Points the app's Preferences at this device's state without starting the app.</summary>
        public TestDevice UsePreferences()
        {
            PhoneFacts.Install(typeof(Microsoft.Maui.Storage.Preferences), "SetDefault", new PhoneStorage(State));
            return this;
        }

        public string LogIn(string login = "doctor", string password = "doctor123") =>
            Do($"type Login {login}", $"type Password {password}", "tap btnLogin");

        public void Dispose()
        {
            service.StopAsync().Wait();
            File.Delete(State);
        }
    }
}
