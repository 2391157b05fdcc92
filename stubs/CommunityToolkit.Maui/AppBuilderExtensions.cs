// Stand-in for CommunityToolkit.Maui (not served by NuGet here): only the members this app calls.
namespace CommunityToolkit.Maui;

public sealed class Options
{
}

public static class AppBuilderExtensions
{
    public static MauiAppBuilder UseMauiCommunityToolkit(this MauiAppBuilder builder, Action<Options> options = null)
    {
        options?.Invoke(new Options());
        return builder;
    }
}
