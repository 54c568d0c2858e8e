/*
 * Callers register callbacks under a folder and file name, then address the file later by that
 * same folder and name. Every name gets the "_Ad" suffix, and the folder plus the suffixed name
 * forms the key into the user or global registration table inherited from SaveMethodGlobal. Each
 * load, save or reset first checks that this key is registered. It then resolves a full path under
 * the global storage or the current user's storage and forwards to the base helpers, which call
 * the shared ReadWriteInstance backend. User files need ProfileManager to have a current user.
 */
using UnityEngine;

namespace BelmeZa
{
    public class SaveMethodAdvanced : SaveMethodGlobal, ISaveMethodAdvanced
	{
		#region Members
		private const string SUFFIX_ADVANCED = "_Ad";

		public string GetSuffixAdvanced { get { return SUFFIX_ADVANCED; } }
		#endregion

		#region public function ISaveLoadMethods save methods

		/// <summary>
		/// regInfo is the same object as aInfoRegistration, so the caller's m_File is rewritten to
		/// carry the suffix, and registering one object twice appends the suffix twice. The key is
		/// m_Path plus the suffixed m_File, for example "Saves/" + "Inventory_Ad".
		/// </summary>
		public void Register(RegistrationInfo aInfoRegistration)
		{
			// Set final nameFile
			RegistrationInfo regInfo = aInfoRegistration;
			regInfo.m_File += SUFFIX_ADVANCED;

			RegisterDic(aInfoRegistration.m_UserFolder ? m_DicDatasUser : m_DicDatasGlobal, regInfo);
		}

		/// <summary>
		/// Rebuilds the key the way Register did, so aPath and aNameFile must match the
		/// registration's m_Path and its unsuffixed m_File. Only the first entry with aManagerId is
		/// removed.
		/// </summary>
		public void Unregister(string aPath, string aNameFile, string aManagerId, bool aUserOnly)
		{
			string filepath = aNameFile + SUFFIX_ADVANCED;
			UnregisterDic(aUserOnly ? m_DicDatasUser : m_DicDatasGlobal, aPath + filepath, aManagerId);
		}

		/// <summary>
		/// Uses m_File as stored, which already carries the suffix when this is the object that was
		/// passed to Register.
		/// </summary>
		public void Unregister(RegistrationInfo aInfoRegistration)
		{
			UnregisterDic(aInfoRegistration.m_UserFolder ? m_DicDatasUser : m_DicDatasGlobal, aInfoRegistration.m_Path + aInfoRegistration.m_File, aInfoRegistration.m_ManagerId);
		}

		/// <summary>
		/// The registration check runs before the profile check, so an unregistered name returns
		/// NoRegistrationForFile and never CurrentUserNotSelected. These public overloads differ
		/// from the same-named base helpers only by their parameter lists.
		/// </summary>
		public ELoadResult LoadDataFromFile(string aPath, string aNameFile, bool aUserFile)
		{
			string nameFile = aNameFile + SUFFIX_ADVANCED;

			string savefilepath = aPath + nameFile;
			if (IdRegistrationExist(savefilepath, aNameFile, aUserFile) == false)
			{
				return ELoadResult.NoRegistrationForFile;
			}

			if (!aUserFile)
			{
				return LoadDataFromFile(GetGlobalPath(aPath, nameFile), m_DicDatasGlobal[savefilepath]);
			}

			if (!string.IsNullOrEmpty(ProfileManager.Instance.CurrentUser))
			{
				return LoadDataFromFile(GetUserPath(aPath, nameFile), m_DicDatasUser[savefilepath]);
			}

			m_Logger.LogWarning("ProfileManager: ProfileManager.Instance.CurrentUser == null");
			return ELoadResult.CurrentUserNotSelected;
		}

        /// <summary>
        /// Same flow as LoadDataFromFile, except the backend gets aManagerId to choose which
        /// manager's data to load; the whole registration list is still passed.
        /// </summary>
        public ELoadResult LoadPartialFromFile(string aPath, string aNameFile, string aManagerId, bool aUserFile)
		{
			string nameFile = aNameFile + SUFFIX_ADVANCED;

			string savefilepath = aPath + nameFile;
			if (IdRegistrationExist(savefilepath, aNameFile, aUserFile) == false)
			{
				return ELoadResult.NoRegistrationForFile;
			}

			if (!aUserFile)
			{
				return LoadDataPartialFromFile(GetGlobalPath(aPath, nameFile), aManagerId, m_DicDatasGlobal[savefilepath]);
			}

			if (!string.IsNullOrEmpty(ProfileManager.Instance.CurrentUser))
			{
				return LoadDataPartialFromFile(GetUserPath(aPath, nameFile), aManagerId, m_DicDatasUser[savefilepath]);
			}

			m_Logger.LogWarning("ProfileManager: ProfileManager.Instance.CurrentUser == null");
			return ELoadResult.CurrentUserNotSelected;
		}

