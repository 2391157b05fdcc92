// Stand-in for the Android host (not on this machine): only the members this app calls.
// src imports these namespaces without naming a type from them.
namespace Android.Security.Keystore;

static class Imported
{
}
