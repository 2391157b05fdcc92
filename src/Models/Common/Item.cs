/*
 * Flat model for one article list entry: id, text, image location and dates as strings, plus a
 * Read flag.
 */
namespace ValviRel.Mobile.Models.Common
{
    public class Item
    {
        public string Id { get; set; }
        public string Title { get; set; }
        public string Summary { get; set; }
        public string ImageUrl { get; set; }
        public string PublishedDate { get; set; }
        public string UpdatedDate { get; set; }
        public bool Read { get; set; }
    }
}
