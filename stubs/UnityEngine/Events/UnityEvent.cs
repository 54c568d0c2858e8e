// Engine stand-in: UnityEvent and UnityEvent<T>, listeners added, removed and invoked in order after the persistent calls.
using System;

namespace UnityEngine.Events
{
	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		public void AddListener(UnityAction call) { AddDelegate(call); }
		public void RemoveListener(UnityAction call) { RemoveDelegate(call); }
		public void Invoke() { InvokePersistent(null, null); foreach (var l in Listeners<UnityAction>()) l(); }
	}

	[Serializable]
	public class UnityEvent<T0> : UnityEventBase
	{
		public void AddListener(UnityAction<T0> call) { AddDelegate(call); }
		public void RemoveListener(UnityAction<T0> call) { RemoveDelegate(call); }
		public void Invoke(T0 arg0) { InvokePersistent(typeof(T0), arg0); foreach (var l in Listeners<UnityAction<T0>>()) l(arg0); }
	}
}
