// Stand-in for Syncfusion's licence registration. The real product checks a key issued to a licensee;
// no such key exists here, so every key is refused and the controls stay unlicensed.
namespace Syncfusion.Licensing
{
    public static class SyncfusionLicenseProvider
    {
        public static void RegisterLicense(string licenseKey)
        {
            IsLicensed = false;
        }

        internal static bool IsLicensed { get; private set; }
    }
}
