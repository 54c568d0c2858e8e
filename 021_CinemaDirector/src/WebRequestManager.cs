/*
 * Singleton that runs HTTP requests as coroutines and reports each outcome to an Action taking an
 * EAsyncResult, a text and the raw bytes. Init builds a cache-busting query once, and either
 * Request overload can append it to a URL that has no query yet. Each Request overload keeps its
 * own coroutine slot, so a new call cancels only the pending request of that same overload. The
 * headers coroutine sorts error text into FILE_NOT_FOUND, TOKEN_EXPIRED or ERROR. The ping helpers
 * let a caller wait on a WWW and then judge its result.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using BelmeZa;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

class WebRequestManager : MonoSingleton<WebRequestManager>
{
	const string CACHE_INVALIDATION_PARAM = "?v=";
	string m_CacheInvalidationParam=null;
	Coroutine m_RequestHeadersCoroutine=null;
	Coroutine m_RequestFormCoroutine=null;
	/// <summary>
	/// Counted in frame time (Time.deltaTime) from the moment of sending. When it is reached, the
	/// headers request reports ERROR and stops; the default is 20 seconds.
	/// </summary>
	public float m_DownloadInactivityTimeout = 20;


	#region Accessors
	public string CacheInvalidationParam { get { return m_CacheInvalidationParam; }}
	#endregion

	/// <summary>
	/// aHeaders must be non-null. Only missing keys are added, so a caller that already set
	/// X-Platform keeps its own value.
	/// </summary>
	public void AddGameServerHeader(ref Dictionary<string, string> aHeaders)
	{
		// Set Headers default values (we don't want to overide the existing values, if one already exist)
		if (!aHeaders.ContainsKey("X-Application-Version"))
		{
			aHeaders.Add("X-Application-Version", ApplicationManager.VersionData.CompleteVersion);
		}

		if (!aHeaders.ContainsKey("X-Platform"))
		{
			string platformName = MonoSingleton<ApplicationManager>.Instance.CurrentPlatform;
			aHeaders.Add("X-Platform", platformName);
		}
	}


	protected override void Init()
	{
		// Set once per instance, so every cache-busted URL in one run carries the same stamp,
		// taken from the current UTC time as its binary form.
		DateTime staticCacheInvalidationTime = UnbiasedTime.Instance.UtcNow();
		m_CacheInvalidationParam = CACHE_INVALIDATION_PARAM + staticCacheInvalidationTime.ToBinary().ToString();
	}
	

	public void Request(string aUrl, Dictionary<string, string> aHeaders = null, byte[] aPostData = null, Action<EAsyncResult, string, byte[]> aResponseHandler = null, bool aUseCacheInvalidation = false)
	{
		// Appends only when the URL has no query yet. A URL ending in a.json gets ?v= and the
		// stamp, while one ending in a?x=1 is left unchanged.
		if (aUseCacheInvalidation && aUrl.IndexOf("?") == -1)
		{
			aUrl += m_CacheInvalidationParam;
		}

		// Stopping the previous coroutine drops that request silently, and its handler is never
		// called. Requests made through the form overload use a separate slot and are unaffected.
		if (m_RequestHeadersCoroutine != null)
		{
			StopCoroutine(m_RequestHeadersCoroutine);
			m_RequestHeadersCoroutine = null;
		}

		m_RequestHeadersCoroutine = StartCoroutine(ExecuteRequest(aUrl, aHeaders, aPostData, aResponseHandler));
	}

	public void Request(string aUrl, WWWForm aFormData = null, Action<EAsyncResult, string, byte[]> aResponseHandler = null, bool aUseCacheInvalidation = false)
	{
		if (aUseCacheInvalidation && aUrl.IndexOf("?") == -1)
		{
			aUrl += m_CacheInvalidationParam;
		} 

		if (m_RequestFormCoroutine != null)
		{
			StopCoroutine(m_RequestFormCoroutine);
			m_RequestFormCoroutine = null;
		}

		m_RequestFormCoroutine = StartCoroutine(ExecuteRequest(aUrl, aFormData, aResponseHandler));
	}

	IEnumerator ExecuteRequest(string aUrl, Dictionary<string, string> aHeaders, byte[] aPostData = null, Action<EAsyncResult, string, byte[]> aResponseHandler = null)
	{
		EAsyncResult requestResult = EAsyncResult.SUCCESS;

		UnityWebRequest www;
		// A body turns the request into a POST, with the bytes uploaded raw and the response
		// buffered. Without a body, a plain GET is used.
		if(aPostData != null)
		{
			www = new UnityWebRequest(aUrl, "POST");
			www.uploadHandler = new UploadHandlerRaw(aPostData);
			www.downloadHandler = new DownloadHandlerBuffer();
		}
		else
		{
			www = UnityWebRequest.Get(aUrl);
		}

		if (aHeaders != null)
		{
			foreach (KeyValuePair<string, string> header in aHeaders)
			{
				www.SetRequestHeader(header.Key, header.Value);
			}
		}

		AsyncOperation operation = www.Send();
		float elapsedTime = 0;
		// Polled once per frame. The elapsed time counts from the send, not from the last received
		// byte.
		while (!operation.isDone)
		{
			elapsedTime += Time.deltaTime;

			if (elapsedTime >= m_DownloadInactivityTimeout)
			{
				if (aResponseHandler != null)
				{
					aResponseHandler(EAsyncResult.ERROR, " WebRequestManager::ExecuteRequest error : m_DownloadInactivityTimeout reached!", www.downloadHandler.data);
				}
				operation = null;
				yield break;
			}
			yield return null;
		}

		if (www.isError)
		{
			// If the callback isn't null, notify about the error
			if (aResponseHandler != null)
			{
				aResponseHandler(EAsyncResult.ERROR, " WebRequestManager::ExecuteRequest error : " + www.error, www.downloadHandler.data);
				operation = null;
				yield break;
			}
		}
		else
		{
			if ( (!www.isDone) || !string.IsNullOrEmpty(www.error) )
			{
				// Matching is by substring and in this order, so a message containing both "404"
				// and "401" yields FILE_NOT_FOUND.
				if (www.error.Contains("java.io.FileNotFoundException") || www.error.Contains("404") || www.error.Contains("not found"))
				{
					// These branches also fall through to the handler, with their own result.
					requestResult = EAsyncResult.FILE_NOT_FOUND;
					operation = null;
				}
				else if(www.error.Contains("401") || www.error.Contains("unauthorized"))
				{
					requestResult = EAsyncResult.TOKEN_EXPIRED;
					operation = null;
				}
				else
				{
					requestResult = EAsyncResult.ERROR;
					operation = null;
				}
			}
			
			// If the callback isn't null, notify that the server notified a response
			if (aResponseHandler != null)
			{
				// These defaults let the handler receive an empty text and null bytes when there
				// is no download handler or no data.
				string text = string.Empty;
				byte[] data = null;

				if (www.downloadHandler != null)
				{
					if (www.downloadHandler.text != null)
					{
						text = www.downloadHandler.text;
					}

					if (www.downloadHandler.data != null)
					{
						data = www.downloadHandler.data;
					}
				}

				aResponseHandler(requestResult, text, data);
				operation = null;
			}
		}
	}

	public void PerformLegoIDWebRequest(string aUrl, Dictionary<string, string> aHeaders, byte[] aPostData = null, Action<EAsyncResult, string, byte[]> aResponseHandler = null)
	{
		// requestResult stays SUCCESS unless the SDK response carries a non-empty ErrorMessage,
		// which is sorted with the same substring rules as the headers coroutine. Nothing is
		// reported when the SDK passes a false result.
		EAsyncResult requestResult = EAsyncResult.SUCCESS;

		// This WWW is used only for its bytes, which are passed to the handler. The SDK
		// call always uses GET, whatever aPostData holds.
		WWW request = new WWW(aUrl, aPostData, aHeaders);
		LEGO.LEGOIDSDK.ModulesLEGOID.LEGOID(LEGO.LEGOSDK.Modules).PerformWebRequest(aUrl, LEGO.LEGOIDSDK.NetworkLayer.HttpMethod.GET, (result, response) =>
		{
			// Check whether the response was positive
			if (result)
			{
				// Check whether there was a HTTP error
				if (response.ErrorMessage != string.Empty)
				{
					if (response.ErrorMessage.Contains("java.io.FileNotFoundException") || response.ErrorMessage.Contains("404") || response.ErrorMessage.Contains("not found"))
					{
						requestResult = EAsyncResult.FILE_NOT_FOUND;
					}
					else if (response.ErrorMessage.Contains("401") || response.ErrorMessage.Contains("unauthorized"))
					{
						requestResult = EAsyncResult.TOKEN_EXPIRED;
					}
					else
					{
						requestResult = EAsyncResult.ERROR;
					}
					aResponseHandler(requestResult, response.Body, request.bytes);
				}
				else
				{
					// The handler gets the error results above and SUCCESS here; a null handler
					// throws.
					aResponseHandler(requestResult, response.Body, request.bytes);
				}
			}
		}, null, aHeaders);
	}

	void ManageFinishedRequest(string aUrl , Dictionary<string,string> aHeaders, WWW request, Action<EAsyncResult, string, byte[]> aResponseHandler = null)
	{
	}

	IEnumerator ExecuteRequest(string aUrl, WWWForm aFormData = null, Action<EAsyncResult, string, byte[]> aResponseHandler = null)
	{
		EAsyncResult requestResult = EAsyncResult.SUCCESS;

		UnityWebRequest request = null;

		// Only the form's headers are copied onto a GET request; the form fields themselves are
		// not sent.
		request = UnityWebRequest.Get(aUrl);

		if (aFormData != null)
		{
			foreach (KeyValuePair<string, string> header in aFormData.headers)
			{
				request.SetRequestHeader(header.Key, header.Value);
			}
		}

		yield return request.Send();

		if (request.isError)
		{
			// If the callback isn't null, notify about the error
			if (aResponseHandler != null)
			{
				aResponseHandler(EAsyncResult.ERROR, " WebRequestManager::ExecuteRequest error : " + request.error, request.downloadHandler.data);
			}
		}
		else
		{
			if ( (!request.isDone) || !string.IsNullOrEmpty(request.error) )
			{
				if (!string.IsNullOrEmpty(request.error) || !request.isDone)
				{
					requestResult = EAsyncResult.ERROR;
				}
			}

			// If the callback isn't null, notify that the server notified a response
			if (aResponseHandler != null)
			{
				// When the request is not done, the handler gets the enum name "ERROR" as text
				// instead of the response text.
				aResponseHandler(requestResult, (request.isDone ? request.downloadHandler.text : EAsyncResult.ERROR.ToString()), request.downloadHandler.data);
			}
		}

		request.Dispose();
	}

	/// <summary>
	/// Yields until the WWWRequest coroutine built from aRequest and aTimeoutDuration finishes. The
	/// caller then checks the outcome with AsyncPingSucceeded.
	/// </summary>
	public IEnumerator AsyncPing(WWW aRequest, float aTimeoutDuration)
	{
		yield return StartCoroutine(new WWWRequest(aRequest, aTimeoutDuration));
	}

	public bool AsyncPingSucceeded(WWW aRequest)
	{
		bool success = false;

		if(aRequest.isDone)
		{
			// File not found is okay for the ping in that case
			if((string.IsNullOrEmpty(aRequest.error) && aRequest.isDone) || (!string.IsNullOrEmpty(aRequest.error) && aRequest.error.IndexOf("404") != -1))
			{
				success = true;
			}
		}

		return success;
	}
}
