// Stand-in for CommunityToolkit.Maui (not served by NuGet here): only the members this app calls.
// No platform draws it: an open popup is parented to its page and listed in OpenPopups.
namespace CommunityToolkit.Maui.Views;

public class Popup : ContentView
{
    public static readonly BindableProperty SizeProperty =
        BindableProperty.Create(nameof(Size), typeof(Size), typeof(Popup), default(Size));

    public static readonly BindableProperty ColorProperty =
        BindableProperty.Create(nameof(Color), typeof(Color), typeof(Popup), Colors.White);

    public static readonly BindableProperty CanBeDismissedByTappingOutsideOfPopupProperty =
        BindableProperty.Create(nameof(CanBeDismissedByTappingOutsideOfPopup), typeof(bool), typeof(Popup), true);

    static readonly List<Popup> open = new();

    public static IReadOnlyList<Popup> OpenPopups => open;

    public Size Size
    {
        get => (Size)GetValue(SizeProperty);
        set => SetValue(SizeProperty, value);
    }

    public Color Color
    {
        get => (Color)GetValue(ColorProperty);
        set => SetValue(ColorProperty, value);
    }

    public bool CanBeDismissedByTappingOutsideOfPopup
    {
        get => (bool)GetValue(CanBeDismissedByTappingOutsideOfPopupProperty);
        set => SetValue(CanBeDismissedByTappingOutsideOfPopupProperty, value);
    }

    public bool IsOpen => open.Contains(this);

    internal void Open(Page page)
    {
        if (IsOpen)
            return;
        Parent = page;
        open.Add(this);
    }

    public void Close()
    {
        if (open.Remove(this))
            Parent = null;
    }

    /// <summary>
    /// Finishes at once after Close, whereas the toolkit's CloseAsync waits for the platform to
    /// dismiss the popup.
    /// </summary>
    public Task CloseAsync()
    {
        Close();
        return Task.CompletedTask;
    }
}
