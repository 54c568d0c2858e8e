namespace BelmeZa
{
	/// <summary>
	/// Writes, moves and deletes the bundle files ResourcesLoader keeps.
	/// </summary>
	public interface IAssetBundleWriter
	{
		void WriteOnDisk(string aPath, byte[] aBytes);
		void Move(string aFrom, string aTo);
		void Delete(string aPath);
	}
}
