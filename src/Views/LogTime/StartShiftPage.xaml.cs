/*
 * Binds the start-shift page to its view model and hands the cancel click to its CancelCommand.
 */
using ValviRel.Mobile.ViewModels;

namespace ValviRel.Mobile.Views.LogTime;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class StartShiftPage : ContentPage
{
	private readonly StartShiftViewModel _startShiftViewModel;

	public StartShiftPage(StartShiftViewModel startShiftViewModel)
	{
		InitializeComponent();
		// Kept so the click handler needs no BindingContext cast.
		BindingContext = _startShiftViewModel = startShiftViewModel;
	}

	private void CancleButtonClicked(object? sender, EventArgs e)
    {
		_startShiftViewModel.CancelCommand.Execute(null);
	}
}
