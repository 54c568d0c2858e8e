// Server stand-in: the redirect service (where2go), the game server (app config) and the asset server (ping file,
// language bundle config and bundles) the game reaches while it boots, on 127.0.0.1 at a free port (HttpListener on
// its own thread). The app config, the account service's application configuration and the bundles are files of a data folder (Assets/Servers), the bundles of a
// language in its folder (Bundles/<language>); a bundle file named with PLATFORM is listed under the platform's name
// (Localization-PLATFORM -> Localization-LinuxPlayer); a bundle's "guids" ({"path/Name": guid}) name the assets the config
// lists it holding. The bundle version is 1, or the setting GAME_SERVERS_BUNDLE_VERSION (a newer version makes the game
// update its bundles). Each request and its status are written to the console.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using BelmeZa;
using Newtonsoft.Json.Linq;

public partial class GameServers : IDisposable
{
	private const string PLATFORM_TOKEN = "PLATFORM";
	private const string BUNDLE_CONFIG_NAME = "AssetsBundle-Android.bytes";
	private const string VIDEO_FOLDER = "Videos";
	/// <summary>
	/// The bundle version the redirect answer announces and the bundle config carries.
	/// </summary>
	private static int BundleVersion
	{
		get
		{
			int lVersion;
			return int.TryParse(Environment.GetEnvironmentVariable("GAME_SERVERS_BUNDLE_VERSION"), out lVersion) ? lVersion : 1;
		}
	}

	private readonly string m_DataFolder;
	private readonly string m_Platform;
	private readonly HttpListener m_Listener = new HttpListener();

	public string Root { get; private set; }
	/// <summary>
	/// The base the game appends its version to (Where2GoManager's URLs).
	/// </summary>
	public string RedirectUrl { get { return Root + "/whereto/"; } }
	/// <summary>
	/// Answers 200 to this URL and anything under it, for connection checks.
	/// </summary>
	public string PingUrl { get { return Root + "/ping"; } }

	public GameServers(string aDataFolder, string aPlatform)
	{
		m_DataFolder = aDataFolder;
		m_Platform = aPlatform;
		TcpListener lPort = new TcpListener(IPAddress.Loopback, 0);
		lPort.Start();
		Root = "http://127.0.0.1:" + ((IPEndPoint)lPort.LocalEndpoint).Port;
		lPort.Stop();
		m_Listener.Prefixes.Add(Root + "/");
		m_Listener.Start();
		new Thread(Serve) { IsBackground = true, Name = "GameServers" }.Start();
	}

	private void Serve()
	{
		while (m_Listener.IsListening)
		{
			HttpListenerContext lContext;
			try
			{
				lContext = m_Listener.GetContext();
			}
			catch (Exception)
			{
				return;
			}
			byte[] lBody = null;
			try
			{
				lBody = Answer(Uri.UnescapeDataString(lContext.Request.Url.AbsolutePath).Trim('/'), lContext.Request);
			}
			catch (Exception e)
			{
				Console.WriteLine("GameServers: " + e.Message);
			}
			lContext.Response.StatusCode = lBody == null ? 404 : 200;
			Console.WriteLine("GameServers: " + lContext.Request.HttpMethod + " " + lContext.Request.Url.PathAndQuery + " -> " + lContext.Response.StatusCode);
			if (lBody != null)
			{
				lContext.Response.OutputStream.Write(lBody, 0, lBody.Length);
			}
			lContext.Response.Close();
		}
	}

