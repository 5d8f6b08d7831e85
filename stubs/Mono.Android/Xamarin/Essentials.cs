// Stand-in for Xamarin.Essentials' vibration: the phone reports that it vibrates.
using Android.Simulation;

namespace Xamarin.Essentials
{
    public static class Vibration
    {
        public static void Vibrate() => Phone.Current.Report("vibrate");
    }
}
