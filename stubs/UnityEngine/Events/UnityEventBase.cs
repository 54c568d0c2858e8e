// Engine stand-in: UnityEventBase, the listener list behind every UnityEvent (runtime listeners only).
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	[Serializable]
	public abstract class UnityEventBase
	{
		private readonly List<Delegate> m_Listeners = new List<Delegate>();

		protected void AddDelegate(Delegate aListener) { if (aListener != null) m_Listeners.Add(aListener); }

		protected void RemoveDelegate(Delegate aListener) { m_Listeners.Remove(aListener); }

		public void RemoveAllListeners() { m_Listeners.Clear(); }

		/// A copy, so a listener may add or remove listeners while the event runs.
		protected T[] Listeners<T>() where T : class { return m_Listeners.ConvertAll(d => d as T).ToArray(); }
	}
}
