namespace ObreVik
{
	/// <summary>
	/// Excludes a file from (or returns it to) the device's cloud backup.
	/// </summary>
	public interface ICloudBackup
	{
		void SetNoBackupFlag(string aPath);
		void ResetNoBackupFlag(string aPath);
	}
}
