/*
 * Issues HTTP GET calls to a movie API and deserializes the JSON replies with Newtonsoft into
 * response models. Methods that take apiUrl use it as the base and fall back to App.SwipeBaseUrl
 * only when it is null; the others always use App.SwipeBaseUrl. Some methods catch every exception
 * and return an empty response object, while others let failures reach the caller. GetData can
 * restore the base URL from the secure Akavache cache first, and GetSubtitle downloads a subtitle
 * file and saves it through the platform IFileManager.
 */
using RennoTra.Common;
using RennoTra.Common.Extensions;
using Lorrorix.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;
using Application = Xamarin.Forms.Application;

namespace Lorrorix.Services
{
    public class SwipeMService : ISwipeMService
    {
        readonly HttpClient _client;
        /// <summary>
        /// Used only by GetData, which reads the stored base URL under the key "Url".
        /// </summary>
        readonly Akavache.ISecureBlobCache _cacheSecure;
        string url = string.Empty;

        public SwipeMService(HttpClient client, Akavache.ISecureBlobCache secureBlob)
        {
            _client = client;
            _cacheSecure = secureBlob;
        }

        public async Task<SwipeMMovieActorResponse> GetActorByMovieId(string apiUrl, string movieId)
        {
            // An empty apiUrl is not replaced, because only null falls back. Errors from this
            // method and the next two propagate to the caller.
            var urlPath = $"{(apiUrl ?? App.SwipeBaseUrl)}/swm/movie/actors/{movieId}";

            var json = await _client.GetStringAsync(urlPath);
            var result = JsonConvert.DeserializeObject<SwipeMMovieActorResponse>(json);
            return result;
        }

        public async Task<SwipeMMovieActorAllResponse> GetActors(string apiUrl, int currentPage, int pageLimit, string category)
        {
            // The offset is pageLimit * currentPage, so pages count from zero; for example, page 2
            // with limit 20 requests offset 40. This local url hides the field of the same name.
            var url = $"{(apiUrl ?? App.SwipeBaseUrl)}/swm/movie/actor/{category}?offset={pageLimit * currentPage}&limit={pageLimit}";

            var json = await _client.GetStringAsync(url);
            var result = JsonConvert.DeserializeObject<SwipeMMovieActorAllResponse>(json);
            return result;
        }

        public async Task<SwipeMMovieDetailResponse> GetMovieDetailById(string apiUrl, string movieId)
        {
            var urlPath = $"{(apiUrl ?? App.SwipeBaseUrl)}/swm/movie/detail/{movieId}";

            var json = await _client.GetStringAsync(urlPath);
            var result = JsonConvert.DeserializeObject<SwipeMMovieDetailResponse>(json);
            return result;
        }

        public async Task<SwipeMStringListResponse> GetMakersOrCountries(string apiUrl)
        {
            try
            {
                var urlPath = $"{(apiUrl ?? App.SwipeBaseUrl)}/common/country-list";

                var json = await _client.GetStringAsync(urlPath);
                var result = JsonConvert.DeserializeObject<SwipeMStringListResponse>(json);
                return result;

            }
            catch (Exception)
            {
                // On failure, an empty object is returned rather than null, so callers can read it
                // without a null check.
                return new SwipeMStringListResponse
                {
                };
            }
        }

        public async Task<SwipeMStringListResponse> GetGenres(string apiUrl)
        {
            try
            {
                var urlPath = $"{(apiUrl ?? App.SwipeBaseUrl)}/common/list-genre";

                var json = await _client.GetStringAsync(urlPath);
                var result = JsonConvert.DeserializeObject<SwipeMStringListResponse>(json);
                return result;

            }
            catch (Exception)
            {
                return new SwipeMStringListResponse
                { 
                };
            }
        }

        public async Task<SwipeMCategoryResponse> GetCategories()
        {
            try
            {
                // With no base URL known, this returns null; a failed request returns an empty
                // object instead.
                if (!App.HasSwipeBaseUrl)
                    return null;

                var urlPath = $"{App.SwipeBaseUrl}/swm/cate/list";

                var json = await _client.GetStringAsync(urlPath);
                var result = JsonConvert.DeserializeObject<SwipeMCategoryResponse>(json);
                return result;

            }
            catch (Exception)
            {
                return new SwipeMCategoryResponse
                {
                };
            }
        }

        /// <summary>
        /// Unlike the overload that takes apiUrl, this one has no try block, so network and JSON
        /// errors reach the caller.
        /// </summary>
        public async Task<SwipeMStringListResponse> GetGenres()
        {
            var urlPath = $"{App.SwipeBaseUrl}/common/list-genre";

            var json = await _client.GetStringAsync(urlPath);
            var result = JsonConvert.DeserializeObject<SwipeMStringListResponse>(json);
            return result;
        }

