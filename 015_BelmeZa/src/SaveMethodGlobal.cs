/*
 * Shared registration store and dispatch for the save methods. Subclasses register
 * RegistrationInfo entries in a user or global dictionary keyed by folder plus file name, and
 * several managers can share one key. Each entry holds a file location, a manager id,
 * load/save/reset callbacks, a version and flags. Loads and saves resolve a full path, then hand
 * that path and the key's registration list to the static ReadWriteInstance. That instance must be
 * set before any I/O, or every call returns ReadWriteInstanceNull. Resets call the stored reset
 * callbacks directly.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using BelmeZa.Logging;
using System.IO;
using System.Text;

namespace BelmeZa
{
	public abstract class SaveMethodGlobal
	{
		/// <summary>
		/// One manager's callbacks for one file. The constructor used decides whether a plain or an
		/// iterator-based load callback is set; the parameterless constructor leaves both null.
		/// </summary>
		public class RegistrationInfo
		{
			public RegistrationInfo(){}

            /// <summary>
            /// The overloads without aEncryptData pass true for it.
            /// </summary>
            public RegistrationInfo(string aPath, string aFile, string aManagerId, 
                System.Action<BinaryReader, int> aLoad, System.Action<BinaryWriter> aSave, System.Action aReset, int aVersion, bool aUserfolder, bool aCloudBackup
                ) : this(aPath, aFile, aManagerId, aLoad, aSave, aReset, aVersion, aUserfolder, aCloudBackup, true) { }

            public RegistrationInfo(string aPath, string aFile, string aManagerId,
                System.Action<BinaryReader, int> aLoad, System.Action<BinaryWriter> aSave, System.Action aReset, int aVersion, bool aUserfolder, bool aCloudBackup, bool aEncryptData
                ) : this(aPath, aFile, aManagerId, aVersion, aUserfolder, aCloudBackup, aEncryptData) {
                m_LoadFunction = aLoad;
                m_SaveFunction = aSave;
                m_ResetFunction = aReset;
            }        
            public RegistrationInfo(string aPath, string aFile, string aManagerId, 
                Func<BinaryReader, int, uint, IEnumerator> aLoadAsync, uint aLoadAsyncMaxIterations, System.Action<BinaryWriter> aSave, System.Action aReset, int aVersion, bool aUserfolder, bool aCloudBackup
                ) : this(aPath, aFile, aManagerId, aLoadAsync, aLoadAsyncMaxIterations, aSave, aReset, aVersion, aUserfolder, aCloudBackup, true) { }

            public RegistrationInfo(string aPath, string aFile, string aManagerId,
                Func<BinaryReader, int, uint, IEnumerator> aLoadAsync, uint aLoadAsyncMaxIterations, System.Action<BinaryWriter> aSave, System.Action aReset, int aVersion, bool aUserfolder, bool aCloudBackup, bool aEncryptData
                ) : this(aPath, aFile, aManagerId, aVersion, aUserfolder, aCloudBackup, aEncryptData) {
                m_LoadFunctionAsync = aLoadAsync;
                m_LoadFunctionAsyncMaxIterations = aLoadAsyncMaxIterations;
                m_SaveFunction = aSave;
                m_ResetFunction = aReset;
            }

            /// <summary>
            /// Sets the fields common to both load styles; the public constructors chain here first
            /// and then assign their callbacks.
            /// </summary>
            private RegistrationInfo(string aPath, string aFile, string aManagerId, int aVersion, bool aUserfolder, bool aCloudBackup, bool aEncryptData)
			{
                m_File = aFile;
                m_Path = aPath;
                m_ManagerId = aManagerId;

                m_Version = aVersion;
                m_UserFolder = aUserfolder;
                m_CloudBackup = aCloudBackup;

                m_EncryptData = aEncryptData;
            }

            /// <summary>
            /// The plain callback takes precedence when both are set. An iterator callback is run
            /// to completion on the spot, and whatever it yields is ignored. Returns false only
            /// when neither load callback exists.
            /// </summary>
            public bool InvokeLoad(BinaryReader aStreamReader, int aVersion)
            {
                if (m_LoadFunction != null)
                {
                    m_LoadFunction(aStreamReader, aVersion);
                    return true;
                }

                if (m_LoadFunctionAsync != null)
                {
                    IEnumerator enumerator = m_LoadFunctionAsync(aStreamReader, aVersion, m_LoadFunctionAsyncMaxIterations);
                    while (enumerator.MoveNext()) { }
                    return true;
                }

                return false;
            }

            /// <summary>
            /// After a plain callback this yields null once. For an iterator callback it yields
            /// that enumerator, so the callback's work runs only when whoever drives this iterator
            /// runs the yielded one. With no callback it ends without yielding.
            /// </summary>
            public IEnumerator InvokeLoadAsync(BinaryReader aStreamReader, int aVersion)
            {
                if (m_LoadFunction != null)
                {
                    m_LoadFunction(aStreamReader, aVersion);
                    yield return null;
                }
                else if (m_LoadFunctionAsync != null)
                {
                    yield return m_LoadFunctionAsync(aStreamReader, aVersion, m_LoadFunctionAsyncMaxIterations);
                }
            }

            public bool IsLoadCallbackDefined { get { return (m_LoadFunction != null || m_LoadFunctionAsync != null); } }

            public string		m_File = string.Empty;

            public string		m_ManagerId = string.Empty;

            public string		m_Path = string.Empty;

			public System.Action<System.IO.BinaryReader, int>				m_LoadFunction;

			public System.Func<System.IO.BinaryReader, int, uint, IEnumerator>				m_LoadFunctionAsync;

            /// <summary>
            /// Passed as the third argument to m_LoadFunctionAsync.
            /// </summary>
            public uint m_LoadFunctionAsyncMaxIterations;

			public System.Action															m_ResetFunction;

			public System.Action<System.IO.BinaryWriter>									m_SaveFunction;

			public bool							m_UserFolder;

			public int							m_Version;

			public bool							m_CloudBackup;

			public bool							m_EncryptData;
		}

		#region Members
		/// <summary>
		/// Static, so every subclass logs through the one logger created in the static constructor.
		/// </summary>
		protected static TaggedLogger m_Logger;

		/// <summary>
		/// Keyed by folder plus suffixed file name, for example "/Options_Qu"; each list holds the
		/// entries of every manager registered for that file. The tables are per instance, so
		/// separate save-method instances keep separate registrations.
		/// </summary>
		protected Dictionary<string, List<RegistrationInfo>> m_DicDatasGlobal = new Dictionary<string, List<RegistrationInfo>>();

		/// <summary>
		/// Same layout as m_DicDatasGlobal. The user name is applied only when GetUserPath resolves
		/// the full path, so one registration serves whichever user is current.
		/// </summary>
		protected Dictionary<string, List<RegistrationInfo>> m_DicDatasUser = new Dictionary<string, List<RegistrationInfo>>();

		protected List<string> m_Profiles = new List<string>();

		/// <summary>
		/// Lets iterator-based loads, which cannot return a value, report failures through
		/// GetLastLoadResult.
		/// </summary>
		protected ELoadResult m_LastLoadResult;

		#endregion

		static SaveMethodGlobal()
		{
			m_Logger = TaggedLogger.Get(typeof(SaveMethodGlobal).ToString());
			ReadWriteInstance = null;
		}

		public ELoadResult GetLastLoadResult()
		{
			return m_LastLoadResult;
		}

		/// <summary>
		/// Static and shared by every save method. Only this class can read it, and it stays null
		/// until it is assigned.
		/// </summary>
		public static ISaveLoadMethods ReadWriteInstance { private get; set; }

		protected void RegisterDic(Dictionary<string, List<RegistrationInfo>> aDico, RegistrationInfo aInfoRegistration)
		{
			string filepath = aInfoRegistration.m_Path + aInfoRegistration.m_File;

			RegisterDic(aDico, filepath, aInfoRegistration);
		}

		/// <summary>
		/// A duplicate manager id under the same key is logged as an error but still appended. The
		/// list can then hold two entries for that manager, and UnregisterDic removes only the
		/// first.
		/// </summary>
		protected void RegisterDic(Dictionary<string, List<RegistrationInfo>> aDico, string aPath, RegistrationInfo aInfoRegistration)
		{

			if (aDico.ContainsKey(aPath))
			{
				if (aDico[aPath].Find(aX => aX.m_ManagerId == aInfoRegistration.m_ManagerId) != null)
				{
					m_Logger.LogError("You already have a manager " + aInfoRegistration.m_ManagerId + " registered to the filepath => " + aPath);
				}
			}
			else
			{
				aDico.Add(aPath, new List<RegistrationInfo>());
			}

			aDico[aPath].Add(aInfoRegistration);
		}

		/// <summary>
		/// A missing key does nothing. The method removes the first entry with aManagerId and
		/// returns at once, so the loop never runs past the shortened list using the old len. The
		/// key stays even when its list becomes empty, so IdRegistrationExist still reports it as
		/// registered.
		/// </summary>
		protected void UnregisterDic(Dictionary<string, List<RegistrationInfo>> aDico, string aPath, string aManagerId)
		{
			if (aDico.ContainsKey(aPath) == false)
			{
				return;
			}

			List<RegistrationInfo> infos = aDico[aPath];

			for (int i = 0, len = aDico[aPath].Count; i < len; i++)
			{
				if (infos[i].m_ManagerId == aManagerId)
				{
					infos.Remove(infos[i]);
					return;
				}
			}
		}

		/// <summary>
		/// Checks only that the key is in the chosen table, not that any manager remains under it;
		/// aNameFile is used only in the error message.
		/// </summary>
		protected bool IdRegistrationExist(string aKey, string aNameFile, bool aUserFile)
        {
			bool result = aUserFile ? m_DicDatasUser.ContainsKey(aKey) : m_DicDatasGlobal.ContainsKey(aKey);
            if (!result)
            {
                StringBuilder sb = new StringBuilder();
                sb.Append("No Registration for ID: \"");
                sb.Append(aNameFile);
                sb.Append("\", type save: ");
                sb.Append(aUserFile ? "\"User File\"" : "\"Global File\"");
                m_Logger.LogError(sb);
            }
            return result;
        }

		/// <summary>
		/// Returns the backend's result directly; m_LastLoadResult is written here only when the
		/// backend is missing.
		/// </summary>
		protected ELoadResult LoadDataFromFile(string aPath, List<RegistrationInfo> aRegsData)
		{
			if (ReadWriteInstance == null)
			{
				DisplayErrorInterface();
				m_LastLoadResult = ELoadResult.ReadWriteInstanceNull;
				return m_LastLoadResult;
			}

			return ReadWriteInstance.LoadFromFile(aPath, aRegsData);
		}

		/// <summary>
		/// With no backend it logs, records ReadWriteInstanceNull in m_LastLoadResult and ends
		/// without yielding. Otherwise it yields the backend's enumerator for the caller to run.
		/// </summary>
		protected IEnumerator LoadDataFromFileAsync(string aPath, List<RegistrationInfo> aRegsData)
		{
			if (ReadWriteInstance == null)
			{
				DisplayErrorInterface();
				m_LastLoadResult = ELoadResult.ReadWriteInstanceNull;
				yield break;
			}

			yield return ReadWriteInstance.LoadFromFileAsync(aPath, aRegsData);
		}

		protected ELoadResult LoadDataPartialFromFile(string aPath, string aManagerId, List<RegistrationInfo> aRegsData)
		{
			if (ReadWriteInstance == null)
			{
				DisplayErrorInterface();
				m_LastLoadResult = ELoadResult.ReadWriteInstanceNull;
				return m_LastLoadResult;
			}

			return ReadWriteInstance.LoadPartialFromFile(aPath, aManagerId, aRegsData);
		}

		protected IEnumerator LoadDataPartialFromFileAsync(string aPath, string aManagerId, List<RegistrationInfo> aRegsData)
		{
			if (ReadWriteInstance == null)
			{
				DisplayErrorInterface();
				m_LastLoadResult = ELoadResult.ReadWriteInstanceNull;
				yield break;
			}

			yield return ReadWriteInstance.LoadPartialFromFileAsync(aPath, aManagerId, aRegsData);
		}

		protected ESaveResult SaveDataToFile(string aPath, List<RegistrationInfo> aRegsData)
		{
			if (ReadWriteInstance == null)
			{
				DisplayErrorInterface();
				return ESaveResult.ReadWriteInstanceNull;
			}

			return ReadWriteInstance.SaveToFile(aPath, aRegsData);
		}

		protected ESaveResult SaveDataPartialFile(string aPath, string aManagerId, List<RegistrationInfo> aRegsData)
		{
			if (ReadWriteInstance == null)
			{
				DisplayErrorInterface();
				return ESaveResult.ReadWriteInstanceNull;
			}

			return ReadWriteInstance.SavePartialToFile(aPath, aManagerId, aRegsData);
		}

		/// <summary>
		/// Calls each registration's reset callback in list order; a missing callback is logged and
		/// skipped. aPath only names the file in the warning.
		/// </summary>
		protected void ResetDataFile(string aPath, List<RegistrationInfo> aRegsData)
		{
			foreach (RegistrationInfo infoRegistration in aRegsData)
			{
				if (infoRegistration.m_ResetFunction != null)
				{
					infoRegistration.m_ResetFunction();
				}
				else
				{
					m_Logger.LogWarning("[ProfileManager] Reset Callback file (" + Path.GetFileNameWithoutExtension(aPath) + ") and manager (" + infoRegistration.m_ManagerId + ") is NULL");
				}
			}
		}

		/// <summary>
		/// Stops after the first registration with aManagerId, whether or not it had a callback; if
		/// nothing matches, nothing happens.
		/// </summary>
		protected void ResetPartialFile(string aPath, string aManagerId, List<RegistrationInfo> aRegsData)
		{
			foreach (RegistrationInfo infoRegistration in aRegsData)
			{
				if (infoRegistration.m_ManagerId != aManagerId)
				{
					continue;
				}

				if (infoRegistration.m_ResetFunction != null)
				{
					infoRegistration.m_ResetFunction();
				}
				else
				{
					m_Logger.LogWarning("[ProfileManager] Reset Callback for file (" + Path.GetFileNameWithoutExtension(aPath) + ") and manager (" + infoRegistration.m_ManagerId + ") is NULL");
				}

				break;
			}
		}

		public static string PathToUnixFormat(string aPath)
		{
			return aPath.Replace("\\", "/"); // needs to be / for the manager so we can retrieve the path
		}

		#region Tools functions
		protected string GetUserPath(string aPath, string aNameFile)
		{
			aPath = PathToUnixFormat(aPath);
			if (aPath == "/")
			{
				return (ProfileManager.Instance.PersistentUser + ProfileManager.USER_DIRECTORY + "/" + aNameFile + ProfileManager.Instance.m_ExtensionFile).Replace("@CurUser", ProfileManager.Instance.CurrentUser);
			}
			else
			{
				return (ProfileManager.Instance.PersistentUser + ProfileManager.USER_DIRECTORY + "/" + aPath + aNameFile + ProfileManager.Instance.m_ExtensionFile).Replace("@CurUser", ProfileManager.Instance.CurrentUser);
			}
		}

		/// <summary>
		/// Global counterpart of GetUserPath, rooted at Persistent with no user substitution;
		/// folder "/" gives Persistent + "/" + name + extension.
		/// </summary>
		protected string GetGlobalPath(string aPath, string aNameFile)
		{
			aPath = PathToUnixFormat(aPath);
			if (aPath == "/")
			{
				return ProfileManager.Instance.Persistent + "/" + aNameFile + ProfileManager.Instance.m_ExtensionFile;
			}
			else
			{
				return ProfileManager.Instance.Persistent + "/" + aPath + aNameFile + ProfileManager.Instance.m_ExtensionFile;
			}
		}

		/// <summary>
		/// Adds a trailing slash after converting separators; "/" is returned unchanged so it does
		/// not become "//".
		/// </summary>
		protected string GetPath(string aPath)
		{
			aPath = PathToUnixFormat(aPath);
			if (aPath == "/")
			{
				return aPath;
			}
			else
			{
				return aPath + "/";
			}
		}

		private void DisplayErrorInterface()
		{
			m_Logger.Log("No ISaveLoadMethod implementation initialized, use SetReadWriteMethods from ProfileManager.");
		}
		#endregion

		/// <summary>
		/// Unlike load and save, the backend check comes before the registration check, so a
		/// missing backend is reported even for unregistered names. aFileName already carries the
		/// caller's suffix and is used for both the key and the resolved path.
		/// </summary>
		protected EDeleteResult InternalDeleteFile(string aPath, string aFileName, bool aUserFile)
		{
			if (ReadWriteInstance == null)
			{
				DisplayErrorInterface();
				return EDeleteResult.ReadWriteInstanceNull;
			}

			string savefilepath = aPath + aFileName;
			if (IdRegistrationExist(savefilepath, aFileName, aUserFile) == false)
			{
				return EDeleteResult.NoRegistrationForFile;
			}

			string		path;
			List<RegistrationInfo> regs;
			if (aUserFile)
			{
				if (string.IsNullOrEmpty(ProfileManager.Instance.CurrentUser))
				{
					return EDeleteResult.CurrentUserNotSelected;
				}
				path = GetUserPath(aPath, aFileName);
				regs = m_DicDatasUser.ContainsKey(savefilepath) ? m_DicDatasUser[savefilepath] : null;
			}
			else
			{
				path = GetGlobalPath(aPath, aFileName);
				regs = m_DicDatasGlobal.ContainsKey(savefilepath) ? m_DicDatasGlobal[savefilepath] : null;
			}

			return ReadWriteInstance.DeleteFile(path, regs);
		}

		/// <summary>
		/// Same order and path resolution as InternalDeleteFile, ending in the backend's
		/// FileExists.
		/// </summary>
		protected EFileExistsResult InternalFileExists(string aPath, string aFileName, bool aUserFile)
		{
			if (ReadWriteInstance == null)
			{
				DisplayErrorInterface();
				return EFileExistsResult.ReadWriteInstanceNull;
			}

			string savefilepath = aPath + aFileName;
			if (IdRegistrationExist(savefilepath, aFileName, aUserFile) == false)
			{
				return EFileExistsResult.NoRegistrationForFile;
			}

			string path;
			List<RegistrationInfo> regs;
			if (aUserFile)
			{
				if (string.IsNullOrEmpty(ProfileManager.Instance.CurrentUser))
				{
					return EFileExistsResult.CurrentUserNotSelected;
				}
				path = GetUserPath(aPath, aFileName);
				regs = m_DicDatasUser.ContainsKey(savefilepath) ? m_DicDatasUser[savefilepath] : null;
				
			}
			else
			{
				path = GetGlobalPath(aPath, aFileName);
				regs = m_DicDatasGlobal.ContainsKey(savefilepath) ? m_DicDatasGlobal[savefilepath] : null;
			}

			return ReadWriteInstance.FileExists(path, regs);
		}
	}
}