	/// <summary>
	/// The body for a path, null for not found.
	/// </summary>
	private byte[] Answer(string aPath, HttpListenerRequest aRequest)
	{
		byte[] lCloud = AnswerCloud(aPath, aRequest);
		if (lCloud != null)
		{
			return lCloud;
		}
		string[] lParts = aPath.Split(new[] { '/' }, 5);
		// A fixed host the code names comes as ping/<host>/<path>: a path served here is answered, anything else is a
		// connection check.
		if (lParts[0] == "ping")
		{
			return (lParts.Length > 2 ? Answer(aPath.Split(new[] { '/' }, 3)[2], aRequest) : null) ?? Encoding.UTF8.GetBytes("OK");
		}
		if (lParts[0] == "legoid")
		{
			return AnswerAccount(aPath, aRequest);
		}
		// go/<app>/<platform>/<version>: the account service's application configuration, its text in "configuration"
		if (lParts[0] == "go")
		{
			string lConfiguration = File.ReadAllText(Path.Combine(m_DataFolder, "AccountConfiguration.json"));
			return Encoding.UTF8.GetBytes("{\"configuration\": " + Newtonsoft.Json.JsonConvert.ToString(lConfiguration) + "}");
		}
		if (lParts[0] == "whereto")
		{
			return Encoding.UTF8.GetBytes(string.Format(
				"{{\"assetsEndPointUrl\": \"{0}/assets\", \"config\": {{\"gameserverURL\": \"{0}/game\", \"legoidserverURL\": \"{0}/legoid\", \"bundleversion\": {1}, " +
				"\"bundleDownloadTimeout\": 30, \"bundleSimultaneousDownload\": 1, \"displayedNewsItem\": 3, \"displayedVideoItems\": 3, " +
				"\"finalNodeActive\": false}}}}", Root, BundleVersion));
		}
		if (aPath == "game/appconfig")
		{
			return File.ReadAllBytes(Path.Combine(m_DataFolder, "appconfig.json"));
		}
		// assets/Videos/<file>: the videos the game caches
		if (lParts[0] == "assets" && lParts.Length == 3 && lParts[1] == VIDEO_FOLDER)
		{
			string lVideo = Path.Combine(Path.Combine(m_DataFolder, VIDEO_FOLDER), lParts[2]);
			return File.Exists(lVideo) ? File.ReadAllBytes(lVideo) : null;
		}
		// assets/LanguageBundles/FileToPing.txt, assets/LanguageBundles/<language>/V<version>/<file>
		if (lParts[0] != "assets" || lParts.Length < 3 || lParts[1] != "LanguageBundles")
		{
			return null;
		}
		if (lParts.Length == 3)
		{
			return lParts[2] == "FileToPing.txt" ? Encoding.UTF8.GetBytes("OK") : null;
		}
		if (lParts.Length < 5)
		{
			return null;
		}
		string lFolder = BundleFolder(lParts[2]);
		if (lParts[4] == BUNDLE_CONFIG_NAME)
		{
			return BundleConfig(lFolder);
		}
		string lFile = Path.Combine(lFolder, lParts[4].Replace(m_Platform, PLATFORM_TOKEN));
		return File.Exists(lFile) ? File.ReadAllBytes(lFile) : null;
	}

	private string BundleFolder(string aLanguage)
	{
		return Path.Combine(Path.Combine(m_DataFolder, "Bundles"), aLanguage);
	}

	/// <summary>
	/// The config ResourcesLoader reads: every bundle file of a language's folder with its size and MD5, at the bundle
	/// version.
	/// </summary>
	private byte[] BundleConfig(string aFolder)
	{
		AssetBundleData lConfig = new AssetBundleData { m_BundleVersion = BundleVersion };
		foreach (string lFile in Directory.GetFiles(aFolder, "*.assetbundle", SearchOption.AllDirectories))
		{
			byte[] lBytes = File.ReadAllBytes(lFile);
			string lPath = lFile.Substring(aFolder.Length + 1).Replace('\\', '/').Replace(PLATFORM_TOKEN, m_Platform);
			BundleInfos lInfos = new BundleInfos(lPath, BundleVersion, lBytes.Length, ObreVik.MD5Hash.GetHash(lBytes), false, 0, string.Empty);
			JObject lBundle = JObject.Parse(Encoding.UTF8.GetString(lBytes));
			foreach (JProperty lGuid in (lBundle["guids"] as JObject ?? new JObject()).Properties())
			{
				lInfos.m_BundleData.Add(new BundleData { m_RData = AssetRData((string)lGuid.Value, lGuid.Name, lBundle["assets"][lGuid.Name]) });
			}
			lConfig.m_AssetBundleInfos.Add(lInfos);
		}
		using (MemoryStream lStream = new MemoryStream())
		{
			using (BinaryWriter lWriter = new BinaryWriter(lStream))
			{
				lConfig.Write(lWriter);
			}
			return lStream.ToArray();
		}
	}

	/// <summary>
	/// The RData of a bundle's asset: its GUID, path and name, and its type (a ScriptableObject's type, a prefab's GameObject,
	/// a string's TextAsset).
	/// </summary>
	private static RData AssetRData(string aGuid, string aAssetPath, JToken aAsset)
	{
		int lSlash = aAssetPath.LastIndexOf('/');
		string lType = aAsset.Type == JTokenType.String ? "UnityEngine.TextAsset" : aAsset["objects"] != null ? "UnityEngine.GameObject" : (string)aAsset["type"];
		using (MemoryStream lStream = new MemoryStream())
		{
			BinaryWriter lWriter = new BinaryWriter(lStream);
			foreach (string lField in new[] { aGuid, lSlash < 0 ? string.Empty : aAssetPath.Substring(0, lSlash), aAssetPath.Substring(lSlash + 1), lType })
			{
				OptimizedSerialization.OptzSerializer<string>.Write(lWriter, lField);
			}
			lWriter.Flush();
			lStream.Position = 0;
			RData lData = new RData(string.Empty);
			lData.Read(new BinaryReader(lStream));
			return lData;
		}
	}

	public void Dispose()
	{
		m_Listener.Close();
	}
}
