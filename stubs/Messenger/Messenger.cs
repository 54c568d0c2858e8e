// Stand-in for the messenger library: named events, each calling the listeners added for it when broadcast.
using System;
using System.Collections.Generic;

namespace BelmeZa
{
	public static class Messenger
	{
		private static readonly Dictionary<string, Action> s_Listeners = new Dictionary<string, Action>();

		public static void AddListener(string eventType, Action handler)
		{
			Action lListeners;
			s_Listeners.TryGetValue(eventType, out lListeners);
			s_Listeners[eventType] = lListeners + handler;
		}

		public static void RemoveListener(string eventType, Action handler)
		{
			Action lListeners;
			if (s_Listeners.TryGetValue(eventType, out lListeners))
				s_Listeners[eventType] = lListeners - handler;
		}

		public static void Broadcast(string eventType)
		{
			Action lListeners;
			if (s_Listeners.TryGetValue(eventType, out lListeners) && lListeners != null)
				lListeners();
		}
	}
}
