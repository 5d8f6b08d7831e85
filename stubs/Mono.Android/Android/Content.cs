// Stand-in for Android.Content and Android.Net: the app's context, intents and content URIs.
using System;
using Android.Simulation;

namespace Android.Content
{
    public class Context
    {
        public virtual string PackageName => Phone.Current.PackageName;

        public virtual Context ApplicationContext => Android.App.Application.Context;

        /// <summary>
        /// Created when first asked for, as on Android.
        /// </summary>
        public virtual Java.IO.File ExternalCacheDir => new Java.IO.File(System.IO.Directory.CreateDirectory(Phone.Current.ExternalCacheFolder).FullName);

        public virtual void StartActivity(Intent intent) => Phone.Current.StartActivity(intent);
    }

    [Flags]
    public enum ActivityFlags
    {
        GrantReadUriPermission = 0x1,
        ClearWhenTaskReset = 0x80000,
        NewTask = 0x10000000,
        NoHistory = 0x40000000
    }

    public class Intent
    {
        public const string ActionView = "android.intent.action.VIEW";

        public Intent(string action)
        {
            Action = action;
        }

        public string Action { get; }

        public Android.Net.Uri Data { get; private set; }

        public string Type { get; private set; }

        public ActivityFlags Flags { get; private set; }

        public Intent SetDataAndType(Android.Net.Uri data, string type)
        {
            Data = data;
            Type = type;
            return this;
        }

        public Intent SetFlags(ActivityFlags flags)
        {
            Flags = flags;
            return this;
        }
    }
}

namespace Android.Net
{
    public sealed class Uri
    {
        private readonly string _uriString;

        private Uri(string uriString)
        {
            _uriString = uriString;
        }

        /// <summary>
        /// Null is accepted here, while Android's Uri.parse throws a NullPointerException for it.
        /// </summary>
        public static Uri Parse(string uriString) => new Uri(uriString);

        public override string ToString() => _uriString;
    }
}
