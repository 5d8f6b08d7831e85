/*
 * Boots the Xamarin.Forms app through Prism with a Unity container. Prism calls RegisterTypes
 * first to register the navigable pages and the domain services. It then calls OnInitialized,
 * which licenses Syncfusion, loads the XAML, applies the device culture to the resources and opens
 * the start page.
 */
using Prism;
using Prism.Ioc;
using Prism.Plugin.Popups;
using Prism.Unity;
using MiriBex.DigiTorque.Domain;
using MiriBex.DigiTorque.Presentation;
using MiriBex.DigiTorque.Properties;
using MiriBex.DigiTorque.Presentation.Views;
using Syncfusion.Licensing;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MiriBex.DigiTorque
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class App
    {
        /* 
         * The Xamarin Forms XAML Previewer in Visual Studio uses System.Activator.CreateInstance.
         * This imposes a limitation in which the App class must have a default constructor. 
         * App(IPlatformInitializer initializer = null) cannot be handled by the Activator.
         */
        public App() : this(null) {}

        /// <summary>
        /// A non-null initializer lets platform code add its own registrations to the container;
        /// null adds none.
        /// </summary>
        public App(IPlatformInitializer initializer = null) : base(initializer) {}

        private void InitLocalization()
        {
            // The container must be able to supply an ILocalize by this point, or resolution
            // fails.
            var localization = Container.Resolve<ILocalize>();

            var cultureInfo = localization.GetCurrentCultureInfo();
            // Setting Resources.Culture makes later resource lookups return strings for this
            // culture.
            MiriBex.DigiTorque.Properties.Resources.Culture = cultureInfo;
            localization.SetLocale(cultureInfo);
        }

        protected override async void OnInitialized()
        {
            // Registering the license before InitializeComponent covers any Syncfusion controls
            // that the XAML creates.
            SyncfusionLicenseProvider.RegisterLicense("YOUR_SYNCFUSION_LICENSE_KEY");
            InitializeComponent();

            InitLocalization();
            // The path puts StartPage inside AppNavigationPage, so both must be registered below.
            await NavigationService.NavigateAsync("AppNavigationPage/StartPage");
        }

        protected override void RegisterTypes(IContainerRegistry containerRegistry)
        {
            // Popup navigation replaces the default navigation service, so pages and popups share
            // one service.
            containerRegistry.RegisterPopupNavigationService();

            containerRegistry.RegisterForNavigation<AppNavigationPage>();
            containerRegistry.RegisterForNavigation<StartPage>();
            containerRegistry.RegisterForNavigation<ConnectPage>();
            containerRegistry.RegisterForNavigation<HomePage>();
            containerRegistry.RegisterForNavigation<InformationPage>();
            containerRegistry.RegisterForNavigation<SettingsPage>();
            containerRegistry.RegisterForNavigation<PasswordPage>();
            containerRegistry.RegisterForNavigation<PasswordEntryPage>();
            containerRegistry.RegisterForNavigation<AdjustmentPage>();
            containerRegistry.RegisterForNavigation<DocumentationPage>();

            // Register is transient, so each resolve produces a new provider instance.
            containerRegistry.Register<IMeasureTypeProvider, MeasureTypeProvider>();
            containerRegistry.Register<IAdjustmentTorqueProvider, AdjustmentTorqueProvider>();
            containerRegistry.Register<IAdjustmentTorqueRawValueCalculator, AdjustmentTorqueRawValueCalculator>();
            containerRegistry.Register<ITorqueValueConverter, TorqueValueConverter>();
        }
    }
}
