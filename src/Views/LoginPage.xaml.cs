/*
 * Code-behind for the login screen that binds the page to the login view model and toggles
 * password visibility. Each time the page appears, it runs permission and location onboarding on
 * the first launch, or biometric login and then the permission page on later launches.
 */
using ValviRel.Mobile.Services.Notification;
using ValviRel.Mobile.ViewModels;

namespace ValviRel.Mobile.Views;

public partial class LoginPage : ContentPage
{
	private readonly LoginViewModel _loginViewModel;
    private readonly OnboardingPermissionViewModel _onboardingPermissionViewModel;
    private readonly INotificationService _notificationService;

    public LoginPage(LoginViewModel loginViewModel, OnboardingPermissionViewModel onboardingPermissionViewModel, INotificationService notificationService)
	{
		InitializeComponent();
		_loginViewModel = loginViewModel;
        _onboardingPermissionViewModel = onboardingPermissionViewModel;
        _notificationService = notificationService;
        // XAML bindings resolve against the login view model, while the onboarding view model is
        // used only from OnAppearing.
        BindingContext = _loginViewModel;
	}
    public void TogglePasswordModeRecognizer_Tapped(object sender, TappedEventArgs e)
	{
		PasswordEntry.IsPassword = !PasswordEntry.IsPassword;
		TogglePasswordButtonImage.Source = PasswordEntry.IsPassword ? "hide_password.png" : "show_password.png";
	}

	async void Button_Clicked(System.Object sender, System.EventArgs e)
	{
		await Shell.Current.GoToAsync(nameof(DashBoardPage));
	}

    protected async override void OnAppearing()
    {
        base.OnAppearing();

        // IsFirstLaunchEver stays true for the whole first session, so reappearing in that session
        // repeats onboarding.
        if (VersionTracking.IsFirstLaunchEver)
        {
            await _onboardingPermissionViewModel.EnsurePermissionsAsync(_notificationService);
            await _onboardingPermissionViewModel.LocationOnboardingPage();
        }
        else
        {
            await _loginViewModel.BioAuthLogin();
            await _onboardingPermissionViewModel.PermissionPage();
        }        
    }
}
