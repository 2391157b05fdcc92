// Stand-in for the Android host (not on this machine): only the members this app calls.
namespace Android.Runtime;

[AttributeUsage(AttributeTargets.Class)]
public sealed class RegisterAttribute(string name) : Attribute
{
    public string Name { get; } = name;
}

public enum JniHandleOwnership
{
    DoNotTransfer,
    TransferLocalRef,
    TransferGlobalRef,
}
