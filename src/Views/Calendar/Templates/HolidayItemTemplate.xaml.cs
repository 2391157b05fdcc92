/*
 * Code-behind for a content view whose layout is loaded from XAML by InitializeComponent.
 */
namespace ValviRel.Mobile.Views.Calendar.Templates;

public partial class HolidayItemTemplate : ContentView
{
	public HolidayItemTemplate()
	{
		InitializeComponent();
	}
}
