using System;
using System.Collections.Generic;
using System.IO;
using OptimizedSerialization;

namespace BelmeZa
{
	/// <summary>
	/// The bundle config the server publishes: its version, the minimum app version it needs, the
	/// bundles it holds and the bundles it removed, in the OptimizedSerialization binary form.
	/// </summary>
	public class AssetBundleData : IOptzSerializable
	{
		public int m_BundleVersion;
		public int m_MinimumAppVersion;
		public List<string> m_RemovedBundles = new List<string>();
		public List<BundleInfos> m_AssetBundleInfos = new List<BundleInfos>();

		/// <summary>
		/// Null when the bytes are not a config.
		/// </summary>
		public static AssetBundleData FromBytes(byte[] aBytes)
		{
			try
			{
				AssetBundleData lData = new AssetBundleData();
				using (BinaryReader lReader = new BinaryReader(new MemoryStream(aBytes)))
				{
					lData.Read(lReader);
				}
				return lData;
			}
			catch (Exception)
			{
				return null;
			}
		}

		public void Write(BinaryWriter aWriter)
		{
			OptzSerializer<int>.Write(aWriter, m_BundleVersion);
			OptzSerializer<int>.Write(aWriter, m_MinimumAppVersion);
			OptzSerializer<List<string>, string>.Write(aWriter, m_RemovedBundles);
			OptzSerializer<int>.Write(aWriter, m_AssetBundleInfos.Count);
			foreach (BundleInfos lInfos in m_AssetBundleInfos)
			{
				lInfos.Write(aWriter);
			}
		}

		public void Read(BinaryReader aReader)
		{
			OptzSerializer<int>.Read(aReader, out m_BundleVersion);
			OptzSerializer<int>.Read(aReader, out m_MinimumAppVersion);
			OptzSerializer<List<string>, string>.Read(aReader, out m_RemovedBundles);
			int lCount;
			OptzSerializer<int>.Read(aReader, out lCount);
			for (int i = 0; i < lCount; i++)
			{
				BundleInfos lInfos = new BundleInfos();
				lInfos.Read(aReader);
				m_AssetBundleInfos.Add(lInfos);
			}
		}
	}
}
