using UnityEngine;

namespace BelmeZa
{
	/// <summary>
	/// A bundle ResourcesLoader keeps open, with the number of users that opened it.
	/// </summary>
	public class OpenedBundle
	{
		public readonly WWW m_Bundle;
		public int m_Request = 1;

		public OpenedBundle(WWW aBundle)
		{
			m_Bundle = aBundle;
		}

		/// <summary>
		/// Frees the bundle; assets already loaded from it stay.
		/// </summary>
		public void CloseBundle()
		{
			AssetBundle lBundle = m_Bundle.assetBundle;
			if (lBundle != null)
			{
				lBundle.Unload(false);
			}
			m_Bundle.Dispose();
		}
	}
}
