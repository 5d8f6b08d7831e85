/*
 * Puts the platform services built by the activity into the shared Prism container. The NFC device
 * and doc view arrive already built and are registered as shared instances, while ILocalize is
 * mapped by type.
 */
using Prism;
using Prism.Ioc;
using MiriBex.DigiTorque.Nfc;
using MiriBex.DigiTorque.Android.Nfc;
using MiriBex.DigiTorque.Infrastructure;
using MiriBex.DigiTorque.Presentation;
using MiriBex.DigiTorque.Android.Infrastructure;

namespace MiriBex.DigiTorque.Android
{
    public class AndroidInitializer : IPlatformInitializer
    {
        private readonly INfcDevice _nfcDevice;
        private readonly IDocView _docView;

        public AndroidInitializer(INfcDevice nfcDevice, IDocView docView)
        {
            _nfcDevice = nfcDevice;
            _docView = docView;
        }

        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            containerRegistry.RegisterInstance(_nfcDevice);
            containerRegistry.RegisterInstance(_docView);
            // Prism builds a new Localize on each resolve here, unlike the two instances above,
            // which are shared.
            containerRegistry.Register<ILocalize, Localize>();
        }
    }
}
