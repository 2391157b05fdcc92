// Stand-in for Plugin.Fingerprint (not served by NuGet here): only the members this app calls.
namespace Plugin.Fingerprint.Abstractions;

public enum FingerprintAvailability
{
    Available,
    NoImplementation,
    NoApi,
    NoPermission,
    NoSensor,
    NoFingerprint,
    Unknown,
    Denied,
}

public enum FingerprintAuthenticationResultStatus
{
    Unknown,
    Succeeded,
    Failed,
    Canceled,
    NotAvailable,
}

public class AuthenticationRequestConfiguration(string title, string reason)
{
    public string Title { get; } = title;
    public string Reason { get; } = reason;
}

public class FingerprintAuthenticationResult
{
    public FingerprintAuthenticationResultStatus Status { get; init; }
    public bool Authenticated => Status == FingerprintAuthenticationResultStatus.Succeeded;
}