        public async Task<SwipeMMovieListResponse> GetData(int page = 1, string category = "", string personId = "")
        {
            try
            {
                // The stored URL is written back to App.SwipeBaseUrl so later calls reuse it. An
                // exception from the cache lands in the catch block and yields an empty list.
                if (!App.HasSwipeBaseUrl)
                    App.SwipeBaseUrl = await _cacheSecure.GetSetting("Url");

                // Page size is fixed at 50 and the other filters are sent blank. Category and
                // personId are inserted without escaping.
                var urlPath = $"{App.SwipeBaseUrl}/swm/movie/page-list?page=" + page + "&size=50&can_stream=true&category=" + category + "&keyword=&genre=&country=&actor=&person_id=" + personId;

                var json = await _client.GetStringAsync(urlPath);
                var result = JsonConvert.DeserializeObject<SwipeMMovieListResponse>(json);
                return result;
            }
            catch (Exception)
            {
                return new SwipeMMovieListResponse()
                {

                };
            }
        }

        public async Task<SwipeMMovieListResponse> Search(int page = 1, string search = "", string genre = "", string actor = "", string country = "", string category = "", string personId = "", bool topRated = false, bool mostPopular = false)
        {
            try
            {
                // When a personId is given, the category is dropped, so a search by person ignores
                // the category.
                category = !string.IsNullOrWhiteSpace(personId)? string.Empty : category;
                // The keyword, genre, country and actor are escaped; the other values are put into
                // the query as given.
                var urlPath = $"{App.SwipeBaseUrl}/swm/movie/search?page=" + page + "&size=50&can_stream=true&category=" + category + "&keyword=" + Uri.EscapeDataString(search ?? string.Empty) + "&genre=" + Uri.EscapeDataString(genre ?? string.Empty) + "&country=" + Uri.EscapeDataString(country ?? string.Empty) + "&actor=" + Uri.EscapeDataString(actor ?? string.Empty) + $"&person_id={personId}";

                // The ranking flags are added only when true; false adds nothing to the query.
                if (topRated)
                    urlPath += $"&top_rated=true";

                if (mostPopular)
                    urlPath += $"&most_popular=true";

                var json = await _client.GetStringAsync(urlPath);
                var result = JsonConvert.DeserializeObject<SwipeMMovieListResponse>(json);
                return result;
            }
            catch (Exception)
            {
                return new SwipeMMovieListResponse()
                {

                };

            }
        }

        public async Task<string> GetSubtitle(string apiUrl, string movieId, string movieTitle, string folderPath)
        {
            try
            {
                var url = $"{(apiUrl ?? App.SwipeBaseUrl)}/swm/subtitle-link/{movieId}";

                var json = await _client.GetStringAsync(url);
                var result = JsonConvert.DeserializeObject<SwipeMSubtitleResponse>(json);

                if (result == null || result.Data == null || result.Data.Links == null || result.Data.Links.Count == 0)
                    return null;

                // "zh-cn" is looked up as "zh"; every other code is used lowercased as it is.
                var subLang = App.SubtitleLanguage.ToLower();

                if (subLang == "zh-cn")
                    subLang = "zh";

                // Each entry in Links is enumerated as key/value pairs and flattened, and the
                // first pair whose key matches the language, ignoring case, is taken.
                var subtitle = result.Data.Links.SelectMany(p => p.ToList()).FirstOrDefault(k => k.Key.ToLower() == subLang);

                // With no match, FirstOrDefault returns a pair with null key and value, which
                // equals default.
                if (subtitle.Equals(default(KeyValuePair<string, string>)))
                    return null;

                var urlPathSub = subtitle.Value;
                // The suffix uses the mapped code, so "zh-cn" saves as "-zh".
                var language = $"-{subLang}";
                var extension = System.IO.Path.GetExtension(urlPathSub);

                // Unlike OpenSubtitleService, movieTitle is used unchanged, so any extension it
                // carries stays in the file name; only its last segment is kept, inside folderPath.
                var fileSrt = System.IO.Path.Combine(folderPath, System.IO.Path.GetFileName($"{movieTitle}{language}{extension}"));
                System.IO.Stream fileStream = null;

                try
                {
                    // A failed download returns null straight away and is not logged by the outer
                    // catch.
                    fileStream = await _client.GetStreamAsync(urlPathSub);
                }
                catch
                {
                    return null;
                }

                if (fileStream == null)
                {
                    return null;
                }

                using (fileStream)
                using (var ms = new System.IO.MemoryStream())
                {
                    await fileStream.CopyToAsync(ms);
                    var byteFile = ms.ToArray();
                    // The path becomes whatever SaveFile returns; it is null when no IFileManager
                    // is registered.
                    fileSrt = DependencyService.Get<Lorrorix.Services.IFileManager>()?.SaveFile(byteFile, fileSrt);
                }

                return fileSrt;
            }
            catch (Exception ex)
            {
                // Errors from the listing request or the JSON parse are logged here, and the
                // method returns null.
                App.LogError($"{System.Reflection.MethodBase.GetCurrentMethod().Name}: {ex.Message}", ex);
            }

            return null;
        }
    }
}
