// Server stand-in: the account server's endpoint (legoid/token/<experience>.json): the account a request bears (its
// bearer) gets a token an experience, made at its first request and kept while the server runs.
using System;
using System.Collections.Generic;
using System.Net;
using System.Text;

public partial class GameServers
{
	private const string TOKEN_PREFIX = "legoid/token/";
	private const string ACCOUNT_BEARER = "Bearer ";

	/// <summary>
	/// Token by account and experience.
	/// </summary>
	private readonly Dictionary<string, string> m_Tokens = new Dictionary<string, string>();

	/// <summary>
	/// The body for an account server path, null when it is not one or the request bears no account.
	/// </summary>
	private byte[] AnswerAccount(string aPath, HttpListenerRequest aRequest)
	{
		string lAuthorization = aRequest.Headers["Authorization"];
		if (!aPath.StartsWith(TOKEN_PREFIX) || lAuthorization == null || !lAuthorization.StartsWith(ACCOUNT_BEARER))
		{
			return null;
		}
		string lKey = lAuthorization.Substring(ACCOUNT_BEARER.Length) + "/" + aPath.Substring(TOKEN_PREFIX.Length);
		string lToken;
		lock (m_Tokens)
		{
			if (!m_Tokens.TryGetValue(lKey, out lToken))
			{
				m_Tokens[lKey] = lToken = Guid.NewGuid().ToString("N");
			}
		}
		return Encoding.UTF8.GetBytes("{\"Token\": \"" + lToken + "\"}");
	}
}
