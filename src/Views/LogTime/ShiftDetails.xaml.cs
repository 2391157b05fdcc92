namespace ValviRel.Mobile.Views.LogTime;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class ShiftDetails : ContentPage
{
	public ShiftDetails()
	{
		InitializeComponent();
	}

	/// <summary>
	/// Wired from the XAML toolbar item; renaming requires updating Clicked there.
	/// </summary>
	private void CancleButtonClicked(object? sender, EventArgs e)
    {
	}
}
