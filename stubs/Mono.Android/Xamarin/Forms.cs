// Stand-in for Xamarin.Forms.Platform.Android: Forms.Init puts the phone's platform services in place, and
// FormsAppCompatActivity shows the app and sends it the back key. Native views are not drawn.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.Simulation;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    public static class Forms
    {
        /// <summary>
        /// Both arguments are ignored, and only these two services are put in place; Xamarin.Forms'
        /// Init also registers renderers and effects, and its Android system resources provide the
        /// device styles, which this empty dictionary lacks.
        /// </summary>
        public static void Init(global::Android.Content.Context activity, global::Android.OS.Bundle bundle)
        {
            Device.PlatformServices = new PlatformServices(Phone.Current.MainLoop);
            DependencyService.Register<ISystemResourcesProvider, SystemResourcesProvider>();
        }

        private sealed class SystemResourcesProvider : ISystemResourcesProvider
        {
            public IResourceDictionary GetSystemResources() => new ResourceDictionary();
        }

        private sealed class PlatformServices : IPlatformServices
        {
            private readonly MainLoop _mainLoop;

            public PlatformServices(MainLoop mainLoop)
            {
                _mainLoop = mainLoop;
            }

            public bool IsInvokeRequired => !_mainLoop.IsCurrentThread;

            /// <summary>
            /// Always Light here, whatever the phone's setting, while the Android platform follows
            /// the system's night mode.
            /// </summary>
            public OSAppTheme RequestedTheme => OSAppTheme.Light;

            public string RuntimePlatform => Device.Android;

            public void BeginInvokeOnMainThread(Action action) => _mainLoop.Post(action);

            public Ticker CreateTicker() => new LoopTicker(_mainLoop);

            public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

            public string GetHash(string input) => GetMD5Hash(input);

            public string GetMD5Hash(string input)
            {
                using (var md5 = MD5.Create())
                {
                    return string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(input)).Select(b => b.ToString("x2")));
                }
            }

            /// <summary>
            /// Every name gives Color.Default here; the Android platform looks known names up among
            /// Android's colors.
            /// </summary>
            public Color GetNamedColor(string name) => Color.Default;

            /// <summary>
            /// Android's text sizes in scaled pixels.
            /// </summary>
            public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
            {
                switch (size)
                {
                    case NamedSize.Micro: return 10;
                    case NamedSize.Small: return 14;
                    case NamedSize.Medium: return 17;
                    case NamedSize.Large: return 22;
                    case NamedSize.Title: return 24;
                    case NamedSize.Subtitle: return 16;
                    case NamedSize.Header: return 96;
                    // Body and Caption land here as 14, where the Android platform gives 16 and
                    // 12.
                    default: return 14;
                }
            }

            /// <summary>
            /// Nothing is drawn, so native views take no room.
            /// </summary>
            public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(Size.Zero);

            public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => throw new NotSupportedException("The phone has no network.");

            public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException("The app keeps no isolated storage.");

            public void OpenUriAction(Uri uri) => throw new NotSupportedException("The phone has no browser.");

            public void QuitApplication() => Phone.Current.ForegroundActivity?.Finish();

            public void StartTimer(TimeSpan interval, Func<bool> callback)
            {
                Timer timer = null;
                timer = new Timer(_ => _mainLoop.Post(() =>
                {
                    if (!callback())
                    {
                        timer.Dispose();
                    }
                }), null, interval, interval);
            }
        }

        private sealed class LoopTicker : Ticker
        {
            private readonly MainLoop _mainLoop;
            private Timer _timer;

            public LoopTicker(MainLoop mainLoop)
            {
                _mainLoop = mainLoop;
            }

            protected override void EnableTimer() => _timer = new Timer(_ => _mainLoop.Post(() => SendSignals()), null, 16, 16);

            protected override void DisableTimer() => _timer?.Dispose();
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : global::Android.App.Activity
    {
        public static int TabLayoutResource { get; set; }

        public static int ToolbarResource { get; set; }

        /// <summary>
        /// At the root page the back key finishes the activity.
        /// </summary>
        public override void OnBackPressed()
        {
            if (Application.Current?.MainPage?.SendBackButtonPressed() != true)
            {
                base.OnBackPressed();
            }
        }

        protected void LoadApplication(Application application) => Phone.Current.Show(application);
    }
}
