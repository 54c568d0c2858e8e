using System.IO;
using System;
using UnityEngine;
using BelmeZa;
internal class CloudStorage
{
    private static string CONFIG_PATH = "Resources/Configs";
    private static string SAVE_FILE_EXTENSION = "bytes";
    /// <summary>
    /// Format: {persistent path}/{folder}/{name}Data.{extension}. For example
    /// "/data/Resources/Configs/CloudDebug/BobData.bytes" for the user name Bob.
    /// </summary>
    private static string SAVE_FILE_FORMAT = "{0}/{1}/{2}Data.{3}";

	/// <summary>
	/// Read call back format : byte : Save Data, EAsyncResult - Request result.
	/// </summary>
	/// <param name="aResponseHandler">Response handler.</param>
    public void Read(Action<EAsyncResult, byte[]> aResponseHandler)
    {
        // When a debug user is configured, its id from the debug settings is used in place of the
        // signed-in token.
        if (AppDebugIniUtility.Instance.HasLegoIdDebugUser)
        {
            CloudServices.Instance.GetSaveGameDebug(EDebugProperty.LEGO_ID_USER_ID.StringValue, aResponseHandler);
        }
        else
        {
            CloudServices.Instance.GetSaveGame(LegoIdManager.Instance.Token, aResponseHandler);
        }
    }

    public string LegoIDLocalSavePath
    {
        get
        {
            return string.Format(SAVE_FILE_FORMAT, Application.persistentDataPath, CONFIG_PATH + "/CloudDebug", LegoIdManager.Instance.UserName, SAVE_FILE_EXTENSION);
        }
    }

    /// <summary>
    /// NOT USED.
    /// </summary>
    /// <returns><c>true</c>, if save game was done, <c>false</c> otherwise.</returns>
    private bool DoSaveGameExist(string aSaveFilePath)
    {
        return File.Exists(aSaveFilePath);
    }

	/// <summary>
	/// Posts the save to the cloud service, using the debug user when one is configured.
	/// aResponseHandler format: EAsyncResult is the post result (since post is async).
	/// </summary>
	/// <param name="aSaveData">Save data.</param>
	/// <param name="aResponseHandler">Response handler.</param>
	public void Write(byte[] aSaveData, Action<EAsyncResult> aResponseHandler = null)
    {
        if (AppDebugIniUtility.Instance.HasLegoIdDebugUser)
        {
            CloudServices.Instance.PostSavegameDebug(EDebugProperty.LEGO_ID_USER_ID.StringValue, aSaveData, aResponseHandler);
        }
        else
        {
            // An exception from the post is discarded, and in that case aResponseHandler may never
            // be called.
            try
            {
                CloudServices.Instance.PostSavegame(LegoIdManager.Instance.Token, aSaveData, aResponseHandler);
            }
			catch(Exception)
            {
            }
        }
    }

	public void Clear(Action<EAsyncResult> aResponseHandler = null)
    {
        // Nothing is deleted; the handler is told SUCCESS at once.
        if (aResponseHandler != null)
        {
            aResponseHandler(EAsyncResult.SUCCESS);
        }
    }
}
