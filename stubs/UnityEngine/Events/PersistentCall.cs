// Engine stand-in: PersistentCall, one call of a UnityEvent kept in the asset: the target object, the method's name
// and the argument given to it, if any; without one the method takes the event's own argument or nothing.
using System;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine.Events
{
	[Serializable]
	internal class PersistentCall
	{
		[SerializeField] private Object m_Target;
		[SerializeField] private string m_MethodName;
		[SerializeField] private int? m_IntArgument;
		[SerializeField] private float? m_FloatArgument;
		[SerializeField] private string m_StringArgument;
		[SerializeField] private bool? m_BoolArgument;
		[SerializeField] private Object m_ObjectArgument;

		/// aEventType is the type of the event's argument (null for an event without one).
		internal void Invoke(Type aEventType, object aEventArgument)
		{
			if (m_Target == null || string.IsNullOrEmpty(m_MethodName)) return;
			object lGiven = (object)m_ObjectArgument ?? m_StringArgument ?? (object)m_IntArgument ?? (object)m_FloatArgument ?? m_BoolArgument;
			MethodInfo lMethod;
			object[] lArgs;
			if (lGiven != null) { lMethod = Find(lGiven.GetType()); lArgs = new[] { lGiven }; }
			else
			{
				lMethod = aEventType != null ? Find(aEventType) : null;
				lArgs = new[] { aEventArgument };
				if (lMethod == null) { lMethod = Find(); lArgs = null; }
			}
			if (lMethod == null)
			{
				Debug.LogWarning("UnityEvent: no method " + m_MethodName + " on " + m_Target.GetType().Name + " '" + m_Target.name + "' for this call.");
				return;
			}
			try { lMethod.Invoke(lMethod.IsStatic ? null : m_Target, lArgs); }
			catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
		}

		/// The method of that name and those parameter types, declared on the target's type or a base type.
		private MethodInfo Find(params Type[] aParameters)
		{
			const BindingFlags lFlags = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
			for (Type t = m_Target.GetType(); t != null && t != typeof(object); t = t.BaseType)
			{
				MethodInfo lMethod = t.GetMethod(m_MethodName, lFlags, null, aParameters, null);
				if (lMethod != null) return lMethod;
			}
			return null;
		}
	}
}
