/*
 * Finds a subtitle file for a video in the language set in App.SubtitleLanguage. GetSubtitleByHash
 * first looks for an already saved .srt in a folder through GetSrtFileFromFolder. If none is
 * there, GetFromOpenSubServer searches with the OpenSubtitles client, downloads the chosen file
 * and saves it through the platform IFileManager. Saved files are named
 * "<name>-<language><extension>", which is the pattern the folder lookup matches. One static
 * HttpClient is shared by the search client and the direct file download.
 */
using MovieCollection.OpenSubtitles;
using MovieCollection.OpenSubtitles.Models;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Lorrorix.Services
{
    public class OpenSubtitleService : IOpenSubtitleService
    {

        private readonly OpenSubtitlesService _service;
        private static readonly HttpClient httpClient = new HttpClient();

        public OpenSubtitleService()
        {
            // Field initializers run before the constructor body, so options is already built here
            // even though it is declared further down.
            _service = new OpenSubtitlesService(httpClient, options);
            
        }

        private readonly OpenSubtitlesOptions options = new OpenSubtitlesOptions
        {
            ApiKey = "YOUR_OPENSUBTITLES_API_KEY",
            ProductInformation = new System.Net.Http.Headers.ProductHeaderValue("RennoTra", "0.0.1")
        };

        int _allowedDownloads;
        string _token;

        public string GetSrtFileFromFolder(string folderPath, string fileName)
        {
            try
            { 
                // Only .srt files directly in folderPath are checked, and the name is compared
                // case-insensitively; for example, fileName "Movie" with language "EN" matches
                // "movie-en.srt".
                string resultFile = Directory.GetFiles(folderPath, "*.srt").FirstOrDefault(p => Path.GetFileNameWithoutExtension(p).ToLower() == $"{fileName}-{App.SubtitleLanguage}".ToLower());
                
                if(string.IsNullOrWhiteSpace(resultFile))
                {
                    return null;
                }

                return resultFile!;

            }
            catch (Exception)
            {
            }
            // Any exception, such as a missing folder, ends here, so callers only ever see a path
            // or null.
            return null!;
        }
        
        public async Task<string> GetSubtitleByHash(string fileName, string hash, string folderPath)
        {

            var srtFile = GetSrtFileFromFolder(folderPath, fileName);

            if(srtFile != null)
            {
                return srtFile;
            }
            
            // The search is by hash alone, with no IMDb id.
            return await GetFromOpenSubServer(fileName, hash, null, folderPath);
        }

        public async Task<string> GetFromOpenSubServer(string fileName, string fileHash, int? imdbId, string folderPath)
        {
            try
            {
                // When a hash is given, only MovieHash is sent, with Query and ImdbId left null.
                // Without a hash, the file name is the query, and the IMDb id is added only when
                // it is non-null and non-zero; for example, hash "" and imdbId 0 give Query =
                // fileName and ImdbId = null.
                var searchQuery = new NewSubtitleSearch
                {
                    Query = string.IsNullOrWhiteSpace(fileHash) ? fileName : null,
                    ImdbId = string.IsNullOrWhiteSpace(fileHash) && (imdbId != null && imdbId != 0) ?imdbId: null,
                    MovieHash = fileHash,
                    Languages = new List<string> { App.SubtitleLanguage.ToLower() }
                };
                var results = await _service.SearchSubtitlesAsync(searchQuery);

                if (results.Data != null && results.Data.Any())
                {
                    // The configured language is preferred, then English; if neither is in the
                    // results, no download happens.
                    var bestSubtitle = results.Data.FirstOrDefault(p => p.Attributes.Language.ToLower() == App.SubtitleLanguage.ToLower());

                    if(bestSubtitle == null)
                    {
                        bestSubtitle = results.Data.FirstOrDefault(p => p.Attributes.Language.ToLower() == "en");
                    }

                    if(bestSubtitle == null)
                    {
                        return null!;
                    }


                    var subFiles = bestSubtitle.Attributes?.Files;

                    if (subFiles != null && subFiles.Any())
                    {
                        // Only the first file of the chosen subtitle is requested.
                        var downloadRequest = new NewDownload
                        {
                            FileId = subFiles.First().FileId
                        };

                        var response = await _service.GetSubtitleForDownloadAsync(downloadRequest, _token);

                        var language = $"-{bestSubtitle.Attributes?.Language}";
                        // The extension comes from the download link's path and falls back to
                        // ".srt" when the path has none.
                        var extension = Path.GetExtension(response.Link.AbsolutePath);
                        if (string.IsNullOrEmpty(extension))
                            extension = ".srt";
                        // For example, fileName "movie.mp4" with language "en" gives
                        // folderPath/movie-en.srt.
                        var fileSrt = Path.Combine(folderPath, $"{Path.GetFileNameWithoutExtension(fileName)}{language}{extension}");

                        using (var fileStream = await httpClient.GetStreamAsync(response.Link))
                        using (var ms = new MemoryStream())
                        {
                            await fileStream.CopyToAsync(ms);
                            var byteFile = ms.ToArray();
                            // If no IFileManager is registered, nothing is written, yet the path
                            // is still returned.
                            DependencyService.Get<IFileManager>()?.SaveFile(byteFile, fileSrt);
                        }

                        _allowedDownloads = response.Remaining;

                        return fileSrt;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure in the search, the download or the save is written to the console,
                // and the method returns null.
                System.Console.WriteLine(ex);
            }

            return null!;
        }
    }
}
