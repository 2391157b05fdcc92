using ValviRel.Mobile.Controls;
using ValviRel.Mobile.ViewModels.Annoucement;

namespace ValviRel.Mobile.Views.Announcement;

public partial class FeedDetails : ContentPage
{
    FeedDetailViewModel _feedDetailViewModel;

    public FeedDetails(FeedDetailViewModel feedDetailViewModel)
    {
        InitializeComponent();
        _feedDetailViewModel = feedDetailViewModel;
        BindingContext = _feedDetailViewModel;
    }

    /// <summary>
    /// Parameterless path creates its own view model.
    /// </summary>
    public FeedDetails()
    {
        InitializeComponent();

        ValviRel.Mobile.Models.Common.Item item = new ValviRel.Mobile.Models.Common.Item
        {
            Title = "Item 1",
            Summary = "This is an item description."
        };

        _feedDetailViewModel = new FeedDetailViewModel();
        BindingContext = _feedDetailViewModel;
    }

    protected override void OnAppearing()
    {
        _feedDetailViewModel.OnAppearing();
    }

    void WebView_Navigating(object sender, WebNavigatingEventArgs e)
    {
        // Cancel and open a browser if the link is a standard Uri
        if (!e.Url.StartsWith("file://", StringComparison.Ordinal))
        {
            // The task is discarded, so Cancel is set before the browser finishes opening.
            _ = Browser.OpenAsync(new Uri(e.Url));
            e.Cancel = true;
        }
    }
}
