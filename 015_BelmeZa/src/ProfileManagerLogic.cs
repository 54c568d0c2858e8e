/*
 * Holds the profile list, the selected user and a first-load flag, and persists them as one
 * section of a global save file through the save-method objects. Init stores the arguments,
 * derives the persistent paths, publishes the save methods in static fields and the read/write
 * back end in SaveMethodGlobal. InitializeSelf then registers Load, Save and Reset under path "/"
 * and manager id "ProfileManager" and loads, asking for a reset when loading fails. SelectProfile
 * and DestroyProfile save the file at once, and the list is merged with the folder names under the
 * user directory.
 */
using System;
using System.Collections.Generic;
using System.IO;

using UnityEngine;

using BelmeZa.CommonInterface;
using BelmeZa.CommonInterface.Common;
using BelmeZa.Logging;

using OptimizedSerialization;

using SaveMethodGlobal = BelmeZa.SaveMethodGlobal;

namespace BelmeZa
{
  internal class ProfileManagerLogic
  {
    public class LogicInitArguments
    {
      public string m_PersistentDataPath;
      public TaggedLogger m_Logger;
      public bool m_IsWebPlayer;
      public ISaveLoadMethods m_ReadWriteMethods;
      public Func<string> GetExtensionFile;
      public Func<string> GetNameFileGlobalBase;
      public Func<int> GetSaveVersion;
      public IDirectoryWrapper m_DirectoryWrapper;
      public ISaveMethodAdvanced m_SaveMethodAdvanced;
      public SaveMethodQuick m_SaveMethodQuick;
    }

    #region FIELDS
    private const string USER_DIRECTORY = "@CurUser";
    private const string COPY_SAVE_EXTENSION = "CopySave";
    private const string STRING_GUEST = "Guest";
    private const string USER_DIRECTORY_NAME = "User";

    private List<string> m_Profiles = new List<string>();
    private string m_CurrentUser = STRING_GUEST;
    private static TaggedLogger m_Logger = TaggedLogger.Get(typeof(ProfileManagerLogic).ToString());
    /// <summary>
    /// Shared by all instances; each Init replaces them, and ProfileManager's static accessors read
    /// them.
    /// </summary>
    private static SaveMethodQuick s_SaveMethodQuick;
    private static ISaveMethodAdvanced s_SaveMethodAdvanced;

    private string m_Persistent = string.Empty;
    private string m_PersistentUser = string.Empty;
    private bool m_FirstLoadComplete;

    private LogicInitArguments m_LogicInitArguments;
    private Action m_LoadProfileMethod;
    #endregion

    #region PROPERTIES

    public static SaveMethodQuick InstanceQuick
    {
      get
      {
        return s_SaveMethodQuick;
      }
    }

    public static ISaveMethodAdvanced InstanceAdvanced
    {
      get
      {
        return s_SaveMethodAdvanced;
      }
    }

    public static string GetUserDirectory
    {
      get
      {
        return USER_DIRECTORY;
      }
    }

    public static string GetCopySaveExtension
    {
      get
      {
        return COPY_SAVE_EXTENSION;
      }
    }

    public Action LoadProfileMethod
    {
      get
      {
        // Falls back to LoadProfileList when nothing or null was assigned, and caches that choice;
        // assigning another action replaces the directory scan used by GetProfiles and
        // SelectProfile.
        return m_LoadProfileMethod = m_LoadProfileMethod ?? LoadProfileList;
      }
      set
      {
        m_LoadProfileMethod = value;
      }
    }

    public static string GetUserDirectoryName
    {
      get
      {
        return USER_DIRECTORY_NAME;
      }
    }

    public bool FirstLoadComplete
    {
      get
      {
        return m_FirstLoadComplete;
      }
      set
      {
        m_FirstLoadComplete = value;
      }
    }

    public List<string> GetProfiles {

      get
      {
        // Refreshes from disk first, then returns the live list, not a copy, so a caller's changes
        // alter the saved state.
        LoadProfileMethod();
        return m_Profiles;
      }
    }

    public List<string> ProfilesList
    {
      get
      {
        return m_Profiles;
      }
      set
      {
        m_Profiles = value;
      }
    }

    public string GetGuestString
    {
      get
      {
        return STRING_GUEST;
      }
    }
    #endregion

    public void Init(LogicInitArguments aInitArgsArguments)
    {
      // Later calls read the getters and the directory wrapper from these arguments, so Init must
      // run before any other instance method.
      m_LogicInitArguments = aInitArgsArguments;
      m_Persistent = m_LogicInitArguments.m_PersistentDataPath;
      // Profile folders live under "/User/": user files, DestroyProfile and LoadProfileList use it.
      m_PersistentUser = m_LogicInitArguments.m_PersistentDataPath + "/User/";
      m_Logger = m_LogicInitArguments.m_Logger;
      s_SaveMethodAdvanced = m_LogicInitArguments.m_SaveMethodAdvanced;
      s_SaveMethodQuick = m_LogicInitArguments.m_SaveMethodQuick;
      SetReadWriteMethods(m_LogicInitArguments.m_ReadWriteMethods);
      LoadProfileMethod = LoadProfileList;

      InitializeSelf();

    }

