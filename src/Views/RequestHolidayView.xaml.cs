/*
 * Hosts the holiday request form, binding the injected view model and passing each page appearance
 * to its OnAppearing hook after the base page's own handling.
 */
using ValviRel.Mobile.ViewModels;

namespace ValviRel.Mobile.Views;

public partial class RequestHolidayView : ContentPage
{
    private readonly RequestHolidayViewModel _requestHolidayViewModel;

    public RequestHolidayView(RequestHolidayViewModel requestHolidayViewModel)
    {
        InitializeComponent();
        BindingContext = _requestHolidayViewModel = requestHolidayViewModel;
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();
        _requestHolidayViewModel.OnAppearing();
    }
}
