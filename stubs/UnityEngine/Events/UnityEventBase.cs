// Engine stand-in: UnityEventBase, the calls behind every UnityEvent: the persistent calls read from the asset
// (m_PersistentCalls), then the listeners added at run time.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	[Serializable]
	public abstract class UnityEventBase
	{
		[SerializeField] private List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();
		private readonly List<Delegate> m_Listeners = new List<Delegate>();

		protected void AddDelegate(Delegate aListener) { if (aListener != null) m_Listeners.Add(aListener); }

		protected void RemoveDelegate(Delegate aListener) { m_Listeners.Remove(aListener); }

		/// Removes the listeners added at run time; the persistent calls stay.
		public void RemoveAllListeners() { m_Listeners.Clear(); }

		/// Runs the persistent calls; aArgumentType is the type of the event's argument (null for none).
		protected void InvokePersistent(Type aArgumentType, object aArgument)
		{
			foreach (var lCall in m_PersistentCalls.ToArray()) lCall.Invoke(aArgumentType, aArgument);
		}

		/// A copy, so a listener may add or remove listeners while the event runs.
		protected T[] Listeners<T>() where T : class { return m_Listeners.ConvertAll(d => d as T).ToArray(); }
	}
}
