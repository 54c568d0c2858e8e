using System.Collections;
using UnityEngine;

/// <summary>
/// Coroutine that waits until a WWW is done, or until the timeout in seconds has passed (no
/// timeout when 0).
/// </summary>
public class WWWRequest : IEnumerator
{
	private WWW m_Request;
	private float m_Timeout;
	private float m_Elapsed;

	public WWWRequest(WWW aRequest, float aTimeout = 0f)
	{
		m_Request = aRequest;
		m_Timeout = aTimeout;
	}

	public object Current { get { return null; } }

	public bool MoveNext()
	{
		if (m_Request.isDone || (m_Timeout > 0f && m_Elapsed >= m_Timeout))
		{
			return false;
		}
		m_Elapsed += Time.deltaTime;
		return true;
	}

	public void Reset()
	{
		m_Elapsed = 0f;
	}
}
