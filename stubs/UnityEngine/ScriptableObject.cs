// Engine stand-in: ScriptableObject, a data object; Awake/OnEnable on creation, OnDisable/OnDestroy on Destroy.
using System;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class ScriptableObject : Object
	{
		public ScriptableObject() { EngineLoop.s_ScriptableObjects.Add(this); }

		public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
		public static ScriptableObject CreateInstance(string className)
		{
			Type lType = AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null).ToArray(); } })
				.FirstOrDefault(t => (t.Name == className || t.FullName == className) && typeof(ScriptableObject).IsAssignableFrom(t));
			return lType == null ? null : CreateInstance(lType);
		}
		public static ScriptableObject CreateInstance(Type type)
		{
			ScriptableObject lSo = (ScriptableObject)Activator.CreateInstance(type, true);
			lSo.Wake();
			return lSo;
		}
		internal void Wake() { Send("Awake"); Send("OnEnable"); }

		/// Calls a message method declared on the object's type chain, private ones too (exceptions are logged).
		internal void Send(string method)
		{
			for (Type t = GetType(); t != typeof(ScriptableObject); t = t.BaseType)
			{
				MethodInfo lMethod = t.GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
				if (lMethod == null) continue;
				try { lMethod.Invoke(this, null); }
				catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
				return;
			}
		}
	}
}
