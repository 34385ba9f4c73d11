// The device stand-in's part of the phone: its main thread, stored preferences and secure storage,
// network, device facts and dialer, in the forms MAUI's Essentials ask for.
using System.Collections.Concurrent;
using System.Globalization;
using System.Reflection;
using System.Text.Json;
using Microsoft.Maui.Dispatching;

namespace Device
{
    /// <summary>The phone's main thread: runs posted work in order and tells when the app's work has settled.</summary>
    public class MainLoop : SynchronizationContext, IDispatcher, IDispatcherProvider
    {
        readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        readonly Thread thread = Thread.CurrentThread;
        readonly TextWriter output;
        int operations;

        public MainLoop(TextWriter output)
        {
            this.output = output;
        }

        public bool IsDispatchRequired => Thread.CurrentThread != thread;

        public override void Post(SendOrPostCallback d, object state) => queue.Add(() => d(state));

        public override void Send(SendOrPostCallback d, object state) => d(state);

        public override void OperationStarted() => Interlocked.Increment(ref operations);

        public override void OperationCompleted() => Interlocked.Decrement(ref operations);

        public override SynchronizationContext CreateCopy() => this;

        public bool Dispatch(Action action)
        {
            queue.Add(action);
            return true;
        }

        public bool DispatchDelayed(TimeSpan delay, Action action)
        {
            Task.Delay(delay).ContinueWith(_ => queue.Add(action));
            return true;
        }

        /// <summary>
        /// Asking for a timer throws here, whereas MAUI's dispatchers return a working
        /// IDispatcherTimer.
        /// </summary>
        public IDispatcherTimer CreateTimer() => throw new NotSupportedException();

        public IDispatcher GetForCurrentThread() => this;

        /// <summary>Runs the action, then the work it started, until none is left and nothing has come for a while.</summary>
        public void Run(Action action)
        {
            var previous = Current;
            SetSynchronizationContext(this);
            Execute(action);
            var quiet = TimeSpan.FromMilliseconds(300);
            var deadline = DateTime.UtcNow.AddSeconds(60);
            var last = DateTime.UtcNow;
            while (DateTime.UtcNow < deadline)
            {
                if (queue.TryTake(out var next, 20))
                {
                    Execute(next);
                    last = DateTime.UtcNow;
                }
                else if (Volatile.Read(ref operations) <= 0 && DateTime.UtcNow - last > quiet)
                {
                    break;
                }
            }
            SetSynchronizationContext(previous);
        }

        void Execute(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                output.WriteLine($"EXCEPTION {e.GetType().Name}: {e.Message}");
            }
        }
    }

    /// <summary>Preferences and secure storage, kept in one JSON file.</summary>
    public class PhoneStorage : IPreferences, ISecureStorage
    {
        readonly string path;
        readonly Dictionary<string, Dictionary<string, string>> data;

        public PhoneStorage(string path)
        {
            this.path = path;
            data = File.Exists(path)
                ? JsonSerializer.Deserialize<Dictionary<string, Dictionary<string, string>>>(File.ReadAllText(path))
                : new Dictionary<string, Dictionary<string, string>> { ["Preferences"] = [], ["SecureStorage"] = [] };
        }

        Dictionary<string, string> Preferences => data["Preferences"];
        Dictionary<string, string> Secure => data["SecureStorage"];

        void Save() => File.WriteAllText(path, JsonSerializer.Serialize(data));

        /// <summary>
        /// The sharedName argument is ignored throughout, so every shared name reads and writes one
        /// set of keys, unlike MAUI, where each shared name is a separate store.
        /// </summary>
        public bool ContainsKey(string key, string sharedName = null) => Preferences.ContainsKey(key);

        public void Remove(string key, string sharedName = null)
        {
            Preferences.Remove(key);
            Save();
        }

        public void Clear(string sharedName = null)
        {
            Preferences.Clear();
            Save();
        }

        public void Set<T>(string key, T value, string sharedName = null)
        {
            Preferences[key] = Convert.ToString(value, CultureInfo.InvariantCulture);
            Save();
        }

        public T Get<T>(string key, T defaultValue, string sharedName = null) =>
            Preferences.TryGetValue(key, out var value) ? (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture) : defaultValue;

        public Task<string> GetAsync(string key) => Task.FromResult(Secure.GetValueOrDefault(key));

        public Task SetAsync(string key, string value)
        {
            // Secure values sit as plain text in the same JSON file as preferences, unlike MAUI's
            // SecureStorage, which encrypts them with the platform's key store.
            Secure[key] = value;
            Save();
            return Task.CompletedTask;
        }

        bool ISecureStorage.Remove(string key)
        {
            bool removed = Secure.Remove(key);
            Save();
            return removed;
        }

        public void RemoveAll()
        {
            Secure.Clear();
            Save();
        }
    }

    /// <summary>An Android phone with a network that can be switched off, and a dialer that prints the number.</summary>
    public class PhoneFacts(TextWriter output) : IConnectivity, IDeviceInfo, IPhoneDialer
    {
        public bool Online { get; set; } = true;

        public IEnumerable<ConnectionProfile> ConnectionProfiles => Online ? [ConnectionProfile.WiFi] : [];
        public NetworkAccess NetworkAccess => Online ? NetworkAccess.Internet : NetworkAccess.None;
        /// <summary>
        /// Handlers are dropped and the event is never raised, even when Online changes, unlike
        /// MAUI, which raises it when the network changes.
        /// </summary>
        public event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged { add { } remove { } }

        public string Model => "Device stand-in";
        public string Manufacturer => "IxriRex";
        public string Name => "Device stand-in";
        public string VersionString => "14";
        public Version Version => new Version(14, 0);
        public DevicePlatform Platform => DevicePlatform.Android;
        public DeviceIdiom Idiom => DeviceIdiom.Phone;
        public DeviceType DeviceType => DeviceType.Virtual;

        public bool IsSupported => true;
        /// <summary>
        /// Only prints the number, whereas MAUI's dialer opens the phone's dialer app.
        /// </summary>
        public void Open(string number) => output.WriteLine($"DIAL {number}");

        /// <summary>Hands the implementations to MAUI's Essentials, which take them only through internal setters.</summary>
        public static void Install(Type essential, string setter, object implementation) =>
            essential.GetMethod(setter, BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, [implementation]);
    }
}
