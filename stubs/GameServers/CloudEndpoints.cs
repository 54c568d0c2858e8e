// Server stand-in: the game server's cloud endpoints (game/...): the server clock, the weekly event and gauntlet
// resets and boss from the data folder's Cloud/events.json, the leaderboards from Cloud/leaderboard.json and the
// times posted by each account, and the saves posted per account (the bearer token, or the id of save/debug/{id}),
// each kept as a file in the saves folder the server is given.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using I2.Loc.SimpleJSON;

public partial class GameServers
{
	private const string GAME_PREFIX = "game/";
	private const string SAVE_FILE = "save.txt";
	private const string TIMES_FILE = "times.json";
	private static readonly DateTime EPOCH = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

	private string m_SaveFolder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "GameServersSaves");

	/// <summary>
	/// aSaveFolder keeps what the accounts post (saves, gauntlet times).
	/// </summary>
	public GameServers(string aDataFolder, string aPlatform, string aSaveFolder) : this(aDataFolder, aPlatform)
	{
		m_SaveFolder = aSaveFolder;
	}

	/// <summary>
	/// The body for a game server path, null when it is not one of these endpoints or has nothing to give.
	/// </summary>
	private byte[] AnswerCloud(string aPath, HttpListenerRequest aRequest)
	{
		if (!aPath.StartsWith(GAME_PREFIX))
		{
			return null;
		}
		string lResource = aPath.Substring(GAME_PREFIX.Length);
		bool lPost = aRequest.HttpMethod == "POST";
		string lAccount = lResource.StartsWith("save/debug/") ? lResource.Substring("save/debug/".Length) : BearerToken(aRequest);
		string lMission = aRequest.QueryString["mission"];
		switch (lResource.StartsWith("save/debug/") ? "save/debug" : lResource)
		{
			case "time":
				return Json("{{\"time\": {0}}}", Milliseconds(DateTime.UtcNow));
			case "leaderboard/reset":
				return Json("{{\"nextReset\": {0}}}", Milliseconds(NextReset()));
			case "monstrox":
				JSONArray lBosses = Events["bosses"].AsArray;
				return Json("{{\"nextReset\": {0}, \"bossId\": {1}}}", Milliseconds(NextReset()), lBosses[Week % lBosses.Count].AsInt);
			case "leaderboard/board":
				return Json("{{\"scores\": [{0}]}}", string.Join(", ", Board(lMission).Select(e => e.Value.ToString()).ToArray()));
			case "leaderboard":
				if (!IsAccount(lAccount))
				{
					return null;
				}
				if (lPost)
				{
					Directory.CreateDirectory(Path.Combine(m_SaveFolder, lAccount));
					File.WriteAllText(AccountFile(lAccount, TIMES_FILE), ReadBody(aRequest));
					return Json("{\"statusCode\": 0}");
				}
				return lMission == null ? Rank(lAccount) : Entry(Board(lMission).FirstOrDefault(e => e.Key == lAccount).Value);
			case "save/v2":
			case "save/debug":
				if (!IsAccount(lAccount))
				{
					return null;
				}
				if (lPost)
				{
					Directory.CreateDirectory(Path.Combine(m_SaveFolder, lAccount));
					File.WriteAllText(AccountFile(lAccount, SAVE_FILE), ReadBody(aRequest));
					return Json("{\"statusCode\": 0}");
				}
				return File.Exists(AccountFile(lAccount, SAVE_FILE)) ? File.ReadAllBytes(AccountFile(lAccount, SAVE_FILE)) : null;
		}
		return null;
	}

	private static string BearerToken(HttpListenerRequest aRequest)
	{
		string lAuthorization = aRequest.Headers["Authorization"];
		return lAuthorization != null && lAuthorization.StartsWith("Bearer ") ? lAuthorization.Substring("Bearer ".Length) : null;
	}

	/// <summary>
	/// An account names a folder of the saves folder: not empty, no path characters.
	/// </summary>
	private static bool IsAccount(string aAccount)
	{
		return !string.IsNullOrEmpty(aAccount) && aAccount.IndexOfAny(Path.GetInvalidFileNameChars()) < 0 && aAccount != "." && aAccount != "..";
	}

	private string AccountFile(string aAccount, string aFile)
	{
		return Path.Combine(Path.Combine(m_SaveFolder, aAccount), aFile);
	}

	private static string ReadBody(HttpListenerRequest aRequest)
	{
		using (StreamReader lReader = new StreamReader(aRequest.InputStream, Encoding.UTF8))
		{
			return lReader.ReadToEnd();
		}
	}

	private static byte[] Json(string aFormat, params object[] aArgs)
	{
		return Encoding.UTF8.GetBytes(aArgs.Length == 0 ? aFormat : string.Format(CultureInfo.InvariantCulture, aFormat, aArgs));
	}

	private static long Milliseconds(DateTime aTime)
	{
		return (long)(aTime - EPOCH).TotalMilliseconds;
	}

	private JSONNode Events
	{
		get { return JSON.Parse(File.ReadAllText(Path.Combine(m_DataFolder, "Cloud/events.json"))); }
	}

	private DateTime WeekStart
	{
		get { return DateTime.Parse(Events["weekStart"].Value, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal); }
	}

	private int WeekDays
	{
		get { return Events["weekDays"].AsInt; }
	}

	/// <summary>
	/// The number of the current week of the events' calendar, from 0.
	/// </summary>
	private int Week
	{
		get { return (int)((DateTime.UtcNow - WeekStart).TotalDays / WeekDays); }
	}

	/// <summary>
	/// The end of the current week of the events' calendar.
	/// </summary>
	private DateTime NextReset()
	{
		return WeekStart.AddDays((Week + 1) * WeekDays);
	}

	/// <summary>
	/// The gauntlet times an account posted ({"times": [...]}), empty when it posted none.
	/// </summary>
	private List<int> Times(string aAccount)
	{
		string lFile = AccountFile(aAccount, TIMES_FILE);
		JSONNode lPosted = File.Exists(lFile) ? JSON.Parse(File.ReadAllText(lFile)) : null;
		JSONArray lTimes = lPosted != null ? lPosted["times"].AsArray : null;
		return lTimes == null ? new List<int>() : lTimes.Cast<JSONNode>().Select(t => t.AsInt).ToList();
	}

	/// <summary>
	/// The board of one mission, each entry with its account (none for the stored ones): the stored entries and every
	/// account that posted times (its score the sum of its times), fastest first, each with its rank.
	/// </summary>
	private List<KeyValuePair<string, JSONNode>> Board(string aMission)
	{
		JSONNode lStored = JSON.Parse(File.ReadAllText(Path.Combine(m_DataFolder, "Cloud/leaderboard.json")))[aMission ?? string.Empty];
		List<KeyValuePair<string, JSONNode>> lEntries = lStored.AsArray == null ? new List<KeyValuePair<string, JSONNode>>()
			: lStored.AsArray.Cast<JSONNode>().Select(e => new KeyValuePair<string, JSONNode>(null, e)).ToList();
		if (Directory.Exists(m_SaveFolder))
		{
			foreach (string lFolder in Directory.GetDirectories(m_SaveFolder))
			{
				string lAccount = Path.GetFileName(lFolder);
				List<int> lTimes = Times(lAccount);
				if (lTimes.Count > 0)
				{
					JSONClass lEntry = new JSONClass();
					lEntry["username"] = lAccount;
					lEntry["score"] = lTimes.Sum().ToString(CultureInfo.InvariantCulture);
					lEntry["powers"] = new JSONArray();
					lEntries.Add(new KeyValuePair<string, JSONNode>(lAccount, lEntry));
				}
			}
		}
		lEntries = lEntries.OrderBy(e => e.Value["score"].AsInt).ToList();
		for (int i = 0; i < lEntries.Count; i++)
		{
			lEntries[i].Value["rank"] = (i + 1).ToString(CultureInfo.InvariantCulture);
		}
		return lEntries;
	}

	private static byte[] Entry(JSONNode aEntry)
	{
		return aEntry == null ? null : Encoding.UTF8.GetBytes(aEntry.ToString());
	}

	/// <summary>
	/// The account's gauntlet times and its rank among the accounts that posted times, by the sum of their times.
	/// </summary>
	private byte[] Rank(string aAccount)
	{
		List<int> lTimes = Times(aAccount);
		int lRank = 0;
		if (lTimes.Count > 0)
		{
			List<int> lSums = Directory.GetDirectories(m_SaveFolder).Select(f => Times(Path.GetFileName(f))).Where(t => t.Count > 0).Select(t => t.Sum()).ToList();
			lRank = lSums.Count(s => s < lTimes.Sum()) + 1;
		}
		return Json("{{\"rank\": {0}, \"times\": [{1}]}}", lRank, string.Join(", ", lTimes.Select(t => t.ToString(CultureInfo.InvariantCulture)).ToArray()));
	}
}
