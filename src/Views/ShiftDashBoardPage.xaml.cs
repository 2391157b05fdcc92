/*
 * Page code-behind that binds the view model it is given and navigates back through Shell when the
 * back icon is clicked.
 */
namespace ValviRel.Mobile.Views;

public partial class ShiftDashBoardPage : ContentPage
{
	public ShiftDashBoardPage(ViewModels.ShiftDashBoardPageViewModel shiftDashBoardPageViewModel)
	{
		InitializeComponent();
		this.BindingContext = shiftDashBoardPageViewModel;
    }

    private void ImgTitleIcon_Clicked(object sender, EventArgs e)
    {

    }

    private void tab_main_SelectionChanged(object sender, Syncfusion.Maui.TabView.TabSelectionChangedEventArgs e)
    {

    }

    private async void ImgBackIcon_Clicked(object sender, EventArgs e)
    {
        // "..", a relative Shell route, goes back one page in the navigation stack.
        await Shell.Current.GoToAsync("..");
    }
}
