// Stand-in for the Android host (not on this machine): only the members this app calls.
namespace Android.OS;

public class Bundle
{
    readonly Dictionary<string, string> _values = new();

    public void PutString(string key, string value) => _values[key] = value;

    public string GetString(string key) => _values.GetValueOrDefault(key);

    public ICollection<string> KeySet() => _values.Keys;

    public override string ToString() => string.Join(", ", _values.Select(v => v.Key + "=" + v.Value));
}

public static class Build
{
    public static class VERSION
    {
        public static BuildVersionCodes SdkInt => BuildVersionCodes.UpsideDownCake;
    }
}

public enum BuildVersionCodes
{
    UpsideDownCake = 34,
}

public interface IBinder
{
}
