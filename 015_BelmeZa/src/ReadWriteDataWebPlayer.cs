/*
 * Stores save sections in PlayerPrefs instead of files: each section's bytes are Base64 text under
 * the key formed by path plus manager id. An index key "*path*" holds a serialized set of all
 * section keys written for that path. Saving serializes every registration with a save callback
 * into memory before writing anything, then updates the index. Loading reads each section key
 * directly, decodes everything before any callback runs, then loads present sections and resets
 * absent ones; FileExists and DeleteFile rely on the index alone. The synchronous loads drain the
 * iterator and report through m_LastLoadResult.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

using BelmeZa.Logging;

using UnityEngine;
using LogType = UnityEngine.LogType;

using OptimizedSerialization;

namespace BelmeZa
{
  public class ReadWriteDataWebPlayer:ISaveLoadMethods
  {
    private static TaggedLogger m_Logger = TaggedLogger.Get(typeof(ReadWriteDataWebPlayer).ToString());
    /// <summary>
    /// Iterators cannot return a value, so LoadFromFileAsync leaves its outcome here for the
    /// synchronous callers to return.
    /// </summary>
    private ELoadResult m_LastLoadResult;

    public ESaveResult SaveToFile(string aPath, List<SaveMethodGlobal.RegistrationInfo> aRegsData)
    {
      try
      {
        Dictionary<string,byte[]> lDictionary =  new Dictionary<string, byte[]>();
        // The name is used only in the log message below.
        var lFileName = Path.GetFileNameWithoutExtension(aPath);
        foreach (var lRegInfo in aRegsData)
        {
          if(lRegInfo.m_SaveFunction != null)
          {
            using (var lMemoryStream = new MemoryStream())
            using (var lBinWrite = new BinaryWriter(lMemoryStream))
            {
              // Each section starts with the registration's version int, which LoadFromFileAsync
              // reads back and passes to InvokeLoad.
              OptzSerializer<int>.Write(lBinWrite, lRegInfo.m_Version);
              lRegInfo.m_SaveFunction(lBinWrite);
              // Add throws on a second registration with the same manager id; the catch then
              // returns FileNotFound, and since PlayerPrefs is written only after this loop,
              // nothing is stored.
              lDictionary.Add(lRegInfo.m_ManagerId,lMemoryStream.ToArray());
            }
          }
          else
          {
            m_Logger.LogFormat(LogType.Error, "[ProfileManager] Save Callback file ({0}) and manager ({1}) is NULL", lFileName, lRegInfo.m_ManagerId);
          }
        }
        //save dictionary to playerprefs
        foreach (var lKeyValue in lDictionary)
        {
          var lString = Convert.ToBase64String(lKeyValue.Value);
          // Keys join path and manager id with no separator: path "a/b" and id "ProfileManager"
          // give "a/bProfileManager".
          PlayerPrefs.SetString(aPath + lKeyValue.Key, lString);
        }
        UpdatePlayerPrefsIndex(aPath, lDictionary);
      }
      catch (Exception lException)
      {
         // Any exception here, whatever its cause, is reported as FileNotFound.
         m_Logger.LogFormat(LogType.Error, "[ProfileManager] File {0} doesn't exist. Exception : {1}", aPath, lException);
         return ESaveResult.FileNotFound;
      }
      return ESaveResult.Success;
    }

    public ESaveResult SavePartialToFile(string aPath,string aManagerId, List<SaveMethodGlobal.RegistrationInfo> aRegsData)
    {
      // aManagerId is not used: every registration is saved.
      return SaveToFile(aPath, aRegsData);
    }

    public ELoadResult LoadFromFile(string aPath, List<SaveMethodGlobal.RegistrationInfo> aRegsData)
    {
      var lIter = LoadFromFileAsync(aPath,aRegsData);
      // LoadFromFileAsync contains no yield return, so the first MoveNext runs it to completion.
      while (lIter.MoveNext())
        {}
      return m_LastLoadResult;
    }

    public IEnumerator LoadFromFileAsync(string aPath, List<SaveMethodGlobal.RegistrationInfo> aRegsData)
    {
      Dictionary<string, byte[]> lDictionary = new Dictionary<string, byte[]>();
      for (int lRegIndex = 0; lRegIndex < aRegsData.Count; lRegIndex++)
      {
        var lRegInfo = aRegsData[lRegIndex];
        var lKey = aPath + lRegInfo.m_ManagerId;
        // Missing keys are not an error; those sections are reset in the second pass.
        if (PlayerPrefs.HasKey(lKey))
        {
          try
          {
            var lString = PlayerPrefs.GetString(lKey);
            byte[] lByteArr = Convert.FromBase64String(lString);
            lDictionary.Add(lRegInfo.m_ManagerId,lByteArr);
          }
          catch (Exception lException)
          {
            m_Logger.LogFormat(LogType.Error, "[ProfileManager] Error reading file {0}. Exception : {1}", aPath, lException);
            m_LastLoadResult = ELoadResult.ReadFileError;
            // Aborts before any load callback has run, so no section sees partial data.
            yield break;
          }
        }
      }

      for (int lRegIndex = 0; lRegIndex < aRegsData.Count; lRegIndex++)
      {
        var lRegInfo = aRegsData[lRegIndex];
        if (lDictionary.ContainsKey(lRegInfo.m_ManagerId))
        {
          if (lRegInfo.IsLoadCallbackDefined)
          {
            using (var lMemoryStream = new MemoryStream(lDictionary[lRegInfo.m_ManagerId]))
            using (var lBinRead = new BinaryReader(lMemoryStream))
            {
              try
              {
                int lDataVersion;
                OptzSerializer<int>.Read(lBinRead, out lDataVersion);
                lRegInfo.InvokeLoad(lBinRead, lDataVersion);

              }
              catch (Exception lException)
              {
                m_Logger.LogFormat(LogType.Error, "[ProfileManager] Error reading data file section for '{0}', file : {1}  Exception : {2}", lRegInfo.m_ManagerId, aPath, lException);
                m_LastLoadResult = ELoadResult.ReadFileError;
                // Sections loaded earlier in this pass keep their new data; the remaining ones are
                // neither loaded nor reset.
                yield break;
              }
            }
          }
          else
          {
            m_Logger.LogFormat(LogType.Error, "[ProfileManager] Load Callback file ({0}) and manager ({1}) is NULL", aPath, lRegInfo.m_ManagerId);
          }
        }
        else if (lRegInfo.m_ResetFunction != null)
        {
          // With no stored key, as on a first run, the section's reset callback restores it, so
          // empty PlayerPrefs still end in Success.
          lRegInfo.m_ResetFunction();
        }
        else
        {
          m_Logger.LogFormat(LogType.Error, "[ProfileManager] Reset Callback file ({0}) and manager ({1}) is NULL", aPath, lRegInfo.m_ManagerId);
        }
      }

      // Also reached when some callbacks were missing, since those cases are only logged.
      m_LastLoadResult = ELoadResult.Success;
    }

    public ELoadResult LoadPartialFromFile(string aPath, string aManagerId, List<SaveMethodGlobal.RegistrationInfo> aRegsData)
    {
      // Every section is kept under one index, so a partial load loads them all.
      var lIter = LoadFromFileAsync(aPath, aRegsData);
      while (lIter.MoveNext())
        {}
      return m_LastLoadResult;
    }

    public System.Collections.IEnumerator LoadPartialFromFileAsync(string aPath, string aManagerId, List<SaveMethodGlobal.RegistrationInfo> aRegsData)
    {
      // Yields the nested iterator for the coroutine runner to step through.
      yield return LoadFromFileAsync(aPath, aRegsData);
    }

    public EFileExistsResult FileExists(string aPath, List<SaveMethodGlobal.RegistrationInfo> aRegsData)
    {
      string lIndexKey = GetIndexKey(aPath);
      HashSet<string> lHashSet = LoadPlayerPrefsIndex(lIndexKey);
      foreach (var lFile in lHashSet)
      {
        // Any one indexed key still present counts as existing; the keys are not compared with
        // aRegsData.
        if(PlayerPrefs.HasKey(lFile))
          return EFileExistsResult.FileExists;
      }
      return EFileExistsResult.FileNotFound;
    }

    public EDeleteResult DeleteFile(string aPath,List<SaveMethodGlobal.RegistrationInfo> aRegsData)
    {
      EDeleteResult lResult = EDeleteResult.FileNotFound;
      //get from player prefs index
      string lIndexKey = GetIndexKey(aPath);
      HashSet<string> lHashSet = LoadPlayerPrefsIndex(lIndexKey);
      //is index valid ?
      if(!PlayerPrefs.HasKey(lIndexKey))
        return lResult;
      //delete the index
      PlayerPrefs.DeleteKey(lIndexKey);
      // Success is reported once the index key existed, even if none of its listed section keys
      // remain.
      lResult = EDeleteResult.Success;
      //delete the key if exists
      foreach (var lFile in lHashSet)
      {
        if(PlayerPrefs.HasKey(lFile))
          PlayerPrefs.DeleteKey(lFile);
      }
      return lResult;
    }

    private static string GetIndexKey(string aPath)
    {
      // For path "a/b" the index key is "*a/b*".
      return string.Format("*{0}*", aPath);
    }

    private static void UpdatePlayerPrefsIndex(string aPath, Dictionary<string, byte[]> aDictionary)
    {
      string lIndexKey = GetIndexKey(aPath);
      var lHashSet = LoadPlayerPrefsIndex(lIndexKey);
      foreach (var lKeyValue in aDictionary)
      {
        var lString = aPath + lKeyValue.Key;
        // The set keeps keys from earlier saves, so the index only grows until DeleteFile removes
        // it.
        lHashSet.Add(lString);
      }
      using (var lMemoryStream = new MemoryStream())
      using (var lBinWrite = new BinaryWriter(lMemoryStream))
      {
        OptzSerializer<HashSet<string>, string>.Write(lBinWrite, lHashSet);
        var lString = Convert.ToBase64String(lMemoryStream.ToArray());
        PlayerPrefs.SetString(lIndexKey, lString);
      }
    }

    private static HashSet<string> LoadPlayerPrefsIndex(string aIndexKey)
    {
      HashSet<string> lHashSet;
      // An absent or empty stored value yields a new empty set rather than an error.
      var lString = PlayerPrefs.GetString(aIndexKey, string.Empty);
      if (!string.IsNullOrEmpty(lString))
      {
        byte[] lBytes = Convert.FromBase64String(lString);
        using (var lMemoryStream = new MemoryStream(lBytes))
        using (var lBinRead = new BinaryReader(lMemoryStream))
        {
          OptzSerializer<HashSet<string>, string>.Read(lBinRead, out lHashSet);
        }
      }
      else
      {
        lHashSet = new HashSet<string>();
      }
      return lHashSet;
    }
  }
}
