using System;
using System.IO;
using UnityEngine;

/// <summary>
/// Save files on the device, one per user: {persistent path}/Resources/Configs/{user}Data.bytes.
/// The user of the last local save is kept in PlayerPrefs, so an empty user name reads that save.
/// </summary>
internal class LocalStorage
{
    public const string GUEST_SAVE_ID = "Guest";
    private const string LAST_USER_KEY = "LocalStorage_LastUser";
    private const string SAVE_FILE_FORMAT = "{0}/Resources/Configs/{1}Data" + SaveManager.SAVE_GAME_EXTENTION;

    public string m_LegoIDUserName;

    public LocalStorage()
    {
        m_LegoIDUserName = PlayerPrefs.GetString(LAST_USER_KEY, GUEST_SAVE_ID);
    }

    private static string GetSavePath(string aUserName)
    {
        return string.Format(SAVE_FILE_FORMAT, Application.persistentDataPath, aUserName);
    }

    /// <summary>
    /// The save of aUserName (of the last local user when empty), or null when there is none.
    /// </summary>
    public byte[] ReadSync(string aUserName)
    {
        string vPath = GetSavePath(string.IsNullOrEmpty(aUserName) ? m_LegoIDUserName : aUserName);
        return File.Exists(vPath) ? File.ReadAllBytes(vPath) : null;
    }

    /// <summary>
    /// Writes the save of the current user (the guest when signed out).
    /// </summary>
    public void Write(byte[] aSaveData, Action<EAsyncResult> aResponseHandler = null)
    {
        string vUserName = LegoIdManager.Instance.UserName;
        string vPath = GetSavePath(vUserName);
        Directory.CreateDirectory(Path.GetDirectoryName(vPath));
        File.WriteAllBytes(vPath, aSaveData);
        m_LegoIDUserName = vUserName;
        PlayerPrefs.SetString(LAST_USER_KEY, vUserName);
        PlayerPrefs.Save();
        if (aResponseHandler != null)
        {
            aResponseHandler(EAsyncResult.SUCCESS);
        }
    }

    /// <summary>
    /// Deletes the save of the last local user.
    /// </summary>
    public void Clear(Action<EAsyncResult> aResponseHandler = null)
    {
        File.Delete(GetSavePath(m_LegoIDUserName));
        if (aResponseHandler != null)
        {
            aResponseHandler(EAsyncResult.SUCCESS);
        }
    }

    /// <summary>
    /// True when the signed-in user has a save on the device.
    /// </summary>
    public bool LegoIDLocalSaveExist()
    {
        string vUserName = LegoIdManager.Instance.UserName;
        return vUserName != GUEST_SAVE_ID && File.Exists(GetSavePath(vUserName));
    }

    public void DeleteGuestSaveGame()
    {
        File.Delete(GetSavePath(GUEST_SAVE_ID));
    }
}
