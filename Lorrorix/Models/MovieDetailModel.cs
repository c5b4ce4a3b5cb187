using System.Collections.Generic;
using Newtonsoft.Json;

namespace Lorrorix.Models
{
    /// <summary>
    /// A title's detail: names and descriptions by language code, trailers, pictures, the length in
    /// minutes and the stream addresses, tried in the order the player names.
    /// </summary>
    public class MovieDetailModel
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("title_display_name")]
        public List<MovieLanguageText> TitleDisplayName { get; set; }

        [JsonProperty("description")]
        public List<MovieLanguageText> Discription { get; set; }

        [JsonProperty("trailer_urls")]
        public List<string> TrailerUrls { get; set; }

        [JsonProperty("backdrop_images")]
        public List<string> BackdropImages { get; set; }

        [JsonProperty("video_duration")]
        public int VideoDuration { get; set; }

        [JsonProperty("wasabi_url1")]
        public string WasabiUrl1 { get; set; }

        [JsonProperty("wasabi_url2")]
        public string WasabiUrl2 { get; set; }

        [JsonProperty("org_url")]
        public string OrgUrl { get; set; }
    }

    /// <summary>
    /// A title's name or description in one language.
    /// </summary>
    public class MovieLanguageText
    {
        [JsonProperty("language")]
        public string Language { get; set; }

        [JsonProperty("title")]
        public string Title { get; set; }

        [JsonProperty("overview")]
        public string Overview { get; set; }
    }
}
