/*
 * Shows a shift note page bound to an injected view model, and tells that view model whenever the
 * page appears.
 */
using ValviRel.Mobile.ViewModels;
namespace ValviRel.Mobile.Views.LogTime;

public partial class ShiftNoteView : ContentPage
{
	/// <summary>
	/// Kept so OnAppearing reaches the same instance used as the binding context.
	/// </summary>
	private readonly ShiftNoteViewModel shiftNoteViewModel;

	public ShiftNoteView(ShiftNoteViewModel shiftNoteViewModel)
	{
		InitializeComponent();
		BindingContext = shiftNoteViewModel;
		this.shiftNoteViewModel = shiftNoteViewModel;
	}

	protected override void OnAppearing()
	{
        shiftNoteViewModel.OnAppearing();
	}
}
