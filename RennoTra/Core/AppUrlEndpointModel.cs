/*
 * Holds one endpoint record deserialized by Newtonsoft.Json through the JsonProperty names, and
 * derives plain http URLs from its two host fields.
 */
using System;
using Newtonsoft.Json;

namespace RennoTra.Core
{
    public class AppUrlEndpointModel
    {
        [JsonProperty("ip")]
        public string IP { get; set; }

        private string _ip2;
        [JsonProperty("ip2")]
        public string IP2 { get { return _ip2; } set { _ip2 = value ?? string.Empty; } }

        [JsonProperty("_id")]
        public string Id { get; set; }

        [JsonProperty("domain")]
        public string MainUrl { get; set; }

        [JsonProperty("_v")]
        public long Version { get; set; }

        public string AllowedUrl
        {
            get
            {
                if (!string.IsNullOrWhiteSpace(IP))
                {
                    return "http://" + IP;
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// When IP2 is unset or whitespace, this returns null rather than empty as AllowedUrl does,
        /// so callers must check for null.
        /// </summary>
        public string AllowedUrl2
        {
            get
            {
                if (!string.IsNullOrWhiteSpace(IP2))
                {
                    return "http://" + IP2;
                }
                return null;
            }
        }
    }
}
