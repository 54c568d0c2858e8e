/*
 * Static façade over System.IO.File and Path for code in ObreVik.IO. Each method forwards its
 * arguments unchanged and raises the same exceptions. Only CreateAndWriteAllBytes adds a step,
 * making the target's folders before it writes.
 */
using System.IO;

namespace ObreVik.IO
{
    public static class File
    {
        public static bool Exists(string aPath)
        {
            // Written in full because inside this class the bare name File refers to this class
            // itself.
            return System.IO.File.Exists(aPath);
        }

        public static FileStream OpenRead(string aPath)
        {
            return System.IO.File.OpenRead(aPath);
        }

        public static FileStream Create(string aPath)
        {
            return System.IO.File.Create(aPath);
        }

        public static void Delete(string aPath)
        {
            System.IO.File.Delete(aPath);
        }

        public static void Copy(string aSourcePath, string aDestPath, bool aOverwrite)
        {
            System.IO.File.Copy(aSourcePath, aDestPath, aOverwrite);
        }

        /// <summary>
        /// Creates the missing folders, then writes (or overwrites) the file.
        /// </summary>
        public static void CreateAndWriteAllBytes(string aPath, byte[] aBytes)
        {
            // CreateDirectory makes every missing folder in the chain and leaves existing ones as
            // they are, so the write below finds its folder whatever was there before.
            Directory.CreateDirectory(Path.GetDirectoryName(aPath));
            System.IO.File.WriteAllBytes(aPath, aBytes);
        }

        public static string GetFileName(string aPath, bool aWithExtension)
        {
            // With aWithExtension false, "archive.tar.gz" gives "archive.tar": only the last
            // extension is removed.
            return aWithExtension ? Path.GetFileName(aPath) : Path.GetFileNameWithoutExtension(aPath);
        }
    }
}
