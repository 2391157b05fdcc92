// Stand-in for the Android host (not on this machine): only the members this app calls.
namespace Android.Text;

[Flags]
public enum InputTypes
{
    ClassText = 1,
    TextFlagNoSuggestions = 0x80000,
}

public interface IInputFilter
{
}

public class InputFilterLengthFilter(int max) : IInputFilter
{
    public int Max { get; } = max;
}