		public ESaveResult SaveDataToFile(string aPath, string aNameFile, bool aUserFile)
		{
			string nameFile = aNameFile + SUFFIX_ADVANCED;

			string savefilepath = aPath + nameFile;
			if (IdRegistrationExist(savefilepath, aNameFile, aUserFile) == false)
			{
				return ESaveResult.NoRegistrationForFile;
			}

			if (!aUserFile)
			{
				return SaveDataToFile(GetGlobalPath(aPath, nameFile), m_DicDatasGlobal[savefilepath]);
			}

			if (!string.IsNullOrEmpty(ProfileManager.Instance.CurrentUser))
			{
				return SaveDataToFile(GetUserPath(aPath, nameFile), m_DicDatasUser[savefilepath]);
			}
			
			m_Logger.LogWarning("ProfileManager: ProfileManager.Instance.CurrentUser == null");
			return ESaveResult.CurrentUserNotSelected;
		}

		/// <summary>
		/// Partial counterpart of SaveDataToFile, narrowed to aManagerId by the backend.
		/// </summary>
		public ESaveResult SavePartialFile(string aPath, string aNameFile, string aManagerId, bool aUserFile)
		{
			string nameFile = aNameFile + SUFFIX_ADVANCED;

			string savefilepath = aPath + nameFile;
			if (IdRegistrationExist(savefilepath, aNameFile, aUserFile) == false)
			{
				return ESaveResult.NoRegistrationForFile;
			}

			if (!aUserFile)
			{
				return SaveDataPartialFile(GetGlobalPath(aPath, nameFile), aManagerId, m_DicDatasGlobal[savefilepath]);
			}

			if (!string.IsNullOrEmpty(ProfileManager.Instance.CurrentUser))
			{
				return SaveDataPartialFile(GetUserPath(aPath, nameFile), aManagerId, m_DicDatasUser[savefilepath]);
			}

			m_Logger.LogWarning("ProfileManager: ProfileManager.Instance.CurrentUser == null");
			return ESaveResult.CurrentUserNotSelected;
		}

		/// <summary>
		/// Runs the reset callbacks in memory only; nothing reaches the backend. A user file with
		/// no current user is skipped silently, with no warning and no result. savefilepath is
		/// passed only so the warning can name the file.
		/// </summary>
		public void ResetDataFile(string aPath, string aNameFile, bool aUserFile)
		{
			string nameFile = aNameFile + SUFFIX_ADVANCED;

			string savefilepath = aPath + nameFile;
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
		/// Resets only the first registration that matches aManagerId.
		/// </summary>
		public void ResetPartialFile(string aPath, string aNameFile, string aManagerId, bool aUserFile)
		{
			string nameFile = aNameFile + SUFFIX_ADVANCED;

			string savefilepath = aPath + nameFile;
			if (IdRegistrationExist(savefilepath, aNameFile, aUserFile) == false)
			{
				return;
			}

			if (aUserFile)
			{
				if((!string.IsNullOrEmpty(ProfileManager.Instance.CurrentUser)) == true)
				{
					ResetPartialFile(savefilepath, aManagerId, m_DicDatasUser[savefilepath]);
				}
			}
			else
			{
				ResetPartialFile(savefilepath, aManagerId, m_DicDatasGlobal[savefilepath]);
			}
		}

		/// <summary>
		/// The suffix is added here, so InternalDeleteFile uses the suffixed name for both the key
		/// and the path.
		/// </summary>
		public EDeleteResult DeleteFile(string aPath, string aFileName, bool aUserFile)
		{
			string nameFile = aFileName + SUFFIX_ADVANCED;
			return InternalDeleteFile(aPath, nameFile, aUserFile);
		}

		public EFileExistsResult FileExists(string aPath, string aFileName, bool aUserFile)
		{
			string nameFile = aFileName + SUFFIX_ADVANCED;
			return InternalFileExists(aPath, nameFile, aUserFile);
		}
		#endregion
    }
}
