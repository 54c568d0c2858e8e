/*
 * Every file sits in the root folder "/" and every registration uses the one manager id
 * "QuickManagerId", so callers name only the file. Names get the "_Qu" suffix and the key is "/" +
 * name + suffix. For example, "Options" gives key "/Options_Qu", which resolves to Persistent +
 * "/Options_Qu" + extension for a global file. Register stores callbacks in the user or global
 * table. Load, save, reset, delete and existence checks look that key up and go through the shared
 * SaveMethodGlobal dispatch.
 */
using System.Collections;
using System.Collections.Generic;

namespace BelmeZa
{
    public class SaveMethodQuick : SaveMethodGlobal
	{
		#region Members
		private const string SUFFIX_QUICK		= "_Qu";
		private const string PATH_FOLDER_BASE	= "/";

		/// <summary>
		/// Every registration here uses this id, so registering the same name twice in one table
		/// logs a duplicate-manager error.
		/// </summary>
		private const string NAME_MANAGER_DEFAULT = "QuickManagerId";

		public string GetSuffixQuick { get { return SUFFIX_QUICK; } }
		#endregion

		#region public function ISaveLoadMethods save methods

		/// <summary>
		/// Overload without aEncryptData; it registers with encryption set to true.
		/// </summary>
		public void Register(string aNameFile, System.Action<System.IO.BinaryReader, int> aLoad, System.Action<System.IO.BinaryWriter> aSave, System.Action aReset, int aVersion, bool aUserfolder, bool aCloudBackup)
		{
			Register(aNameFile, aLoad, aSave, aReset, aVersion, aUserfolder, aCloudBackup, true);
		}

		/// <summary>
		/// The stored m_File is the unsuffixed name while the dictionary key carries the suffix;
		/// lookups in this class use only the key.
		/// </summary>
		public void Register(string aNameFile, System.Action<System.IO.BinaryReader, int> aLoad, System.Action<System.IO.BinaryWriter> aSave, System.Action aReset, int aVersion, bool aUserfolder, bool aCloudBackup, bool aEncryptData)
		{
			string nameFile = aNameFile + SUFFIX_QUICK;
			RegistrationInfo regInfo = new RegistrationInfo(PATH_FOLDER_BASE, aNameFile, NAME_MANAGER_DEFAULT, aLoad, aSave, aReset, aVersion, aUserfolder, aCloudBackup, aEncryptData);
			RegisterDic(aUserfolder ? m_DicDatasUser : m_DicDatasGlobal, PATH_FOLDER_BASE + nameFile, regInfo);
		}

		public void Register(string aNameFile, System.Func<System.IO.BinaryReader, int, uint, IEnumerator> aLoadAsync, uint aLoadAsyncMaxIterations, System.Action<System.IO.BinaryWriter> aSave, System.Action aReset, int aVersion, bool aUserfolder, bool aCloudBackup)
		{
			Register(aNameFile, aLoadAsync, aLoadAsyncMaxIterations, aSave, aReset, aVersion, aUserfolder, aCloudBackup, true);
		}

		/// <summary>
		/// Iterator-based variant; aLoadAsyncMaxIterations is stored for the load callback.
		/// </summary>
		public void Register(string aNameFile, System.Func<System.IO.BinaryReader, int, uint, IEnumerator> aLoadAsync, uint aLoadAsyncMaxIterations, System.Action<System.IO.BinaryWriter> aSave, System.Action aReset, int aVersion, bool aUserfolder, bool aCloudBackup, bool aEncryptData)
		{
			string nameFile = aNameFile + SUFFIX_QUICK;
			RegistrationInfo regInfo = new RegistrationInfo(PATH_FOLDER_BASE, aNameFile, NAME_MANAGER_DEFAULT, aLoadAsync, aLoadAsyncMaxIterations, aSave, aReset, aVersion, aUserfolder, aCloudBackup, aEncryptData);
			RegisterDic(aUserfolder ? m_DicDatasUser : m_DicDatasGlobal, PATH_FOLDER_BASE + nameFile, regInfo);
		}

		/// <summary>
		/// aUserOnly picks the table; this removes the default-manager entry and leaves the key in
		/// place.
		/// </summary>
		public void Unregister(string aNameFile, bool aUserOnly)
		{
			aNameFile = aNameFile + SUFFIX_QUICK;
			UnregisterDic(aUserOnly ? m_DicDatasUser : m_DicDatasGlobal, PATH_FOLDER_BASE + aNameFile, NAME_MANAGER_DEFAULT);
		}

