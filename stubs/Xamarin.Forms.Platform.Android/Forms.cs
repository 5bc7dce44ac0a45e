// Stand-in for Xamarin.Forms' Android platform (part of Xamarin.Forms.Platform.Android): Forms.Init
// gives Xamarin.Forms a headless Android phone. Its main thread is Android's (Looper.MainLooper):
// BeginInvokeOnMainThread, timers and animation ticks run there. Nothing renders or measures.
using System;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Android.OS;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    public static class Forms
    {
        /// <summary>Sets up Xamarin.Forms for the app; call it on the main thread before the app is made.</summary>
        public static void Init(Context activity, Bundle bundle)
        {
            var looper = Looper.MainLooper ?? throw new InvalidOperationException("Forms.Init runs in an Android process");
            // Xamarin.Forms on Android picks Phone or Tablet from the screen's width. Here the
            // idiom is always Phone, on the fixed 1080 by 2340 screen that PhoneInfo gives.
            Device.SetIdiom(TargetIdiom.Phone);
            Device.Info = new PhoneInfo();
            Device.PlatformServices = new PlatformServices(looper);
            Ticker.SetDefault(null);
            DependencyService.RegisterSingleton<ISystemResourcesProvider>(new SystemResources());
        }

        class PhoneInfo : DeviceInfo
        {
            public PhoneInfo() => CurrentOrientation = DeviceOrientation.Portrait;

            public override Size PixelScreenSize => new Size(1080, 2340);
            public override Size ScaledScreenSize => new Size(1080 / ScalingFactor, 2340 / ScalingFactor);
            public override double ScalingFactor => 2.75;
        }

        class SystemResources : ISystemResourcesProvider
        {
            public IResourceDictionary GetSystemResources() => new ResourceDictionary();
        }

        class MainThreadTicker : Ticker
        {
            readonly Looper _looper;
            bool _enabled;

            public MainThreadTicker(Looper looper) => _looper = looper;

            protected override void EnableTimer()
            {
                _enabled = true;
                _looper.PostDelayed(Tick, TimeSpan.FromMilliseconds(16));
            }

            protected override void DisableTimer() => _enabled = false;

            void Tick()
            {
                if (!_enabled) return;
                SendSignals();
                if (_enabled) _looper.PostDelayed(Tick, TimeSpan.FromMilliseconds(16));
            }
        }

        class PlatformServices : IPlatformServices
        {
            static readonly HttpClient Http = new HttpClient();
            readonly Looper _looper;

            public PlatformServices(Looper looper) => _looper = looper;

            public bool IsInvokeRequired => !_looper.IsCurrentThread;

            public string RuntimePlatform => Device.Android;

            /// <summary>
            /// On Android the real value follows the device's night mode. This stub always answers
            /// Light.
            /// </summary>
            public OSAppTheme RequestedTheme => OSAppTheme.Light;

            public void BeginInvokeOnMainThread(Action action) => _looper.Post(action);

            public void StartTimer(TimeSpan interval, Func<bool> callback)
            {
                void Tick()
                {
                    if (callback()) _looper.PostDelayed(Tick, interval);
                }
                _looper.PostDelayed(Tick, interval);
            }

            public Ticker CreateTicker() => new MainThreadTicker(_looper);

            public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

            public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
            {
                switch (size)
                {
                    case NamedSize.Micro: return 10;
                    case NamedSize.Medium: return 17;
                    case NamedSize.Large: return 22;
                    case NamedSize.Body: return 16;
                    case NamedSize.Header: return 96;
                    case NamedSize.Title: return 24;
                    case NamedSize.Subtitle: return 16;
                    case NamedSize.Caption: return 12;
                    default: return 14;
                }
            }

            public Color GetNamedColor(string name) => Color.Default;

            public string GetHash(string input) => GetMD5Hash(input);

            public string GetMD5Hash(string input)
            {
                using (var md5 = MD5.Create())
                    return BitConverter.ToString(md5.ComputeHash(Encoding.UTF8.GetBytes(input))).Replace("-", "");
            }

            public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
            {
                var response = await Http.GetAsync(uri, cancellationToken).ConfigureAwait(false);
                return response.IsSuccessStatusCode ? await response.Content.ReadAsStreamAsync().ConfigureAwait(false) : null;
            }

            public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException("Application.Properties is not kept on this phone");

            /// <summary>
            /// Instead of starting an Android intent to open the address, this stub only writes a
            /// line to standard error.
            /// </summary>
            public void OpenUriAction(Uri uri) => Console.Error.WriteLine($"(the phone would open {uri})");

            public void QuitApplication()
            {
            }

            /// <summary>
            /// The Android platform measures the native view. Here every view measures as zero, so
            /// layouts see no native size.
            /// </summary>
            public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(Size.Zero);
        }
    }
}
