/*
 * Runs a shift item's tap action from the tapped meeting's appointment, blocking repeat taps.
 */
namespace ValviRel.Mobile.Views.Calendar.Templates;

public partial class ShiftItemCalendarTemplate : ContentView
{
    private ViewModels.Items.ShiftItemViewModel shiftItemViewModel;
    bool isTapped;
    public ShiftItemCalendarTemplate()
	{
		InitializeComponent();
	}

    private async void TapGestureRecognizer_Tapped(object sender, TappedEventArgs e)
    {
        // Drops any tap that arrives while an earlier tap is still running or within its cooldown.
        if (isTapped)
        {
            return;
        }
        try
        {
            isTapped = true;

            var grid = (Grid)sender;
            var meeting = (Models.Response.Meeting)grid.BindingContext;
            shiftItemViewModel = new ViewModels.Items.ShiftItemViewModel(meeting.Appointment);
            await shiftItemViewModel.ShiftTapped(meeting.Appointment);
        }
        finally
        {
            // The guard stays set for 500 ms after the action ends, even if it throws, so a quick
            // double tap runs the action once.
            await Task.Delay(500);
            isTapped = false;
        }
    }
}
