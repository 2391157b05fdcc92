/*
 * Shows a two-screen feedback modal bound to the injected view model; when the view model raises
 * PickedScore, the second screen slides in from the right while the first slides out to the left.
 */
using Microsoft.Maui.Controls.PlatformConfiguration.AndroidSpecific;

namespace ValviRel.Mobile.Views.FeedBack;

public partial class FeedbackModalPage : ContentPage
{
    ValviRel.Mobile.ViewModels.FeedbackModalViewModel feedbackModalViewModel;

    public FeedbackModalPage(ValviRel.Mobile.ViewModels.FeedbackModalViewModel feedbackModalViewModel)
    {
        InitializeComponent();

        this.BindingContext = feedbackModalViewModel;

        this.feedbackModalViewModel = feedbackModalViewModel;

        // Pan shifts the window up so the on-screen keyboard does not cover the focused input, and
        // because it is set on App.Current it applies app-wide.
        App.Current.On<Microsoft.Maui.Controls.PlatformConfiguration.Android>().UseWindowSoftInputModeAdjust(Microsoft.Maui.Controls.PlatformConfiguration.AndroidSpecific.WindowSoftInputModeAdjust.Pan);
    }

    protected override void OnAppearing()
    {
        if (this.feedbackModalViewModel != null)
        {
            // Removing the handler first keeps repeated appearances from attaching it more than
            // once.
            this.feedbackModalViewModel.PickedScore -= viewModel_PickedScore;
            this.feedbackModalViewModel.PickedScore += viewModel_PickedScore;
        }
    }

    void viewModel_PickedScore(object sender, EventArgs e)
    {
        this.screen2.TranslationX = Width;

        this.screen2.TranslateTo( 0, 0, 250);
        this.screen2.IsVisible    = true;

        this.screen1.TranslateTo(-Width, 0,   250);
    }
}
