// Stand-in for the Android host (not on this machine): only the members this app calls.
namespace Java.Lang;

public class Object
{
}

public class Throwable : Exception
{
    public Throwable(string message, Exception inner = null) : base(message, inner)
    {
    }

    public static Throwable FromException(Exception e) => e as Throwable ?? new Throwable(e.Message, e);
}
