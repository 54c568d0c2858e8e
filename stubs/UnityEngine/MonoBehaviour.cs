// Engine stand-in: MonoBehaviour, a script component; lifecycle messages are found by reflection on the
// most-derived type (private and inherited too) and sent by EngineLoop; coroutines and Invoke.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal bool m_Awoken, m_Running, m_Started, m_Destroying, m_InAwake;
		internal readonly List<Coroutine> m_Coroutines = new List<Coroutine>();
		static readonly Dictionary<Type, Dictionary<string, MethodInfo>> s_Methods = new Dictionary<Type, Dictionary<string, MethodInfo>>();

		/// Brings Awake/OnEnable/OnDisable in line with the object's active state and the enabled flag.
		internal void SyncState()
		{
			if (m_Destroyed || m_InAwake) return;
			bool lLive = gameObject.IsLive && !m_Destroying;
			if (lLive && !m_Awoken)
			{
				m_Awoken = m_InAwake = true;
				try { SendLifecycle("Awake"); } finally { m_InAwake = false; }
				if (m_Destroyed) return;
				lLive = gameObject.IsLive && !m_Destroying;
			}
			bool lRun = lLive && m_Enabled;
			if (lRun && !m_Running) { m_Running = true; SendLifecycle("OnEnable"); }
			else if (!lRun && m_Running) { m_Running = false; SendLifecycle("OnDisable"); }
			if (!lLive) StopAllCoroutines();
		}

		/// A message method (no parameter or one) declared on the script's type chain below MonoBehaviour (or
		/// ScriptableObject), private ones too; cached by type and name.
		internal static MethodInfo FindMethod(Type type, string name)
		{
			Dictionary<string, MethodInfo> lMap;
			lock (s_Methods)
				if (!s_Methods.TryGetValue(type, out lMap)) s_Methods[type] = lMap = new Dictionary<string, MethodInfo>();
			MethodInfo lMethod;
			lock (lMap)
			{
				if (lMap.TryGetValue(name, out lMethod)) return lMethod;
				for (Type t = type; lMethod == null && t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject); t = t.BaseType)
					lMethod = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
						.Where(m => m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition)
						.OrderBy(m => m.GetParameters().Length).FirstOrDefault();
				lMap[name] = lMethod;
			}
			return lMethod;
		}

		/// Calls the named method if the script has it (exceptions are logged, as the engine does); an
		/// IEnumerator result is started as a coroutine. Returns whether the method exists.
		internal bool SendLifecycle(string name, object value = null, bool withValue = false)
		{
			MethodInfo lMethod = FindMethod(GetType(), name);
			if (lMethod == null) return false;
			try
			{
				object lResult = lMethod.Invoke(this, lMethod.GetParameters().Length == 0 ? null : new[] { value });
				if (lResult is IEnumerator && !m_Destroyed && gameObject.IsLive) StartCoroutine((IEnumerator)lResult);
			}
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
			return true;
		}

		// Coroutines: run until their first yield now, then resumed by EngineLoop; stopped when the object
		// is deactivated or destroyed (not when only the script is disabled).
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (routine == null) { Debug.LogError("Coroutine routine is null"); return null; }
			if (m_Destroyed || !gameObject.IsLive)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
				return null;
			}
			Coroutine lRoutine = new Coroutine(this, routine);
			m_Coroutines.Add(lRoutine);
			EngineLoop.s_Coroutines.Add(lRoutine);
			lRoutine.Advance();
			return lRoutine;
		}
		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
		public Coroutine StartCoroutine(string methodName, object value)
		{
			MethodInfo lMethod = FindMethod(GetType(), methodName);
			if (lMethod == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
			IEnumerator lRoutine = (IEnumerator)lMethod.Invoke(this, lMethod.GetParameters().Length == 0 ? null : new[] { value });
			Coroutine lCoroutine = StartCoroutine(lRoutine);
			if (lCoroutine != null) lCoroutine.m_MethodName = methodName;
			return lCoroutine;
		}
		public void StopCoroutine(Coroutine routine) { if (routine != null) routine.Stop(); }
		public void StopCoroutine(IEnumerator routine) { foreach (Coroutine c in m_Coroutines.Where(c => c.m_Routine == routine).ToArray()) c.Stop(); }
		public void StopCoroutine(string methodName) { foreach (Coroutine c in m_Coroutines.Where(c => c.m_MethodName == methodName).ToArray()) c.Stop(); }
		public void StopAllCoroutines() { foreach (Coroutine c in m_Coroutines.ToArray()) c.Stop(); }

		// Invoke: the named method after a delay in scaled time (and every repeatRate seconds).
		public void Invoke(string methodName, float time) { EngineLoop.AddInvoke(this, methodName, time, -1f); }
		public void CancelInvoke() { EngineLoop.s_Invokes.RemoveAll(i => i.m_Owner == this); }
	}
}
