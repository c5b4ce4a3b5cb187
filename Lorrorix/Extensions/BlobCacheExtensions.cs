/*
 * Resets an Akavache secure cache to defaults while keeping the stored token and account. Both are
 * read, the whole cache is cleared and they are written back, then the language, culture and API
 * URL settings are rebuilt from the current thread culture. The method returns false for a null
 * cache or when any step throws.
 */
using System;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using Akavache;
using RennoTra.Common.Extensions;
using RennoTra.Common.Models;
using RennoTra.Core;

namespace Lorrorix.Extensions
{
    public static class BlobCacheExtensions
    {
        public static async Task<bool> Reset(this ISecureBlobCache cache)
        {
            if (cache is null)
                return false;

            try
            {
                // Token and account must be read before InvalidateAll, because clearing first
                // would lose them.
                var token = await cache.Fetch<string>("Token");

                var userData = await cache.Fetch<UserProfileModel>("Account");
                await cache.InvalidateAll();
                await cache.InsertObject("Token", token);
                await cache.InsertObject("Account", userData);
                await cache.SaveSetting("IsFirstTime", false);

                var currentCulture = Thread.CurrentThread.CurrentCulture;
                // Both languages take the uppercased two-letter code of the thread culture, so
                // en-US becomes EN.
                App.SubtitleLanguage = currentCulture.TwoLetterISOLanguageName.ToUpper();
                App.Language = currentCulture.TwoLetterISOLanguageName.ToUpper();
                App.SwipeBaseUrl = string.Empty;

                await cache.SaveSetting("Language", App.Language);
                await cache.SaveSetting("SubLanguage", App.SubtitleLanguage);
                await cache.SaveSetting("IsFirstTime", false);

                App.SelectCulture(currentCulture.TwoLetterISOLanguageName);

                await cache.SaveSetting("ApiUrl", AppConstant.BaseUrl);

                await App.CacheDefaults(cache);

                return true;
            }
            catch(Exception)
            {

            }

            // Any step that throws ends up here, after whatever writes had already completed.
            return false;
        }
    }
}
