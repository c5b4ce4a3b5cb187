/*
 * Routes chat hub messages from a SignalR HubConnection onto Prism events, so subscribers react
 * without holding the connection. AttachChatEvents first removes every handler for ten method
 * names, then registers one handler for each name. Each handler turns its payload into a model and
 * publishes it on the matching PubSubEvent from the supplied IEventAggregator. Object payloads are
 * serialized with System.Text.Json and then deserialized with Newtonsoft into the model type.
 * Calling AttachChatEvents again on the same connection therefore replaces the handlers instead of
 * adding duplicates that would publish every message twice.
 */
using RennoTra.Common.Events;
using RennoTra.Common.Extensions;
using RennoTra.Common.Models.Chat;
using Microsoft.AspNetCore.SignalR.Client;
using Newtonsoft.Json;
using Prism.Events;
using System;
using System.Collections.Generic;
using System.Text.Json;
using JsonSerializer = System.Text.Json.JsonSerializer;

namespace RennoTra.Common.Extensions
{
    public static class SignalRHubConnectionExtensions
    {
        public static void AttachChatEvents(this HubConnection connection, IEventAggregator _event)
        {
            //Eliminar subscripciones previas
            connection.Remove("ReceiveUserLogin");
            // HubConnection.On adds to any existing handlers, so each name is cleared before it is
            // registered again.
            connection.Remove("ReceiveUserLoginStatus");
            connection.Remove("ReceiveGroupId");
            connection.Remove("ReceiveOnlineDefaultAdmin");
            connection.Remove("SetAdminLogin");
            connection.Remove("ReceiveMessage");
            connection.Remove("ReceiveDeleteMessage");
            connection.Remove("ReceiveHistories");
            connection.Remove("ReceiveOnlineUsers");
            connection.Remove("ReceiveOnlineAdmin");

            //Suscribir nuevas
            connection.On<object>("ReceiveUserLogin", response => OnUserLoginReceived(response, _event));
            connection.On<object>("ReceiveUserLoginStatus", response => OnUserLoginStatusReceived(response, _event));
            // SignalR binds the Guid directly, and it is published unchanged. The ?. skips
            // publishing if GetEvent returns null.
            connection.On<Guid>("ReceiveGroupId", (groupId) => _event.GetEvent<ReceivedGroupIdEvent>()?.Publish(groupId));
            // Uses the same round trip as the named handlers. If Newtonsoft fails, the cast
            // fallback yields null unless the payload already is a
            // ChatAdminUserLoginResponseModel, so subscribers can receive null.
            connection.On<object>("ReceiveOnlineDefaultAdmin", (response) =>
            {
                ChatAdminUserLoginResponseModel tmpResponse = null;
                try
                {
                    tmpResponse =JsonConvert.DeserializeObject<ChatAdminUserLoginResponseModel>(JsonSerializer.Serialize(response));
                }
                catch
                {
                    tmpResponse = response as ChatAdminUserLoginResponseModel;
                 
                }
                _event.GetEvent<ReceivedAdminEvent>()?.Publish(tmpResponse);
            });
            // Both arguments are bound, but only userId is published. userName is discarded.
            connection.On<Guid, string>("SetAdminLogin", (userId, userName) => _event.GetEvent<ReceivedAdminLoginEvent>()?.Publish(userId));
            connection.On<object>("ReceiveMessage", (response) => OnMessageReceived(response, _event));
            connection.On<object>("ReceiveDeleteMessage", response => OnMessageDeletedReceived(response, _event));
            // Typed lists are bound by SignalR itself, so no JSON round trip is needed here.
            connection.On<List<ChatMessageModel>>("ReceiveHistories", (responses) => _event.GetEvent<ReceivedMessageHistoryEvent>()?.Publish(responses));
            connection.On<List<ChatUserStatusModel>>("ReceiveOnlineUsers", (users) => _event.GetEvent<ReceivedOnlineUsersEvent>()?.Publish(users));
            // The bool is bound directly and handed to OnAdminOnline, which adds error logging
            // around the publish.
            connection.On<bool>("ReceiveOnlineAdmin", (status) => OnAdminOnline(status, _event));
        }

        /// <summary>
        /// The inner try handles only conversion: the payload is written to JSON text and read back
        /// into ChatMessageModel, with Newtonsoft matching property names. If that fails, a direct
        /// cast is tried. The outer try writes any exception from publishing to the console instead
        /// of letting it reach SignalR.
        /// </summary>
        private static void OnMessageReceived(object response, IEventAggregator _event)
        {
            try
            {
                ChatMessageModel tmpResponse = null;
                try
                {
                    tmpResponse = JsonConvert.DeserializeObject<ChatMessageModel>(JsonSerializer.Serialize(response));
                }
                catch
                {

                    tmpResponse = response as ChatMessageModel;
                }
                _event?.GetEvent<ReceivedMessageEvent>()?.Publish(tmpResponse);
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
            }
        }
        /// <summary>
        /// Follows the same pattern as OnMessageReceived, but targets ChatItemModel and
        /// ReceivedUserLoginEvent.
        /// </summary>
        private static void OnUserLoginReceived(object response, IEventAggregator _event)
        {
            try
            {
                ChatItemModel tmpResponse = null;
                try
                {
                    tmpResponse = JsonConvert.DeserializeObject<ChatItemModel>(JsonSerializer.Serialize(response));
                }
                catch
                {
                    tmpResponse = response as ChatItemModel;
                }
                _event.GetEvent<ReceivedUserLoginEvent>()?.Publish(tmpResponse);
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
            }
        }
        /// <summary>
        /// Follows the same pattern again, for ChatUserStatusModel and ReceivedUserStatusEvent.
        /// </summary>
        private static void OnUserLoginStatusReceived(object response, IEventAggregator _event)
        {
            try
            {
                ChatUserStatusModel tmpResponse = null;
                try
                {
                    tmpResponse = JsonConvert.DeserializeObject<ChatUserStatusModel>(JsonSerializer.Serialize(response));
                }
                catch
                {
                    tmpResponse = response as ChatUserStatusModel;
                }
                _event.GetEvent<ReceivedUserStatusEvent>()?.Publish(tmpResponse);
            }
            catch (Exception e)
            {

                Console.WriteLine(e);
            }

        }
        /// <summary>
        /// Expects the payload to hold a GUID as a JSON string. If parsing fails, the exception is
        /// logged and nothing is published.
        /// </summary>
        private static void OnMessageDeletedReceived(object chatId, IEventAggregator _event)
        {
            try
            {
                // A string payload serializes with surrounding double quotes, which are stripped
                // here so that new Guid receives bare text. A value that is not a GUID throws
                // FormatException.
                var chatIdStr = JsonSerializer.Serialize(chatId).Replace("\"", string.Empty);
                _event.GetEvent<ReceivedMessageDeleteEvent>()?.Publish(new Guid(chatIdStr));
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
            }

        }
        /// <summary>
        /// Adds no conversion. It only shields the SignalR callback from exceptions thrown by
        /// subscribers during Publish.
        /// </summary>
        private static void OnAdminOnline(bool status, IEventAggregator _event)
        {
            try
            {

                _event.GetEvent<ReceivedAdminOnlineEvent>()?.Publish(status);
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
            }
        }

    }

}
