/*
 * Settings screen that binds to an injected view model, shows the app version, and broadcasts a
 * "Setting" message whenever it appears.
 */
using CommunityToolkit.Mvvm.Messaging;
using ValviRel.Mobile.ViewModels;
using ValviRel.Services.Common;

namespace ValviRel.Mobile.Views.Setting;

public partial class SettingPage : ContentPage
{
    public SettingsViewModel _settingsViewModel { get; }
    public SettingPage(SettingsViewModel settingsViewModel)
    {
        InitializeComponent();
        _settingsViewModel = settingsViewModel;
        BindingContext = _settingsViewModel;

        var version = AppInfo.Current.VersionString;
        VersionLabel.Text = $"Version: {version}";
    }

    protected override void OnAppearing()
    {
        // Recipients registered for MessageService on the default messenger receive "Setting" each
        // time the page comes into view.
        WeakReferenceMessenger.Default.Send(new MessageService("Setting"));
    }
}
