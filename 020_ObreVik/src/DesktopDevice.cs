using System.IO;
using UnityEngine;

namespace ObreVik
{
	/// <summary>
	/// Free space of the drive holding the persistent data folder.
	/// </summary>
	[Implementation]
	public class DesktopStorageCheck : IStorageCheck
	{
		public long GetFreeSpace()
		{
			return new DriveInfo(Path.GetPathRoot(Path.GetFullPath(Application.persistentDataPath))).AvailableFreeSpace;
		}

		public bool HasFreeSpace(long aRequiredSize)
		{
			return GetFreeSpace() >= aRequiredSize;
		}
	}

	/// <summary>
	/// A desktop has no device cloud backup, so there is no flag to set.
	/// </summary>
	[Implementation]
	public class DesktopCloudBackup : ICloudBackup
	{
		public void SetNoBackupFlag(string aPath)
		{
		}

		public void ResetNoBackupFlag(string aPath)
		{
		}
	}
}
