// Engine stand-in: the engine's animation update, once a frame after the scripts' Update and the coroutines they resume:
// steps every Animator and legacy Animation of a live object. It runs as a routine of the frame loop.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	internal static class AnimationUpdate
	{
		static readonly List<Behaviour> s_Players = new List<Behaviour>();
		static Coroutine s_Routine;

		/// Called as each Animator or Animation is made; starts the routine when the frame loop does not run it (first use,
		/// after EngineLoop.Reset).
		internal static void Add(Behaviour player)
		{
			s_Players.Add(player);
			if (s_Routine != null && EngineLoop.s_Coroutines.Contains(s_Routine)) return;
			s_Routine = new Coroutine(new MonoBehaviour(), Run());
			EngineLoop.s_Coroutines.Add(s_Routine);
			s_Routine.Advance();
		}

		static IEnumerator Run()
		{
			while (true)
			{
				yield return null;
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
}
