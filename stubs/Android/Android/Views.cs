// Stand-in for the Android host (not on this machine): only the members this app calls.
using Android.Content;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Widget;
using Layouts = _Microsoft.Android.Resource.Designer.ResourceConstant.Layout;
using Ids = _Microsoft.Android.Resource.Designer.ResourceConstant.Id;

namespace Android.Views;

public class View(Context context)
{
    public Context Context { get; } = context;
    public int Id { get; set; }
    public int Width { get; set; }
    public int Height { get; set; }
    public Drawable Background { get; set; } = new();
    public IBinder WindowToken => null;
    public (int Left, int Top, int Right, int Bottom) Padding { get; private set; }

    public event EventHandler<FocusChangeEventArgs> FocusChange;

    public void ClearFocus() => FocusChange?.Invoke(this, new FocusChangeEventArgs(false));

    /// <summary>
    /// The array is left as given, unlike Android, which writes the view's on-screen x and y into
    /// it.
    /// </summary>
    public void GetLocationOnScreen(int[] location)
    {
    }

    public void Invalidate()
    {
    }

    public void SetBackgroundDrawable(Drawable background) => Background = background;

    public void SetPadding(int left, int top, int right, int bottom) => Padding = (left, top, right, bottom);

    public virtual View FindViewById(int id) => Id == id ? this : null;

    public sealed class FocusChangeEventArgs(bool hasFocus) : EventArgs
    {
        public bool HasFocus { get; } = hasFocus;
    }
}

public class ViewGroup(Context context) : View(context)
{
    readonly List<View> _children = new();

    public void AddView(View child) => _children.Add(child);

    public override View FindViewById(int id) => base.FindViewById(id) ?? _children.Select(c => c.FindViewById(id)).FirstOrDefault(v => v != null);
}

public class LayoutInflater(Context context)
{
    public static LayoutInflater From(Context context) => new(context);

    /// <summary>
    /// No layout file is read: an empty group is made, holding a TextView only for the chart marker
    /// layout.
    /// </summary>
    public View Inflate(int resource, ViewGroup root)
    {
        var view = new ViewGroup(context);
        if (resource == Layouts.SummaryBarChartMarkerView)
            view.AddView(new TextView(context) { Id = Ids.MarkerTextView });
        root?.AddView(view);
        return (View)root ?? view;
    }
}

public enum MotionEventActions
{
    Down,
    Up,
}

public class MotionEvent(MotionEventActions action, float rawX, float rawY)
{
    public MotionEventActions Action { get; } = action;
    public float RawX { get; } = rawX;
    public float RawY { get; } = rawY;
}

[Flags]
public enum GravityFlags
{
    Top = 48,
}
