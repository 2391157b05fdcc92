/*
 * Binds the page to the injected view model and gives the check-call list an item template built
 * by CheckCallLogTemplate.
 */
namespace ValviRel.Mobile.Views.Calendar.ShiftInProgress;

using ValviRel.Mobile.Controls;
using ValviRel.Mobile.Helpers;
using ValviRel.Mobile.Models.Common;
using ValviRel.Mobile.Resources;
using ValviRel.Mobile.ViewModels;

public partial class ShiftInProgressPage : ContentPage
{
    public ShiftInProgressPage(ShiftInProgressViewModel shiftInProgressViewModel)
    {
        this.InitializeComponent();
        BindingContext = shiftInProgressViewModel;
        // The factory runs for each row the list creates, so every row gets a new
        // CheckCallLogTemplate.
        CheckCallList.ItemTemplate = new DataTemplate(() => new CheckCallLogTemplate().LoadDataTemplate());
    }
}
