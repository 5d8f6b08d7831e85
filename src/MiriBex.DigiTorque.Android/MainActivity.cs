/*
 * Hosts the Xamarin.Forms app on Android. OnCreate sets the theme and layouts, starts the NFC
 * device against this activity and builds the doc view on the application context. It then
 * initialises the popup plugin and Forms and passes both services to App through
 * AndroidInitializer. The activity keeps the NFC device and forwards resume and pause to it.
 */
using Android.App;
using Android.Content.PM;
using Android.Runtime;
using Android.OS;
using Android.Content;

using Rg.Plugins.Popup;
using MiriBex.DigiTorque.Android.Nfc;
using Prism;
using MiriBex.DigiTorque.Android.Infrastructure;
using Xamarin.Essentials;

namespace MiriBex.DigiTorque.Android
{
    [Activity(Label = "PB Swiss Tools",
        Icon = "@drawable/icon",
        RoundIcon = "@drawable/round_icon",
        MainLauncher = true,
        ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation,
        ScreenOrientation = ScreenOrientation.Portrait)]    
    public class MainActivity : Xamarin.Forms.Platform.Android.FormsAppCompatActivity
    {
        NfcDevice _nfcDevice;
        DocView _docView;

        protected override void OnCreate(Bundle bundle)
        {
            // Set before base.OnCreate so the Forms activity picks these layouts up.
            TabLayoutResource = Resource.Layout.Tabbar;
            ToolbarResource = Resource.Layout.Toolbar;

            SetTheme(Resource.Style.MainTheme);
            base.OnCreate(bundle);

            // NFC Device
            _nfcDevice = new NfcDevice();
            _nfcDevice.Initialize(this);
            
            // Doc View Printing
            _docView = new DocView(this.ApplicationContext);

            //Popup
            Popup.Init(this, bundle);

            global::Xamarin.Forms.Forms.Init(this, bundle);

            // Both services exist at this point, so App's container can register them as
            // instances.
            var app = new App(new AndroidInitializer(_nfcDevice, _docView));
            LoadApplication(app);
        }

        public override void OnBackPressed()
        {
            // An open popup gets the back press first, and base.OnBackPressed runs only when no
            // popup takes it.
            Popup.SendBackPressed(base.OnBackPressed);
        }

        protected override void OnResume()
        {
            base.OnResume();
            _nfcDevice.OnResume();
        }

        protected override void OnPause()
        {
            base.OnPause();
            // Reader mode belongs to the foreground activity, so it is dropped here and restored in
            // OnResume.
            _nfcDevice.OnPause();
        }

        protected override void OnNewIntent(Intent intent)
        {
            base.OnNewIntent(intent);
        }
    }
}
