/*
 * Wraps a WebClient with a per-request timeout and automatic retries, and re-raises its completion
 * and progress events as plain Action events. DownloadFileAsync or DownloadDataAsync stores the
 * URL, and the path for files, so the completion handlers can restart the same request on error.
 * The retry counter is set once in the constructor and never reset, so one instance's retries are
 * shared by all of its downloads.
 */
using System;
using System.ComponentModel;
using System.Net;

namespace ObreVik.Net
{
    public class DownloadClient : IDownloadClient
    {
        public event Action<Exception, bool> DownloadFileCompleted;
        public event Action<long, long> DownloadProgressChanged;
        public event Action<byte[], Exception, bool> DownloadDataCompleted;

        private Uri m_DownloadUrl;
        private string m_DownloadPath;
        private int m_RetriesLeft;
        
        /// <summary>
        /// Seconds, read only when a DownloadClient is constructed, so changing it affects later
        /// instances only.
        /// </summary>
        public static int Timeout = 30;
        /// <summary>
        /// Copied into m_RetriesLeft at construction; 2 means up to two restarts after the first
        /// failure.
        /// </summary>
        public static int RetryTimes = 2;

        public string DownloadUrl { get { return m_DownloadUrl == null ? null : m_DownloadUrl.OriginalString; } }
        public int RetriesLeft { get { return m_RetriesLeft;} }

        protected InternalWebClient m_Client = null;

        public DownloadClient()
        {
            m_RetriesLeft = RetryTimes;
            m_Client = new InternalWebClient(Timeout);
            m_Client.DownloadFileCompleted += OnDownloadFileCompleted;
            m_Client.DownloadProgressChanged += OnDownloadProgressChanged;
            m_Client.DownloadDataCompleted += OnDownloadDataCompleted;
        }

        public void DownloadFileAsync(Uri aUrl, string aDownloadPath)
        {
            if (m_Client == null)
                return;

            m_DownloadUrl = aUrl;
            m_DownloadPath = aDownloadPath;
            // WebClient runs one operation at a time, so starting another before completion throws
            // NotSupportedException.
            m_Client.DownloadFileAsync(aUrl, aDownloadPath);
        }

        public void DownloadDataAsync(Uri aUrl)
        {
            if (m_Client == null)
                return;
            m_DownloadUrl = aUrl;
            m_Client.DownloadDataAsync(aUrl);

        }

        public void Dispose()
        {
            if (m_Client == null)
                return;

            // Dispose leaves m_Client set, so the null guards in the download methods do not stop
            // calls after disposal.
            m_Client.Dispose();
            m_Client.DownloadFileCompleted -= OnDownloadFileCompleted;
            m_Client.DownloadProgressChanged -= OnDownloadProgressChanged;
            m_Client.DownloadDataCompleted -= OnDownloadDataCompleted;
        }

        private void OnDownloadFileCompleted(object aSender, AsyncCompletedEventArgs aEvent)
        {
            if (aEvent.Error != null)
            {
                // Post-decrement: with 2 left the test sees 2, then 1, giving two retries; the
                // third failure sees 0 and falls through to raise the event with the error.
                // Cancellation without an error is never retried.
                if (m_RetriesLeft-- > 0)
                {
                    // Restarts with the stored URL and path; subscribers hear nothing until the
                    // final attempt.
                    DownloadFileAsync(m_DownloadUrl, m_DownloadPath);
                    return;
                }
            }
            if (DownloadFileCompleted != null)
                DownloadFileCompleted(aEvent.Error, aEvent.Cancelled);
        }

        private void OnDownloadProgressChanged(object aSender, DownloadProgressChangedEventArgs aEvent)
        {
            if (DownloadProgressChanged != null)
                DownloadProgressChanged(aEvent.BytesReceived, aEvent.TotalBytesToReceive);
        }

        private void OnDownloadDataCompleted(object aSender, DownloadDataCompletedEventArgs aEvent)
        {
            if (aEvent.Error != null)
            {
                if (m_RetriesLeft-- > 0)
                {
                    DownloadDataAsync(m_DownloadUrl);
                    return;
                }
            }
            if (DownloadDataCompleted != null)
                DownloadDataCompleted(aEvent.Error == null && !aEvent.Cancelled ? aEvent.Result : null, aEvent.Error, aEvent.Cancelled);
        }

        protected class InternalWebClient : WebClient
        {
            private readonly int m_Timeout;

            public InternalWebClient(int aTimeout)
            {
                m_Timeout = aTimeout;
            }
            protected override WebRequest GetWebRequest(Uri aAddress)
            {
                WebRequest request = base.GetWebRequest(aAddress);
                // WebRequest.Timeout is in milliseconds, so Timeout 30 gives 30000 ms;
                // ReadWriteTimeout, on HTTP requests only, bounds each stream read or write by the
                // same amount.
                request.Timeout = m_Timeout * 1000;
                if(request is HttpWebRequest)
                    ((HttpWebRequest)request).ReadWriteTimeout = m_Timeout * 1000;
                return request;
            }
        }
    }
}
