/*
 * Sets and reads the CultureInfo used for the app's localization.
 */
using System.Globalization;

namespace MiriBex.DigiTorque.Presentation
{
    public interface ILocalize
    {
        void SetLocale(CultureInfo ci);

        CultureInfo GetCurrentCultureInfo();
    }
}
