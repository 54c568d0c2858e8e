// Engine stand-in: Coroutine, a running IEnumerator of a MonoBehaviour, resumed by EngineLoop by what it yields.
using System;
using System.Collections;

namespace UnityEngine
{
	public sealed class Coroutine : YieldInstruction
	{
		internal const int PhaseUpdate = 0, PhaseFixed = 1, PhaseEndOfFrame = 2;
		internal readonly MonoBehaviour m_Owner;
		internal readonly IEnumerator m_Routine;
		internal string m_MethodName;
		internal bool m_Done;
		/// The nested routine this one waits for (started from a yielded IEnumerator; stopped with this one).
		internal Coroutine m_Child;
		internal Coroutine m_WaitingOn;
		internal int m_Phase;
		internal Func<bool> m_Ready;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine) { m_Owner = owner; m_Routine = routine; }

		/// Runs the routine to its next yield and records what it waits for.
		internal void Advance()
		{
			while (!m_Done)
			{
				bool lMore;
				try { lMore = m_Routine.MoveNext(); }
				catch (Exception e) { Debug.LogException(e); lMore = false; }
				if (m_Done) return;
				if (!lMore) { Finish(); return; }
				object lYield = m_Routine.Current;
				int lFrame = Time.frameCount;
				m_Phase = PhaseUpdate;
				m_Child = m_WaitingOn = null;
				if (lYield is IEnumerator)
				{
					Coroutine lChild = m_Owner.StartCoroutine((IEnumerator)lYield);
					if (lChild == null || lChild.m_Done) continue;
					m_Child = lChild;
					lYield = lChild;
				}
				if (lYield is Coroutine)
				{
					Coroutine lOther = (Coroutine)lYield;
					m_WaitingOn = lOther;
					m_Ready = () => lOther.m_Done && Time.frameCount > lFrame;
				}
				else if (lYield is WaitForSeconds)
				{
					double lUntil = Time.s_Time + ((WaitForSeconds)lYield).m_Seconds;
					m_Ready = () => Time.frameCount > lFrame && Time.s_Time >= lUntil - 1e-6;
				}
				else if (lYield is WaitForEndOfFrame) { m_Phase = PhaseEndOfFrame; m_Ready = null; }
				else if (lYield is WaitForFixedUpdate)
				{
					int lStep = EngineLoop.s_FixedSteps;
					m_Phase = PhaseFixed;
					m_Ready = () => EngineLoop.s_FixedSteps > lStep;
				}
				else if (lYield is AsyncOperation)
				{
					AsyncOperation lOp = (AsyncOperation)lYield;
					m_Ready = () => lOp.isDone && Time.frameCount > lFrame;
				}
				else m_Ready = () => Time.frameCount > lFrame;
				return;
			}
		}

		/// Ended normally: routines waiting on this one go on at once, as in the engine.
		void Finish()
		{
			Remove();
			foreach (Coroutine c in EngineLoop.s_Coroutines.ToArray())
				if (c.m_WaitingOn == this && !c.m_Done) { c.m_WaitingOn = null; c.Advance(); }
		}
		internal void Stop()
		{
			if (m_Done) return;
			Remove();
			if (m_Child != null) m_Child.Stop();
		}
		void Remove()
		{
			m_Done = true;
			m_Owner.m_Coroutines.Remove(this);
			EngineLoop.s_Coroutines.Remove(this);
		}
	}
}
