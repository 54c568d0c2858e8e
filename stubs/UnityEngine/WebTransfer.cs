// Engine stand-in helper: one transfer for WWW and UnityWebRequest, run to its end when it is sent (real HTTP
// through System.Net, or a file read for file:// URLs), so a request is done as soon as it is started.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;

namespace UnityEngine
{
	internal class WebTransfer
	{
		internal byte[] m_Data;
		/// The transport error (no connection, unreadable file); null when a response came back.
		internal string m_Error;
		internal int m_Status;
		internal string m_StatusText;

		internal WebTransfer(string url, string method, byte[] body, IDictionary<string, string> headers)
		{
			url = WebRedirect.Apply(url);
			try
			{
				if (url.StartsWith("file:", StringComparison.OrdinalIgnoreCase))
				{
					string lPath = Uri.UnescapeDataString(url.Substring(5)).TrimStart('/');
					m_Data = File.ReadAllBytes(lPath.Length > 1 && lPath[1] == ':' ? lPath : "/" + lPath);
					m_Status = 200;
					return;
				}
				HttpWebRequest lRequest = (HttpWebRequest)WebRequest.Create(url);
				lRequest.Method = method;
				lRequest.Proxy = null;
				lRequest.Timeout = 20000;
				if (headers != null)
					foreach (KeyValuePair<string, string> lHeader in headers)
					{
						if (string.Equals(lHeader.Key, "Content-Type", StringComparison.OrdinalIgnoreCase)) lRequest.ContentType = lHeader.Value;
						else lRequest.Headers[lHeader.Key] = lHeader.Value;
					}
				if (body != null)
					using (Stream lStream = lRequest.GetRequestStream()) lStream.Write(body, 0, body.Length);
				HttpWebResponse lResponse;
				try { lResponse = (HttpWebResponse)lRequest.GetResponse(); }
				catch (WebException e) when (e.Response is HttpWebResponse) { lResponse = (HttpWebResponse)e.Response; }
				using (lResponse)
				using (MemoryStream lData = new MemoryStream())
				{
					lResponse.GetResponseStream().CopyTo(lData);
					m_Data = lData.ToArray();
					m_Status = (int)lResponse.StatusCode;
					m_StatusText = m_Status + " " + lResponse.StatusDescription;
				}
			}
			catch (Exception e)
			{
				m_Error = e.Message;
			}
		}
	}
}
