using Newtonsoft.Json;

namespace Lorrorix.Models
{
    /// <summary>
    /// A person of the catalogue. Order is the catalogue's ranking; the F properties are what the
    /// views show, with a placeholder picture where the catalogue has none.
    /// </summary>
    public class ActorModel
    {
        [JsonProperty("person_id")]
        public string PersonId { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("order")]
        public int Order { get; set; }

        [JsonProperty("profile_path")]
        public string ProfilePath { get; set; }

        public string NameF => string.IsNullOrWhiteSpace(Name) ? "-" : Name.Trim();

        public string ProfilePathF => string.IsNullOrWhiteSpace(ProfilePath) ? "list_placeholder" : ProfilePath;
    }
}
