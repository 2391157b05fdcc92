// Stand-in for the Android host (not on this machine): only the members this app calls.
namespace Android.Graphics.Drawables;

public class Drawable
{
    public ColorFilter ColorFilter { get; private set; }

    public void SetColorFilter(Color color, PorterDuff.Mode mode) => ColorFilter = new PorterDuffColorFilter(color, mode);
}

public class GradientDrawable : Drawable
{
    public int FillColor { get; private set; }
    public float CornerRadius { get; private set; }
    public int StrokeWidth { get; private set; }
    public Color StrokeColor { get; private set; }

    public void SetColor(int argb) => FillColor = argb;

    public void SetCornerRadius(float radius) => CornerRadius = radius;

    public void SetStroke(int width, Color color) => (StrokeWidth, StrokeColor) = (width, color);
}
