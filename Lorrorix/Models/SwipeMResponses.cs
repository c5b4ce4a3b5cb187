using System.Collections.Generic;
using Newtonsoft.Json;

namespace Lorrorix.Models
{
    /// <summary>
    /// A page of titles: Total counts every match of the query, Data holds this page.
    /// </summary>
    public class SwipeMMovieListResponse
    {
        [JsonProperty("total")]
        public int Total { get; set; }

        [JsonProperty("data")]
        public List<MovieDataModel> Data { get; set; }
    }

    public class SwipeMMovieDetailResponse
    {
        [JsonProperty("data")]
        public MovieDetailModel Data { get; set; }
    }

    /// <summary>
    /// The actors of one title.
    /// </summary>
    public class SwipeMMovieActorResponse
    {
        [JsonProperty("data")]
        public List<ActorModel> Data { get; set; }
    }

    /// <summary>
    /// A page of the actors of a category.
    /// </summary>
    public class SwipeMMovieActorAllResponse
    {
        [JsonProperty("data")]
        public List<ActorModel> Data { get; set; }
    }

    public class SwipeMCategoryResponse
    {
        [JsonProperty("data")]
        public string[] Data { get; set; }
    }

    /// <summary>
    /// A list of names, such as genres or countries.
    /// </summary>
    public class SwipeMStringListResponse
    {
        [JsonProperty("data")]
        public List<string> Data { get; set; }
    }

    public class SwipeMSubtitleResponse
    {
        [JsonProperty("data")]
        public SwipeMSubtitleLinks Data { get; set; }
    }

    /// <summary>
    /// A title's subtitle files, each dictionary mapping a language code to a file's address.
    /// </summary>
    public class SwipeMSubtitleLinks
    {
        [JsonProperty("links")]
        public List<Dictionary<string, string>> Links { get; set; }
    }
}
