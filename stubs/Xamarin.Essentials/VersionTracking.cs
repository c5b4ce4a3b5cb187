// Stand-in for Xamarin.Essentials' VersionTracking: the versions that have run are kept one a line in versions.txt in the app data folder.
using System;
using System.IO;
using System.Linq;
using System.Reflection;

namespace Xamarin.Essentials
{
    public static class VersionTracking
    {
        private static readonly Lazy<(bool Ever, bool ThisVersion)> FirstLaunch = new Lazy<(bool, bool)>(Track);

        public static bool IsFirstLaunchEver => FirstLaunch.Value.Ever;

        public static bool IsFirstLaunchForCurrentVersion => FirstLaunch.Value.ThisVersion;

        // The first question in a run reads what earlier runs left and records this run's version.
        private static (bool, bool) Track()
        {
            string file = Path.Combine(FileSystem.AppDataDirectory, "versions.txt");
            string version = Assembly.GetEntryAssembly()?.GetName().Version?.ToString() ?? "1.0.0.0";
            string[] seen = File.Exists(file) ? File.ReadAllLines(file) : Array.Empty<string>();
            bool newVersion = !seen.Contains(version);
            if (newVersion)
            {
                File.AppendAllLines(file, new[] { version });
            }
            return (seen.Length == 0, newVersion);
        }
    }
}
