/*
 * Checks that AttachChatEvents turns each chat hub message into its Prism event with the right
 * payload. An in-process ASP.NET Core server on a free port hosts TestHub. The client invokes
 * Trigger, the hub sends ten messages back to the caller in a fixed order, and the subscribers
 * record one value per event in a list. The last message, ReceiveOnlineAdmin, completes the wait
 * instead of adding to the list, and the list is compared once it has arrived.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.SignalR;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Prism.Events;
using RennoTra.Common.Events;
using RennoTra.Common.Extensions;
using RennoTra.Common.Models.Chat;
using Xunit;

namespace Lorrorix.Tests
{
    public class ChatHubTests
    {
        /// <summary>
        /// Sends only to the caller, in the order the expected list follows; UserName, IsOnline and
        /// Message in these objects are the fields the subscribers read back.
        /// </summary>
        public class TestHub : Hub
        {
            public async Task Trigger(Guid id)
            {
                await Clients.Caller.SendAsync("ReceiveUserLogin", new { UserId = id, UserName = "ann" });
                await Clients.Caller.SendAsync("ReceiveUserLoginStatus", new { UserId = id, IsOnline = true });
                await Clients.Caller.SendAsync("ReceiveGroupId", id);
                await Clients.Caller.SendAsync("ReceiveOnlineDefaultAdmin", new { UserId = id, UserName = "admin" });
                await Clients.Caller.SendAsync("SetAdminLogin", id, "admin");
                await Clients.Caller.SendAsync("ReceiveMessage", new { Id = id, Message = "hello" });
                // The id goes out as a string, yet the expected list holds the Guid itself. The
                // delete event must therefore carry it parsed back to a Guid, because List<object>
                // equality finds a string and a Guid unequal.
                await Clients.Caller.SendAsync("ReceiveDeleteMessage", id.ToString());
                await Clients.Caller.SendAsync("ReceiveHistories", new[] { new { Id = id, Message = "old" } });
                await Clients.Caller.SendAsync("ReceiveOnlineUsers", new[] { new { UserId = id, IsOnline = true } });
                await Clients.Caller.SendAsync("ReceiveOnlineAdmin", true);
            }
        }

        [Fact]
        public async Task HubMessagesArePublishedAsEvents()
        {
            var builder = WebApplication.CreateBuilder();
            builder.Logging.ClearProviders();
            builder.Services.AddSignalR();
            // Port 0 lets the OS pick a free port; the address actually bound is read from
            // IServerAddressesFeature once the server has started.
            builder.WebHost.UseUrls("http://127.0.0.1:0");
            await using var app = builder.Build();
            app.MapHub<TestHub>("/hub");
            await app.StartAsync();
            var url = ((Microsoft.AspNetCore.Hosting.Server.Features.IServerAddressesFeature)app.Services
                .GetRequiredService<Microsoft.AspNetCore.Hosting.Server.IServer>().Features[typeof(Microsoft.AspNetCore.Hosting.Server.Features.IServerAddressesFeature)]).Addresses;

            var events = new EventAggregator();
            var got = new List<object>();
            var done = new TaskCompletionSource<bool>();
            events.GetEvent<ReceivedUserLoginEvent>().Subscribe(m => got.Add(m.UserName));
            events.GetEvent<ReceivedUserStatusEvent>().Subscribe(m => got.Add(m.IsOnline));
            events.GetEvent<ReceivedGroupIdEvent>().Subscribe(g => got.Add(g));
            events.GetEvent<ReceivedAdminEvent>().Subscribe(m => got.Add(m.UserName));
            events.GetEvent<ReceivedAdminLoginEvent>().Subscribe(g => got.Add(g));
            events.GetEvent<ReceivedMessageEvent>().Subscribe(m => got.Add(m.Message));
            events.GetEvent<ReceivedMessageDeleteEvent>().Subscribe(g => got.Add(g));
            // The history and online-user lists are reduced to the first message's text and the
            // list's count, which are "old" and 1 here.
            events.GetEvent<ReceivedMessageHistoryEvent>().Subscribe(l => got.Add(l[0].Message));
            events.GetEvent<ReceivedOnlineUsersEvent>().Subscribe(l => got.Add(l.Count));
            // Records nothing; its true payload ends the wait below.
            events.GetEvent<ReceivedAdminOnlineEvent>().Subscribe(s => done.TrySetResult(s));

            var connection = new HubConnectionBuilder().WithUrl(new List<string>(url)[0] + "/hub").Build();
            // The expected list holds every value once, so attaching a second time must not make
            // any message publish twice.
            connection.AttachChatEvents(events);
            connection.AttachChatEvents(events);
            await connection.StartAsync();
            var id = Guid.NewGuid();
            await connection.InvokeAsync("Trigger", id);

            // WaitAsync throws a TimeoutException if the last message has not arrived within ten
            // seconds.
            Assert.True(await done.Task.WaitAsync(TimeSpan.FromSeconds(10)));
            // In order: the login's name, its online status, the group id, the default admin's
            // name, the admin login id, the message text, the deleted id, the history's first text
            // and one online user.
            Assert.Equal(new List<object> { "ann", true, id, "admin", id, "hello", id, "old", 1 }, got);
            await connection.DisposeAsync();
        }
    }
}
