// Engine stand-in: SceneManager. Scenes hold no written content: loading a single scene destroys the objects
// not kept by DontDestroyOnLoad and raises the events; loads finish in the next frame.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
		internal sealed class SceneData { internal string m_Name; internal int m_BuildIndex; internal bool m_Loaded; }
		internal const string BootSceneName = "Boot";
		internal static readonly Dictionary<int, SceneData> s_Scenes = new Dictionary<int, SceneData>();
		static readonly List<int> s_Loaded = new List<int>();
		static readonly List<string> s_BuildNames = new List<string> { BootSceneName };
		static int s_Active, s_NextHandle = 1;
		static readonly Scene s_DontDestroy = NewScene("DontDestroyOnLoad", -1);

		public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
		public static event UnityAction<Scene> sceneUnloaded;
		public static event UnityAction<Scene, Scene> activeSceneChanged;

		static SceneManager() { Reset(); }
		internal static Scene DontDestroyScene { get { return s_DontDestroy; } }
		internal static void Reset()
		{
			foreach (int lHandle in s_Loaded) s_Scenes[lHandle].m_Loaded = false;
			s_Loaded.Clear();
			Scene lBoot = NewScene(BootSceneName, 0);
			s_Loaded.Add(lBoot.m_Handle);
			s_Active = lBoot.m_Handle;
		}
		static Scene NewScene(string name, int buildIndex)
		{
			int lHandle = s_NextHandle++;
			s_Scenes[lHandle] = new SceneData { m_Name = name, m_BuildIndex = buildIndex, m_Loaded = true };
			return new Scene(lHandle);
		}

		public static int sceneCount { get { return s_Loaded.Count; } }
		public static int sceneCountInBuildSettings { get { return s_BuildNames.Count; } }
		public static Scene GetActiveScene() { return new Scene(s_Active); }
		public static bool SetActiveScene(Scene scene)
		{
			if (!scene.isLoaded) return false;
			Scene lOld = GetActiveScene();
			s_Active = scene.m_Handle;
			if (activeSceneChanged != null && lOld != scene) activeSceneChanged(lOld, scene);
			return true;
		}
		public static Scene GetSceneAt(int index) { return new Scene(s_Loaded[index]); }
		public static Scene GetSceneByName(string name) { return new Scene(s_Loaded.FirstOrDefault(h => s_Scenes[h].m_Name == name)); }
		public static Scene GetSceneByBuildIndex(int buildIndex) { return new Scene(s_Loaded.FirstOrDefault(h => s_Scenes[h].m_BuildIndex == buildIndex)); }

		public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) { LoadSceneAsync(sceneName, mode); }
		public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single) { LoadSceneAsync(sceneBuildIndex, mode); }
		public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single)
		{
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
			if (!s_BuildNames.Contains(sceneName)) s_BuildNames.Add(sceneName);
			Scene lOld = GetActiveScene();
			if (mode == LoadSceneMode.Single)
				foreach (int lHandle in s_Loaded.ToArray()) Unload(new Scene(lHandle));
			Scene lNew = NewScene(sceneName, s_BuildNames.IndexOf(sceneName));
			s_Loaded.Add(lNew.m_Handle);
			if (mode == LoadSceneMode.Single)
			{
				s_Active = lNew.m_Handle;
				Time.s_LevelLoad = Time.s_Time;
				if (activeSceneChanged != null) activeSceneChanged(lOld, lNew);
			}
			if (sceneLoaded != null) sceneLoaded(lNew, mode);
		}

		public static AsyncOperation UnloadSceneAsync(string sceneName) { return UnloadSceneAsync(GetSceneByName(sceneName)); }
		public static AsyncOperation UnloadSceneAsync(int sceneBuildIndex) { return UnloadSceneAsync(GetSceneByBuildIndex(sceneBuildIndex)); }
		public static AsyncOperation UnloadSceneAsync(Scene scene)
		{
			if (!scene.isLoaded) return null;
			AsyncOperation lOp = new AsyncOperation();
			lOp.Begin(() => Unload(scene));
			return lOp;
		}
		static void Unload(Scene scene)
		{
			if (!scene.isLoaded) return;
			foreach (GameObject lRoot in scene.GetRootGameObjects()) EngineLoop.DestroyNow(lRoot, false);
			s_Scenes[scene.m_Handle].m_Loaded = false;
			s_Loaded.Remove(scene.m_Handle);
			if (s_Active == scene.m_Handle && s_Loaded.Count > 0) s_Active = s_Loaded[0];
			if (sceneUnloaded != null) sceneUnloaded(scene);
		}
	}
}
