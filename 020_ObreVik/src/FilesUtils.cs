using UnityEngine;

namespace ObreVik
{
	
	public class FilesUtils
	{
		/// <summary>
		/// Directory where all game files are stored. All roots for save/config/... should be relative to it for a multiplatform compatibility
		/// </summary>
		public static string GetRootFolder()
		{

			// Unity picks a writable folder per platform and per application.
			return Application.persistentDataPath;
		}
	}
	
}
