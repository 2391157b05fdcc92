/*
 * Code-behind for a XAML content view that only loads its markup.
 */
namespace ValviRel.Mobile.Views.LogTime.Templates;

public partial class ShiftTitleTemplate : ContentView
{
	public ShiftTitleTemplate()
	{
		InitializeComponent();
	}
}