    private void InitializeSelf()
    {
      // Registers this logic's Load, Save and Reset as the "ProfileManager" section of the global
      // base file at "/"; later loads, saves and the unregister use the same path, name and id.
      var lRegInfo = new SaveMethodGlobal.RegistrationInfo(
        "/",
        m_LogicInitArguments.GetNameFileGlobalBase(),
        "ProfileManager",
        Load,
        Save,
        Reset,
        0,
        false,
        true
        );
      InstanceAdvanced.Register(
        lRegInfo
        );
      // Any result other than Success leads to ResetDataFile for the same file, so start-up
      // continues with reset data instead of failing.
      if(InstanceAdvanced.LoadDataFromFile("/",m_LogicInitArguments.GetNameFileGlobalBase(),false) != ELoadResult.Success)
      {
        InstanceAdvanced.ResetDataFile("/", m_LogicInitArguments.GetNameFileGlobalBase(),false);
      }
    }

    public void LoadDataManager()
    {
      InstanceAdvanced.LoadDataFromFile("/",m_LogicInitArguments.GetNameFileGlobalBase(),false);
    }

    public void SaveDataManager()
    {
      InstanceAdvanced.SaveDataToFile("/", m_LogicInitArguments.GetNameFileGlobalBase(),false);
    }

    public void OnDestroy()
    {
      InstanceAdvanced.Unregister("/",m_LogicInitArguments.GetNameFileGlobalBase(),"ProfileManager",false);
    }

    #region SERIALIZATION

    public string Persistent
    {
      get
      {
        return m_Persistent;
      }
    }

    public string PersistentUser
    {
      get
      {
        return m_PersistentUser;
      }
    }

    public string CurrentUser
    {
      get
      {
        return m_CurrentUser;
      }
    }

    public void SetReadWriteMethods(ISaveLoadMethods aReadWriteInstance)
    {
      SaveMethodGlobal.ReadWriteInstance = aReadWriteInstance;
    }

    public void Load(BinaryReader aBinread, int aVersion)
    {
      int lSaveDataVersion;
      OptzSerializer<int>.Read(aBinread, out lSaveDataVersion);
      // The int written first by Save gates what follows, and aVersion is not consulted. A value
      // of 1 reads all three fields. A value of 0 reads the flag and the user and leaves
      // m_Profiles as it was. A negative value reads nothing more.
      if (lSaveDataVersion >= 0)
      {
        OptzSerializer<bool>.Read(aBinread, out m_FirstLoadComplete);
        OptzSerializer<string>.Read(aBinread, out m_CurrentUser);
      }

      if(lSaveDataVersion >= 1)
      {
        OptzSerializer<List<string>, string>.Read(aBinread, out m_Profiles);
      }
    }

    public void Save(BinaryWriter aBinwrite)
    {
      OptzSerializer<int>.Write(aBinwrite, m_LogicInitArguments.GetSaveVersion());
      OptzSerializer<bool>.Write(aBinwrite, m_FirstLoadComplete);
      OptzSerializer<string>.Write(aBinwrite, m_CurrentUser);
      OptzSerializer<List<string>, string>.Write(aBinwrite, m_Profiles);
    }

    public void Reset()
    {
      m_FirstLoadComplete = false;
      m_CurrentUser = STRING_GUEST;
      m_Profiles.Clear();
    }
    #endregion

    #region PROFILES

    public void SelectProfile(string aProfileName)
    {
      LoadProfileMethod();
      // The list is refreshed first so a profile whose folder exists is found, not added twice; an
      // unknown name is appended, and in both branches it becomes the current user before the file
      // is saved.
      string lFoundUser = m_Profiles.Find(aUser => { return aUser == aProfileName; });

      if (lFoundUser == null)
      {
        m_Profiles.Add(aProfileName);
        m_CurrentUser = aProfileName;
      }
      else
      {
        m_CurrentUser = aProfileName;
      }

      InstanceAdvanced.SaveDataToFile("/", m_LogicInitArguments.GetNameFileGlobalBase(),false);
    }

    public bool DestroyProfile(string aProfileName)
    {
      // Remove drops only the first matching entry and returns false when the name is absent, in
      // which case neither the folder nor the save file is touched.
      if (m_Profiles.Remove(aProfileName))
      {
        if (m_CurrentUser == aProfileName)
        {
          // The current user becomes an empty string, not "Guest" as Reset sets.
          m_CurrentUser = string.Empty;
        }

        if (m_LogicInitArguments.m_DirectoryWrapper.Exists(m_PersistentUser + aProfileName))
        {
          // The wrapper deletes recursively, so for profile "p1" the folder
          // PersistentDataPath/User/p1 goes with all its contents.
          m_LogicInitArguments.m_DirectoryWrapper.Delete(m_PersistentUser + aProfileName);
        }

        InstanceAdvanced.SaveDataToFile("/", m_LogicInitArguments.GetNameFileGlobalBase(),false);
        return true;
      }
      return false;
    }

    public void ResetProfiles()
    {
      if (m_Profiles == null)
      {
        m_Profiles = new List<string>();
      }
      else
      {
        m_Profiles.Clear();
      }
    }

    #endregion

    public void LoadProfileList()
    {
      string lFolder = m_PersistentUser;
      // On the web player, or when the user folder does not exist, the list is left unchanged.
      if (m_LogicInitArguments.m_IsWebPlayer || !m_LogicInitArguments.m_DirectoryWrapper.Exists(lFolder))
      {
        return;
      }

      string[] lProfiles = m_LogicInitArguments.m_DirectoryWrapper.GetDirectories(lFolder);

      // Merges rather than rebuilds: listed names without a folder stay, and Contains prevents
      // duplicates. For example, list [p1] with folders p1 and p2 becomes [p1, p2].
      foreach (string lDirectory in lProfiles)
      {
        string lProfileName = m_LogicInitArguments.m_DirectoryWrapper.GetFileName(lDirectory);
        if (!m_Profiles.Contains(lProfileName))
        {
          m_Profiles.Add(lProfileName);
        }
      }
    }
  }
}
