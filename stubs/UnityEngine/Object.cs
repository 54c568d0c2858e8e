// Engine stand-in: Object, the base of every engine object (engine-style null, Destroy, Instantiate, Find).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Object
	{
		static int s_NextId;
		readonly int m_InstanceId = ++s_NextId;
		string m_Name = "";
		internal bool m_Destroyed;
		/// True for loaded assets (prefab templates, asset ScriptableObjects): no lifecycle, not in scenes.
		internal bool m_IsAsset;

		public virtual string name { get { return m_Name; } set { m_Name = value; } }
		public HideFlags hideFlags { get; set; }
		public int GetInstanceID() { return m_InstanceId; }
		public override int GetHashCode() { return m_InstanceId; }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		static bool IsAlive(Object o) { return (object)o != null && !o.m_Destroyed; }
		public override bool Equals(object other)
		{
			if (other != null && !(other is Object)) return false;
			return this == (Object)other;
		}
		public static bool operator ==(Object x, Object y)
		{
			if ((object)x == null || (object)y == null) return !IsAlive(x) && !IsAlive(y);
			return ReferenceEquals(x, y);
		}
		public static bool operator !=(Object x, Object y) { return !(x == y); }
		public static implicit operator bool(Object o) { return IsAlive(o); }

		// Destroy: at the end of the frame (or after t seconds); DestroyImmediate: now.
		public static void Destroy(Object obj, float t = 0f) { if (IsAlive(obj)) EngineLoop.QueueDestroy(obj, t); }
		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets = false) { EngineLoop.DestroyNow(obj, allowDestroyingAssets); }
		/// <summary>
		/// For a child, this moves its whole root hierarchy here; Unity accepts only root
		/// GameObjects or components on them and otherwise just logs a warning.
		/// </summary>
		public static void DontDestroyOnLoad(Object target)
		{
			GameObject lGo = target as GameObject ?? (target is Component ? ((Component)target).gameObject : null);
			if (lGo != null) lGo.transform.root.gameObject.m_Scene = SceneManagement.SceneManager.DontDestroyScene;
		}

		// Instantiate: copies a GameObject hierarchy (from it or one of its components) or a ScriptableObject.
		public static Object Instantiate(Object original) { return ObjectCloner.Clone(original, null, false, null, null); }
		public static Object Instantiate(Object original, Transform parent) { return ObjectCloner.Clone(original, parent, false, null, null); }
		public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace) { return ObjectCloner.Clone(original, parent, instantiateInWorldSpace, null, null); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return ObjectCloner.Clone(original, null, true, position, rotation); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent) { return ObjectCloner.Clone(original, parent, true, position, rotation); }
		public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }
		public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Instantiate((Object)original, parent); }
		public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object { return (T)Instantiate((Object)original, parent, worldPositionStays); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Instantiate((Object)original, position, rotation); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object { return (T)Instantiate((Object)original, position, rotation, parent); }

		// Find: objects in the loaded scenes on active GameObjects (components, GameObjects, ScriptableObjects).
		internal static IEnumerable<Object> AllObjects(bool includeInactive, bool includeAssets)
		{
			foreach (GameObject lGo in EngineLoop.s_GameObjects.ToArray())
			{
				if (lGo.m_Destroyed || (!includeAssets && lGo.m_IsAsset) || (!includeInactive && !lGo.activeInHierarchy)) continue;
				yield return lGo;
				foreach (Component lC in lGo.m_Components.ToArray()) yield return lC;
			}
			foreach (ScriptableObject lSo in EngineLoop.s_ScriptableObjects.ToArray())
				if (!lSo.m_Destroyed && (includeAssets || !lSo.m_IsAsset)) yield return lSo;
		}
		public static Object FindObjectOfType(Type type) { return AllObjects(false, false).FirstOrDefault(type.IsInstanceOfType); }
		public static T[] FindObjectsOfType<T>() where T : Object { return AllObjects(false, false).OfType<T>().ToArray(); }
		public static T FindObjectOfType<T>() where T : Object { return AllObjects(false, false).OfType<T>().FirstOrDefault(); }
	}
}
