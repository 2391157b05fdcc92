// Stand-in for the Android host (not on this machine): only the members this app calls.
// src imports this namespace without naming a type from it.
namespace Javax.Crypto;

static class Imported
{
}
