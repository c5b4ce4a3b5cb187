using System.Collections.Generic;
using Newtonsoft.Json;

namespace RennoTra.Common.Models
{
    /// <summary>
    /// A subtitle language of the cached "Languages" list.
    /// </summary>
    public class LanguageModel
    {
        [JsonProperty("language_code")]
        public string LanguageCode { get; set; }

        [JsonProperty("language_name")]
        public string LanguageName { get; set; }
    }

    public class LanguageResponse
    {
        [JsonProperty("data")]
        public List<LanguageModel> Data { get; set; }
    }

    /// <summary>
    /// A language that the chat can translate to.
    /// </summary>
    public class TranslationLanguageModel
    {
        public string Code { get; set; }

        public string Name { get; set; }
    }
}
