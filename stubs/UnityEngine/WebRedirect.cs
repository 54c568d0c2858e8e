// Engine stand-in setting (no engine counterpart): URL prefixes that the web transfers (WWW, UnityWebRequest) send
// to another address, so a host or a test points a server the code names at a local stand-in.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class WebRedirect
	{
		static readonly Dictionary<string, string> s_Prefixes = new Dictionary<string, string>();

		public static void Add(string fromPrefix, string toPrefix) { lock (s_Prefixes) s_Prefixes[fromPrefix] = toPrefix; }
		public static void Clear() { lock (s_Prefixes) s_Prefixes.Clear(); }

		internal static string Apply(string url)
		{
			lock (s_Prefixes)
				foreach (KeyValuePair<string, string> lPair in s_Prefixes)
					if (url.StartsWith(lPair.Key, StringComparison.OrdinalIgnoreCase)) return lPair.Value + url.Substring(lPair.Key.Length);
			return url;
		}
	}
}
