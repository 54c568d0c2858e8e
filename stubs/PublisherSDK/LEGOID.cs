// Stand-in for the account (sign-in) SDK: the account is signed out until Login or Register signs it in (no account service is
// reached); web requests are plain HTTP requests.
using System;
using System.Collections.Generic;
using LEGO.LEGOIDSDK.NetworkLayer;
using UnityEngine;

namespace LEGO.LEGOIDSDK
{
	public enum AuthorizationLevel { ANONYMOUS, AUTHENTICATED }

	public static class ModulesLEGOID
	{
		private static readonly ILEGOID s_LEGOID = new LEGOIDStandIn();

		public static ILEGOID LEGOID(Modules aModules) { return s_LEGOID; }
	}

	public interface ILEGOID
	{
		bool LoggedIn { get; }
		IProfileService ProfileService { get; }
		void CheckValidCachedSession(Action<bool, AuthorizationLevel> aCallback);
		void Login(Action<bool, AuthorizationLevel> aCallback);
		void Register(Action<bool, AuthorizationLevel> aCallback);
		void Logout(Action<bool> aCallback);
		void PerformWebRequest(string aUrl, HttpMethod aMethod, Action<bool, IHTTPResponse> aCallback, byte[] aBody = null,
			Dictionary<string, string> aHeaders = null, string aContentType = null, bool aUseCache = true, AuthorizationLevel aAuthorizationLevel = AuthorizationLevel.ANONYMOUS);
	}

	public interface IProfileService
	{
		UserProfile UserProfile { get; }
	}

	public class UserProfile
	{
		public string Username;
		public bool Authenticated;
		public bool NeedToActivate;
		public bool IsChild;
		public int Age;
	}

	internal class LEGOIDStandIn : ILEGOID, IProfileService
	{
		private UserProfile m_Profile = new UserProfile();

		public bool LoggedIn { get { return m_Profile.Authenticated; } }
		public IProfileService ProfileService { get { return this; } }
		public UserProfile UserProfile { get { return m_Profile; } }

		public void CheckValidCachedSession(Action<bool, AuthorizationLevel> aCallback) { aCallback(LoggedIn, Level); }

		public void Login(Action<bool, AuthorizationLevel> aCallback)
		{
			m_Profile = new UserProfile { Username = "Player", Authenticated = true };
			aCallback(true, Level);
		}

		public void Register(Action<bool, AuthorizationLevel> aCallback) { Login(aCallback); }

		public void Logout(Action<bool> aCallback)
		{
			m_Profile = new UserProfile();
			aCallback(true);
		}

		/// The request runs at once (GET, or POST with a body); an HTTP error comes back as the error message.
		public void PerformWebRequest(string aUrl, HttpMethod aMethod, Action<bool, IHTTPResponse> aCallback, byte[] aBody = null,
			Dictionary<string, string> aHeaders = null, string aContentType = null, bool aUseCache = true, AuthorizationLevel aAuthorizationLevel = AuthorizationLevel.ANONYMOUS)
		{
			WWW lRequest = new WWW(aUrl, aBody, aHeaders ?? new Dictionary<string, string>());
			aCallback(true, new HTTPResponse { Body = lRequest.text, ErrorMessage = lRequest.error ?? string.Empty });
		}

		private AuthorizationLevel Level { get { return LoggedIn ? AuthorizationLevel.AUTHENTICATED : AuthorizationLevel.ANONYMOUS; } }
	}
}

namespace LEGO.LEGOIDSDK.NetworkLayer
{
	public enum HttpMethod { GET }

	public interface IHTTPResponse
	{
		string Body { get; }
		string ErrorMessage { get; }
	}

	internal class HTTPResponse : IHTTPResponse
	{
		public string Body { get; set; }
		public string ErrorMessage { get; set; }
	}
}
