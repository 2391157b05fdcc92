/*
 * Shows a connectivity banner that stays hidden until the platform first reports a network change.
 * Each ConnectivityChanged event sets IsOnline and IsOffline to opposite values, raises change
 * notifications for bindings and reveals the matching inner banner. An online banner hides itself
 * after three seconds.
 */
using Microsoft.Maui.Networking;

namespace ValviRel.Mobile.Controls;

public partial class ConnectivityBanner : ContentView
{
    private bool isOnline;
    private bool isOffline;

    public bool IsOnline
    {
        get { return isOnline; }
        set
        {
            isOnline = value;
            OnPropertyChanged("IsOnline");
        }
    }

    public bool IsOffline
    {
        get { return isOffline; }
        set
        {
            isOffline = value;
            OnPropertyChanged("IsOffline");
        }
    }

    public ConnectivityBanner()
    {
        InitializeComponent();
        this.BannerView.IsVisible = false;
        Connectivity.ConnectivityChanged += OnConnectivityChanged;
    }

    private async void OnConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
    {
        // Only full Internet access counts as online, so constrained or local-only access shows
        // the offline banner.
        IsOnline = e.NetworkAccess == NetworkAccess.Internet;
        IsOffline = !IsOnline;
        BannerView.IsVisible = true;
        if (IsOnline)
        {
            this.OnlineBanner.IsVisible = true;
            this.OfflineBanner.IsVisible = false;

            // IsOnline is checked again after the wait, so a drop offline in the meantime keeps
            // the offline banner on screen.
            await Task.Delay(3000); if (IsOnline) BannerView.IsVisible = false;
        }
        else
        {
            this.OnlineBanner.IsVisible = false;
            this.OfflineBanner.IsVisible = true;

        }
    }
}
