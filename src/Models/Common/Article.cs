/*
 * Models for JSON article responses. ArticlesResponse wraps a list and ArticleResponse a single
 * Article under a "data" key. Each Article holds its type, its id and an attributes object with
 * the text fields, and the dates and image location stay as raw strings.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace ValviRel.Mobile.Models.Common
{
    // For loading the articles list
    internal class ArticlesResponse
    {
        [JsonProperty("data")]
        public List<Article> data { get; set; }
    }

    // For loading a single article
    internal class ArticleResponse
    {
        [JsonProperty("data")]
        public Article data { get; set; }
    }

    public class Article
    {
        [JsonProperty("type")]
        public string type { get; set; }

        [JsonProperty("id")]
        public string id { get; set; }

        [JsonProperty("attributes")]
        public Article_Attribute attributes { get; set; }
    }

    public class Article_Attribute
    {
        [JsonProperty("id")]
        public string id { get; set; }

        [JsonProperty("title")]
        public string title { get; set; }

        [JsonProperty("summary")]
        public string summary { get; set; }

        /// <summary>
        /// Kept as a string, so no date parsing happens during deserialisation.
        /// </summary>
        [JsonProperty("publishedDate")]
        public string publishedDate { get; set; }

        [JsonProperty("updatedDate")]
        public string updatedDate { get; set; }

        [JsonProperty("imageUrl")]
        public string imageUrl { get; set; }

        [JsonProperty("body")]
        public string body { get; set; }
    }
}
