/*
 * Shows the announcement list, bound to the injected FeedViewModel, which loads itself on
 * construction.
 */
using ValviRel.Mobile.ViewModels.Annoucement;

namespace ValviRel.Mobile.Views.Announcement;

public partial class FeedView : ContentPage
{
    public FeedView(FeedViewModel feedViewModel)
    {
        InitializeComponent();
        BindingContext = feedViewModel;
    }
}
