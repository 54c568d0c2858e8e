/*
 * Holds one bundle's entry and round-trips it as binary. Write and Read handle the same fields in
 * the same order, ending with a count followed by that many RData records. A field added to one
 * must therefore be added at the same place in the other, or every later entry in the stream is
 * misread.
 */
using System.Collections.Generic;
using System.IO;
using OptimizedSerialization;

namespace BelmeZa
{
	/// <summary>
	/// A bundle as the server config lists it and as the local config keeps it: its path under the
	/// version folder, size, MD5, the assets it holds, and whether the local copy is valid.
	/// </summary>
	public class BundleInfos : IOptzSerializable
	{
		private const string EXTENSION = ".assetbundle";

		public string m_Path;
		public int m_Version;
		public int m_Size;
		public string m_MD5;
		public bool m_LinkedToStreamedScene;
		public int m_StreamedSceneSize;
		public string m_SceneMD5;
		public List<BundleData> m_BundleData = new List<BundleData>();
		public bool Valid;

		/// <summary>
		/// Used before Read, which fills every field; until then Valid is false and m_BundleData is
		/// empty.
		/// </summary>
		internal BundleInfos()
		{
		}

		public BundleInfos(string aBundlePath, int aVersion, int aBundleSize, string aMD5, bool aLinkedToStreamedScene, int aStreamedSceneSize, string aStreamedSceneMD5)
		{
			m_Path = aBundlePath;
			m_Version = aVersion;
			m_Size = aBundleSize;
			m_MD5 = aMD5;
			m_LinkedToStreamedScene = aLinkedToStreamedScene;
			m_StreamedSceneSize = aStreamedSceneSize;
			m_SceneMD5 = aStreamedSceneMD5;
		}

		/// <summary>
		/// The key is the path without the bundle extension, e.g. "DesignBalancing/Item".
		/// </summary>
		public string GetKeyName()
		{
			// For example, "Ui/Menu.assetbundle" (19 characters) keeps its first 19 - 12 = 7
			// characters, "Ui/Menu"; a path without the extension comes back unchanged.
			return m_Path.EndsWith(EXTENSION) ? m_Path.Substring(0, m_Path.Length - EXTENSION.Length) : m_Path;
		}

		public void Write(BinaryWriter aWriter)
		{
			OptzSerializer<string>.Write(aWriter, m_Path);
			OptzSerializer<int>.Write(aWriter, m_Version);
			OptzSerializer<int>.Write(aWriter, m_Size);
			OptzSerializer<string>.Write(aWriter, m_MD5);
			OptzSerializer<bool>.Write(aWriter, m_LinkedToStreamedScene);
			OptzSerializer<int>.Write(aWriter, m_StreamedSceneSize);
			OptzSerializer<string>.Write(aWriter, m_SceneMD5);
			// Valid is stored with the entry, so reading a config back restores it.
			OptzSerializer<bool>.Write(aWriter, Valid);
			OptzSerializer<int>.Write(aWriter, m_BundleData.Count);
			foreach (BundleData lData in m_BundleData)
			{
				lData.m_RData.Write(aWriter);
			}
		}

		public void Read(BinaryReader aReader)
		{
			OptzSerializer<string>.Read(aReader, out m_Path);
			OptzSerializer<int>.Read(aReader, out m_Version);
			OptzSerializer<int>.Read(aReader, out m_Size);
			OptzSerializer<string>.Read(aReader, out m_MD5);
			OptzSerializer<bool>.Read(aReader, out m_LinkedToStreamedScene);
			OptzSerializer<int>.Read(aReader, out m_StreamedSceneSize);
			OptzSerializer<string>.Read(aReader, out m_SceneMD5);
			OptzSerializer<bool>.Read(aReader, out Valid);
			int lCount;
			OptzSerializer<int>.Read(aReader, out lCount);
			for (int i = 0; i < lCount; i++)
			{
				// Each RData starts with an empty name and takes its values from the stream.
				// Entries are appended, so reading into an instance that already holds entries
				// adds to them.
				BundleData lData = new BundleData() { m_RData = new RData(string.Empty) };
				lData.m_RData.Read(aReader);
				m_BundleData.Add(lData);
			}
		}
	}
}
