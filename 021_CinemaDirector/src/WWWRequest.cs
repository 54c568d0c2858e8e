using UnityEngine;

/// <summary>
/// Waits until a WWW is done, or until the timeout in seconds has passed (no timeout when 0).
/// </summary>
public class WWWRequest : CustomYieldInstruction
{
	private WWW m_Request;
	private float m_Timeout;
	private float m_StartTime;

	public WWWRequest(WWW aRequest, float aTimeout = 0f)
	{
		m_Request = aRequest;
		m_Timeout = aTimeout;
		m_StartTime = Time.time;
	}

	public override bool keepWaiting
	{
		get { return !m_Request.isDone && (m_Timeout <= 0f || Time.time - m_StartTime < m_Timeout); }
	}
}
