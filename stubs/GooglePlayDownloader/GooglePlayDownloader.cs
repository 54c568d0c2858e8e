// Device plug-in stand-in: the Android expansion-file (obb) downloader. The expansion folder is a
// setting (null means no storage); the main obb is any "main.*.obb" file in it.
using System.IO;

public static class GooglePlayDownloader
{
	public static string ExpansionFilePath;
	public static int FetchCount;

	public static string GetExpansionFilePath()
	{
		return ExpansionFilePath;
	}

	public static string GetMainObbPath(string aExpansionFilePath)
	{
		if (aExpansionFilePath == null || !Directory.Exists(aExpansionFilePath))
		{
			return null;
		}
		string[] files = Directory.GetFiles(aExpansionFilePath, "main.*.obb");
		return files.Length > 0 ? files[0] : null;
	}

	/// <summary>The device would start its download service; here the call is only counted.</summary>
	public static void FetchObb()
	{
		FetchCount++;
	}
}
