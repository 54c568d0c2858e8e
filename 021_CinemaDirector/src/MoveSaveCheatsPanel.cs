/*
 * Checks and prepares save folders on Android storage and moves save files between internal and
 * external storage. Paths come from AndroidPermissionGranter, and the walks return silently when
 * the start folder is missing. Folder creation builds the same Resources/Configs/ path that the
 * save checks read, and all file moves are delegated to FileMover.
 */
using System.IO;
using BelmeZa;

public class MoveSaveCheatsPanel : CheatSectionPanel
{
	/// <summary>
	/// This suffix is appended to the storage root with no separator added, so the root must
	/// already end in one; with a root of X/, the save folder is X/Resources/Configs/.
	/// </summary>
	private const string AFTER_FILE_PATH_TO_SAVES = "Resources/Configs/";

	public void ListAllInternalFiles()
	{
		// Returning early when the root is missing means DirectoryInfo never enumerates a folder
		// that does not exist, which would throw DirectoryNotFoundException.
		if (!Directory.Exists(MonoSingleton<AndroidPermissionGranter>.Instance.GetInternalStoragePath()))
		{
			return;
		}
		DirectoryInfo dir = new DirectoryInfo(MonoSingleton<AndroidPermissionGranter>.Instance.GetInternalStoragePath());
		ListAllFilesInDirectory(dir);
	}

	public void ListAllExternalFiles()
	{
		if (!Directory.Exists(MonoSingleton<AndroidPermissionGranter>.Instance.GetExternalStoragePath()))
		{
			return;
		}
		DirectoryInfo dir = new DirectoryInfo(MonoSingleton<AndroidPermissionGranter>.Instance.GetExternalStoragePath());
		ListAllFilesInDirectory(dir);
	}

	public void PrintPersistentDataPath()
	{
		PrintPersistentDataPath_s();
	}

	/// <summary>
	/// Being static, this can be called without a panel instance. It shows a popup with the camera
	/// permission status text.
	/// </summary>
	public static void PrintPersistentDataPath_s()
	{
		MonoSingleton<PopupManagerGame>.Instance.ShowInfoPopup("Permission camera", "Camera perm = " + MonoSingleton<AndroidPermissionGranter>.Instance.GetCameraPermissionStatus());
	}

	/// <summary>
	/// Recurses into every subdirectory before reading this folder's files, so the deepest folders
	/// are visited first; GetFiles returns only files matching the .bytes pattern.
	/// </summary>
	private void ListAllFilesInDirectory(DirectoryInfo aDirectoryInfo)
	{
		DirectoryInfo[] subdirs = aDirectoryInfo.GetDirectories();
		foreach (var subDir in subdirs)
		{
			ListAllFilesInDirectory(subDir);
		}

		FileInfo[] fis = aDirectoryInfo.GetFiles("*.bytes");
		foreach (var fileInfo in fis)
		{
		}
	}

	public void MoveAllSaveFilesInternalToExternal()
	{
		FileMover.MoveAllSaveFilesInternalToExternal();
	}

	public void MoveAllSaveFilesExternalToInternal()
	{
		FileMover.MoveAllSaveFilesExternalToInternal();
	}

	public void CheckSavesInternal()
	{
		// Reads the same folder that CreateInternalSaveFolder creates.
		string intPath = MonoSingleton<AndroidPermissionGranter>.Instance.GetInternalStoragePath() + AFTER_FILE_PATH_TO_SAVES;
		if (!Directory.Exists(intPath))
		{
			return;
		}
		DirectoryInfo dir = new DirectoryInfo(intPath);
		ListAllFilesInDirectory(dir);
	}

	public void CheckSavesExternal()
				{
					string extPath = MonoSingleton<AndroidPermissionGranter>.Instance.GetExternalStoragePath() + AFTER_FILE_PATH_TO_SAVES;
					if (!Directory.Exists(extPath))
					{
						return;
					}
					DirectoryInfo dir = new DirectoryInfo(extPath);
					ListAllFilesInDirectory(dir);
				}

	public void CreateInternalSaveFolder()
	{
		// Builds the path one level at a time and creates each missing folder, ending at the same
		// Resources/Configs/ folder that CheckSavesInternal reads.
		string path = MonoSingleton<AndroidPermissionGranter>.Instance.GetInternalStoragePath();
		if (!Directory.Exists(path))
		{
			Directory.CreateDirectory(path);
		}
		path += "Resources/";
		if (!Directory.Exists(path))
		{
			Directory.CreateDirectory(path);
		}
		path += "Configs/";
		if (!Directory.Exists(path))
		{
			Directory.CreateDirectory(path);
		}
	}

	public void CreateExternalSaveFolder()
	{
		// External counterpart of CreateInternalSaveFolder, ending at the folder that
		// CheckSavesExternal reads.
		string path = MonoSingleton<AndroidPermissionGranter>.Instance.GetExternalStoragePath();
		if (!Directory.Exists(path))
		{
			Directory.CreateDirectory(path);
		}
		path += "Resources/";
		if (!Directory.Exists(path))
		{
			Directory.CreateDirectory(path);
		}
		path += "Configs/";
		if (!Directory.Exists(path))
		{
			Directory.CreateDirectory(path);
		}
	}

	public void MoveVideosAndSavedAssetsFromIntToExt()
	{
		// FileMover does the work; this button only triggers it.
		FileMover.MoveVideosAndSavedAssetsFromIntToExt();
	}

	public void MoveVideosAndSavedAssetsFromExtToInt()
	{
		FileMover.MoveVideosAndSavedAssetsFromExtToInt();
	}
}
