// Stand-in for Xamarin.Essentials' DeviceInfo, DeviceDisplay and FileSystem: this machine as a portrait phone, its app data in a folder on disk.
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace Xamarin.Essentials
{
    public static class DeviceInfo
    {
        public static string Model => RuntimeInformation.OSDescription;

        public static string Name => Environment.MachineName;
    }

    public class DisplayInfo
    {
        public DisplayInfo(double width, double density)
        {
            Width = width;
            Density = density;
        }

        public double Width { get; }

        public double Density { get; }
    }

    public static class DeviceDisplay
    {
        // A phone in portrait: 1080 pixels wide (1080x2340) at density 2.75.
        public static DisplayInfo MainDisplayInfo { get; } = new DisplayInfo(1080, 2.75);
    }

    public static class FileSystem
    {
        // {local application data}/Lorrorix/files, made on first use; on Linux the local application data follows XDG_DATA_HOME.
        public static string AppDataDirectory
        {
            get
            {
                string root = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create);
                return Directory.CreateDirectory(Path.Combine(root, "Lorrorix", "files")).FullName;
            }
        }
    }
}
