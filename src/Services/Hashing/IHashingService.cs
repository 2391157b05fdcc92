/*
 * Hashes a string into a string, with an MD5 variant and a general one.
 */
namespace ValviRel.Mobile.Services.Hashing;
public interface IHashingService
{
    string MD5Hash(string toHash);
    string Hash(string toHash);
}
