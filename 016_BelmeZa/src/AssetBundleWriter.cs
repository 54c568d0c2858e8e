using System.IO;

namespace BelmeZa
{
	/// <summary>
	/// Keeps bundle files on disk; a move replaces the file already at the destination.
	/// </summary>
	public class AssetBundleWriter : IAssetBundleWriter
	{
		public void WriteOnDisk(string aPath, byte[] aBytes)
		{
			ObreVik.IO.File.CreateAndWriteAllBytes(aPath, aBytes);
		}

		public void Move(string aFrom, string aTo)
		{
			Directory.CreateDirectory(Path.GetDirectoryName(aTo));
			Delete(aTo);
			File.Move(aFrom, aTo);
		}

		public void Delete(string aPath)
		{
			if (File.Exists(aPath))
			{
				File.Delete(aPath);
			}
		}
	}
}
