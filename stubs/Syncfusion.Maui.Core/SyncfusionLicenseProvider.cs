// Stand-in for Syncfusion.Licensing (not served by NuGet here): only the members this app calls.
// No key is valid here: the registered key is kept and reported unlicensed; the controls still work.
namespace Syncfusion.Licensing;

public static class SyncfusionLicenseProvider
{
    public static string RegisteredLicense { get; private set; }

    public static void RegisterLicense(string licenseKey) => RegisteredLicense = licenseKey;

    public static bool ValidateLicense() => false;
}
