// Stand-in for the Android host (not on this machine): only the members this app calls.
namespace Android.Net;

public sealed class Uri
{
    readonly string _text;

    Uri(string text) => _text = text;

    public static Uri Parse(string text) => new(text);

    public override string ToString() => _text;
}
