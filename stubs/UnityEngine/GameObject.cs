// Engine stand-in: GameObject, a named node holding components, with active state, tag, layer and scene.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> m_Components = new List<Component>();
		internal Transform m_Transform;
		internal SceneManagement.Scene m_Scene;
		internal bool m_ActiveSelf = true;
		internal bool m_Destroying;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			m_Scene = SceneManagement.SceneManager.GetActiveScene();
			EngineLoop.s_GameObjects.Add(this);
			m_Transform = (Transform)AddComponentInternal(typeof(Transform), false);
			foreach (Type lType in components) AddComponent(lType);
		}

		public Transform transform { get { return m_Transform; } }
		public GameObject gameObject { get { return this; } }
		/// <summary>
		/// Takes any value here; Unity logs an error and keeps the old layer when the value is
		/// outside 0 to 31.
		/// </summary>
		public int layer { get; set; }
		/// <summary>
		/// Accepts any string here; Unity throws when it is set to a tag that is not defined.
		/// </summary>
		public string tag { get; set; } = "Untagged";
		/// <summary>
		/// Plain string equality here; Unity logs an error when the tag is not defined.
		/// </summary>
		public bool CompareTag(string tag) { return this.tag == tag; }

		// Active state: SetActive runs Awake/OnEnable/OnDisable on the part of the hierarchy it turns on or off.
		public bool activeSelf { get { return m_ActiveSelf; } }
		public bool activeInHierarchy { get { return m_ActiveSelf && (m_Transform.parent == null || m_Transform.parent.gameObject.activeInHierarchy); } }
		/// Live: in a scene, active in the hierarchy and not being destroyed (lifecycle messages are sent).
		internal bool IsLive { get { return !m_Destroyed && !m_Destroying && !m_IsAsset && activeInHierarchy; } }
		public void SetActive(bool value)
		{
			if (m_ActiveSelf == value) return;
			m_ActiveSelf = value;
			EngineLoop.Sync(this);
		}

		// Components.
		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type componentType) { return AddComponentInternal(componentType, true); }
		internal Component AddComponentInternal(Type type, bool sync)
		{
			if (typeof(Transform).IsAssignableFrom(type) && m_Transform != null)
			{
				if (type.IsInstanceOfType(m_Transform)) return m_Transform;
				Transform lNew = (Transform)Activator.CreateInstance(type, true);
				lNew.m_GameObject = this;
				lNew.m_IsAsset = m_IsAsset;
				m_Transform.ReplaceWith(lNew);
				m_Components[m_Components.IndexOf(m_Transform)] = lNew;
				m_Transform = lNew;
				return lNew;
			}
			// Only the first type named by each RequireComponent is added here; Unity adds all the
			// types it names.
			foreach (RequireComponent lRequire in type.GetCustomAttributes(typeof(RequireComponent), true))
				if (lRequire.m_Type0 != null && !lRequire.m_Type0.IsAbstract && GetComponent(lRequire.m_Type0) == null) AddComponentInternal(lRequire.m_Type0, sync);
			// No DisallowMultipleComponent check here, so a second such component is added,
			// whereas Unity logs an error and returns null.
			Component lComp = (Component)Activator.CreateInstance(type, true);
			lComp.m_GameObject = this;
			lComp.m_IsAsset = m_IsAsset;
			m_Components.Add(lComp);
			if (lComp is MonoBehaviour) EngineLoop.s_Behaviours.Add((MonoBehaviour)lComp);
			if (sync && lComp is MonoBehaviour) ((MonoBehaviour)lComp).SyncState();
			return lComp;
		}

		public T GetComponent<T>() { return m_Components.OfType<T>().FirstOrDefault(); }
		public Component GetComponent(Type type) { return m_Components.FirstOrDefault(type.IsInstanceOfType); }
		public T[] GetComponents<T>() { return m_Components.OfType<T>().ToArray(); }

		/// This object then its children, depth first; inactive ones only when asked.
		internal IEnumerable<GameObject> Hierarchy(bool includeInactive)
		{
			if (!includeInactive && !m_ActiveSelf) yield break;
			yield return this;
			for (int i = 0; i < m_Transform.childCount; i++)
				foreach (GameObject lGo in m_Transform.GetChild(i).gameObject.Hierarchy(includeInactive)) yield return lGo;
		}
		IEnumerable<Component> InChildren(bool includeInactive)
		{
			if (!includeInactive && !activeInHierarchy) return Enumerable.Empty<Component>();
			return Hierarchy(includeInactive).SelectMany(g => g.m_Components).ToList();
		}
		IEnumerable<Component> InParent(bool includeInactive)
		{
			List<Component> lList = new List<Component>();
			for (Transform t = m_Transform; t != null; t = t.parent)
				if (includeInactive || t.gameObject.activeInHierarchy) lList.AddRange(t.gameObject.m_Components);
			return lList;
		}
		public T GetComponentInChildren<T>(bool includeInactive = false) { return InChildren(includeInactive).OfType<T>().FirstOrDefault(); }
		public Component GetComponentInChildren(Type type, bool includeInactive = false) { return InChildren(includeInactive).FirstOrDefault(type.IsInstanceOfType); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return InChildren(includeInactive).OfType<T>().ToArray(); }
		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) { return InChildren(includeInactive).Where(type.IsInstanceOfType).ToArray(); }
		public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) { results.Clear(); results.AddRange(InChildren(includeInactive).OfType<T>()); }
		public T GetComponentInParent<T>(bool includeInactive = false) { return InParent(includeInactive).OfType<T>().FirstOrDefault(); }
		public Component GetComponentInParent(Type type, bool includeInactive = false) { return InParent(includeInactive).FirstOrDefault(type.IsInstanceOfType); }
		public T[] GetComponentsInParent<T>(bool includeInactive = false) { return InParent(includeInactive).OfType<T>().ToArray(); }

		// Messages: every MonoBehaviour of the object (and of its parents for SendMessageUpwards) with a method of that name.
		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			Send(new[] { this }, methodName, value, options);
		}
		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
		public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			List<GameObject> lList = new List<GameObject>();
			for (Transform t = m_Transform; t != null; t = t.parent) lList.Add(t.gameObject);
			Send(lList, methodName, value, options);
		}
		static void Send(IEnumerable<GameObject> objects, string methodName, object value, SendMessageOptions options)
		{
			bool lFound = false;
			foreach (GameObject lGo in objects)
			{
				if (!lGo.activeInHierarchy) continue;
				foreach (MonoBehaviour lMb in lGo.m_Components.OfType<MonoBehaviour>().ToArray())
					lFound |= lMb.SendLifecycle(methodName, value, true);
			}
			if (!lFound && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		// Find among active objects: by name, or by path "a/b/c" from a root.
		public static GameObject Find(string name)
		{
			GameObject[] lLive = EngineLoop.s_GameObjects.Where(g => g.IsLive).ToArray();
			if (name.Contains("/"))
			{
				string[] lParts = name.TrimStart('/').Split(new[] { '/' }, 2);
				foreach (GameObject lRoot in lLive.Where(g => g.transform.parent == null && g.name == lParts[0]))
				{
					Transform lFound = lParts.Length > 1 ? lRoot.transform.Find(lParts[1]) : lRoot.transform;
					if (lFound != null && lFound.gameObject.activeInHierarchy) return lFound.gameObject;
				}
				return null;
			}
			return lLive.FirstOrDefault(g => g.name == name);
		}
		/// <summary>
		/// Gives null for a tag that is not defined, and FindGameObjectsWithTag gives an empty
		/// array, unlike Unity, which throws.
		/// </summary>
		public static GameObject FindWithTag(string tag) { return EngineLoop.s_GameObjects.FirstOrDefault(g => g.IsLive && g.tag == tag); }
		public static GameObject FindGameObjectWithTag(string tag) { return FindWithTag(tag); }
		public static GameObject[] FindGameObjectsWithTag(string tag) { return EngineLoop.s_GameObjects.Where(g => g.IsLive && g.tag == tag).ToArray(); }
	}
}
