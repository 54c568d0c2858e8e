/*
 * Saves and loads a profile file that holds one section per registered manager. Each section is
 * the manager's version number followed by what its save callback writes, and the file is a
 * serialized map from manager id to section bytes, optionally encrypted as a whole. Saving builds
 * that map, either fully or by reading the existing map and replacing one entry; SaveFileCheck
 * then refreshes an existing copy file, WriteFile writes the map, and the cloud-backup flag is
 * set. Loading runs open, decrypt, map read, then per-manager load callbacks, recording failures
 * in m_LastLoadResult. The single m_FStream field is reused by every save and load on an instance,
 * so one instance's operations must not overlap.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using System.IO;

using UnityEngine;
using LogType = UnityEngine.LogType;

using BelmeZa.Logging;

using ObreVik;

using OptimizedSerialization;

namespace BelmeZa
{
  public class ReadWriteData : ISaveLoadMethods
  {
    private static readonly TaggedLogger m_Logger = TaggedLogger.Get(typeof(ReadWriteData).ToString());

    /// <summary>
    /// Holds whichever file stream the current operation opened. WriteFile reassigns and disposes
    /// it, and the load paths dispose it on failure and when they finish.
    /// </summary>
    protected Stream m_FStream;

    /// <summary>
    /// Result of the most recent load. Each load method resets it to Success first, and helpers
    /// such as InvokeLoadCallbacks overwrite it, which is how the enumerator-based loads report
    /// their outcome.
    /// </summary>
    private ELoadResult m_LastLoadResult;

    #region Save

    /// <summary>
    /// Rebuilds the whole file from every registration. Encryption follows the last registration's
    /// m_EncryptData, while cloud backup is on if any registration asks for it. For example, A
    /// (encrypt, backup) then B (no encrypt, no backup) gives a plain file that is still backed up.
    /// An empty list writes an empty map, encrypted, with no backup.
    /// </summary>
    public ESaveResult SaveToFile(string aPath, List<SaveMethodGlobal.RegistrationInfo> aRegsData)
    {
      try
      {
        // A failure here returns before any callback runs, so no manager data is serialized.
        ObreVik.IO.Directory.CreateDirectory(Path.GetDirectoryName(aPath));
      }
      catch (Exception e)
      {
        m_Logger.LogFormat(LogType.Warning, "[ProfileManager] Directory error! Exception : {0}", e);
        return ESaveResult.CreateDirectoryError;
      }

      Dictionary<string, byte[]> dicToSave = new Dictionary<string, byte[]>();

      string fileName = Path.GetFileNameWithoutExtension(aPath);

      bool backup = false;
      bool encrypt = true;

      foreach(SaveMethodGlobal.RegistrationInfo info in aRegsData)
      {
        if(info.m_SaveFunction != null)
        {
          backup = backup || info.m_CloudBackup;
          encrypt = info.m_EncryptData;
          using (MemoryStream data = new MemoryStream())
          {
            using (BinaryWriter writer = new BinaryWriter(data))
            {
              // Every section begins with the registration's version, which the load side reads
              // back before calling the manager's loader.
              OptzSerializer<int>.Write(writer, info.m_Version);
              info.m_SaveFunction.Invoke(writer);
              // Dictionary.Add throws on a repeated m_ManagerId, and that exception is not caught
              // here.
              dicToSave.Add(info.m_ManagerId, data.ToArray());
            }
          }
        }
        else
        {
          m_Logger.LogFormat(LogType.Error, "[ProfileManager] Save Callback file ({0}) and manager ({1}) is NULL", fileName, info.m_ManagerId);
          // One missing save callback aborts the whole save, even after earlier sections were
          // built, and the file on disk is left as it was.
          return ESaveResult.SaveFunctionNull;
        }
      }

      return SaveFileCheck(aPath, dicToSave, backup, encrypt);
    }

    /// <summary>
    /// Replaces only aManagerId's section and carries over the other sections from the existing
    /// file. If the directory or the file is missing, it falls back to a full save of every
    /// registration.
    /// </summary>
    public ESaveResult SavePartialToFile(string aPath, string aManagerId, List<SaveMethodGlobal.RegistrationInfo> aRegsData)
    {
      if(!ObreVik.IO.Directory.Exists(Path.GetDirectoryName(aPath)) || !ObreVik.IO.File.Exists(aPath))
      {
        return SaveToFile(aPath, aRegsData);
      }

      try
      {
        m_FStream = ObreVik.IO.File.OpenRead(aPath);
      }
      catch (Exception e)
      {
        m_Logger.LogFormat(LogType.Error, "[ProfileManager] File {0} read error Exception : {1}", aPath, e);
        return ESaveResult.ReadFileError;
      }

      Dictionary<string, byte[]> dicToSave;

      using (MemoryStream data = new MemoryStream())
      {
        // The existing file is read the way LoadFromFile reads it: decrypted when the last
        // registration encrypts, so the other managers' sections get carried over.
        if (aRegsData.Count == 0 || aRegsData[aRegsData.Count - 1].m_EncryptData)
        {
          byte[] decryptedBytes = EncryptData.Decrypt(m_FStream);
          data.Write(decryptedBytes, 0, decryptedBytes.Length);
        }
        else
        {
          m_FStream.CopyTo(data);
        }
        // Rewinds so the reader starts at the serialized map rather than at the end of what was
        // just written.
        data.Seek(0, SeekOrigin.Begin);

        using (BinaryReader reader = new BinaryReader(data))
        {
          // dicToSave now holds every section currently on disk.
          OptzSerializer<Dictionary<string, byte[]>, string, byte[]>.Read(reader, out dicToSave);
        }
        ObreVik.IO.StreamUtils.CloseStream(m_FStream);
      }


      string fileName = Path.GetFileNameWithoutExtension(aPath);

      // Backup and encryption for the rewrite come only from the matching registration. If none
      // matches, the unchanged map is written back encrypted and without cloud backup.
      bool backup = false;
      bool encrypt = true;
      foreach (SaveMethodGlobal.RegistrationInfo info in aRegsData)
      {
        if(info.m_ManagerId == aManagerId)
        {
          if (info.m_SaveFunction != null)
          {
            backup = info.m_CloudBackup;
            encrypt = info.m_EncryptData;
            using (MemoryStream data = new MemoryStream())
            {
              using (BinaryWriter writer = new BinaryWriter(data))
              {
                OptzSerializer<int>.Write(writer, info.m_Version);
                info.m_SaveFunction.Invoke(writer);
              }

              // Replaces the section for an id already in the file, or adds it when the manager
              // was not yet saved.
              if(dicToSave.ContainsKey(aManagerId))
              {
                dicToSave[aManagerId] = data.ToArray();
              }
              else
              {
                dicToSave.Add(aManagerId, data.ToArray());
              }
              // Only the first registration with this id is used.
              break;
            }
          }
          else
          {
            m_Logger.LogFormat(LogType.Error, "[ProfileManager] Save Callback file <{0}> and manager <{1}> is NULL", fileName, info.m_ManagerId);
            return ESaveResult.SaveFunctionNull;
          }
        }
      }
      return SaveFileCheck(aPath, dicToSave, backup, encrypt);
    }

    #endregion

    #region Load

    /// <summary>
    /// Synchronous full load. The last registration's m_EncryptData decides whether the file is
    /// decrypted, mirroring how SaveToFile chose to encrypt.
    /// </summary>
    public ELoadResult LoadFromFile(string aPath, List<SaveMethodGlobal.RegistrationInfo> aRegsData)
    {
      bool encrypt = true;
      foreach (SaveMethodGlobal.RegistrationInfo regInfo in aRegsData)
      {
        encrypt = regInfo.m_EncryptData;
      }

      m_LastLoadResult = ELoadResult.Success;
      // On failure, OpenFileStream has already run the reset callbacks.
      if (!OpenFileStream(aPath, aRegsData, out m_FStream))
      {
        m_LastLoadResult = ELoadResult.FileNotFound;
        return m_LastLoadResult;
      }

      Stream decryptedStream;
      if (!DecryptFileStream(aPath, m_FStream, out decryptedStream, encrypt))
      {
        m_LastLoadResult = ELoadResult.ReadFileError;
        return m_LastLoadResult;
      }

      Dictionary<string, byte[]> managerMap;
      if (!LoadFileManagerMap(aPath, decryptedStream, out managerMap))
      {
        m_LastLoadResult = ELoadResult.ReadFileError;
        return m_LastLoadResult;
      }

      // Drains the enumerator in place. The list overload drains each per-section enumerator
      // itself, so no nested enumerator is left unstepped.
      IEnumerator operation = InvokeLoadCallbacks(aPath, aRegsData, managerMap, false);
      while (operation.MoveNext()) { }

      // The BinaryReader in LoadFileManagerMap has already closed the decrypted stream, which is
      // the file stream itself when the file is unencrypted. These calls dispose whatever is still
      // open.
      decryptedStream.Dispose();
      m_FStream.Dispose();

      return m_LastLoadResult;
    }

    /// <summary>
    /// Same steps as LoadFromFile, but as an enumerator. It yields once after decryption and then
    /// yields the section enumerator instead of draining it, so sections advance only if whatever
    /// drives this enumerator steps into yielded enumerators. The outcome is read from
    /// m_LastLoadResult afterwards.
    /// </summary>
    public IEnumerator LoadFromFileAsync(string aPath, List<SaveMethodGlobal.RegistrationInfo> aRegsData)
    {
      m_LastLoadResult = ELoadResult.Success;

      bool encrypt = true;
      foreach (SaveMethodGlobal.RegistrationInfo regInfo in aRegsData)
      {
        encrypt = regInfo.m_EncryptData;
      }

      if (!OpenFileStream(aPath, aRegsData, out m_FStream))
      {
        m_LastLoadResult = ELoadResult.FileNotFound;
        yield break;
      }

      Stream decryptedStream;
      if (!DecryptFileStream(aPath, m_FStream, out decryptedStream, encrypt))
      {
        m_LastLoadResult = ELoadResult.ReadFileError;
        yield break;
      }

      yield return null;

      Dictionary<string, byte[]> managerMap;
      if (!LoadFileManagerMap(aPath, decryptedStream, out managerMap))
      {
        m_LastLoadResult = ELoadResult.ReadFileError;
        yield break;
      }

      yield return InvokeLoadCallbacks(aPath, aRegsData, managerMap, true);

      decryptedStream.Dispose();
      if (m_FStream != null)
      {
        m_FStream.Dispose();
      }
    }

    /// <summary>
    /// Loads only aManagerId's section, but still decrypts and reads the whole map. An open failure
    /// runs the reset callbacks of every registration, not just this one.
    /// </summary>
    public ELoadResult LoadPartialFromFile(string aPath, string aManagerId, List<SaveMethodGlobal.RegistrationInfo> aRegsData)
    {
      bool encrypt = true;
      foreach (SaveMethodGlobal.RegistrationInfo regInfo in aRegsData)
      {
        encrypt = regInfo.m_EncryptData;
      }

      m_LastLoadResult = ELoadResult.Success;
      if (!OpenFileStream(aPath, aRegsData, out m_FStream))
      {
        m_LastLoadResult = ELoadResult.FileNotFound;
        return m_LastLoadResult;
      }

      Stream decryptedStream;
      if (!DecryptFileStream(aPath, m_FStream, out decryptedStream, encrypt))
      {
        m_LastLoadResult = ELoadResult.ReadFileError;
        return m_LastLoadResult;
      }

      Dictionary<string, byte[]> managerMap;
      if (!LoadFileManagerMap(aPath, decryptedStream, out managerMap))
      {
        m_LastLoadResult = ELoadResult.ReadFileError;
        return m_LastLoadResult;
      }

      // Null when no registration has the id, which InvokeLoadCallbacks turns into
      // NoRegistrationForFile.
      SaveMethodGlobal.RegistrationInfo registrationInfo = FindRegistrationInfo(aManagerId, aRegsData);
      IEnumerator operation = InvokeLoadCallbacks(aPath, registrationInfo, managerMap, false);
      while (operation.MoveNext()) { }
      decryptedStream.Dispose();
      m_FStream.Dispose();

      return m_LastLoadResult;
    }

    /// <summary>
    /// Enumerator form of LoadPartialFromFile, with the same single yield after decryption as
    /// LoadFromFileAsync.
    /// </summary>
    public IEnumerator LoadPartialFromFileAsync(string aPath, string aManagerId, List<SaveMethodGlobal.RegistrationInfo> aRegsData)
    {
      bool encrypt = true;
      foreach (SaveMethodGlobal.RegistrationInfo regInfo in aRegsData)
      {
        encrypt = regInfo.m_EncryptData;
      }

      m_LastLoadResult = ELoadResult.Success;
      if (!OpenFileStream(aPath, aRegsData, out m_FStream))
      {
        m_LastLoadResult = ELoadResult.FileNotFound;
        yield break;
      }

      Stream decryptedStream;
      if (!DecryptFileStream(aPath, m_FStream, out decryptedStream, encrypt))
      {
        m_LastLoadResult = ELoadResult.ReadFileError;
        yield break;
      }

      yield return null;

      Dictionary<string, byte[]> managerMap;
      if (!LoadFileManagerMap(aPath, decryptedStream, out managerMap))
      {
        m_LastLoadResult = ELoadResult.ReadFileError;
        yield break;
      }

      SaveMethodGlobal.RegistrationInfo registrationInfo = FindRegistrationInfo(aManagerId, aRegsData);
      yield return InvokeLoadCallbacks(aPath, registrationInfo, managerMap, true);
      decryptedStream.Dispose();
      if (m_FStream != null)
      {
        m_FStream.Dispose();
      }
    }

    #endregion

    #region Managment

    /// <summary>
    /// Only checks aPath; aRegsData is accepted but not read.
    /// </summary>
    public EFileExistsResult FileExists(string aPath, List<SaveMethodGlobal.RegistrationInfo> aRegsData)
    {
      if (ObreVik.IO.File.Exists(aPath))
      {
        return EFileExistsResult.FileExists;
      }

      return EFileExistsResult.FileNotFound;
    }

    /// <summary>
    /// Removes only aPath; the copy file refreshed by SaveFileCheck is left in place.
    /// </summary>
    public EDeleteResult DeleteFile(string aPath, List<SaveMethodGlobal.RegistrationInfo> aRegsData)
    {
      if (ObreVik.IO.File.Exists(aPath))
      {
        ObreVik.IO.File.Delete(aPath);
        return EDeleteResult.Success;
      }

      return EDeleteResult.FileNotFound;
    }

    #endregion

    /// <summary>
    /// The copy path keeps aPath's directory and file name but swaps its extension for
    /// COPY_SAVE_EXTENSION followed by ProfileManager's m_ExtensionFile. The copy is refreshed only
    /// when it already exists, and it receives the file's contents from before this write.
    /// </summary>
    protected ESaveResult SaveFileCheck(string aPath, Dictionary<string, byte[]> aDicToSave, bool aBackupToCloud, bool aEncrypt)
    {
      // Check if backup is already exist
      string copyPath = string.Format("{0}/{1}{2}{3}", Path.GetDirectoryName(aPath), Path.GetFileNameWithoutExtension(aPath), ProfileManager.COPY_SAVE_EXTENSION, ProfileManager.Instance.m_ExtensionFile);
      if (ObreVik.IO.File.Exists(copyPath))
      {
        ObreVik.IO.File.Delete(copyPath);
        ObreVik.IO.File.Copy(aPath, copyPath, false);
        CurrentDevice.SetNoCloudBackupFlag(aPath);
      }
      
      ESaveResult result = WriteFile(aPath, aDicToSave, aEncrypt);

      // The flag on aPath is applied whether or not WriteFile succeeded.
      if(aBackupToCloud)
      {
        CurrentDevice.ResetNoCloudBackupFlag(aPath);
      }
      else
      {
        CurrentDevice.SetNoCloudBackupFlag(aPath);
      }

      return result;
    }

    /// <summary>
    /// Serializes the map, optionally encrypts the whole buffer, and writes it over aPath. Any
    /// exception from creating, serializing, encrypting or writing is logged and becomes
    /// WriteFileError.
    /// </summary>
    protected ESaveResult WriteFile(string aPath, Dictionary<string, byte[]> aDicToSave, bool aEncrypt)
    {
      // The space check uses GetSizeRequired's estimate, which leaves out serializer and
      // encryption overhead.
      if (!CurrentDevice.HasStorageFreeSpace(GetSizeRequired(aDicToSave)))
      {
        return ESaveResult.NotEnoughFreeStorageSpace;
      }

      try
      {
        using (MemoryStream data = new MemoryStream())
        {
          using (m_FStream = ObreVik.IO.File.Create(aPath))
          {
            using (BinaryWriter writer = new BinaryWriter(data))
            {
              OptzSerializer<Dictionary<string, byte[]>, string, byte[]>.Write(writer, aDicToSave);
              if (aEncrypt)
              {                
                byte[] encryptedBytes = EncryptData.Encrypt(data);
                m_FStream.Write(encryptedBytes, 0, encryptedBytes.Length);
              }
              else
              {
                // WriteTo copies the whole buffer regardless of the stream's current position.
                data.WriteTo(m_FStream);
              }
              m_FStream.Seek(0, SeekOrigin.Begin);
            }
          }
        }
      }
      catch (Exception e)
      {
        m_Logger.LogFormat(LogType.Error, "Error while writing the file: {0}", e.Message);
        return ESaveResult.WriteFileError;
      }
      return ESaveResult.Success;
    }

    /// <summary>
    /// Sums UTF-8 key lengths and value lengths. For sections "Inv" with 10 bytes and "Opt" with 4
    /// bytes it returns 3 + 10 + 3 + 4 = 20.
    /// </summary>
    private static int GetSizeRequired(Dictionary<string, byte[]> aDicToSave)
    {
      int result = 0;
      foreach(KeyValuePair<string, byte[]> entry in aDicToSave)
      {
        result += System.Text.Encoding.UTF8.GetByteCount(entry.Key);
        result += entry.Value.Length;
      }

      return result;
    }

    /// <summary>
    /// Opens aPath for reading. When that throws, every registration's reset callback runs and
    /// false tells the caller to stop. The exception is logged only for registrations lacking a
    /// reset callback, so with an empty list it is not logged at all.
    /// </summary>
    private bool OpenFileStream(string aPath, IEnumerable<SaveMethodGlobal.RegistrationInfo> aRegsData, out Stream aFileStream)
    {
      string fileName = Path.GetFileNameWithoutExtension(aPath);
      aFileStream = null;
      try
      {
        aFileStream = ObreVik.IO.File.OpenRead(aPath);
      }
      catch (Exception e)
      {      
        foreach (SaveMethodGlobal.RegistrationInfo info in aRegsData)
        {
          if (info.m_ResetFunction != null)
          {
            info.m_ResetFunction.Invoke();
          }
          else
          {
            m_Logger.LogFormat(LogType.Error, "[ProfileManager] Reset Callback file ({0}) and manager ({1}) is NULL Exception : {2}", fileName, info.m_ManagerId, e);
          }
        }

        if(aFileStream != null)
        {
          aFileStream.Dispose();
        }

        return false;
      }
      return true;
    }

    /// <summary>
    /// With aEncrypt, the whole file is decrypted into a rewound MemoryStream. Otherwise the file
    /// stream itself is handed back, so closing one closes the other. On failure both are disposed
    /// and false is returned.
    /// </summary>
    private bool DecryptFileStream(string aPath, Stream aFileStream, out Stream aDecyptedStream, bool aEncrypt)
    {
      aDecyptedStream = new MemoryStream();
      try
      {
        if (aEncrypt)
        {
          byte[] decryptedBytes = EncryptData.Decrypt(aFileStream);
          aDecyptedStream.Write(decryptedBytes, 0, decryptedBytes.Length);
          aDecyptedStream.Seek(0, SeekOrigin.Begin);
        }
        else
        {
          aDecyptedStream = aFileStream;
        }
      }
      catch (Exception e)
      {
        m_Logger.LogFormat(LogType.Error, "[ProfileManager] Unable to decrypt data file : {0}  Exception : {1}", aPath, e);

        aFileStream.Dispose();
        aDecyptedStream.Dispose();

        return false;
      }
      return true;
    }

    /// <summary>
    /// Reads the id-to-section map. The using disposes aDecryptedFileStream when done, so the
    /// callers' later Dispose calls repeat it.
    /// </summary>
    private bool LoadFileManagerMap(string aPath, Stream aDecryptedFileStream, out Dictionary<string, byte[]> aManagerMap)
    {
      aManagerMap = null;
      try
      {
        using (BinaryReader reader = new BinaryReader(aDecryptedFileStream))
        {
          OptzSerializer<Dictionary<string, byte[]>, string, byte[]>.Read(reader, out aManagerMap);
        }        
      }
      catch (Exception e)
      {
        m_Logger.LogFormat(LogType.Error, "[ProfileManager] Some data can't be read in file : {0}  Exception : {1}", aPath, e);

        m_FStream.Dispose();

        return false;
      }
      return true;
    }

    /// <summary>
    /// Handles one section. If its id is not in the file, the reset callback runs instead, so a
    /// newly added manager still gets a defined state. With no registration, nothing is loaded and
    /// the result is NoRegistrationForFile.
    /// </summary>
    private IEnumerator InvokeLoadCallbacks(string aPath, SaveMethodGlobal.RegistrationInfo aRegistrationInfo, IDictionary<string, byte[]> aManagerMap, bool aIsAsync)
    {
      if (aRegistrationInfo == null)
      {
        m_LastLoadResult = ELoadResult.NoRegistrationForFile;
        yield break;
      }

      byte[] data;
      if (!aManagerMap.TryGetValue(aRegistrationInfo.m_ManagerId, out data))
      {
        if(aRegistrationInfo.m_ResetFunction != null)
        {
          aRegistrationInfo.m_ResetFunction.Invoke();
        }
        else
        {
          m_Logger.LogFormat(LogType.Error, "[ProfileManager] Reset Callback file ({0}) and manager ({1}) is NULL", aPath, aRegistrationInfo.m_ManagerId);
        }
        yield break;
      }

      // A section with no load callback is skipped after logging, and the load result is not
      // changed.
      if (!aRegistrationInfo.IsLoadCallbackDefined)
      {
        m_Logger.LogFormat(LogType.Error, "[ProfileManager] Load Callback file ({0}) and manager ({1}) is NULL", aPath, aRegistrationInfo.m_ManagerId);
        yield break;
      }

      using (MemoryStream stream = new MemoryStream(data))
      {
        using (BinaryReader reader = new BinaryReader(stream))
        {
          int infoVersion;
          // The version written first by the save methods is read back and passed to the loader,
          // with the reader positioned at the manager's own data.
          OptzSerializer<int>.Read(reader, out infoVersion);
          if (aIsAsync)
          {
            // The async loader's outcome is not inspected, so it does not change m_LastLoadResult.
            yield return aRegistrationInfo.InvokeLoadAsync(reader, infoVersion);
          }
          else
          {
            // A false return marks the whole load as ReadFileError, while the caller's loop still
            // runs the remaining registrations.
            if (!aRegistrationInfo.InvokeLoad(reader, infoVersion))
            {
              m_Logger.LogFormat(LogType.Error, "[ProfileManager] Error reading data file section for '{0}', file : {1}", aRegistrationInfo.m_ManagerId, aPath);
              
              m_LastLoadResult = ELoadResult.ReadFileError;

              m_FStream.Dispose();

              yield break;
            }
          }
          // Gives one step per loaded section, so an async caller spreads sections over steps.
          yield return null;
        }
      }
    }

    /// <summary>
    /// Visits registrations in list order. In sync mode each section enumerator is drained here,
    /// because draining only the outer enumerator would not step into the nested ones. An empty
    /// list loads nothing and keeps Success.
    /// </summary>
    private IEnumerator InvokeLoadCallbacks(string aPath, IList<SaveMethodGlobal.RegistrationInfo> aRegsData, IDictionary<string, byte[]> aManagerMap, bool aIsAsync)
    {
      for (int i = 0; i < aRegsData.Count; ++i)
      {
        SaveMethodGlobal.RegistrationInfo info = aRegsData[i];
        if (aIsAsync)
        {
          yield return InvokeLoadCallbacks(aPath, info, aManagerMap, true);
        }
        else
        {
          IEnumerator operation = InvokeLoadCallbacks(aPath, info, aManagerMap, false);
          while (operation.MoveNext()) { }
        }
      }
    }

    /// <summary>
    /// Returns the first registration whose id matches by ordinal string equality, or null.
    /// </summary>
    private SaveMethodGlobal.RegistrationInfo FindRegistrationInfo(string aManagerId, IList<SaveMethodGlobal.RegistrationInfo> aRegsData)
    {
      for (int i = 0; i < aRegsData.Count; ++i)
      {
        if(aRegsData[i].m_ManagerId == aManagerId)
        {
          return aRegsData[i];
        }
      }

      return null;
    }
  }
}
