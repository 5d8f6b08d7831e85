using System.Globalization;
using System.Threading;
using MiriBex.DigiTorque.Presentation;

namespace MiriBex.DigiTorque.Android
{
    /// <summary>
    /// Takes the device's locale as the culture of the thread that sets it.
    /// </summary>
    public class Localize : ILocalize
    {
        public CultureInfo GetCurrentCultureInfo()
        {
            return new CultureInfo(Java.Util.Locale.Default.ToLanguageTag());
        }

        public void SetLocale(CultureInfo ci)
        {
            Thread.CurrentThread.CurrentCulture = ci;
            Thread.CurrentThread.CurrentUICulture = ci;
        }
    }
}
