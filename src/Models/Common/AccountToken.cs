/*
 * Wraps a login access token with its key, email address and business stream, and works out the
 * token's expiry once, in the constructor, from two claims in the JWT payload. HasExpired compares
 * that stored instant with the current UTC time each time it is read. If the token cannot be read,
 * or either claim is missing or unparseable, no expiry is stored and the token never reports as
 * expired.
 */
using ValviRel.Mobile.Models.Response;
using System;
using System.Globalization;
using System.IdentityModel.Tokens.Jwt;

namespace ValviRel.Mobile.Models.Common;

public class AccountToken
{
    /// <summary>
    /// Null means no expiry could be derived, which HasExpired treats as not expired.
    /// </summary>
    private DateTime? expiryTimeUtc;

    public AccountToken(
        string accessToken,
        string key,
        string emailAddress,
        BusinessStream businessStream)
    {
        Token = accessToken;
        Key = key;
        EmailAddress = emailAddress;
        BusinessStream = businessStream;

        expiryTimeUtc = null;
        try
        {
            // ReadJwtToken only decodes the token without validating it, and throws on malformed
            // input, which the catch below absorbs.
            var jwt = new JwtSecurityTokenHandler().ReadJwtToken(accessToken);
            if (jwt.Payload != null &&
                jwt.Payload.ContainsKey("expires_in") &&
                jwt.Payload.ContainsKey("issued_at"))
            {
                long? seconds = Convert.ToInt64(jwt.Payload["expires_in"]);
                // The timestamp is parsed with the invariant culture and forced to UTC. For
                // example, issued_at 10:00:00 with expires_in 3600 gives an expiry of 11:00:00
                // UTC.
                DateTime? issuedAt = DateTime.Parse(Convert.ToString(jwt.Payload["issued_at"], CultureInfo.InvariantCulture), CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal);

                if (seconds.HasValue && issuedAt.HasValue)
                {
                    expiryTimeUtc = issuedAt.Value.AddSeconds(seconds.Value);
                }
            }
        }
        catch (Exception)
        {
            // Any decode or conversion failure leaves the token without an expiry rather than
            // failing construction.
            expiryTimeUtc = null;
        }
    }

    public string Token { get; }
    public string Key { get; }
    public string EmailAddress { get; }
    public BusinessStream BusinessStream { get; }
    /// <summary>
    /// Reports expired from the exact expiry instant onward, and false whenever no expiry was
    /// derived.
    /// </summary>
    public bool HasExpired => expiryTimeUtc.HasValue
        ? DateTime.UtcNow >= expiryTimeUtc
        : false;
}
