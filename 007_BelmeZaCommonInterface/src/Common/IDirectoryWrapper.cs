/*
 * Puts directory existence checks, deletion, subdirectory listing and file name extraction behind
 * an interface.
 */
namespace BelmeZa.CommonInterface.Common
{
    public interface IDirectoryWrapper
    {
        bool Exists(string aPath);

        void Delete(string aPath);

        string[] GetDirectories(string aPath);
        string GetFileName(string aPath);
    }
}
