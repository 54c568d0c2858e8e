// Engine stand-in: UnityWebRequest with the old Send()/isError API; the transfer runs when it is sent (see
// WebTransfer). As in that API, isError and error tell of transport failures only, not of HTTP status codes.
using System;
using System.Collections.Generic;

namespace UnityEngine.Networking
{
	public class UnityWebRequest : IDisposable
	{
		class SendOperation : AsyncOperation
		{
			public override bool isDone { get { return true; } }
		}

		readonly Dictionary<string, string> m_Headers = new Dictionary<string, string>();
		WebTransfer m_Transfer;
		bool m_Aborted;

		public UnityWebRequest(string url, string method)
		{
			this.url = url;
			this.method = method;
		}

		public static UnityWebRequest Get(string url)
		{
			return new UnityWebRequest(url, "GET") { downloadHandler = new DownloadHandlerBuffer() };
		}

		public string url { get; set; }
		public string method { get; set; }
		public DownloadHandler downloadHandler { get; set; }
		public UploadHandler uploadHandler { get; set; }

		public void SetRequestHeader(string name, string value) { m_Headers[name] = value; }

		public AsyncOperation Send()
		{
			m_Transfer = new WebTransfer(url, method, uploadHandler != null ? uploadHandler.data : null, m_Headers);
			if (downloadHandler != null) downloadHandler.m_Data = m_Transfer.m_Data;
			return new SendOperation();
		}

		public bool isDone { get { return m_Transfer != null || m_Aborted; } }
		public bool isError { get { return error != null; } }
		public string error { get { return m_Aborted ? "Request aborted" : m_Transfer != null ? m_Transfer.m_Error : null; } }
		public float downloadProgress { get { return isDone ? 1f : 0f; } }
		/// The HTTP status of the response; 0 while none came back.
		public long responseCode { get { return m_Transfer != null ? m_Transfer.m_Status : 0; } }

		/// A request is over once sent, so only one not sent yet can be aborted.
		public void Abort() { m_Aborted = m_Transfer == null; }

		public void Dispose() { }
	}
}
