// Stand-in for Plugin.Fingerprint (not served by NuGet here): only the members this app calls.
// The sensor is part of the phone: AndroidHost.FingerprintEnrolled and FingerprintTouches say whether a finger
// is enrolled and how each touch goes (true: an enrolled finger, false: refused; none queued: the user cancels).
using Android;
using Android.App;
using Plugin.Fingerprint.Abstractions;

namespace Plugin.Fingerprint;

public static class CrossFingerprint
{
    public static FingerprintSensor Current { get; } = new();

    public static void SetCurrentActivityResolver(Func<Activity> resolver) => Current.ActivityResolver = resolver;
}

public sealed class FingerprintSensor
{
    internal Func<Activity> ActivityResolver;

    static FingerprintAvailability Availability => AndroidHost.FingerprintEnrolled ? FingerprintAvailability.Available : FingerprintAvailability.NoFingerprint;

    public Task<FingerprintAvailability> GetAvailabilityAsync(bool allowAlternativeAuthentication = false) => Task.FromResult(Availability);

    public Task<FingerprintAuthenticationResult> AuthenticateAsync(AuthenticationRequestConfiguration config, CancellationToken cancellationToken = default)
    {
        var status = Availability != FingerprintAvailability.Available ? FingerprintAuthenticationResultStatus.NotAvailable
            : !AndroidHost.FingerprintTouches.TryDequeue(out var accepted) ? FingerprintAuthenticationResultStatus.Canceled
            : accepted ? FingerprintAuthenticationResultStatus.Succeeded : FingerprintAuthenticationResultStatus.Failed;
        AndroidHost.Print($"fingerprint: {config.Title} {config.Reason} -> {status}");
        return Task.FromResult(new FingerprintAuthenticationResult { Status = status });
    }
}
