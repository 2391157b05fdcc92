/*
 * Biometric authentication through Plugin.Fingerprint: check whether it is available, then request
 * authentication with a reason string, which can be cancelled.
 */
using Plugin.Fingerprint.Abstractions;
using System.Threading.Tasks;

namespace ValviRel.Mobile.Services.BioAuth;
public interface IBioAuthService
{
    Task<FingerprintAvailability> GetAvailabilityAsync();
    Task<FingerprintAuthenticationResult> RequestAuthAsync(string reason, CancellationToken cancellationToken);
}
