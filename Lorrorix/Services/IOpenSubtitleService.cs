/*
 * Finds subtitles: a synchronous SRT lookup in a folder, or async fetches by hash or from a server
 * with an optional IMDb id.
 */
using System.Threading.Tasks;

namespace Lorrorix.Services
{
    public interface IOpenSubtitleService
    {
        string GetSrtFileFromFolder(string folderPath, string fileName);
        Task<string> GetSubtitleByHash(string fileName, string hash, string folderPath);
        Task<string> GetFromOpenSubServer(string fileName, string fileHash, int? imdbId, string folderPath);
    }
}
