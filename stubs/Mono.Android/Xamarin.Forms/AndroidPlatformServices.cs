// Stands in for the platform services of Xamarin.Forms' Android platform (Xamarin.Forms.Platform.Android):
// what Xamarin.Forms asks of the phone. The main thread is the Looper's; timers and the animation
// ticker are real timers whose callbacks run on it; sizes are the stand-in screen's.
using System;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.OS;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    sealed class AndroidPlatformServices : IPlatformServices
    {
        static readonly HttpClient http = new HttpClient();

        static Handler MainHandler => new Handler(Looper.MainLooper);

        public bool IsInvokeRequired => !Looper.MainLooper.IsCurrentThread;

        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public string RuntimePlatform => Device.Android;

        public void BeginInvokeOnMainThread(Action action) => MainHandler.Post(action);

        public Ticker CreateTicker() => new AndroidTicker();

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public string GetHash(string input) => Hex(SHA256.HashData(Encoding.UTF8.GetBytes(input)));

        public string GetMD5Hash(string input) => Hex(MD5.HashData(Encoding.UTF8.GetBytes(input)));

        static string Hex(byte[] bytes) => Convert.ToHexString(bytes).ToLowerInvariant();

        /// <summary>Text sizes in device-independent units, as the phone's theme sets them.</summary>
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: return 14;
                case NamedSize.Medium: return 17;
                case NamedSize.Large: return 22;
                case NamedSize.Body: return 16;
                case NamedSize.Caption: return 12;
                case NamedSize.Header: return 96;
                case NamedSize.Title: return 24;
                case NamedSize.Subtitle: return 16;
                default: return 14;
            }
        }

        public Color GetNamedColor(string name) => Color.Default;

        public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
        {
            var response = await http.GetAsync(uri, cancellationToken).ConfigureAwait(false);
            if (!response.IsSuccessStatusCode)
                return null;
            return await response.Content.ReadAsStreamAsync(cancellationToken).ConfigureAwait(false);
        }

        public IIsolatedStorageFile GetUserStoreForApplication() => new AppStorage();

        public void OpenUriAction(Uri uri)
        {
            Xamarin.Essentials.Platform.CurrentActivity.StartActivity(
                new global::Android.Content.Intent(global::Android.Content.Intent.ActionView, global::Android.Net.Uri.Parse(uri.AbsoluteUri)));
        }

        /// <summary>Runs the callback on the main thread every interval for as long as it returns true.</summary>
        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            var handler = MainHandler;
            void Tick()
            {
                if (callback())
                    handler.PostDelayed(Tick, (long)interval.TotalMilliseconds);
            }
            handler.PostDelayed(Tick, (long)interval.TotalMilliseconds);
        }

        public void QuitApplication() => Xamarin.Essentials.Platform.CurrentActivity?.Finish();

        /// <summary>
        /// The size a native view would ask for. Nothing is drawn here, so text views ask for the room
        /// their text takes at their font size (an average glyph half as wide as the font is high),
        /// wrapped to the width they get; other views ask for none beyond their requests.
        /// </summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
        {
            string text;
            double fontSize;
            double padding = 0;
            switch (view)
            {
                case Label label:
                    text = label.FormattedText?.ToString() ?? label.Text;
                    fontSize = label.FontSize;
                    break;
                case Button button:
                    text = button.Text;
                    fontSize = button.FontSize;
                    padding = 16;
                    break;
                case Entry entry:
                    text = string.IsNullOrEmpty(entry.Text) ? entry.Placeholder : entry.Text;
                    fontSize = entry.FontSize;
                    padding = 16;
                    break;
                case Editor editor:
                    text = string.IsNullOrEmpty(editor.Text) ? editor.Placeholder : editor.Text;
                    fontSize = editor.FontSize;
                    padding = 16;
                    break;
                default:
                    return new SizeRequest(Size.Zero);
            }
            if (fontSize <= 0)
                fontSize = GetNamedSize(NamedSize.Default, view.GetType(), false);
            double lineHeight = fontSize * 1.2;
            double textWidth = (text ?? "").Length * fontSize * 0.5;
            double availableWidth = double.IsInfinity(widthConstraint) ? textWidth : Math.Max(0, widthConstraint - padding);
            double width = Math.Min(textWidth, availableWidth);
            int lines = width > 0 ? (int)Math.Ceiling(textWidth / width) : 1;
            var size = new Size(width + padding, lines * lineHeight + padding);
            return new SizeRequest(size, new Size(Math.Min(size.Width, fontSize + padding), lineHeight + padding));
        }
    }

    /// <summary>The animation ticker: signals every frame (16 ms) on the main thread while animations run.</summary>
    sealed class AndroidTicker : Ticker
    {
        Timer timer;
        int pending;

        protected override void EnableTimer()
        {
            timer = new Timer(_ =>
            {
                // One frame at a time: a frame not yet run on the main thread is not queued twice.
                if (Interlocked.Exchange(ref pending, 1) == 0)
                    new Handler(Looper.MainLooper).Post(() =>
                    {
                        pending = 0;
                        SendSignals();
                    });
            }, null, 16, 16);
        }

        protected override void DisableTimer()
        {
            timer?.Dispose();
            timer = null;
        }
    }

    /// <summary>The stand-in phone's screen, as Essentials' DeviceDisplay gives it, held upright.</summary>
    sealed class AndroidDeviceInfo : DeviceInfo
    {
        static readonly Xamarin.Essentials.DisplayInfo Screen = Xamarin.Essentials.DeviceDisplay.MainDisplayInfo;

        public AndroidDeviceInfo()
        {
            CurrentOrientation = DeviceOrientation.Portrait;
        }

        public override Size PixelScreenSize => new Size(Screen.Width, Screen.Height);

        public override Size ScaledScreenSize => new Size(Screen.Width / Screen.Density, Screen.Height / Screen.Density);

        public override double ScalingFactor => Screen.Density;
    }

    /// <summary>The app's private storage (UriImageSource keeps its image cache there).</summary>
    sealed class AppStorage : IIsolatedStorageFile
    {
        static readonly string root = Path.Combine(Path.GetTempPath(), "dalmedor.droid", "files");

        static string Full(string path) => Path.Combine(root, path);

        public Task CreateDirectoryAsync(string path)
        {
            Directory.CreateDirectory(Full(path));
            return Task.CompletedTask;
        }

        public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));

        public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));

        public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(Full(path))));

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) =>
            Task.FromResult<Stream>(new FileStream(Full(path), mode, access));

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share) =>
            Task.FromResult<Stream>(new FileStream(Full(path), mode, access, share));
    }

    /// <summary>The system styles of the phone's theme, under Device.Styles' keys.</summary>
    sealed class ResourcesProvider : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources()
        {
            var resources = new ResourceDictionary();
            resources[Device.Styles.TitleStyleKey] = LabelStyle(NamedSize.Title);
            resources[Device.Styles.SubtitleStyleKey] = LabelStyle(NamedSize.Subtitle);
            resources[Device.Styles.BodyStyleKey] = LabelStyle(NamedSize.Body);
            resources[Device.Styles.ListItemTextStyleKey] = LabelStyle(NamedSize.Body);
            resources[Device.Styles.ListItemDetailTextStyleKey] = LabelStyle(NamedSize.Small);
            resources[Device.Styles.CaptionStyleKey] = LabelStyle(NamedSize.Caption);
            return resources;
        }

        static Style LabelStyle(NamedSize size) => new Style(typeof(Label))
        {
            Setters = { new Setter { Property = Label.FontSizeProperty, Value = Device.GetNamedSize(size, typeof(Label)) } }
        };
    }
}
