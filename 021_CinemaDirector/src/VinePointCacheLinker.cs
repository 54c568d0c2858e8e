/*
 * Plays one of three point cache animations (start, idle or end) by keeping only the matching
 * cache enabled. SetPointCacheState switches at once. SetNextPointCacheState queues a state that
 * the next loop end applies, or switches at once when the current state is None.
 */
using ObreVik.SimplePointCache;
using UnityEngine;

public class VinePointCacheLinker : MonoBehaviour
{

	public PointCache m_StartPointCache;
	public PointCache m_IdlePointCache;
	public PointCache m_EndPointCache;

	private VinePointCacheState m_CurrentCacheState;
	private VinePointCacheState m_NextCacheStateToSet;
		
	#region MonoBehaviour
	
	// Use this for initialization
	void Start () 
	{
		m_StartPointCache.OnAnimationLoopEnded += onAnimationLoopEnded;
		m_IdlePointCache.OnAnimationLoopEnded += onAnimationLoopEnded;
		m_EndPointCache.OnAnimationLoopEnded += onAnimationLoopEnded;
	}

	void OnDestroy()
	{
		if(m_StartPointCache != null) {m_StartPointCache.OnAnimationLoopEnded -= onAnimationLoopEnded;}
		if(m_IdlePointCache != null) {m_IdlePointCache.OnAnimationLoopEnded -= onAnimationLoopEnded;}
		if(m_EndPointCache != null) {m_EndPointCache.OnAnimationLoopEnded -= onAnimationLoopEnded;}
	}

	#endregion

	#region Behaviours

	public void SetPointCacheState(VinePointCacheState aState)
	{
		m_StartPointCache.enabled = (aState == VinePointCacheState.Start);
		m_IdlePointCache.enabled = (aState == VinePointCacheState.Idle);
		m_EndPointCache.enabled = (aState == VinePointCacheState.End);
		m_CurrentCacheState = aState;
		// Any direct switch drops a queued state, so when RecedeRoots moves to End, a pending Idle
		// is discarded.
		m_NextCacheStateToSet = VinePointCacheState.None;
	}

	public void SetNextPointCacheState(VinePointCacheState aState)
	{
		if (m_CurrentCacheState == VinePointCacheState.None)
		{
			SetPointCacheState (aState);
		}else 
		{
			m_NextCacheStateToSet = aState;
		}
	}

	public void ResetToNonePointCache()
	{
		SetPointCacheState (VinePointCacheState.None);
	}
		
	/// <summary>
	/// For example, VinePuddle sets Start and queues Idle; when the Start loop ends, Idle is
	/// enabled and the queue is cleared, so Idle keeps looping.
	/// </summary>
	private void onAnimationLoopEnded(bool aIsLastLoop)
	{
		if (m_NextCacheStateToSet != VinePointCacheState.None)
		{	
			if(m_NextCacheStateToSet == VinePointCacheState.End && m_LastPrintFrame != Time.frameCount)
			{
				m_LastPrintFrame = Time.frameCount;
			}

			SetPointCacheState(m_NextCacheStateToSet);
		}
	}

	#endregion

	private static int m_LastPrintFrame;
}
