/*
 * Provides two hashing helpers. MD5Hash returns an uppercase hex digest of the input's UTF-8
 * bytes, and Hash returns a BCrypt password hash.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using BCrypt.Net;
using ValviRel.Mobile.Services.Hashing;

namespace ValviRel.Mobile.Platforms.Android.DependencyService;

public class HashingService : IHashingService
{
    public string MD5Hash(string toHash)
    {
        byte[] bytes = Encoding.UTF8.GetBytes(toHash);

        byte[] hash = MD5.Create().ComputeHash(bytes);

        // BitConverter yields dash-separated pairs such as "AB-CD"; removing the dashes leaves 32
        // uppercase hex characters for the 16-byte digest.
        return BitConverter.ToString(hash).Replace("-", string.Empty);
    }


    public string Hash(string toHash)
    {
        if (toHash is null)
        {
            return string.Empty;
        }

        // HashPassword generates a random salt on each call, so the same input gives a different
        // string each time and must be checked with a verify call rather than by comparing
        // strings.
        return BCrypt.Net.BCrypt.HashPassword(toHash);
    }
}
