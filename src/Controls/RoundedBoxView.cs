namespace ValviRel.Mobile.Controls;

/// <summary>
/// A box with rounded corners (BoxView's Color and CornerRadius).
/// </summary>
public class RoundedBoxView : BoxView
{
}
