/*
 * Android contract for encrypting and decrypting a string under a keystore alias. The IV is passed
 * by ref when encrypting so it can be returned, and it is handed back when decrypting if NeedsIV
 * is set.
 */
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Security.Keystore;
using Android.Views;
using Android.Widget;
using Javax.Crypto;
using Javax.Crypto.Spec;

namespace ValviRel.Mobile.Platforms.Android.SecureStorage;

public interface IDroidEncryption
{
    bool NeedsIV { get; }
    string Encypt(string toEncrypt, string alias, ref byte[] IV);
    string DecryptData(byte[] encryptedData, string alias, byte[] IV);
}
