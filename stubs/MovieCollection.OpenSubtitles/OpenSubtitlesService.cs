// Stand-in for MovieCollection.OpenSubtitles' client: searches and download links over HTTP from the server at
// OPENSUBTITLES_URL (default http://127.0.0.1/opensubtitles): GET {base}/subtitles?..., POST {base}/download.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using MovieCollection.OpenSubtitles.Models;
using Newtonsoft.Json;

namespace MovieCollection.OpenSubtitles
{
    public class OpenSubtitlesOptions
    {
        public string ApiKey { get; set; }

        public ProductHeaderValue ProductInformation { get; set; }
    }

    public class OpenSubtitlesService
    {
        private readonly HttpClient _httpClient;
        private readonly OpenSubtitlesOptions _options;
        private readonly string _baseUrl;

        public OpenSubtitlesService(HttpClient httpClient, OpenSubtitlesOptions options)
        {
            _httpClient = httpClient;
            _options = options;
            string configured = Environment.GetEnvironmentVariable("OPENSUBTITLES_URL");
            _baseUrl = (string.IsNullOrWhiteSpace(configured) ? "http://127.0.0.1/opensubtitles" : configured).TrimEnd('/');
        }

        public Task<SubtitleSearchResult> SearchSubtitlesAsync(NewSubtitleSearch search)
        {
            // Only the movie hash, query, IMDb id and languages reach the request here, while the
            // library's search also sends the other filters that the search object carries.
            var query = new List<string>();
            AddParameter(query, "moviehash", search.MovieHash);
            AddParameter(query, "query", search.Query);
            AddParameter(query, "imdb_id", search.ImdbId?.ToString());
            AddParameter(query, "languages", search.Languages == null ? null : string.Join(",", search.Languages));
            string url = _baseUrl + "/subtitles" + (query.Count > 0 ? "?" + string.Join("&", query) : "");
            return SendAsync<SubtitleSearchResult>(new HttpRequestMessage(HttpMethod.Get, url), null);
        }

        public Task<SubtitleDownload> GetSubtitleForDownloadAsync(NewDownload download, string token)
        {
            var request = new HttpRequestMessage(HttpMethod.Post, _baseUrl + "/download")
            {
                Content = new StringContent(JsonConvert.SerializeObject(download), Encoding.UTF8, "application/json")
            };
            return SendAsync<SubtitleDownload>(request, token);
        }

        private static void AddParameter(List<string> query, string name, string value)
        {
            if (!string.IsNullOrWhiteSpace(value))
            {
                query.Add(name + "=" + Uri.EscapeDataString(value));
            }
        }

        private async Task<T> SendAsync<T>(HttpRequestMessage request, string token)
        {
            using (request)
            {
                if (!string.IsNullOrEmpty(_options?.ApiKey))
                {
                    request.Headers.Add("Api-Key", _options.ApiKey);
                }
                if (_options?.ProductInformation != null)
                {
                    request.Headers.UserAgent.Add(new ProductInfoHeaderValue(_options.ProductInformation));
                }
                if (!string.IsNullOrEmpty(token))
                {
                    request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);
                }
                using (HttpResponseMessage response = await _httpClient.SendAsync(request))
                {
                    response.EnsureSuccessStatusCode();
                    return JsonConvert.DeserializeObject<T>(await response.Content.ReadAsStringAsync());
                }
            }
        }
    }
}
