/*
 * Wraps the app's REST endpoints. Every call goes through Send, which builds the address from
 * AppConstant.BaseUrl, adds the bearer token when signed in, and returns the body text or null.
 * Read then turns that text into the requested type, or null. Login and GetProfile also store the
 * account in App and in the secure blob cache, and an admin login opens the SignalR chat hub.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Akavache;
using Microsoft.AspNetCore.SignalR.Client;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Prism.Events;
using RennoTra.Common.Extensions;
using RennoTra.Common.Models;
using RennoTra.Core;

namespace Lorrorix.Services
{
    /// <summary>
    /// The app's own API at AppConstant.BaseUrl, called with the signed-in token. A failed call
    /// gives null or false.
    /// </summary>
    public class ApipService : IApipService
    {
        private readonly HttpClient _client;
        /// <summary>
        /// Handed to the chat hub's handlers so that hub messages reach the event aggregator.
        /// </summary>
        private readonly IEventAggregator _eventAggregator;

        public ApipService(HttpClient client, IEventAggregator eventAggregator)
        {
            _client = client;
            _eventAggregator = eventAggregator;
        }

        public async Task GetApiLookup()
        {
            // App.UrlAppSettings is replaced only by a non-empty list, so a failed or empty lookup
            // keeps the earlier settings.
            var result = Read<UrlAppSettingResponseModel>(await Send(HttpMethod.Get, "/api/endpoints"));
            if (result?.Data?.Count > 0)
                App.UrlAppSettings = result.Data;
        }

        /// <summary>
        /// Any non-null body counts as success, so a success status with an empty body still
        /// returns true.
        /// </summary>
        public async Task<bool> RegisterDevice(string deviceId) =>
            await Send(HttpMethod.Post, "/api/devices", new { device_id = deviceId }) != null;

        public async Task<UserProfileModel> Login(string email, string password)
        {
            var result = Read<JObject>(await Send(HttpMethod.Post, "/api/login", new { email, password }));
            var token = (string)result?["token"];
            var account = result?["account"]?.ToObject<UserProfileModel>();
            // The response must carry both a token and an account; if either is missing, App and
            // the cache stay untouched.
            if (string.IsNullOrWhiteSpace(token) || account == null)
                return null;

            App.Token = token;
            App.Account = account;
            await BlobCache.Secure.SaveSetting(nameof(App.Token), token);
            await BlobCache.Secure.ReAssign(nameof(App.Account), account);

            if (account.IsAdmin)
                await ConnectChat();

            return account;
        }

        /// <summary>
        /// When not signed in, this returns false without sending a request.
        /// </summary>
        public async Task<bool> ValidateToken() =>
            App.IsLoggedIn && await Send(HttpMethod.Get, "/api/token") != null;

        public async Task<UserProfileModel> GetProfile()
        {
            if (!App.IsLoggedIn)
                return null;

            var account = Read<UserProfileModel>(await Send(HttpMethod.Get, "/api/profile"));
            if (account != null)
            {
                App.Account = account;
                await BlobCache.Secure.ReAssign(nameof(App.Account), account);
            }

            return account;
        }

        public async Task<bool> DeductPacketBalance(long balanceToDeduct) =>
            await Send(HttpMethod.Post, "/api/profile/deduct", new { amount = balanceToDeduct }) != null;

        public async Task<KeyValueModel> GetAppVersion() =>
            Read<KeyValueModel>(await Send(HttpMethod.Get, "/api/app/version"));

        public async Task<KeyValueModel> GetAppUpdate() =>
            Read<KeyValueModel>(await Send(HttpMethod.Get, "/api/app/update"));

        public async Task<Dictionary<string, object>> GetCurretRates() =>
            Read<Dictionary<string, object>>(await Send(HttpMethod.Get, "/api/rates"));

        /// <summary>
        /// A string body is sent as it is, so rawJson must already be JSON.
        /// </summary>
        public async Task<bool> ReportDownload(string rawJson) =>
            await Send(HttpMethod.Post, "/api/reports/download", rawJson) != null;

        private async Task ConnectChat()
        {
            try
            {
                // Any previous hub connection is disposed before a new one replaces it, so a
                // second admin login does not leave two connections open.
                if (App.Connection != null)
                    await App.Connection.DisposeAsync();

                App.Connection = new HubConnectionBuilder().WithUrl(AppConstant.BaseUrl + "/chathub").Build();
                // The handlers go on before the start, so that what the hub sends on connecting
                // reaches the event aggregator.
                App.Connection.AttachChatEvents(_eventAggregator);
                // A failure to connect is logged and swallowed, so Login still returns the
                // account.
                await App.Connection.StartAsync();
            }
            catch (Exception ex)
            {
                App.LogError($"{nameof(ConnectChat)}: {ex.Message}", ex);
            }
        }

        /// <summary>
        /// Sends the body as JSON (a string as it is) and returns the response text, or null when
        /// the call fails or answers with an error status.
        /// </summary>
        private async Task<string> Send(HttpMethod method, string path, object body = null)
        {
            try
            {
                // TrimEnd drops a trailing slash from the base, so joining it with a path that
                // starts with / gives a single slash.
                using var request = new HttpRequestMessage(method, AppConstant.BaseUrl?.TrimEnd('/') + path);
                if (App.IsLoggedIn)
                    request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", App.Token);
                if (body != null)
                    request.Content = new StringContent(body as string ?? JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");

                using var response = await _client.SendAsync(request);
                // An error status gives null just as an exception does, so callers cannot tell the
                // two apart.
                return response.IsSuccessStatusCode ? await response.Content.ReadAsStringAsync() : null;
            }
            catch (Exception ex)
            {
                App.LogError($"{method} {path}: {ex.Message}", ex);
                return null;
            }
        }

        private static T Read<T>(string json) where T : class
        {
            try
            {
                // Blank text gives null, and malformed JSON also gives null, but only
                // JsonException is caught here.
                return string.IsNullOrWhiteSpace(json) ? null : JsonConvert.DeserializeObject<T>(json);
            }
            catch (JsonException)
            {
                return null;
            }
        }
    }
}
