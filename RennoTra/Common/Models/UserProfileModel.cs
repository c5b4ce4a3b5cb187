using Newtonsoft.Json;

namespace RennoTra.Common.Models
{
    /// <summary>
    /// The signed-in account: SubExpiryDays is what is left of its subscription, 0 when unpaid.
    /// </summary>
    public class UserProfileModel
    {
        [JsonProperty("email")]
        public string Email { get; set; }

        [JsonProperty("is_admin")]
        public bool IsAdmin { get; set; }

        [JsonProperty("sub_expiry_days")]
        public int SubExpiryDays { get; set; }
    }
}
