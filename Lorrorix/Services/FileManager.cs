/*
 * Registers FileManager with DependencyService and keeps files through System.IO in the
 * Xamarin.Essentials app data folder.
 */
[assembly: Xamarin.Forms.Dependency(typeof(Lorrorix.Services.FileManager))]

namespace Lorrorix.Services
{
    using System.IO;

    /// <summary>
    /// Keeps the files the app downloads, such as subtitles, in its data folder.
    /// </summary>
    public class FileManager : IFileManager
    {
        public string GetDirectoryPath() => Xamarin.Essentials.FileSystem.AppDataDirectory;

        public string SaveFile(byte[] documentByteArray, string fileName)
        {
            // fileName is used as a path, and its folder is created first if it has one.
            var folder = Path.GetDirectoryName(fileName);
            if (!string.IsNullOrEmpty(folder))
                Directory.CreateDirectory(folder);

            File.WriteAllBytes(fileName, documentByteArray);
            return fileName;
        }

        public void DeleteDocuments()
        {
            var folder = GetDirectoryPath();
            if (!Directory.Exists(folder))
                return;

            // Only .srt files at the top level of the data folder are deleted; subfolders are not
            // searched.
            foreach (var file in Directory.GetFiles(folder, "*.srt"))
                File.Delete(file);
        }
    }
}
