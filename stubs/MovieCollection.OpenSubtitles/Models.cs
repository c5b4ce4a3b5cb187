// Stand-in for MovieCollection.OpenSubtitles' models: the search and download requests and the parts of the answers the app reads.
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace MovieCollection.OpenSubtitles.Models
{
    public class NewSubtitleSearch
    {
        public string MovieHash { get; set; }

        public string Query { get; set; }

        public int? ImdbId { get; set; }

        public List<string> Languages { get; set; }
    }

    public class NewDownload
    {
        [JsonProperty("file_id")]
        public int FileId { get; set; }
    }

    public class SubtitleSearchResult
    {
        [JsonProperty("data")]
        public List<Subtitle> Data { get; set; }
    }

    public class Subtitle
    {
        [JsonProperty("attributes")]
        public SubtitleAttributes Attributes { get; set; }
    }

    public class SubtitleAttributes
    {
        [JsonProperty("language")]
        public string Language { get; set; }

        [JsonProperty("files")]
        public List<SubtitleFile> Files { get; set; }
    }

    public class SubtitleFile
    {
        [JsonProperty("file_id")]
        public int FileId { get; set; }
    }

    public class SubtitleDownload
    {
        [JsonProperty("link")]
        public Uri Link { get; set; }

        [JsonProperty("remaining")]
        public int Remaining { get; set; }
    }
}
