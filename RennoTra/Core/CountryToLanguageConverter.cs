/*
 * Maps a few two-letter country codes to language codes, and passes any other code through in
 * lower case.
 */
namespace RennoTra.Core
{
    public static class CountryToLanguageConverter
    {
        public static string Convert(string iso)
        {
            // A null iso throws here. Matching ignores case, so "JP" gives "ja" and "GB" gives
            // "gb".
            switch (iso.ToLower())
            {
                case "us":
                    return "en";
                case "kr":
                    return "ko";
                case "jp":
                    return "ja";
                case "cn":
                    return "zh";
                default:
                    return iso.ToLower();
            }
        }
    }
}