		/// <summary>
		/// The registration is checked before the current user, so an unknown name returns
		/// NoRegistrationForFile even when no user is selected.
		/// </summary>
		public ELoadResult LoadDataFromFile(string aNameFile, bool aUserFile)
		{
			string nameFile = aNameFile + SUFFIX_QUICK;

			string savefilepath = PATH_FOLDER_BASE + nameFile;
			if (IdRegistrationExist(savefilepath, aNameFile, aUserFile) == false)
			{
				return ELoadResult.NoRegistrationForFile;
			}

			if (!aUserFile)
			{
				return LoadDataFromFile(GetGlobalPath(PATH_FOLDER_BASE, nameFile), m_DicDatasGlobal[savefilepath]);
			}
			
			if (!string.IsNullOrEmpty(ProfileManager.Instance.CurrentUser))
			{
				return LoadDataFromFile(GetUserPath(PATH_FOLDER_BASE, nameFile), m_DicDatasUser[savefilepath]);
			}
			
			m_Logger.LogWarning("ProfileManager: ProfileManager.Instance.CurrentUser == null");
			return ELoadResult.CurrentUserNotSelected;
		}

		/// <summary>
		/// An iterator cannot return a result, so registration and current-user failures go to
		/// m_LastLoadResult, read through GetLastLoadResult. None of this runs until the iterator
		/// is advanced. On success it yields the base iterator, which in turn yields the backend's
		/// enumerator.
		/// </summary>
		public IEnumerator LoadDataFromFileAsync(string aNameFile, bool aUserFile)
		{
			string nameFile = aNameFile + SUFFIX_QUICK;

			string savefilepath = PATH_FOLDER_BASE + nameFile;
			if (!IdRegistrationExist(savefilepath, aNameFile, aUserFile))
			{
				m_LastLoadResult = ELoadResult.NoRegistrationForFile;
			}
			else if (!aUserFile)
			{
				yield return LoadDataFromFileAsync(GetGlobalPath(PATH_FOLDER_BASE, nameFile), m_DicDatasGlobal[savefilepath]);
			}
			else if (!string.IsNullOrEmpty(ProfileManager.Instance.CurrentUser))
			{
				yield return LoadDataFromFileAsync(GetUserPath(PATH_FOLDER_BASE, nameFile), m_DicDatasUser[savefilepath]);
			}
			else
			{
				m_Logger.LogWarning("ProfileManager: ProfileManager.Instance.CurrentUser == null");
				m_LastLoadResult = ELoadResult.CurrentUserNotSelected;
			}
		}

		/// <summary>
		/// Resolves the path the same way as LoadDataFromFile and returns the backend's save
		/// result.
		/// </summary>
		public ESaveResult SaveDataToFile(string aNameFile, bool aUserFile)
		{
			string nameFile = aNameFile + SUFFIX_QUICK;

			string savefilepath = PATH_FOLDER_BASE + nameFile;
			if (IdRegistrationExist(savefilepath, aNameFile, aUserFile) == false)
			{
				return ESaveResult.NoRegistrationForFile;
			}

			if (!aUserFile)
			{
				return SaveDataToFile(GetGlobalPath(PATH_FOLDER_BASE, nameFile), m_DicDatasGlobal[savefilepath]);
			}
			
			if (!string.IsNullOrEmpty(ProfileManager.Instance.CurrentUser))
			{
				return SaveDataToFile(GetUserPath(PATH_FOLDER_BASE, nameFile), m_DicDatasUser[savefilepath]);
			}
			
			m_Logger.LogWarning("ProfileManager: ProfileManager.Instance.CurrentUser == null");
			return ESaveResult.CurrentUserNotSelected;
		}

		/// <summary>
		/// Runs reset callbacks in memory without the backend; a user file with no current user is
		/// skipped silently.
		/// </summary>
		public void ResetDataFile(string aNameFile, bool aUserFile)
		{
			string nameFile = aNameFile + SUFFIX_QUICK;

			string savefilepath = PATH_FOLDER_BASE + nameFile;
			if (IdRegistrationExist(savefilepath, aNameFile, aUserFile) == false)
			{
				return;
			}

			if (aUserFile)
			{
				if((!string.IsNullOrEmpty(ProfileManager.Instance.CurrentUser)) == true)
				{
					ResetDataFile(savefilepath, m_DicDatasUser[savefilepath]);
				}
			}
			else
			{
				ResetDataFile(savefilepath, m_DicDatasGlobal[savefilepath]);
			}
		}

		/// <summary>
		/// The suffix is added here so the key matches the "/" + name + "_Qu" key that Register
		/// built.
		/// </summary>
		public EDeleteResult DeleteFile(string aFileName, bool aUserFile)
		{
			string nameFile = aFileName + SUFFIX_QUICK;
			return InternalDeleteFile(PATH_FOLDER_BASE, nameFile, aUserFile);
		}

		public EFileExistsResult FileExists(string aFileName, bool aUserFile)
		{
			string nameFile = aFileName + SUFFIX_QUICK;
			return InternalFileExists(PATH_FOLDER_BASE, nameFile, aUserFile);
		}
        #endregion
    }
}
