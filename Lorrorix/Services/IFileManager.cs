/*
 * Reports the storage folder, saves byte arrays as named files returning a string, and clears
 * stored documents.
 */
namespace Lorrorix.Services
{
    public interface IFileManager
    {
        string GetDirectoryPath();
        string SaveFile(byte[] documentByteArray, string fileName);
        void DeleteDocuments();
    }
}
