/*
 * Fetches chat data for an admin console over HTTP and turns the JSON replies into model lists.
 * Each method creates its own HttpClient, sets TLS 1.2 through the process-wide
 * ServicePointManager, sends the request through the inherited ExecuteGetBase, and reads the body
 * only on a success status. Failures come back as a null list or false.
 */
namespace Lorrorix.Services
{
    using System;
    using System.Net;
    using System.Net.Http;
    using System.Threading.Tasks;

    using RennoTra.Common.Models.Chat;

    using Newtonsoft.Json;

    /// <summary>
    /// Keeps no state of its own and only passes the player service to the base class.
    /// </summary>
    class ChatService : BaseService, IChatService
    {
        #region Constructors
        public ChatService(IPlayerService playerService)
            : base(playerService)
        {
        }
        #endregion

        #region Methods
        public async Task<System.Collections.Generic.List<ChatItemModel>> GetChats()
        {
            using var client = new HttpClient();
            // This setting is global to the process, so it applies to every later connection made
            // through ServicePointManager, not just to this client.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;

            using var response = await this.ExecuteGetBase(client, @"http://203.0.113.10/admin-console/api/chat-users");

            if (response.IsSuccessStatusCode)
            {
                var responseBody = await response.Content.ReadAsStringAsync();

                var chats = JsonConvert.DeserializeObject<System.Collections.Generic.List<ChatItemModel>>(responseBody);

                return chats;
            }

            // Null here means the request failed. An empty list means the server answered with a
            // JSON array that has no items.
            return null;
        }

        public async Task<System.Collections.Generic.List<ChatMessageModel>> GetChatHistory(Guid id)
        {
            using var client = new HttpClient();
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;

            // The Guid is formatted in its default hyphenated 36-character form and becomes the
            // last path segment.
            var url = string.Format(@"{0}/api/chat-history/{1}", @"http://203.0.113.10/admin-console", id);

            using var response = await this.ExecuteGetBase(client, url);

            if (response.IsSuccessStatusCode)
            {
                var responseBody = await response.Content.ReadAsStringAsync();

                var chatHistory = JsonConvert.DeserializeObject<System.Collections.Generic.List<ChatMessageModel>>(responseBody);

                return chatHistory;
            }

            return null;
        }

        public async Task<System.Collections.Generic.List<RennoTra.Common.Models.TranslationLanguageModel>> GetTranslationLanguages()
        {
            using var client = new HttpClient();
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;

            using var response = await this.ExecuteGetBase(client, @"http://203.0.113.10/admin-console/api/translation-languages");

            if (response.IsSuccessStatusCode)
            {
                var responseBody = await response.Content.ReadAsStringAsync();

                var languages = JsonConvert.DeserializeObject<System.Collections.Generic.List<RennoTra.Common.Models.TranslationLanguageModel>>(responseBody);

                return languages;
            }

            return null;
        }

        public async Task<bool> DeleteChat(string userId)
        {
            using var client = new HttpClient();
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;

            // The userId is appended without encoding, so it must already be a valid path segment.
            var url = @"http://203.0.113.10/admin-console/api/chat-delete/" + userId;

            using var response = await this.ExecuteGetBase(client, url);

            // Only the status code is checked, and the response body is never read.
            return response.IsSuccessStatusCode;
        }
        #endregion
    }
}
