// The Player: the host's part of the game's start. It makes the objects the boot scene holds (Resources
// "Boot/BootScene": each child is one root object of the scene, in the scene's order), starts the server stand-ins
// the boot talks to and points the game at them, runs the engine's frames and prints the log (the engine stand-in
// writes it to the console).
// Options: --frames N (most frames to run, default 6000), --fresh (start from empty persistent data), --save FILE (a
// save put in persistent data before the boot), --input FILE (steps run once the splash screen is ready, InputScript),
// --ini FILE (the debug ini put in persistent data before the boot).
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

public static class Program
{
	private const string BOOT_SCENE = "Boot/BootScene";
	/// <summary>
	/// The only https addresses left once the servers point at the stand-ins are fixed hosts the code names (the
	/// connection check): they are sent to the stand-in's ping.
	/// </summary>
	private const string FIXED_HOSTS_PREFIX = "https://";
	/// <summary>
	/// Frames run once the splash buttons are enabled, so the checks started then can end.
	/// </summary>
	private const int SETTLE_FRAMES = 30;

	public static int Main(string[] aArgs)
	{
		int vMaxFrames = 6000;
		string vInput = null;
		string vSave = null;
		string vIni = null;
		for (int i = 0; i < aArgs.Length; i++)
		{
			if (aArgs[i] == "--frames" && i + 1 < aArgs.Length)
			{
				vMaxFrames = int.Parse(aArgs[++i]);
			}
			else if (aArgs[i] == "--fresh" && Directory.Exists(Application.persistentDataPath))
			{
				Directory.Delete(Application.persistentDataPath, true);
			}
			else if (aArgs[i] == "--input" && i + 1 < aArgs.Length)
			{
				vInput = aArgs[++i];
			}
			else if (aArgs[i] == "--save" && i + 1 < aArgs.Length)
			{
				vSave = aArgs[++i];
			}
			else if (aArgs[i] == "--ini" && i + 1 < aArgs.Length)
			{
				vIni = aArgs[++i];
			}
		}
		if (vSave == null && vInput != null)
		{
			vSave = InputScript.GetSave(vInput);
		}
		if (vSave != null)
		{
			PutSave(vSave);
		}
		if (vIni != null)
		{
			PutIni(vIni);
		}

		using (GameServers vServers = new GameServers(Path.Combine(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Assets"), "Servers"), Application.platform.ToString()))
		{
			Where2GoManager.WHERE_2_GO_SSL_URL = vServers.RedirectUrl;
			Where2GoManager.WHERE_2_GO_REGULAR_URL = vServers.RedirectUrl;
			WebRedirect.Add(FIXED_HOSTS_PREFIX, vServers.PingUrl + "/");
			Console.WriteLine("Player: servers at " + vServers.Root + ", persistent data in " + Application.persistentDataPath);

			BelmeZa.ConsolePlusAppender.Attach();
			LoadBootScene();
			// The game turns its log off unless the debug file asks for it (Starter.Awake); the host keeps it on to print it.
			Debug.unityLogger.logEnabled = true;

			int vFrame = 0;
			int vReadyFrame = -1;
			while (vFrame < vMaxFrames && (vReadyFrame < 0 || vFrame < vReadyFrame + SETTLE_FRAMES))
			{
				EngineLoop.Step();
				vFrame++;
				if (vReadyFrame < 0 && IsSplashReady())
				{
					vReadyFrame = vFrame;
				}
			}
			Console.WriteLine(vReadyFrame < 0
				? string.Format("Player: the boot did not reach the splash screen in {0} frames.", vFrame)
				: string.Format("Player: the splash screen's buttons were enabled at frame {0} ({1:0.00} s); {2} frames run.", vReadyFrame, vReadyFrame * Time.fixedDeltaTime, vFrame));
			if (vReadyFrame < 0 || vInput == null)
			{
				return vReadyFrame < 0 ? 1 : 0;
			}
			string vError = InputScript.Run(vInput);
			Console.WriteLine(vError == null ? "Player: the input script is done." : "Player: the input script failed at " + vError);
			return vError == null ? 0 : 1;
		}
	}

	/// <summary>
	/// The save is the guest's, the player of a first launch, where the game keeps it (LocalStorage).
	/// </summary>
	private static void PutSave(string aSave)
	{
		string vPath = Path.Combine(Application.persistentDataPath, "Resources/Configs/GuestData.bytes");
		Directory.CreateDirectory(Path.GetDirectoryName(vPath));
		File.Copy(aSave, vPath, true);
	}

	/// <summary>
	/// The debug ini is read once, when ApplicationManager wakes (AppDebugIniUtility).
	/// </summary>
	private static void PutIni(string aIni)
	{
		string vPath = Path.Combine(Application.persistentDataPath, "Resources/AppDebug.ini");
		Directory.CreateDirectory(Path.GetDirectoryName(vPath));
		File.Copy(aIni, vPath, true);
	}

	/// <summary>
	/// The scene's root objects are made one after the other, so each one's Awake runs before the next is made.
	/// </summary>
	public static void LoadBootScene()
	{
		// The project's own layers (its tag manager): LayerConstants' ground and Fortrex, and the world map's obstacles.
		LayerMask.layerNames[LayerConstants.GROUND] = "Ground";
		LayerMask.layerNames[LayerConstants.FORTREX] = "Fortrex";
		LayerMask.layerNames[12] = "WorldMapObstacle";
		Transform vScene = Resources.Load<GameObject>(BOOT_SCENE).transform;
		for (int i = 0; i < vScene.childCount; i++)
		{
			GameObject vRoot = vScene.GetChild(i).gameObject;
			Object.Instantiate(vRoot).name = vRoot.name;
		}
	}

	private static bool IsSplashReady()
	{
		SplashScreen vSplash = Object.FindObjectOfType<SplashScreen>();
		return vSplash != null && ApplicationManager.IsInstantiated && ApplicationManager.Instance.m_GameLaunched && vSplash.m_Buttons.All(b => b.interactable);
	}
}
