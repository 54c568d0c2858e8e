using BelmeZa.CommonInterface.Common;
using ObreVik.IO;

namespace BelmeZa
{
  /// <summary>
  /// Forwards to ObreVik.IO so directory access can be replaced behind IDirectoryWrapper.
  /// </summary>
  public class DirectoryWrapper : IDirectoryWrapper
  {
    public bool Exists(string aPath)
    {
      return ObreVik.IO.Directory.Exists(aPath);
    }

    public void Delete(string aPath)
    {
      // Recursive delete: the whole profile folder and its contents are removed.
      ObreVik.IO.Directory.Delete(aPath, true);
    }

    public string[] GetDirectories(string aPath)
    {
      return ObreVik.IO.Directory.GetDirectories(aPath);
    }

    public string GetFileName(string aPath)
    {
      // The false argument is passed through as given to ObreVik.IO.File.GetFileName.
      return ObreVik.IO.File.GetFileName(aPath,false);
    }
  }
}
