using System;

namespace BelmeZa
{
	/// <summary>
	/// One asset a bundle holds.
	/// </summary>
	[Serializable]
	public class BundleData
	{
		public RData m_RData;
	}
}
