/*
 * Base for screens that show a login-state widget, where one of four objects (log in/register,
 * logged in, logged out, offline) is shown after each connection check through LegoIdManager.
 * Subclasses supply the error code and the login source name and call InitLogin to run the first
 * check. The public handlers set m_TryConnectionReason and call TryConnection, which reports back
 * through OnConnectionSucceeded or OnConnectionFailed. Those callbacks act on the reason and reset
 * it to OTHERS. m_IsCheckingConnection makes the handlers ignore presses while a check is running.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using BelmeZa;

public abstract class UIScreenWithLogin :  UIScreen
{
	/// <summary>
	/// Tells OnConnectionSucceeded which follow-up action to start once the connection check
	/// passes.
	/// </summary>
	protected enum ETryConnectionReason
	{
		LOG_OUT,
		LOG_IN,
		REGISTER,
		OTHERS
	}
	public	GameObject	m_LegoIDContainer;
	public	GameObject	m_LogInRegister;
	public	GameObject	m_LoggedIn;
	public	GameObject	m_LoggedOut;
	public	GameObject	m_Offline;
	public	List<Text>	m_UserName;
	
	/// <summary>
	/// Set in OnDestroy; after that the connection callbacks skip widget updates.
	/// </summary>
	private		bool	m_WasDestroyed	= false;
	protected	bool	m_IsCheckingConnection	= false;
	/// <summary>
	/// When set, the next connection callback calls ForceCloseLoadingPopup instead of
	/// CloseLoadingPopup and then clears the flag; only subclasses can set it.
	/// </summary>
	protected	bool	m_ForceCloseLoadingPopup	= false;
	protected	ETryConnectionReason	m_TryConnectionReason	= ETryConnectionReason.OTHERS;

#region Abstract methods
	protected abstract EErrorCode GetTryConnectErrorCode();
	protected abstract string GetLoginSourceName();
#endregion

#region MonoBehaviour
	/// <summary>
	/// Subscribes OnConnectionSucceeded to login and logout events, so the widget refreshes when
	/// either one happens. The third TryConnection argument is true only while the game has not
	/// finished launching. If TryConnection returns false, OnConnectionFailed is also tied to
	/// OnConnectionPopupClosed, and OnConnectionFailed removes that subscription itself.
	/// </summary>
	protected virtual void InitLogin()
	{
		MonoSingleton<LegoIdManager>.Instance.OnLoggedIn += OnConnectionSucceeded;
		MonoSingleton<LegoIdManager>.Instance.OnLoggedOut += OnConnectionSucceeded;
		m_TryConnectionReason = ETryConnectionReason.OTHERS;
		if (!MonoSingleton<LegoIdManager>.Instance.TryConnection(GetTryConnectErrorCode(), false, !MonoSingleton<ApplicationManager>.Instance.m_GameLaunched, OnConnectionSucceeded, OnConnectionFailed))
		{
			MonoSingleton<LegoIdManager>.Instance.OnConnectionPopupClosed += OnConnectionFailed;
		}
		m_IsCheckingConnection = true;
	}
	
	/// <summary>
	/// Unsubscribes only while the manager still exists; m_WasDestroyed is set either way.
	/// </summary>
	protected virtual void OnDestroy()
	{
		if (MonoSingleton<LegoIdManager>.IsInstantiated)
		{
			MonoSingleton<LegoIdManager>.Instance.OnConnectionSucceeded -= OnConnectionSucceeded;
			MonoSingleton<LegoIdManager>.Instance.OnConnectionFailed -= OnConnectionFailed;
			MonoSingleton<LegoIdManager>.Instance.OnLoggedIn -= OnConnectionSucceeded;
			MonoSingleton<LegoIdManager>.Instance.OnLoggedOut -= OnConnectionSucceeded;
		}
		m_WasDestroyed = true;
	}
	
	/// <summary>
	/// On regaining focus, hides every state object and runs a new check with reason OTHERS.
	/// </summary>
	protected void OnApplicationFocus(bool state)
	{
		if (state == true)
		{
			LegoIdButtonDefaultStatus();
			m_TryConnectionReason = ETryConnectionReason.OTHERS;
			MonoSingleton<LegoIdManager>.Instance.TryConnection(GetTryConnectErrorCode(), false, false, OnConnectionSucceeded, OnConnectionFailed);
			m_IsCheckingConnection = true;
		}
	}
#endregion

#region public methods
	protected void LegoIdButtonDefaultStatus()
	{
		if(m_LogInRegister != null)
		{
			m_LogInRegister.SetActive(false);
		}
		if(m_LoggedIn != null)
		{
			m_LoggedIn.SetActive(false);
		}
		if(m_LoggedOut != null)
		{
			m_LoggedOut.SetActive(false);
		}
		if(m_Offline != null)
		{
			m_Offline.SetActive(false);
		}
	}
	
	/// <summary>
	/// A retrieved token wins and shows logged in. Otherwise a passed check shows log in/register
	/// for the guest save ID and logged out for any other name, and a failed check shows offline if
	/// that object is assigned. Example: no token, a passed check and a username equal to
	/// GUEST_SAVE_ID show m_LogInRegister. Every username text gets the saved name, including the
	/// guest ID.
	/// </summary>
	protected void UpdateLegoIDButtonStatus(bool aConnectionSuccess)
	{
		LegoIdButtonDefaultStatus();
		
		string username = MonoSingleton<SaveManager>.Instance.LegoIDUserName;
		
		bool isRetrieved = MonoSingleton<LegoIdManager>.Instance.IsTokenRetrieved;
		if (isRetrieved == true)
		{
			m_LoggedIn.SetActive(true);
		}
		else
		{
			if (aConnectionSuccess == true)
			{
				if (username == LocalStorage.GUEST_SAVE_ID)
				{
					m_LogInRegister.SetActive(true);
				}
				else
				{
					m_LoggedOut.SetActive(true);
				}
			}
			else if (m_Offline != null)
			{
				m_Offline.SetActive(true);
			}
		}
		
		if (m_UserName != null)
		{
			for (int i = 0; i < m_UserName.Count; ++i)
			{
				m_UserName[i].text = username;
			}
		}
	}
#endregion
	
#region Connection callback
	/// <summary>
	/// LOG_IN and REGISTER start the next step and leave m_IsCheckingConnection set;
	/// OnLegoIDLoginFailed clears it later. LOG_OUT and OTHERS close the loading popup and clear
	/// the guard right away.
	/// </summary>
	protected virtual void OnConnectionSucceeded()
	{
		switch (m_TryConnectionReason)
		{
		case ETryConnectionReason.LOG_IN:
			MonoSingleton<LegoIdManager>.Instance.LogIn(GetLoginSourceName());
			break;
			
		case ETryConnectionReason.LOG_OUT:
			MonoSingleton<PopupManagerGame>.Instance.CloseLoadingPopup();
			m_IsCheckingConnection = false;
			MonoSingleton<LegoIdManager>.Instance.LogOutConfirmation();
			break;
		case ETryConnectionReason.REGISTER:
			MonoSingleton<LegoIdManager>.Instance.Register();
			break;

		case ETryConnectionReason.OTHERS:
			MonoSingleton<PopupManagerGame>.Instance.CloseLoadingPopup();
			m_IsCheckingConnection = false;
			if(MonoSingleton<LegoIdManager>.Instance.IsTokenRetrieved)
			{
				UpdateLegoIDButtonStatus(true);
			}
			else
			{
				UpdateLegoIDButtonStatus(false);
			}

			break;
		}

		// After the reset, later login or logout events that arrive here only refresh the widget.
		m_TryConnectionReason = ETryConnectionReason.OTHERS;
		if (m_WasDestroyed == false)
		{
			UpdateLegoIDButtonStatus(true);
		}
		
		if(m_ForceCloseLoadingPopup)
		{
			m_ForceCloseLoadingPopup = false;
			MonoSingleton<PopupManagerGame>.Instance.ForceCloseLoadingPopup();
		}
	}
	
	/// <summary>
	/// Removes the popup-closed subscription and the login handlers added by the login and register
	/// buttons, closes the loading popup, frees the guard and shows the offline state.
	/// </summary>
	protected virtual void OnConnectionFailed()
	{
		MonoSingleton<LegoIdManager>.Instance.OnConnectionPopupClosed -= OnConnectionFailed;
		MonoSingleton<LegoIdManager>.Instance.OnLogCancel -= OnLegoIDLoginFailed;
		MonoSingleton<LegoIdManager>.Instance.OnLoggedIn -= OnLegoIDLoggedIn;
		
		if(m_ForceCloseLoadingPopup)
		{
			m_ForceCloseLoadingPopup = false;
			MonoSingleton<PopupManagerGame>.Instance.ForceCloseLoadingPopup();
		}
		else
		{
			MonoSingleton<PopupManagerGame>.Instance.CloseLoadingPopup();
		}
		m_IsCheckingConnection = false;
		
		if (m_WasDestroyed == false)
		{
			UpdateLegoIDButtonStatus(false);
		}
	}
#endregion
	
#region LegoID login
	/// <summary>
	/// Saves game data before the check; success then leads to Register through
	/// OnConnectionSucceeded.
	/// </summary>
	public void OnLegoIDRegister()
	{
		if (m_IsCheckingConnection == true)
		{
			return;
		}
		
		MonoSingleton<SaveManager>.Instance.SaveGameData(null, false);
		
		m_IsCheckingConnection = true;
		
		MonoSingleton<PopupManagerGame>.Instance.OpenLoadingPopup();
		m_TryConnectionReason = ETryConnectionReason.REGISTER;
		MonoSingleton<LegoIdManager>.Instance.OnLogCancel += OnLegoIDLoginFailed;
		MonoSingleton<LegoIdManager>.Instance.OnLoggedIn += OnLegoIDLoggedIn;
		MonoSingleton<LegoIdManager>.Instance.TryConnection(GetTryConnectErrorCode(), false, true, OnConnectionSucceeded, OnConnectionFailed);
	}
	
	/// <summary>
	/// The save runs even when a check is already under way, because it comes before the guard.
	/// </summary>
	public void OnLegoIDLogIn()
	{
		MonoSingleton<SaveManager>.Instance.SaveGameData(null, false);
		
		if (m_IsCheckingConnection == true)
		{
			return;
		}
		
		m_IsCheckingConnection = true;
		
		MonoSingleton<PopupManagerGame>.Instance.OpenLoadingPopup();
		m_TryConnectionReason = ETryConnectionReason.LOG_IN;
		MonoSingleton<LegoIdManager>.Instance.OnLogCancel += OnLegoIDLoginFailed;
		MonoSingleton<LegoIdManager>.Instance.OnLoggedIn += OnLegoIDLoggedIn;
		MonoSingleton<LegoIdManager>.Instance.TryConnection(GetTryConnectErrorCode(), false, true, OnConnectionSucceeded, OnConnectionFailed);
	}
	
	/// <summary>
	/// Closes the loading popup but leaves m_IsCheckingConnection as it is.
	/// </summary>
	protected virtual void OnLegoIDLoggedIn()
	{
		MonoSingleton<LegoIdManager>.Instance.OnLogCancel -= OnLegoIDLoginFailed;
		MonoSingleton<LegoIdManager>.Instance.OnLoggedIn -= OnLegoIDLoggedIn;
		
		MonoSingleton<PopupManagerGame>.Instance.CloseLoadingPopup();
	}
	
	protected virtual void OnLegoIDLoginFailed()
	{
		MonoSingleton<LegoIdManager>.Instance.OnLogCancel -= OnLegoIDLoginFailed;
		MonoSingleton<LegoIdManager>.Instance.OnLoggedIn -= OnLegoIDLoggedIn;
		
		MonoSingleton<PopupManagerGame>.Instance.CloseLoadingPopup();
		m_IsCheckingConnection = false;
	}
#endregion

#region LegoID logout
	/// <summary>
	/// Unlike log in and register, this adds no login event handlers; on success
	/// OnConnectionSucceeded closes the popup and asks for logout confirmation.
	/// </summary>
	public void OnLegoIDLogOut()
	{
		if (m_IsCheckingConnection == true)
		{
			return;
		}
		
		m_IsCheckingConnection = true;
		
		MonoSingleton<PopupManagerGame>.Instance.OpenLoadingPopup();
		m_TryConnectionReason = ETryConnectionReason.LOG_OUT;
		MonoSingleton<LegoIdManager>.Instance.TryConnection(GetTryConnectErrorCode(), false, true, OnConnectionSucceeded, OnConnectionFailed);
	}
#endregion

#region LegoID Offline
	/// <summary>
	/// Runs a new check without a loading popup, and the OTHERS branch refreshes the widget with
	/// the result.
	/// </summary>
	public void OnLegoIDOffline()
	{
		if (m_IsCheckingConnection == true)
		{
			return;
		}
		
		m_IsCheckingConnection = true;
		
		m_TryConnectionReason = ETryConnectionReason.OTHERS;
		MonoSingleton<LegoIdManager>.Instance.TryConnection(GetTryConnectErrorCode(), false, true, OnConnectionSucceeded, OnConnectionFailed);
	}
#endregion
}
