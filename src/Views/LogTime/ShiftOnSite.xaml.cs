/*
 * Binds the on-site shift page to the injected in-progress shift view model.
 */
using ValviRel.Mobile.ViewModels;

namespace ValviRel.Mobile.Views.LogTime;

public partial class ShiftOnSite : ContentPage
{
	public ShiftOnSite(ShiftInProgressViewModel shiftInProgressViewModel)
	{
		InitializeComponent();
		BindingContext = shiftInProgressViewModel;
	}
}
