// Engine stand-in: AsyncOperation, done at the start of the frame after it was begun.
using System;

namespace UnityEngine
{
	public class AsyncOperation : YieldInstruction
	{
		internal bool m_IsDone;
		internal Action m_OnComplete;

		public virtual bool isDone { get { return m_IsDone; } }
		public bool allowSceneActivation { get; set; } = true;

		/// Begins the operation: onComplete runs when it is done, in the next frame.
		internal void Begin(Action onComplete = null)
		{
			m_OnComplete = onComplete;
			EngineLoop.s_Operations.Add(new System.Collections.Generic.KeyValuePair<AsyncOperation, int>(this, Time.frameCount));
		}
		internal void Complete()
		{
			if (m_OnComplete != null) m_OnComplete();
			m_IsDone = true;
		}
	}
}
