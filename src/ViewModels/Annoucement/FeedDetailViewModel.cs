/*
 * Loads one article's full detail, keyed by an article id that arrives in a messenger message.
 * Each message replaces the item with a stub holding only that id and fetches the article, and the
 * page appearing fetches again for the current id. The fetched article then replaces the stub and
 * sets the title and body.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Messaging;
using Newtonsoft.Json;
using ValviRel.Mobile.Helpers;
using ValviRel.Mobile.Models.Common;
using ValviRel.Mobile.Services.Messages;
using ValviRel.Mobile.ViewModels.Base;

namespace ValviRel.Mobile.ViewModels.Annoucement
{
    /// <summary>
    /// One article, loaded in full from the feed when an item of the list is opened.
    /// </summary>
    public partial class FeedDetailViewModel : BaseViewModel
    {
        [ObservableProperty]
        private Item item;

        [ObservableProperty]
        private string body;

        public FeedDetailViewModel()
        {
            WeakReferenceMessenger.Default.Register<FeedDetailViewModel, DetailPageDashBoardRefreshedMessage>(this, async (r, m) =>
            {
                Item = new Item { Id = m.Value };
                await LoadAsync();
            });
        }

        public override async void OnAppearing() => await LoadAsync();

        private async Task LoadAsync()
        {
            // Nothing is fetched until a message has supplied an id.
            if (Item?.Id == null)
                return;

            try
            {
                var response = await WebHelper.GetAsync(null, null, WebHelper.ArticlesUrl + "/" + Uri.EscapeDataString(Item.Id), null, CTSHelper.CreateCts().Token);
                var article = JsonConvert.DeserializeObject<ArticleResponse>(await response.Content.ReadAsStringAsync())?.data;
                Item = FeedViewModel.ToItem(article, true);
                Title = Item.Title;
                Body = article?.attributes?.body;
            }
            catch (Exception)
            {
                // Any failure, including a parse error, lands here; an alert appears only when
                // offline, and otherwise the failure passes silently.
                await AlertIfOfflineAsync();
            }
        }
    }
}
