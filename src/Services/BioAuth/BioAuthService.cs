/*
 * A thin wrapper over the fingerprint plugin: it reports whether biometric authentication is
 * available and prompts for it with a fixed title and the caller's reason.
 */
using Plugin.Fingerprint;
using Plugin.Fingerprint.Abstractions;

namespace ValviRel.Mobile.Services.BioAuth
{
  public class BioAuthService : IBioAuthService
  {
    public async Task<FingerprintAvailability> GetAvailabilityAsync()
    {
      return await CrossFingerprint.Current.GetAvailabilityAsync();
    }

    public Task<FingerprintAuthenticationResult> RequestAuthAsync(string reason, CancellationToken cancellationToken)
    {
      var request = new AuthenticationRequestConfiguration("ValviRel", reason);
      return CrossFingerprint.Current.AuthenticateAsync(request, cancellationToken);
    }
  }
}
