using System;

namespace ObreVik.Net
{
    /// <summary>
    /// Asynchronous file or data download with completion and progress events.
    /// </summary>
    public interface IDownloadClient : IDisposable
    {
        event Action<Exception, bool> DownloadFileCompleted;
        event Action<long, long> DownloadProgressChanged;
        event Action<byte[], Exception, bool> DownloadDataCompleted;

        void DownloadFileAsync(Uri aUrl, string aDownloadPath);
        void DownloadDataAsync(Uri aUrl);
    }
}
