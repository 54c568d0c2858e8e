// Engine stand-in: AsyncOperation, done at the start of the frame after it was begun (then `completed` is raised).
using System;

namespace UnityEngine
{
	public class AsyncOperation : YieldInstruction
	{
		internal bool m_IsDone;
		internal Action m_OnComplete;
		Action<AsyncOperation> m_Completed;

		public virtual bool isDone { get { return m_IsDone; } }
		public virtual float progress { get { return m_IsDone ? 1f : allowSceneActivation ? 0f : 0.9f; } }
		public int priority { get; set; }
		public bool allowSceneActivation { get; set; } = true;
		public event Action<AsyncOperation> completed
		{
			add { if (m_IsDone) value(this); else m_Completed += value; }
			remove { m_Completed -= value; }
		}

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
			if (m_Completed != null) m_Completed(this);
		}
	}
}
