// Stand-in for the Android host (not on this machine): only the members this app calls.
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Text;
using Android.Views;
using View = Android.Views.View;

namespace Android.Widget;

public class TextView(Context context) : View(context)
{
    public string Text { get; set; }
    public string Hint { get; set; }
    public GravityFlags Gravity { get; set; }
    public InputTypes InputType { get; set; }
    public bool AllCaps { get; private set; }
    public IInputFilter[] Filters { get; private set; }

    public void SetAllCaps(bool allCaps) => AllCaps = allCaps;

    /// <summary>
    /// Filters are only stored, so setting Text is not cut to a length filter as on Android.
    /// </summary>
    public void SetFilters(IInputFilter[] filters) => Filters = filters;
}

public class EditText(Context context) : TextView(context)
{
}

public class ImageView(Context context) : View(context)
{
    public ColorFilter ColorFilter { get; private set; }
    public ColorStateList ImageTintList { get; set; }

    public void SetColorFilter(ColorFilter filter) => ColorFilter = filter;

    public void ClearColorFilter() => ColorFilter = null;
}
