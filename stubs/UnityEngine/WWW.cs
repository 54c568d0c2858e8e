// Engine stand-in: WWW, a download done when it is made (see WebTransfer); an HTTP status of 400 or more is its error.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
	public class WWW : CustomYieldInstruction, IDisposable
	{
		readonly WebTransfer m_Transfer;
		AssetBundle m_AssetBundle;

		public WWW(string url) : this(url, null, null) { }
		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			this.url = url;
			m_Transfer = new WebTransfer(url, postData == null ? "GET" : "POST", postData, headers);
		}

		/// The stand-in keeps no cache: the file is read or downloaded again.
		public static WWW LoadFromCacheOrDownload(string url, int version) { return new WWW(url); }

		public string url { get; private set; }
		public bool isDone { get { return true; } }
		public float progress { get { return 1f; } }
		public override bool keepWaiting { get { return !isDone; } }

		public string error
		{
			get { return m_Transfer.m_Error ?? (m_Transfer.m_Status >= 400 ? m_Transfer.m_StatusText : null); }
		}
		public byte[] bytes { get { return m_Transfer.m_Data ?? new byte[0]; } }
		public string text { get { return Encoding.UTF8.GetString(bytes); } }
		/// Images are not decoded: a blank texture.
		public Texture2D texture { get { return new Texture2D(); } }

		public AssetBundle assetBundle
		{
			get
			{
				if (m_AssetBundle == null && error == null) m_AssetBundle = AssetBundle.FromBytes(bytes);
				return m_AssetBundle;
			}
		}

		public void Dispose() { }
	}
}
