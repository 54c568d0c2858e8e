// Engine stand-in: the engine's animation update, once a frame after the scripts' Update and the coroutines they resume:
// steps every Animator and legacy Animation of a live object. The frame loop calls it.
using System.Collections.Generic;

namespace UnityEngine
{
	internal static class AnimationUpdate
	{
		internal static readonly List<Behaviour> s_Players = new List<Behaviour>();

		/// Called as each Animator or Animation is made.
		internal static void Add(Behaviour player) { s_Players.Add(player); }

		internal static void Step()
		{
			foreach (Behaviour lPlayer in s_Players.ToArray())
			{
				if (lPlayer.m_Destroyed) { s_Players.Remove(lPlayer); continue; }
				if (!lPlayer.gameObject.IsLive) continue;
				if (lPlayer is Animator) ((Animator)lPlayer).Tick();
				else ((Animation)lPlayer).Tick();
			}
		}
	}
}
