/*
 * Starts the app host for a test once the local servers answer, launching them once per process
 * from the Servers assembly on a background thread when nothing responds. Each start gets its own
 * data folder through XDG_DATA_HOME, which the Essentials stub's AppDataDirectory follows on
 * Linux, so versions.txt and the app's files begin empty. It also clears the shown toasts and the
 * active child view model. These statics and environment variables are shared by the whole
 * process, which is why parallel test runs are switched off.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Threading;
using Akavache;
using RennoTra.Common.Extensions;
using Lorrorix.Host;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Lorrorix.Tests
{
    /// <summary>
    /// Starts the app as the host does, against the servers on 127.0.0.1 port 80 (the catalogue
    /// hosts the code names point there), with a fresh data folder for each run. LORRORIX_TEST_PORT
    /// names another port; the catalogue setting "Url" then points there.
    /// </summary>
    public static class AppRun
    {
        private static readonly object Gate = new object();
        private static bool _serversUp;

        public static string Port { get; } = Environment.GetEnvironmentVariable("LORRORIX_TEST_PORT") ?? "80";

        public static string Server { get; } = Port == "80" ? "http://127.0.0.1" : $"http://127.0.0.1:{Port}";

        public static string Catalogue { get; } = Port == "80" ? "http://movie-catalog.example" : $"http://movie-catalog.example:{Port}";

        public static AppHost Start()
        {
            EnsureServers();
            var data = Path.Combine(Path.GetTempPath(), "lorrorix-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(data);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", data);
            Environment.SetEnvironmentVariable("LORRORIX_API_URL", Server);
            BlobCache.Secure = null;
            // Only a port other than 80 stores the Url setting, holding the catalogue address with
            // that port.
            if (Port != "80")
                BlobCache.Secure.SaveSetting("Url", Catalogue).GetAwaiter().GetResult();
            AppHost.Toasts.Shown.Clear();
            App.ActiveChildVM = null;
            return AppHost.Start();
        }

        public static void EnsureServers()
        {
            // The lock lets a single caller start the servers. _serversUp is set even when the
            // polls run out, so a later call never launches a second copy.
            lock (Gate)
            {
                if (_serversUp || Answers())
                {
                    _serversUp = true;
                    return;
                }
                var entry = Assembly.Load("Servers").EntryPoint;
                // Runs the Servers assembly's entry point with the port as its only argument;
                // being a background thread, it does not keep the test process alive.
                new Thread(() => entry.Invoke(null, new object[] { new[] { Port } })) { IsBackground = true }.Start();
                // Polls up to 100 times, 100 ms apart, which is about ten seconds plus request
                // time, then carries on whether or not anything answered.
                for (var i = 0; i < 100 && !Answers(); i++)
                    Thread.Sleep(100);
                _serversUp = true;
            }
        }

        private static bool Answers()
        {
            try
            {
                using var client = new HttpClient { Timeout = TimeSpan.FromSeconds(2) };
                // The servers count as up when the category list answers with a success code; a
                // refused connection, the two-second timeout or any other error gives false.
                return client.GetAsync($"{Server}/swm/cate/list").Result.IsSuccessStatusCode;
            }
            catch
            {
                return false;
            }
        }
    }
}
