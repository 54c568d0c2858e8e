// Engine stand-in: Scene, a handle to a loaded (or once loaded) scene; scenes hold no written content.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		internal int m_Handle;
		internal Scene(int handle) { m_Handle = handle; }

		SceneManager.SceneData Data { get { SceneManager.SceneData lData; SceneManager.s_Scenes.TryGetValue(m_Handle, out lData); return lData; } }
		public int handle { get { return m_Handle; } }
		public string name { get { return Data != null ? Data.m_Name : null; } }
		public string path { get { return Data != null ? "Assets/Scenes/" + Data.m_Name + ".unity" : null; } }
		public int buildIndex { get { return Data != null ? Data.m_BuildIndex : -1; } }
		public bool isLoaded { get { return Data != null && Data.m_Loaded; } }
		public bool IsValid() { return Data != null; }
		public int rootCount { get { return Roots().Count(); } }
		IEnumerable<GameObject> Roots()
		{
			int lHandle = m_Handle;
			return EngineLoop.s_GameObjects.Where(g => !g.m_Destroyed && !g.m_IsAsset && g.transform.parent == null && g.m_Scene.m_Handle == lHandle);
		}
		public GameObject[] GetRootGameObjects() { return Roots().ToArray(); }
		public void GetRootGameObjects(List<GameObject> rootGameObjects) { rootGameObjects.Clear(); rootGameObjects.AddRange(Roots()); }

		public static bool operator ==(Scene a, Scene b) { return a.m_Handle == b.m_Handle; }
		public static bool operator !=(Scene a, Scene b) { return a.m_Handle != b.m_Handle; }
		public override bool Equals(object other) { return other is Scene && ((Scene)other).m_Handle == m_Handle; }
		public override int GetHashCode() { return m_Handle; }
	}
}
