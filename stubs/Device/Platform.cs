// Stand-in for the phone's Xamarin.Forms platform: main thread, timers and ticker, sizes for layout, Properties and storage in the device's data folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace HeadlessDevice
{
    public class Platform : IPlatformServices, IDeserializer, ISystemResourcesProvider, IIsolatedStorageFile
    {
        // The signed-in session that the full app's sign-in leaves, as the server stand-in knows its user.
        const string UserToken = "7c9e6679-7425-40de-944b-e07fc1f90ae7";
        const string User = "{\"Name\":\"Maria Silva\",\"Cpf\":\"123.456.789-09\",\"Email\":\"maria.silva@example.com\"}";

        static readonly HttpClient Http = new HttpClient();
        static readonly double[] NamedSizes = { 14, 10, 12, 17, 22, 14, 28, 24, 16, 12 };

        static string DataFolder => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "BasicApp.Device");

        static string PropertiesFile => Path.Combine(DataFolder, "properties.json");

        static string Stored(string path) => Path.Combine(DataFolder, "store", path);

        public bool IsInvokeRequired => Thread.CurrentThread != Phone.MainThread;

        /// <summary>
        /// A phone follows its system theme and its own platform; this always answers the light
        /// theme and Android.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public string RuntimePlatform => Device.Android;

        public void BeginInvokeOnMainThread(Action action) => Phone.Queue.Add(action);

        public Ticker CreateTicker() => new MainThreadTicker();

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public string GetHash(string input) => Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(input)));

        public string GetMD5Hash(string input) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input)));

        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => NamedSizes[(int)size];

        public Color GetNamedColor(string name) => Color.Default;

        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => Http.GetStreamAsync(uri, cancellationToken);

        public IIsolatedStorageFile GetUserStoreForApplication() => this;

        /// <summary>
        /// A phone would hand the link to another app; here it is only printed.
        /// </summary>
        public void OpenUriAction(Uri uri) => Console.WriteLine("open: " + uri);

        public void StartTimer(TimeSpan interval, Func<bool> callback) =>
            BeginInvokeOnMainThread(async () => { do await Task.Delay(interval); while (callback()); });

        public void QuitApplication() => Environment.Exit(0);

        // A text is 8 units a character and 24 a line, wrapped at the width given; anything else is 40 square.
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
        {
            // No font is measured here: "Hello" gives width 5 × 8 + 16 = 56; with a width
            // constraint of 40 that becomes 40 wide and ceil(56 / 40) = 2 lines, so 48 high.
            if (!(view.GetType().GetProperty("Text")?.GetValue(view) is string text))
                return new SizeRequest(new Size(40, 40));
            var width = 8.0 * text.Length + 16;
            if (!(widthConstraint > 0)) widthConstraint = width;
            return new SizeRequest(new Size(Math.Min(width, widthConstraint), 24 * Math.Ceiling(width / widthConstraint)));
        }

        /// <summary>
        /// With no saved file, a platform starts with no properties; this one starts with a
        /// signed-in user's entries.
        /// </summary>
        public Task<IDictionary<string, object>> DeserializePropertiesAsync() =>
            Task.FromResult<IDictionary<string, object>>(File.Exists(PropertiesFile)
                ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(PropertiesFile))
                : new Dictionary<string, object> { ["user"] = User, ["userToken"] = UserToken });

        public Task SerializePropertiesAsync(IDictionary<string, object> properties)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(PropertiesFile));
            File.WriteAllText(PropertiesFile, JsonConvert.SerializeObject(properties));
            return Task.CompletedTask;
        }

        /// <summary>
        /// Empty, whereas a platform's provider holds the Device.Styles entries.
        /// </summary>
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();

        public Task CreateDirectoryAsync(string path) => Task.FromResult(Directory.CreateDirectory(Stored(path)));

        public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Stored(path)));

        public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Stored(path)));

        public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult<DateTimeOffset>(File.GetLastWriteTimeUtc(Stored(path)));

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => OpenFileAsync(path, mode, access, FileShare.Read);

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share) =>
            Task.FromResult<Stream>(new FileStream(Stored(path), mode, access, share));

        // A phone's screen: 360 by 640 units, three pixels each.
        public class ScreenInfo : DeviceInfo
        {
            public static readonly Rectangle Bounds = new Rectangle(0, 0, 360, 640);

            public override Size PixelScreenSize => new Size(Bounds.Width * ScalingFactor, Bounds.Height * ScalingFactor);

            public override Size ScaledScreenSize => Bounds.Size;

            public override double ScalingFactor => 3;
        }

        // Animation frames on the main thread.
        class MainThreadTicker : Ticker
        {
            int _run;

            protected override void EnableTimer()
            {
                var run = ++_run;
                Device.StartTimer(TimeSpan.FromMilliseconds(50), () =>
                {
                    if (run == _run) SendSignals();
                    return run == _run;
                });
            }

            protected override void DisableTimer() => _run++;
        }
    }

    // Continuations of the app's awaits run on the main thread.
    class MainThreadContext : SynchronizationContext
    {
        public override void Post(SendOrPostCallback d, object state) => Phone.Queue.Add(() => d(state));

        public override void Send(SendOrPostCallback d, object state) => Phone.Invoke(() => d(state));
    }
}
