using BestHTTP;
using BelmeZa;
using I2.Loc.SimpleJSON;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// A Manager that takes Care of the Redirect Service. 
/// This Script Should be applied on the Boot Scene and persist from the beginning of 
/// the game until we release or close the app.
/// </summary>
public class Where2GoManager : MonoSingleton<Where2GoManager>
{
	#region ExposedVariables
	/// <summary>
	/// When false, no request is made and the cached file is tried straight away.
	/// </summary>
	public bool m_EnableWhere2GoService;
	#endregion

	public event Action<bool> OnWhere2GoCompleted;

	#region PrivateVariables
	HostInfo m_HostInfo;
	/// <summary>
	/// The client version is appended to the chosen URL, so each build reads its own redirect
	/// entry. A host or a test points them at another server.
	/// </summary>
	public static string WHERE_2_GO_REGULAR_URL = @"http://redirect.game.example/whereto/";
	public static string WHERE_2_GO_SSL_URL = @"https://redirect.game.example/whereto/";
	string m_Where2GoLocalPath = null;
	bool m_IsAssetServerUrlGet = false;
	string m_AssetServerURL = @"https://cdn.game.example/live/";
	bool m_IsSSLBuild = true;
	#endregion
	#region Accessors
	public string AssetServerURL 
	{ 
		get { return m_AssetServerURL; } 
		set { m_AssetServerURL = value; }
	}

	public bool IsSSLBuild
	{
		get { return m_IsSSLBuild; }
		set { m_IsSSLBuild = value; }
	}
	#endregion

	#region Managed Server Addresses
	public string GameServerURL { get { return HostConfig.m_GameServerUrl; } }
	public string LegoIdServerURL { get { return HostConfig.m_LegoIdServerUrl; } }
	#endregion

	protected override void Init()
	{
		// The cache lives in persistent data, so it survives restarts and serves as the offline
		// fallback.
		m_Where2GoLocalPath = Application.persistentDataPath + @"/Resources/Configs/where2go.json";
		// Initialize Asset Server Url with game version - for dev builds (mainly for Localization and Remote Configs)
		AssetServerURL += ApplicationManager.VersionData.CompleteVersion;
	}

	// The script should try to access a web URL from the Where2GoService and get back a Json with
	// the appropriate Urls to use as redirects.
	public void LoadWhere2GoData()
	{
		if(m_EnableWhere2GoService)
		{
			string url = IsSSLBuild ? WHERE_2_GO_SSL_URL : WHERE_2_GO_REGULAR_URL;
			url += ApplicationManager.VersionData.CompleteVersion;
			Dictionary<string, string> headers = new Dictionary<string, string>();
			WebRequestManager.Instance.AddGameServerHeader(ref headers);
			WebRequestManager.Instance.Request(url, headers, null, (result, response, reponseBytes) =>
			{
				// Any non-SUCCESS result goes to the cached file.
				bool succesfulConnection = ValidateWhere2GoResponseHTTP(result, url);
				if (succesfulConnection)
				{
					LoadHostInfo(response);

					//cache
					CacheWhere2GoData(reponseBytes);
				}

				// Something went wrong. We are attempting at loading a local where2go file.
				CompleteWhere2GoFetching(succesfulConnection);
			});
		}
		else
		{
			CompleteWhere2GoFetching(false);
		}
	}

	private void CompleteWhere2GoFetching(bool aSuccesfulConnection)
	{
		if (aSuccesfulConnection == false && File.Exists(m_Where2GoLocalPath))
		{
			// We are attempting at loading a localy store file
			Debug.Log("ACHTUNG no where2go response found, locating local file");
			// Success now means only that the file existed and parsed. The file's contents are not
			// checked here.
			aSuccesfulConnection = LoadWhere2GoCachedFile();
		}

		// Update servers
		if (aSuccesfulConnection)
		{
			// Get the Asset Server URL
			AssetServerURL = m_HostInfo.m_AssetsEndPointUrl;
		}


		// Set before the event fires, so listeners can read IsAssetServerGet.
		m_IsAssetServerUrlGet = aSuccesfulConnection;
		if (OnWhere2GoCompleted != null)
		{
			OnWhere2GoCompleted(aSuccesfulConnection);
		}
	}

	IEnumerator RequestTimeoutCoroutine(HTTPRequest aRequest, Coroutine aRequestCoroutine)
	{
		float timer = 0;
		float timeoutValue = MonoSingleton<LegoIdManager>.Instance.ConnectionTimeout;

		while (timer < 0.1f)
		{
			timer += Time.deltaTime;
			yield return null;
		}

		// after a while cancel request
		aRequest.Abort();
		aRequest.Clear();
		aRequest.Dispose();

		StopCoroutine(aRequestCoroutine);
	}

	bool LoadWhere2GoCachedFile()
	{
		bool loaded = false;
		//load the locally cached file if file exists
		if (File.Exists(m_Where2GoLocalPath))
		{
			string where2GoText = File.ReadAllText(m_Where2GoLocalPath);
			LoadHostInfo(where2GoText);
			loaded = true;
		}

		return loaded;
	}

	bool ValidateWhere2GoResponseHTTP(EAsyncResult aResult, string aUrl )
	{
		bool succesfulConnection = true;

		if (aResult != EAsyncResult.SUCCESS)
		{
			succesfulConnection = false;
		}

		return succesfulConnection;

	}

	void LoadHostInfo(string aHostInfoJSONText)
	{
		// In this script, we will check the against the Json.
		var jsonNode = JSON.Parse(aHostInfoJSONText);
		// This item will be used by the Where2Go manager to determine which Urls to use.
		m_HostInfo = new HostInfo();
		m_HostInfo.Init(jsonNode);
	}

	void CacheWhere2GoData(byte[] aFileContent)
	{
		try
		{
			if (File.Exists(m_Where2GoLocalPath))
			{
				// Write failures are swallowed. The previous cache may already be gone, and the
				// next offline start then gets no fallback.
				File.Delete(m_Where2GoLocalPath);
			}

			File.WriteAllBytes(m_Where2GoLocalPath, aFileContent);
		}
		catch (Exception)
		{
		}
	}

	#region Managed Server Addresses
	public bool IsAssetServerGet { get { return m_IsAssetServerUrlGet; } }
	/// <summary>
	/// Throws until host info has loaded from the network or from the cache.
	/// </summary>
	public static HostConfig HostConfig { get { return MonoSingleton<Where2GoManager>.Instance.m_HostInfo.m_Config; } } 
	#endregion
}
