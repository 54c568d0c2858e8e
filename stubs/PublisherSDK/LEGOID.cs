// Stand-in for the account (sign-in) SDK: a sign-in service over an account store (a plain file in persistent data,
// one account a line: name, tab, id) and a session file naming the signed-in account; signed out until a call signs
// in. Register makes an account and signs it in, Login signs in the last account made (refused without one), each
// answering from its page on the next frame (the app loses focus while the page is up, as on a device); no account
// service is reached. Web requests are plain HTTP requests, bearing the signed-in account unless the caller gives an
// Authorization header.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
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
		private const string ACCOUNT_NAME_PREFIX = "Player";

		private static string Folder { get { return Path.Combine(Application.persistentDataPath, "PublisherSDK"); } }
		private static string AccountsFile { get { return Path.Combine(Folder, "Accounts.txt"); } }
		private static string SessionFile { get { return Path.Combine(Folder, "Session.txt"); } }

		public bool LoggedIn { get { return SignedInAccount != null; } }
		public IProfileService ProfileService { get { return this; } }

		public UserProfile UserProfile
		{
			get
			{
				string[] lAccount = SignedInAccount;
				return lAccount == null ? new UserProfile() : new UserProfile { Username = lAccount[0], Authenticated = true };
			}
		}

		public void CheckValidCachedSession(Action<bool, AuthorizationLevel> aCallback) { aCallback(LoggedIn, Level); }

		public void Login(Action<bool, AuthorizationLevel> aCallback)
		{
			SignInPage.Show(() =>
			{
				string[] lAccount = Accounts.LastOrDefault();
				if (lAccount != null)
				{
					File.WriteAllText(SessionFile, lAccount[1]);
				}
				Debug.Log(lAccount != null ? "LEGOID: signed in as " + lAccount[0] : "LEGOID: sign-in refused, no account");
				aCallback(lAccount != null, Level);
			});
		}

		public void Register(Action<bool, AuthorizationLevel> aCallback)
		{
			SignInPage.Show(() =>
			{
				string lId = Guid.NewGuid().ToString("N");
				string lName = ACCOUNT_NAME_PREFIX + (Accounts.Count() + 1);
				Directory.CreateDirectory(Folder);
				File.AppendAllText(AccountsFile, lName + "\t" + lId + "\n");
				File.WriteAllText(SessionFile, lId);
				Debug.Log("LEGOID: registered and signed in as " + lName);
				aCallback(true, Level);
			});
		}

		public void Logout(Action<bool> aCallback)
		{
			File.Delete(SessionFile);
			Debug.Log("LEGOID: signed out");
			aCallback(true);
		}

		/// The request runs at once (GET, or POST with a body); an HTTP error comes back as the error message.
		public void PerformWebRequest(string aUrl, HttpMethod aMethod, Action<bool, IHTTPResponse> aCallback, byte[] aBody = null,
			Dictionary<string, string> aHeaders = null, string aContentType = null, bool aUseCache = true, AuthorizationLevel aAuthorizationLevel = AuthorizationLevel.ANONYMOUS)
		{
			Dictionary<string, string> lHeaders = new Dictionary<string, string>(aHeaders ?? new Dictionary<string, string>());
			string[] lAccount = SignedInAccount;
			if (lAccount != null && !lHeaders.ContainsKey("Authorization"))
			{
				lHeaders["Authorization"] = "Bearer " + lAccount[1];
			}
			WWW lRequest = new WWW(aUrl, aBody, lHeaders);
			aCallback(true, new HTTPResponse { Body = lRequest.text, ErrorMessage = lRequest.error ?? string.Empty });
		}

		private AuthorizationLevel Level { get { return LoggedIn ? AuthorizationLevel.AUTHENTICATED : AuthorizationLevel.ANONYMOUS; } }

		/// <summary>
		/// The service's sign-in page: it closes on the frame after it is shown and gives its answer. The app loses focus
		/// while it is up and gets it back when it closes.
		/// </summary>
		private class SignInPage : MonoBehaviour
		{
			private Action m_Answer;

			internal static void Show(Action aAnswer)
			{
				SetFocus(false);
				new GameObject("SignInPage").AddComponent<SignInPage>().m_Answer = aAnswer;
			}

			private void Update()
			{
				Destroy(gameObject);
				SetFocus(true);
				m_Answer();
			}

			private static void SetFocus(bool aFocus)
			{
				foreach (GameObject lObject in FindObjectsOfType<GameObject>())
				{
					lObject.SendMessage("OnApplicationFocus", aFocus, SendMessageOptions.DontRequireReceiver);
				}
			}
		}

		/// Name and id of each stored account, oldest first.
		private static IEnumerable<string[]> Accounts
		{
			get { return File.Exists(AccountsFile) ? File.ReadAllLines(AccountsFile).Select(l => l.Split('\t')) : Enumerable.Empty<string[]>(); }
		}

		private static string[] SignedInAccount
		{
			get
			{
				string lId = File.Exists(SessionFile) ? File.ReadAllText(SessionFile) : null;
				return Accounts.FirstOrDefault(a => a[1] == lId);
			}
		}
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
