// Engine stand-in: Scene, a handle to a loaded (or once loaded) scene and its root objects.
using System.Linq;

namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		internal int m_Handle;
		internal Scene(int handle) { m_Handle = handle; }

		public string name { get { string lName; SceneManager.s_SceneNames.TryGetValue(m_Handle, out lName); return lName; } }
		public GameObject[] GetRootGameObjects()
		{
			int lHandle = m_Handle;
			return EngineLoop.s_GameObjects.Where(g => !g.m_Destroyed && !g.m_IsAsset && g.transform.parent == null && g.m_Scene.m_Handle == lHandle).ToArray();
		}

		public override bool Equals(object other) { return other is Scene && ((Scene)other).m_Handle == m_Handle; }
		public override int GetHashCode() { return m_Handle; }
	}
}
