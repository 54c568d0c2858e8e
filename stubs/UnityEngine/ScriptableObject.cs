// Engine stand-in: ScriptableObject, a data object; Awake/OnEnable on creation, OnDisable/OnDestroy on Destroy.
using System;
using System.Reflection;

namespace UnityEngine
{
	public class ScriptableObject : Object
	{
		public ScriptableObject() { EngineLoop.s_ScriptableObjects.Add(this); }

		public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
		public static ScriptableObject CreateInstance(string className)
		{
			Type lType = AssetFileLoader.ResolveType(className);
			return lType != null && typeof(ScriptableObject).IsAssignableFrom(lType) ? CreateInstance(lType) : null;
		}
		public static ScriptableObject CreateInstance(Type type)
		{
			ScriptableObject lSo = (ScriptableObject)Activator.CreateInstance(type, true);
			lSo.Wake();
			return lSo;
		}
		internal void Wake() { Send("Awake"); Send("OnEnable"); }

		/// Calls a parameterless message method of the object's type chain, private ones too (exceptions are logged).
		internal void Send(string method)
		{
			MethodInfo lMethod = MonoBehaviour.FindMethod(GetType(), method);
			if (lMethod == null || lMethod.GetParameters().Length > 0) return;
			try { lMethod.Invoke(this, null); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
		}
	}
}
