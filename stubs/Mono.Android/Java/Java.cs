// Stand-in for the Java types the app touches: the bound object base, files, exceptions and the locale.
using Android.Simulation;

namespace Java.Lang
{
    public class Object
    {
    }

    /// <summary>
    /// It and the two exceptions below derive straight from System.Exception, unlike
    /// Xamarin.Android's, so a catch of Java.Lang.Exception misses them.
    /// </summary>
    public class UnsupportedOperationException : System.Exception
    {
        public UnsupportedOperationException(string message) : base(message)
        {
        }
    }

    public class IllegalArgumentException : System.Exception
    {
        public IllegalArgumentException(string message) : base(message)
        {
        }
    }
}

namespace Java.IO
{
    public class File
    {
        public File(string path)
        {
            AbsolutePath = System.IO.Path.GetFullPath(path);
        }

        public string AbsolutePath { get; }
    }

    public class IOException : System.Exception
    {
        public IOException(string message) : base(message)
        {
        }
    }
}

namespace Java.Util
{
    public sealed class Locale
    {
        private readonly string _languageTag;

        private Locale(string languageTag)
        {
            _languageTag = languageTag;
        }

        /// <summary>
        /// The phone's language setting.
        /// </summary>
        public static Locale Default => new Locale(Phone.Current.Locale);

        public string ToLanguageTag() => _languageTag;
    }
}
