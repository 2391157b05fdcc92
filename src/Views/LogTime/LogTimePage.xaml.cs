/*
 * Binds the page to the injected view model, sends a "Shift List" message whenever it appears,
 * and, on a ShiftEndedMessage, shows an alert plus a thanks grid that fades out after about a
 * second.
 */
using CommunityToolkit.Mvvm.Messaging;
using ValviRel.Mobile.Services.Messages;
using ValviRel.Services.Common;
using ValviRel.ViewModels;
namespace ValviRel.Mobile.Views.LogTime
{
    public partial class LogTimePage : ContentPage
    {

        protected override void OnAppearing()
        {
            WeakReferenceMessenger.Default.Send(new MessageService("Shift List"));
        }

        public LogTimePage(LogTimeViewModel logTimeViewModel)
        {
            InitializeComponent();
            BindingContext = logTimeViewModel;
            // The handler calls through r, the registered recipient, rather than capturing this.
            WeakReferenceMessenger.Default.Register<LogTimePage, ShiftEndedMessage>(this, (r, m) => r.ShowThankyouMessage());
        }

        private async void FadeThanksOut()
        {
            //Consistently show it for about 1 seconds
            if (ShiftThanksGrid.IsVisible)
            {
                await Task.Delay(1000);
                await ShiftThanksGrid.FadeTo(0, 250, Easing.CubicOut);
                ShiftThanksGrid.IsVisible = false;
            }
            else
                return;
        }
        private void ShowThankyouMessage()
        {
            DisplayAlert("Alert", "Successfull", "OK");
            // Opacity must be restored because an earlier fade left it at 0.
            ShiftThanksGrid.Opacity = 1.0;
            ShiftThanksGrid.IsVisible = true;
            // Not awaited, so the fade runs alongside the unawaited alert.
            FadeThanksOut();
        }
    }
}
