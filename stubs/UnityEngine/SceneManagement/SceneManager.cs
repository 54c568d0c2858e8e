// Engine stand-in: SceneManager. Loading a single scene destroys the objects not kept by DontDestroyOnLoad; a scene
// holds the objects of Resources "Scenes/<name>" (each child of its root one root object, made in order, references between them kept) when that
// file exists; loads finish in the next frame.
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
		internal const string BootSceneName = "Boot";
		const string ScenesFolder = "Scenes/";
		internal static readonly Dictionary<int, string> s_SceneNames = new Dictionary<int, string>();
		static readonly List<int> s_Loaded = new List<int>();
		static readonly List<string> s_BuildNames = new List<string> { BootSceneName };
		static int s_Active, s_NextHandle = 1;
		static readonly Scene s_DontDestroy = NewScene("DontDestroyOnLoad");

		static SceneManager() { Reset(); }
		internal static Scene DontDestroyScene { get { return s_DontDestroy; } }
		internal static void Reset()
		{
			s_Loaded.Clear();
			Scene lBoot = NewScene(BootSceneName);
			s_Loaded.Add(lBoot.m_Handle);
			s_Active = lBoot.m_Handle;
		}
		static Scene NewScene(string name)
		{
			int lHandle = s_NextHandle++;
			s_SceneNames[lHandle] = name;
			return new Scene(lHandle);
		}

		public static Scene GetActiveScene() { return new Scene(s_Active); }

		public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) { LoadSceneAsync(sceneName, mode); }
		public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single) { LoadSceneAsync(sceneBuildIndex, mode); }
		public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single)
		{
			// An index past the list loads a scene named "Scene" plus the index; Unity logs an
			// error.
			return LoadSceneAsync(sceneBuildIndex < s_BuildNames.Count ? s_BuildNames[sceneBuildIndex] : "Scene" + sceneBuildIndex, mode);
		}
		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
		{
			AsyncOperation lOp = new AsyncOperation();
			lOp.Begin(() => Load(sceneName, mode));
			return lOp;
		}
		static void Load(string sceneName, LoadSceneMode mode)
		{
			// Any name loads, empty when no file exists; Unity logs an error for scenes missing
			// from build settings.
			if (!s_BuildNames.Contains(sceneName)) s_BuildNames.Add(sceneName);
			if (mode == LoadSceneMode.Single)
				foreach (int lHandle in s_Loaded.ToArray()) Unload(new Scene(lHandle));
			Scene lNew = NewScene(sceneName);
			s_Loaded.Add(lNew.m_Handle);
			int lActive = s_Active;
			s_Active = lNew.m_Handle;
			GameObject lContent = Resources.Load<GameObject>(ScenesFolder + sceneName);
			if (lContent != null)
			{
				Transform lScene = lContent.transform;
				List<GameObject> lRoots = new List<GameObject>();
				for (int i = 0; i < lScene.childCount; i++) lRoots.Add(lScene.GetChild(i).gameObject);
				ObjectCloner.CloneRoots(lRoots);
			}
			if (mode == LoadSceneMode.Additive) s_Active = lActive;
		}

		static void Unload(Scene scene)
		{
			foreach (GameObject lRoot in scene.GetRootGameObjects()) EngineLoop.DestroyNow(lRoot, false);
			s_Loaded.Remove(scene.m_Handle);
			if (s_Active == scene.m_Handle && s_Loaded.Count > 0) s_Active = s_Loaded[0];
		}
	}
}
