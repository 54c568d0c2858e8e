// Engine stand-in: WaitForSecondsRealtime, waits the given unscaled time (realtimeSinceStartup).
namespace UnityEngine
{
	public class WaitForSecondsRealtime : CustomYieldInstruction
	{
		float m_WaitUntil = -1f;
		public float waitTime { get; set; }
		public WaitForSecondsRealtime(float time) { waitTime = time; }
		public override bool keepWaiting
		{
			get
			{
				if (m_WaitUntil < 0f) m_WaitUntil = Time.realtimeSinceStartup + waitTime;
				bool lWait = Time.realtimeSinceStartup < m_WaitUntil - 1e-5f;
				if (!lWait) m_WaitUntil = -1f;
				return lWait;
			}
		}
		public override void Reset() { m_WaitUntil = -1f; }
	}
}
