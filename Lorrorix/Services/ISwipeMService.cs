/*
 * Async movie catalogue contract returning typed response models. GetData and Search page through
 * listings, with Search narrowing by text, genre, actor, country, category and person, and by
 * top-rated or most-popular flags. Every filter is optional, taking an empty string or false
 * unless the caller sets it. The remaining calls take an explicit apiUrl, so callers supply the
 * server for actor lists, movie details, subtitles and string lists such as genres, makers or
 * countries.
 */
using Lorrorix.Models;
using System.Threading.Tasks;

namespace Lorrorix.Services
{
    public interface ISwipeMService
    {
        Task<SwipeMMovieListResponse> GetData(int page = 1, string category = "", string personId = "");
        Task<SwipeMMovieListResponse> Search(int page = 1, string search = "", string genre = "", string actor = "", string country = "", string category = "", string personId = "", bool topRated = false, bool mostPopular = false);
        Task<SwipeMMovieActorResponse> GetActorByMovieId(string apiUrl, string movieId);
        Task<SwipeMMovieActorAllResponse> GetActors(string apiUrl, int currentPage, int pageLimit, string category);
        Task<SwipeMMovieDetailResponse> GetMovieDetailById(string apiUrl, string movieId);
        Task<SwipeMCategoryResponse> GetCategories();
        /// <summary>
        /// This GetGenres overload takes no URL; the overload below takes apiUrl explicitly.
        /// </summary>
        Task<SwipeMStringListResponse> GetGenres();
        Task<string> GetSubtitle(string apiUrl, string movieId, string movieTitle, string folderPath);
        Task<SwipeMStringListResponse> GetMakersOrCountries(string apiUrl);
        Task<SwipeMStringListResponse> GetGenres(string apiUrl);
    }
}
