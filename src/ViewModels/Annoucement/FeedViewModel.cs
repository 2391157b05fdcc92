/*
 * Builds the announcement list from the articles endpoint and tracks which articles the user has
 * opened. Read ids are kept in settings as one comma-separated string, which each load reads to
 * flag items and each selection extends. Selecting an item sends its id to the detail view model
 * and asks for navigation to the details page.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Messaging;
using Newtonsoft.Json;
using ValviRel.Mobile.Helpers;
using ValviRel.Mobile.Models.Common;
using ValviRel.Mobile.Services.Messages;
using ValviRel.Mobile.Services.Settings;
using ValviRel.Mobile.ViewModels.Base;

namespace ValviRel.Mobile.ViewModels.Annoucement
{
    /// <summary>
    /// The announcements list from the articles feed. Tapping an item marks it read and opens its
    /// article in the announcements tab.
    /// </summary>
    public partial class FeedViewModel : BaseViewModel
    {
        private const string ReadArticlesKey = "ReadArticleIds";

        readonly ISettingsService _settingsService;

        [ObservableProperty]
        private ObservableCollection<Item> items = new();

        [ObservableProperty]
        private Item selectedItem;

        public FeedViewModel(ISettingsService settingsService)
        {
            _settingsService = settingsService;
            // The load starts without being awaited; its errors are handled inside LoadAsync.
            _ = LoadAsync();
        }

        public async Task LoadAsync()
        {
            try
            {
                var response = await WebHelper.GetAsync(null, null, WebHelper.ArticlesUrl, null, CTSHelper.CreateCts().Token);
                var articles = JsonConvert.DeserializeObject<ArticlesResponse>(await response.Content.ReadAsStringAsync())?.data ?? new List<Article>();
                var read = ReadIds();
                // The whole collection is replaced, so bindings are notified once through the
                // generated Items property.
                Items = new ObservableCollection<Item>(articles.Select(a => ToItem(a, read.Contains(a.id))));
            }
            catch (Exception)
            {
                await AlertIfOfflineAsync();
            }
        }

        partial void OnSelectedItemChanged(Item value)
        {
            if (value == null)
                return;

            value.Read = true;
            // Stored ids "a,b" with a selected "b" give ["a","b"], Append makes ["a","b","b"] and
            // Distinct keeps "a,b", so reopening an article does not grow the string.
            _settingsService.AddOrUpdateValue(ReadArticlesKey, string.Join(",", ReadIds().Append(value.Id).Distinct()));
            // Assigning the item back to its own index raises a Replace change, so the list
            // redraws the new read state.
            Items[Items.IndexOf(value)] = value;
            // Clearing the selection lets the same item be tapped again; the change re-enters this
            // method with null and stops at the guard.
            SelectedItem = null;
            WeakReferenceMessenger.Default.Send(new DetailPageDashBoardRefreshedMessage(value.Id));
            WeakReferenceMessenger.Default.Send(new TabNavMessageService("DetailsPageNavigation"));
        }

        internal static Item ToItem(Article article, bool read) => new Item
        {
            Id = article.id,
            Title = article.attributes?.title,
            Summary = article.attributes?.summary,
            ImageUrl = article.attributes?.imageUrl,
            PublishedDate = article.attributes?.publishedDate,
            UpdatedDate = article.attributes?.updatedDate,
            Read = read
        };

        /// <summary>
        /// An empty setting splits to an empty array because empty entries are dropped.
        /// </summary>
        private string[] ReadIds() => _settingsService.GetValueOrDefault(ReadArticlesKey, string.Empty).Split(',', StringSplitOptions.RemoveEmptyEntries);
    }
}
