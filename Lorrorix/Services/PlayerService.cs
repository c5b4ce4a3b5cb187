/*
 * Downloads a remote text list, turns its second line into an API base URL and stores that in
 * AppConstant.BaseUrl with any trailing slash removed. GetApiUrl and GetApiUrlAsync run the same
 * steps; the first blocks and the second awaits. Both return false when the text is blank or has
 * fewer than two lines. Otherwise they return true, even if the decoded URL is blank, in which
 * case BaseUrl is left unchanged. Exceptions are rethrown to the caller.
 */
using RennoTra.Common;
using RennoTra.Core;
using System;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace Lorrorix.Services
{
    public class PlayerService : IPlayerService
    {
        public bool GetApiUrl()
        {
            try
            {
                using HttpClient netClient = new HttpClient();

                // .Result blocks the calling thread until the download finishes, and a failure
                // arrives wrapped in an AggregateException.
                var stream = netClient.GetStreamAsync("https://config.example/env/apilist.txt").Result;
                string textList = string.Empty;

                using (var reader = new System.IO.StreamReader(stream))
                {
                    textList = reader.ReadToEnd();
                }

                if (string.IsNullOrWhiteSpace(textList))
                {
                    return false;
                }
                
                // Lines are split on '\n' only, and just the second entry, index 1, is used.
                var apiJson = textList.Split('\n');

                if (apiJson == null || apiJson.Length < 2)
                {
                    return false;
                }

                // Before decoding, '@' becomes '=' and every "b1:" and comma is removed. The last
                // 15 characters are then passed through AppCommon.Reverse and substituted back. A
                // line shorter than 15 characters makes Substring throw
                // ArgumentOutOfRangeException, which is rethrown.
                var enApiUrl = apiJson[1].Replace("@", "=").Replace("b1:", "").Replace(",", "");
                var oldUrl = enApiUrl.Substring(enApiUrl.Length - 15);
                var newUrl = AppCommon.Reverse(oldUrl);

                // Replace swaps every occurrence of the tail, not only the last one. Text that is
                // not valid Base64 throws FormatException.
                var uncipher1 = Convert.FromBase64String(enApiUrl.Replace(oldUrl, newUrl));
                var baseUrl = Encoding.UTF8.GetString(uncipher1);

                if (!string.IsNullOrWhiteSpace(baseUrl))
                {
                    if (baseUrl!.ToCharArray().Last() == '/')
                    {
                        baseUrl = baseUrl.Remove(baseUrl.Length - 1, 1);
                    }
                    AppConstant.BaseUrl = baseUrl;
                }
                return true;
            }
            catch (Exception)
            {
                throw;
            }
        }

        public async Task<bool> GetApiUrlAsync()
        {
            try
            {
                using HttpClient netClient = new HttpClient();

                var stream = await netClient.GetStreamAsync("https://config.example/env/apilist.txt");
                string textList = string.Empty;

                using (var reader = new System.IO.StreamReader(stream))
                {
                    textList = await reader.ReadToEndAsync();
                }

                if (string.IsNullOrWhiteSpace(textList))
                {
                    return false;
                }
                
                var apiJson = textList.Split('\n');

                if (apiJson == null || apiJson.Length < 2)
                {
                    return false;
                }

                // Same transform as the blocking version: substitute characters, take the
                // 15-character tail, pass it through AppCommon.Reverse and Base64-decode.
                var enApiUrl = apiJson[1].Replace("@", "=").Replace("b1:", "").Replace(",", "");
                var oldUrl = enApiUrl.Substring(enApiUrl.Length - 15);
                var newUrl = AppCommon.Reverse(oldUrl!);

                var uncipher1 = Convert.FromBase64String(enApiUrl.Replace(oldUrl, newUrl));
                var baseUrl = Encoding.UTF8.GetString(uncipher1);

                if (!string.IsNullOrWhiteSpace(baseUrl))
                {
                    if (baseUrl!.ToCharArray().Last() == '/')
                    {
                        baseUrl = baseUrl.Remove(baseUrl.Length - 1, 1);
                    }
                    AppConstant.BaseUrl = baseUrl;
                }
                return true;
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
