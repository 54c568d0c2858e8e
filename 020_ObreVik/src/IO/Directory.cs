/*
 * Static wrappers over System.IO.Directory plus a recursive copy. Most members forward directly,
 * but GetCurrentDirectory returns Unity's Application.dataPath rather than the process working
 * directory. Copy walks the source tree with DirectoryInfo, creates destination folders through
 * this class's own Exists and CreateDirectory, and copies each file without overwriting.
 */
using System.Diagnostics.CodeAnalysis;
using System.IO;
using UnityEngine;

namespace ObreVik.IO
{
    public static class Directory
    {
        public static string[] GetFiles(string aPath)
        {
            return System.IO.Directory.GetFiles(aPath);
        }
        public static string[] GetDirectories(string aPath)
        {
            return System.IO.Directory.GetDirectories(aPath);
        }

        public static bool Exists(string aPath)
        {
            return System.IO.Directory.Exists(aPath);
        }

        public static bool CreateDirectory(string aPath)
        {
            var directoryInfo = System.IO.Directory.CreateDirectory(aPath);
            // System.IO.Directory.CreateDirectory also returns info for a directory that already
            // exists, so true can mean it was already there.
            return directoryInfo != null && directoryInfo.Exists;
        }

        public static void Delete(string aPath, bool aRecursive = true)
        {
            System.IO.Directory.Delete(aPath, aRecursive);
        }

        public static string GetCurrentDirectory()
        {
            return Application.dataPath;
        }

        // Directory copy is implemented as per MSDN recommendation from http://msdn.microsoft.com/en-us/library/bb762914.aspx
        
        [SuppressMessage("Microsoft.Usage", "CC0029:DisposableFieldsShouldBeDisposed", Justification = "Disposable classes are properly disposed")]
        public static void Copy(string aSourceDirName, string aDestDirName)
        {
            // Defaults to recursing into subdirectories.
            Copy(aSourceDirName, aDestDirName, true);
        }
        [SuppressMessage("Microsoft.Usage", "CC0029:DisposableFieldsShouldBeDisposed", Justification = "Disposable classes are properly disposed")]
        public static void Copy(string aSourceDirName, string aDestDirName, bool aCopySubDirs)
        {
            // Get the subdirectories for the specified directory.
            var dir = new DirectoryInfo(aSourceDirName);

            // Throws before anything is created at the destination.
            if (!dir.Exists)
            {
                throw new DirectoryNotFoundException("Source directory does not exist or could not be found: " + aSourceDirName);
            }

            // Subdirectories are listed before the destination is created, so a destination placed
            // inside the source is not in this list and is not copied into itself.
            var dirs = dir.GetDirectories();
            // If the destination directory doesn't exist, create it. 
            if (!Exists(aDestDirName))
            {
                CreateDirectory(aDestDirName);
            }

            // Get the files in the directory and copy them to the new location.
            foreach (var file in dir.GetFiles())
            {
                string destPath = Path.Combine(aDestDirName, file.Name);
                // With overwrite false, an existing file of the same name throws IOException and
                // leaves the copy partly done.
                file.CopyTo(destPath, false);
            }

            // If copying subdirectories, copy them and their contents to new location. 
            if (aCopySubDirs)
            {
                foreach (var subdir in dirs)
                {
                    string destPath = Path.Combine(aDestDirName, subdir.Name);
                    // Passes true, so subdirectories at every depth are copied, each into a folder
                    // of the same name under the destination.
                    Copy(subdir.FullName, destPath, true);
                }
            }
        }
    }
}
