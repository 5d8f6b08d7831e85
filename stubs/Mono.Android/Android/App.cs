// Stand-in for Android.App: activities with their lifecycle calls, the Activity attribute and the
// application context.
using System;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Simulation;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Icon { get; set; }
        public string RoundIcon { get; set; }
        public bool MainLauncher { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
        public ScreenOrientation ScreenOrientation { get; set; }
    }

    public class Application : Context
    {
        /// <summary>
        /// The running app's application context.
        /// </summary>
        public static Context Context { get; internal set; }
    }

    public class Activity : Context
    {
        public virtual void OnBackPressed() => Finish();

        public void Finish() => Phone.Current.Finish(this);

        /// <summary>
        /// The theme styles native views only, which the phone stand-in does not draw.
        /// </summary>
        public void SetTheme(int resid)
        {
        }

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        protected virtual void OnResume()
        {
        }

        protected virtual void OnPause()
        {
        }

        protected virtual void OnNewIntent(Intent intent)
        {
        }

        internal void Create(Bundle savedInstanceState) => OnCreate(savedInstanceState);

        internal void Resume() => OnResume();

        internal void Pause() => OnPause();
    }
}

namespace Android.Content.PM
{
    [Flags]
    public enum ConfigChanges
    {
        Orientation = 0x80,
        ScreenSize = 0x400
    }

    public enum ScreenOrientation
    {
        Portrait = 1
    }
}

namespace Android.OS
{
    public class Bundle
    {
    }
}

namespace Android.Runtime
{
    public static class ResourceIdManager
    {
        /// <summary>
        /// Android renumbers library resource ids here; an app without library resources has none.
        /// </summary>
        public static void UpdateIdValues()
        {
        }
    }
}

namespace Android.Provider
{
    public static class Settings
    {
        public const string ActionNfcSettings = "android.settings.NFC_SETTINGS";
    }
}

namespace Android.Media
{
    public class MediaPlayer
    {
        private readonly string _sound;

        private MediaPlayer(string sound)
        {
            _sound = sound;
        }

        /// <summary>
        /// Null when the id names no raw resource of the app, as on Android.
        /// </summary>
        public static MediaPlayer Create(Android.Content.Context context, int resid)
        {
            var name = Phone.Current.ResourceName(resid);
            return name != null && name.StartsWith("raw/") ? new MediaPlayer(name.Substring(4)) : null;
        }

        /// <summary>
        /// Raised on the main thread when the sound has played; the phone's sounds are silent, so at once.
        /// </summary>
        public event EventHandler Completion;

        public void Start()
        {
            Phone.Current.Report("sound: " + _sound);
            Phone.Current.MainLoop.Post(() => Completion?.Invoke(this, EventArgs.Empty));
        }

        /// <summary>
        /// Frees the player; the phone holds nothing for a sound that has played.
        /// </summary>
        public void Release()
        {
        }
    }
}
