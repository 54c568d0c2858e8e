namespace BelmeZa
{
	/// <summary>
	/// The web player keeps bundles in the browser's cache, not in files: nothing to write.
	/// </summary>
	public class AssetBundleWebWriter : IAssetBundleWriter
	{
		public void WriteOnDisk(string aPath, byte[] aBytes)
		{
		}

		public void Move(string aFrom, string aTo)
		{
		}

		public void Delete(string aPath)
		{
		}
	}
}
