// Stand-in for Syncfusion.Licensing: the licence registration call the app makes at start.
namespace Syncfusion.Licensing
{
    public static class SyncfusionLicenseProvider
    {
        /// <summary>Accepts the key and changes nothing.</summary>
        public static void RegisterLicense(string licenseKey) { }
    }
}
