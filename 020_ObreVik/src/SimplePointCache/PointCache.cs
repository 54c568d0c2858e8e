using System;
using UnityEngine;

namespace ObreVik.SimplePointCache
{
	/// <summary>
	/// Plays a point cache (vertex) animation while enabled: each loop lasts m_LoopDuration seconds
	/// and its end is reported; with m_LoopCount above 0 it stops after that many loops, the last one
	/// reported as such.
	/// </summary>
	public class PointCache : MonoBehaviour
	{
		public event Action<bool> OnAnimationLoopEnded;

		public float m_LoopDuration = 1f;
		public int m_LoopCount = 0;

		private float m_Time;
		private int m_Loop;

		void OnEnable()
		{
			m_Time = 0f;
			m_Loop = 0;
		}

		void Update()
		{
			if (m_LoopCount > 0 && m_Loop >= m_LoopCount)
				return;
			m_Time += Time.deltaTime;
			if (m_Time < m_LoopDuration)
				return;
			m_Time -= m_LoopDuration;
			m_Loop++;
			if (OnAnimationLoopEnded != null)
				OnAnimationLoopEnded(m_LoopCount > 0 && m_Loop >= m_LoopCount);
		}
	}
}
