/*
 * Unity component that serves as the scene-wide entry point for profile and save state, while
 * every real operation runs in a ProfileManagerLogic it builds in Awake. Awake fills
 * LogicInitArguments with paths, a logger, getters for its inspector fields and the storage back
 * end. It chooses the PlayerPrefs-backed ReadWriteDataWebPlayer on the web player and
 * ReadWriteData elsewhere, then calls Init. The static accessors read static fields that Init
 * sets, so they stay null until an Awake has run. Every instance member except Reset dereferences
 * m_ManagerLogic unchecked and throws if called before Awake.
 */
using System.Collections.Generic;
using System.IO;

using UnityEngine;
using LogType = UnityEngine.LogType;

using BelmeZa.Logging;

using OptimizedSerialization;

namespace BelmeZa
{
  [AllalorManager]
  public class ProfileManager : MonoBehaviour
  {
    private ProfileManagerLogic m_ManagerLogic;

    public static ProfileManager Instance { get; private set; }

    public static SaveMethodQuick InstanceQuick
    {
      get
      {
        return ProfileManagerLogic.InstanceQuick;
      }
    }

    public static SaveMethodAdvanced InstanceAdvanced
    {
      get
      {
        // The cast holds because Awake always hands Init a SaveMethodAdvanced; any other
        // ISaveMethodAdvanced given to Init would make this throw InvalidCastException.
        return (SaveMethodAdvanced)ProfileManagerLogic.InstanceAdvanced;
      }
    }

    public static string USER_DIRECTORY
    {
      get
      {
        return ProfileManagerLogic.GetUserDirectory;
      }
    }

    public static string COPY_SAVE_EXTENSION
    {
      get
      {
        return ProfileManagerLogic.GetCopySaveExtension;
      }
    }

    public static string USER_DIRECTORY_NAME
    {
      get
      {
        return ProfileManagerLogic.GetUserDirectoryName;
      }
    }

    static ProfileManager()
    {
      Instance = null;
    }

    public bool FirstLoadComplete
    {
      get
      {
        return m_ManagerLogic.FirstLoadComplete;
      }
      set
      {
        m_ManagerLogic.FirstLoadComplete = value;
      }
    }

    public List<string> GetProfiles
    {
      get
      {
        return m_ManagerLogic.GetProfiles;
      }
    }

    public string m_ExtensionFile = ".svg";
    public string m_NameFileGlobalBase = "BaseGlobalFile";
    protected string m_SaveGameSubFolder = "";
    /// <summary>
    /// Written by the logic's Save as the leading int of its section; the logic's Load reads the
    /// profile list back only when that int is 1 or more.
    /// </summary>
    public int m_SaveVersion = 1;

    protected virtual void Awake()
    {
      TaggedLogger lLog = TaggedLogger.Get(typeof(ProfileManager).ToString());
      // A second manager is reported but not refused: the newest instance replaces Instance, and
      // its Init overwrites the static save methods the earlier one set.
      if(Instance != null){
        lLog.LogFormat(LogType.Error,
                       "{0} - Duplicate instance found '{1}': an instance already exists, we expect that this manager work as a singleton.\n" +
                       "Will override '{2}' by the new one",
                       typeof(ProfileManager).Name,
                       GetType().Name,
                       Instance.GetType().Name);
      }
      Instance = this;
      var lLogicArguments = new ProfileManagerLogic.LogicInitArguments()
      {
        m_PersistentDataPath = Application.persistentDataPath + m_SaveGameSubFolder,
        m_Logger = lLog,
        GetExtensionFile = GetExtensionFile,
        GetNameFileGlobalBase = GetNameFileGlobalBase,
        GetSaveVersion = GetSaveVersion,
        m_IsWebPlayer = Application.isWebPlayer,
        m_DirectoryWrapper = new DirectoryWrapper(),
        m_SaveMethodAdvanced = new SaveMethodAdvanced(),
        m_SaveMethodQuick = new SaveMethodQuick()
      };
      if (Application.isWebPlayer)
      {
        lLogicArguments.m_ReadWriteMethods = new ReadWriteDataWebPlayer();
      }
      else
      {
        lLogicArguments.m_ReadWriteMethods = new ReadWriteData();
      }
      m_ManagerLogic = new ProfileManagerLogic();
      m_ManagerLogic.Init(lLogicArguments);
    }

    public void LoadDataManager()
    {
      m_ManagerLogic.LoadDataManager();
    }

    public void SaveDataManager()
    {
      m_ManagerLogic.SaveDataManager();
    }

    protected void OnDestroy()
    {
      // Removes the registration made in the logic's InitializeSelf, using the same path, file
      // name and manager id.
      m_ManagerLogic.OnDestroy();
    }

    protected virtual void OnApplicationFocus(bool aFocus)
    {
    }

    protected virtual void OnApplicationQuit()
    {
    }

    #region SERIALIZATION

    public string Persistent
    {
      get
      {
        return m_ManagerLogic.Persistent;
      }
    }

    public string PersistentUser
    {
      get
      {
        return m_ManagerLogic.PersistentUser;
      }
    }

    public string CurrentUser
    {
      get
      {
        return m_ManagerLogic.CurrentUser;
      }
    }

    public void SetReadWriteMethods(ISaveLoadMethods aReadWriteInstance)
    {
      m_ManagerLogic.SetReadWriteMethods(aReadWriteInstance);
    }

    public void Load(BinaryReader aBinread, int aVersion)
    {
      m_ManagerLogic.Load(aBinread,aVersion);
    }

    public void Save(BinaryWriter aBinwrite)
    {
      m_ManagerLogic.Save(aBinwrite);
    }

    public void Reset()
    {
      // Unity can call Reset in the editor before Awake has created the logic, which is why only
      // this member checks for null.
      if(m_ManagerLogic != null)
      {
        m_ManagerLogic.Reset();
      }
    }
    #endregion

    #region PROFILES

    public void SelectProfile(string aProfileName)
    {
      m_ManagerLogic.SelectProfile(aProfileName);
    }

    public bool DestroyProfile(string aProfileName)
    {
      return m_ManagerLogic.DestroyProfile(aProfileName);
    }

    public void ResetProfiles()
    {
      m_ManagerLogic.ResetProfiles();
    }
    #endregion

    private string GetExtensionFile()
    {
      return m_ExtensionFile;
    }

    private string GetNameFileGlobalBase()
    {
      return m_NameFileGlobalBase;
    }

    private int GetSaveVersion()
    {
      return m_SaveVersion;
    }
  }

}
