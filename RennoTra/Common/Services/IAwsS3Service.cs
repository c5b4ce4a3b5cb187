/*
 * Declares asynchronous Amazon S3 operations: reading object metadata, downloading objects as byte
 * arrays, uploading local files and deleting objects.
 */
using Amazon.S3.Model;
using System;
using System.IO;
using System.Threading.Tasks;

namespace RennoTra.Common.Services
{
    public interface IAwsS3Service
    {
        Task<S3Object> GetFileInfo(string fileKey);

        Task<S3Object> GetMovieFileInfo(string bucketName, string fileKey);
        Task<byte[]> DownloadFileAsync(string file);
        Task<byte[]> DownloadFileAsync(string file, string bucketName);
        /// <summary>
        /// When the caller omits bucketName, it defaults to "signalr".
        /// </summary>
        Task<bool> UploadFileAsync(FileInfo file, String fileKey, string bucketName = "signalr");
        Task<bool> UploadChatFileAsync(FileInfo file, String fileKey);
        /// <summary>
        /// versionId defaults to an empty string when the caller omits it.
        /// </summary>
        Task<bool> DeleteFileAsync(string fileName, string versionId = "");
    }
}
