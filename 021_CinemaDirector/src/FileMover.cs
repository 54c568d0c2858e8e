/*
 * Moves game data between the internal and external storage roots given by
 * AndroidPermissionGranter: save files under Resources/Configs, the Video folder, the SavedAssets
 * folder and one resources-loader file. When both sides have a save, the two are merged through
 * SaveManager, with temporary BACKUP copies protecting the originals during the rewrite. Other
 * files are resolved by creation time. The coroutine entry points move saves on the calling
 * thread, then move the rest on a worker thread and yield frames while polling it. The synchronous
 * save-only entry points do the save step alone and require write permission first.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using BelmeZa;
using UnityEngine;

public static class FileMover
{
    /// <summary>
    /// Paths are built by plain string concatenation, so the storage roots must already end with a
    /// separator for these relative parts to land inside them.
    /// </summary>
    private const string AFTER_FILE_PATH_TO_SAVES = "Resources/Configs/";
    /// <summary>
    /// Appended directly to a full file name with no dot, so a save named X gets the backup name
    /// XBACKUP.
    /// </summary>
    private const string BACKUP_EXTENSION = "BACKUP";
    private const string VIDEO_PATH = "Resources/Video/";
    private const string SAVED_ASSETS_PATH = "SavedAssets/";
    private const string RESOURCES_LOADER_FILENAME = "ResourcesLoaderData_Qu.svg";
    /// <summary>
    /// Milliseconds each Join waits before the coroutine gives up its frame.
    /// </summary>
    private const int WAIT_MILLISECONDS_WHEEL_LOAD_REFRESH = 75;
    private const string EXT_LOG_FILE = "dbgTreadedFileMover.log";

    /// <summary>
    /// Returns at once if the internal root has nothing to move. Otherwise it merges the saves,
    /// yields one frame, and then starts MoveAllFiles on a worker thread with {source,
    /// destination}. The coroutine ends only once that thread has finished.
    /// </summary>
    public static IEnumerator ThreadedMoveFilesInternalToExternal()
    {
        if (!HasSomethingToMoveInternalToExternal())
        {
            yield break;
        }

        string srcPath = AndroidPermissionGranter.Instance.GetInternalStoragePath();
        string dstPath = AndroidPermissionGranter.Instance.GetExternalStoragePath();

        DirectoryInfo fromDirInfo = new DirectoryInfo(srcPath + AFTER_FILE_PATH_TO_SAVES);
        DirectoryInfo toDirInfo = new DirectoryInfo(dstPath + AFTER_FILE_PATH_TO_SAVES);

        // Saves go through the SaveManager singleton and are handled here on the calling thread,
        // before the worker starts.
        MoveAllSaveFilesFromDirToDir(fromDirInfo, toDirInfo);

        yield return null;

        var t = new Thread(MoveAllFiles);
        t.Start(new string[] { srcPath, dstPath });

        // Join returns true once the thread has ended. Until then, each frame blocks for up to 75
        // ms and then yields.
        while (!t.Join(WAIT_MILLISECONDS_WHEEL_LOAD_REFRESH))
        {
            yield return null;
        }
        yield break;
    }

    /// <summary>
    /// Same sequence as the internal-to-external coroutine, with source and destination roots
    /// swapped.
    /// </summary>
    public static IEnumerator ThreadedMoveFilesExternalToInternal()
    {
        if (!HasSomethingToMoveExternalToInternal())
        {
            yield break;
        }

        string srcPath = AndroidPermissionGranter.Instance.GetExternalStoragePath();
        string dstPath = AndroidPermissionGranter.Instance.GetInternalStoragePath();

        DirectoryInfo fromDirInfo = new DirectoryInfo(srcPath + AFTER_FILE_PATH_TO_SAVES);
        DirectoryInfo toDirInfo = new DirectoryInfo(dstPath + AFTER_FILE_PATH_TO_SAVES);

        MoveAllSaveFilesFromDirToDir(fromDirInfo, toDirInfo);

        yield return null;

        var t = new Thread(MoveAllFiles);
        t.Start(new string[] { srcPath, dstPath });

        while (!t.Join(WAIT_MILLISECONDS_WHEEL_LOAD_REFRESH))
        {
            yield return null;
        }
        yield break;
    }


    /// <summary>
    /// Worker-thread entry that expects a two-element string array of source root then destination
    /// root. Any exception is swallowed, so the thread always ends and the polling loop finishes;
    /// files already moved stay where they landed.
    /// </summary>
    private static void MoveAllFiles(object aInput)
    {
        string[] lArray = (string[])aInput;

        string lSrcPath = lArray[0];
        string lDstPath = lArray[1];

        try
        {
            MoveVideosAndSavedAssets(lSrcPath, lDstPath);
        }
        catch (System.Exception)
        {
        }
    }

    /// <summary>
    /// Saves only. It does nothing unless external write permission is GRANTED, a check the
    /// coroutines do not make.
    /// </summary>
    public static void MoveAllSaveFilesInternalToExternal()
    {
        if (AndroidPermissionGranter.Instance.GetWriteExternalStoragePermissionStatus() != AndroidPermissionGranter.EAndroidPermissionStatus.GRANTED)
        {
            return;
        }

        DirectoryInfo fromDirInfo = new DirectoryInfo(AndroidPermissionGranter.Instance.GetInternalStoragePath() + AFTER_FILE_PATH_TO_SAVES);
        DirectoryInfo toDirInfo = new DirectoryInfo(AndroidPermissionGranter.Instance.GetExternalStoragePath() + AFTER_FILE_PATH_TO_SAVES);

        MoveAllSaveFilesFromDirToDir(fromDirInfo, toDirInfo);
    }

    public static void MoveAllSaveFilesExternalToInternal()
    {
        if (AndroidPermissionGranter.Instance.GetWriteExternalStoragePermissionStatus() != AndroidPermissionGranter.EAndroidPermissionStatus.GRANTED)
        {
            return;
        }

        DirectoryInfo fromDirInfo = new DirectoryInfo(AndroidPermissionGranter.Instance.GetExternalStoragePath() + AFTER_FILE_PATH_TO_SAVES);
        DirectoryInfo toDirInfo = new DirectoryInfo(AndroidPermissionGranter.Instance.GetInternalStoragePath() + AFTER_FILE_PATH_TO_SAVES);

        MoveAllSaveFilesFromDirToDir(fromDirInfo, toDirInfo);
    }

    /// <summary>
    /// Does nothing if the source folder is missing. Both file lists are taken before any moves.
    /// Each plain save is moved or merged into the destination first. After that, a backup is used
    /// only when its plain save no longer exists in the source folder; it is then moved or merged
    /// under its name without BACKUP, so a source XBACKUP becomes X in the destination.
    /// </summary>
    public static void MoveAllSaveFilesFromDirToDir(DirectoryInfo aFromDirectory, DirectoryInfo aToDirectory)
    {
        HashSet<FileInfo> lSaveGameFileList = new HashSet<FileInfo>();
        HashSet<FileInfo> lSaveGameBackupList = new HashSet<FileInfo>();

        if (!aFromDirectory.Exists) return;

        foreach (FileInfo lFileInfo in aFromDirectory.GetFiles("*" + SaveManager.SAVE_GAME_EXTENTION)) lSaveGameFileList.Add(lFileInfo);
        foreach (FileInfo lFileInfo in aFromDirectory.GetFiles("*" + SaveManager.SAVE_GAME_EXTENTION + BACKUP_EXTENSION)) lSaveGameBackupList.Add(lFileInfo);

        foreach (FileInfo lFileInfo in lSaveGameFileList)
        {
            // Relies on FullName ending with the separator carried over from
            // AFTER_FILE_PATH_TO_SAVES, so appending Name yields a path inside the folder.
            MoveOrMergeSaveGameFile(aFromDirectory.FullName + lFileInfo.Name, aToDirectory.FullName + lFileInfo.Name, aToDirectory, lFileInfo.Name);
        }
        foreach (FileInfo lFileInfo in lSaveGameBackupList)
        {
            string lTargetFilename = lFileInfo.FullName.Substring(0, lFileInfo.FullName.Length - BACKUP_EXTENSION.Length);
            if (!File.Exists(lTargetFilename))
            {
                string lTargetName = lFileInfo.Name.Substring(0, lFileInfo.Name.Length - BACKUP_EXTENSION.Length);
                MoveOrMergeSaveGameFile(aFromDirectory.FullName + lFileInfo.Name, aToDirectory.FullName + lTargetName, aToDirectory, lFileInfo.Name, true);
            }
        }
    }

    /// <summary>
    /// If the destination exists, both files are read, merged as (from, to), and the merged result
    /// is written to the destination after the two originals are renamed to BACKUP names. On
    /// success those backups are removed. If the destination does not exist, the folder is created
    /// if needed and the file is simply moved.
    /// </summary>
    private static void MoveOrMergeSaveGameFile(string aFilenameFrom, string aFilenameTo, DirectoryInfo aToDirectory, string aFilename, bool aAvoidFromFileBackuping = false)
    {
        if (File.Exists(aFilenameTo))
        {
            SaveGameData lSaveGameDataFrom = MonoSingleton<SaveManager>.Instance.ReadSaveData(File.ReadAllBytes(aFilenameFrom), string.Empty);
            SaveGameData lSaveGameDataTo = MonoSingleton<SaveManager>.Instance.ReadSaveData(File.ReadAllBytes(aFilenameTo), string.Empty);
            SaveGameData lSaveGameDataMerged = MonoSingleton<SaveManager>.Instance.MergeSaveGameData(lSaveGameDataFrom, lSaveGameDataTo);

            string lFilenameFromBackup = aFilenameFrom + BACKUP_EXTENSION;
            string lFilenameToBackup = aFilenameTo + BACKUP_EXTENSION;

            // Stale backups are deleted first so the File.Move calls below do not hit an existing
            // target.
            if (File.Exists(lFilenameFromBackup)) File.Delete(lFilenameFromBackup);
            if (File.Exists(lFilenameToBackup)) File.Delete(lFilenameToBackup);

            // A source that is itself a backup keeps its own name here. On success that source
            // file is deleted instead of a renamed copy.
            if (!aAvoidFromFileBackuping)
                File.Move(aFilenameFrom, lFilenameFromBackup);

            File.Move(aFilenameTo, lFilenameToBackup);

            // Only UnauthorizedAccessException is caught, and in that case both BACKUP files are
            // left on disk. Any other write failure propagates to the caller.
            bool lMergeSucess = true;
            try
            {
                File.WriteAllBytes(aFilenameTo, MonoSingleton<SaveManager>.Instance.GetSaveGameDataAsByteForWriting(lSaveGameDataMerged));
            }
            catch (System.UnauthorizedAccessException)
            {
                lMergeSucess = false;
            }

            if (File.Exists(aFilenameTo) && lMergeSucess)
            {
                if (File.Exists(aAvoidFromFileBackuping ? aFilenameFrom : lFilenameFromBackup))
                {
                    File.Delete(aAvoidFromFileBackuping ? aFilenameFrom : lFilenameFromBackup);
                }
                File.Delete(lFilenameToBackup);
            }
        }
        else
        {
            if (!Directory.Exists(aToDirectory.FullName))
            {
                Directory.CreateDirectory(aToDirectory.FullName);
            }
            File.Move(aFilenameFrom, aFilenameTo);
        }
    }

    public static void MoveVideosAndSavedAssetsFromIntToExt()
    {
        MoveVideosAndSavedAssets(AndroidPermissionGranter.Instance.GetInternalStoragePath(),
                                  AndroidPermissionGranter.Instance.GetExternalStoragePath());
    }

    public static void MoveVideosAndSavedAssetsFromExtToInt()
    {
        MoveVideosAndSavedAssets(AndroidPermissionGranter.Instance.GetExternalStoragePath(),
                                  AndroidPermissionGranter.Instance.GetInternalStoragePath());
    }

    /// <summary>
    /// Works in three steps: Video folder, SavedAssets folder, then the resources-loader file. Each
    /// folder's destination is created if missing before its files are moved.
    /// </summary>
    private static void MoveVideosAndSavedAssets(string aSourceRoot, string aDestRoot)
    {
        // video folder first
        string lSourceFolderPath = aSourceRoot + VIDEO_PATH;
        string lDestFolderPath = aDestRoot + VIDEO_PATH;

        if (Directory.Exists(lSourceFolderPath))
        {
            DirectoryInfo lDirInfo = new DirectoryInfo(lSourceFolderPath);

            if (lDirInfo != null)
            {
                if (!Directory.Exists(lDestFolderPath))
                {
                    Directory.CreateDirectory(lDestFolderPath);
                }

                FileInfo[] lFIs = lDirInfo.GetFiles("*");

                if (lFIs != null)
                {
                    MoveFilesInFolder(lDirInfo, lDestFolderPath);
                }
            }
        }

        string lSavedAssetsSourceFolderPath = aSourceRoot + SAVED_ASSETS_PATH;
        string lSavedAssetsDestFolderPath = aDestRoot + SAVED_ASSETS_PATH;

        if (Directory.Exists(lSavedAssetsSourceFolderPath))
        {
            DirectoryInfo lDirInfoSavedAssets = new DirectoryInfo(lSavedAssetsSourceFolderPath);

            if (!Directory.Exists(lSavedAssetsDestFolderPath))
            {
                Directory.CreateDirectory(lSavedAssetsDestFolderPath);
            }

            FileInfo[] lFIS = lDirInfoSavedAssets.GetFiles("*");

            if (lFIS != null)
            {
                MoveFilesInFolder(lDirInfoSavedAssets, lSavedAssetsDestFolderPath);
            }
        }

        // The loader file replaces the destination copy only if it was created later or the
        // destination has none. Otherwise the source file is left in place, whereas
        // MoveFilesInFolder deletes the older source.
        string lResourcesLoaderDBSrcPath = aSourceRoot + RESOURCES_LOADER_FILENAME;
        string lResourcesLoaderDBDstPath = aDestRoot + RESOURCES_LOADER_FILENAME;

        if (File.Exists(lResourcesLoaderDBSrcPath) && IsMostRecentFileFirst(lResourcesLoaderDBSrcPath, lResourcesLoaderDBDstPath))
        {
            if (File.Exists(lResourcesLoaderDBDstPath))
            {
                File.Delete(lResourcesLoaderDBDstPath);
            }

            File.Move(lResourcesLoaderDBSrcPath, lResourcesLoaderDBDstPath);
        }

    }

    /// <summary>
    /// Only files directly in the folder are handled, and subfolders are untouched. A file replaces
    /// the destination when none exists or when it was created later; otherwise the source is
    /// deleted. For example, a source created at 10:00 over a destination from 09:00 is moved and
    /// counted, but against a destination from 11:00 the source is deleted. Returns the number
    /// moved.
    /// </summary>
    private static int MoveFilesInFolder(DirectoryInfo aDirInfo, string aDestPath)
    {
        int lMovedFiles = 0;

        foreach (FileInfo lFI in aDirInfo.GetFiles("*"))
        {
            string lDestFileName = aDestPath + lFI.Name;
            bool lDestinationFileExist = File.Exists(lDestFileName);

            if (!lDestinationFileExist || (lDestinationFileExist && IsMostRecentFileFirst(lFI.FullName, lDestFileName)))
            {
                if (lDestinationFileExist)
                {
                    File.Delete(lDestFileName);
                }

                File.Move(lFI.FullName, lDestFileName);

                ++lMovedFiles;
            }
            else
            {
                File.Delete(lFI.FullName);
            }
        }

        return lMovedFiles;
    }

    /// <summary>
    /// Compares creation times, not write times. A missing first file gives false, a missing second
    /// file gives true, and equal times give false because the comparison is strict.
    /// </summary>
    private static bool IsMostRecentFileFirst(string aFirstFile, string aSecondFile)
    {
        if (!File.Exists(aFirstFile))
            return false;

        if (!File.Exists(aSecondFile))
            return true;

        FileInfo lFirstFileInfo = new FileInfo(aFirstFile);
        FileInfo lSecondFileInfo = new FileInfo(aSecondFile);

        return lFirstFileInfo.CreationTimeUtc > lSecondFileInfo.CreationTimeUtc;
    }

    /// <summary>
    /// True if any of the four checks finds something, evaluated left to right with short-circuit.
    /// The asset-bundle check counts only files with ASSET_BUNDLE_EXTENSION, while the move step
    /// takes every file in SavedAssets.
    /// </summary>
    public static bool HasSomethingToMoveInternalToExternal()
    {

        string lInternalFolder = AndroidPermissionGranter.Instance.GetInternalStoragePath();

        return HasVideoToMove(lInternalFolder) || HasAssetBundlesToMove(lInternalFolder)
            || HasAssetBundlesDBToMove(lInternalFolder) || HasSavesToMove(lInternalFolder);
    }

    public static bool HasSomethingToMoveExternalToInternal()
    {
        string lExternalFolder = AndroidPermissionGranter.Instance.GetExternalStoragePath();

        return HasVideoToMove(lExternalFolder) || HasAssetBundlesToMove(lExternalFolder)
            || HasAssetBundlesDBToMove(lExternalFolder) || HasSavesToMove(lExternalFolder);
    }

    private static bool HasVideoToMove(string aSourceFolder)
    {
        DirectoryInfo lVideoFolder = new DirectoryInfo(aSourceFolder + VIDEO_PATH);

        return lVideoFolder != null
                && lVideoFolder.Exists
                && lVideoFolder.GetFiles("*").Length > 0;
    }

    private static bool HasAssetBundlesToMove(string aSourceFolder)
    {
        DirectoryInfo lAssetBundlesFolder = new DirectoryInfo(aSourceFolder + SAVED_ASSETS_PATH);

        return lAssetBundlesFolder != null
                && lAssetBundlesFolder.Exists
                && lAssetBundlesFolder.GetFiles("*" + AssetBundleHandler.ASSET_BUNDLE_EXTENSION).Length > 0;
    }

    private static bool HasAssetBundlesDBToMove(string aSourceFolder)
    {
        return File.Exists(aSourceFolder + RESOURCES_LOADER_FILENAME);
    }

    private static bool HasSavesToMove(string aSourceFolder)
    {
        DirectoryInfo lSavesFolder = new DirectoryInfo(aSourceFolder + AFTER_FILE_PATH_TO_SAVES);

        return lSavesFolder != null
                && lSavesFolder.Exists
                && (lSavesFolder.GetFiles("*" + SaveManager.SAVE_GAME_EXTENTION).Length > 0
                    || lSavesFolder.GetFiles("*" + SaveManager.SAVE_GAME_EXTENTION + BACKUP_EXTENSION).Length > 0);
    }

    /// <summary>
    /// Does nothing if the path is missing. Each file's attributes are reset to Normal, such as
    /// clearing read-only, before deletion. Subfolders are emptied recursively, so the final
    /// non-recursive Directory.Delete finds the folder empty.
    /// </summary>
    public static void DeleteDirectory(string aPath)
    {
        if (Directory.Exists(aPath))
        {
            string[] files = Directory.GetFiles(aPath);
            string[] dirs = Directory.GetDirectories(aPath);

            for (int i = 0; i < files.Length; i++)
            {
                File.SetAttributes(files[i], FileAttributes.Normal);
                File.Delete(files[i]);
            }

            for (int i = 0; i < dirs.Length; i++)
            {
                DeleteDirectory(dirs[i]);
            }

            Directory.Delete(aPath, false);
        }
    }

    /// <summary>
    /// Calls to this method are removed at compile time unless DEBUG is defined.
    /// </summary>
    [System.Diagnostics.Conditional("DEBUG")]
    private static void Log(string aToLog)
    {
    }
}
