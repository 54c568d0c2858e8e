using UnityEngine;
using System;
using System.Collections;

/// <summary>
/// Flying HUD element of the clover power: appears at its start point, then moves to its end
/// point and reports where it stopped.
/// </summary>
public class CloverOfMisfortuneUIElement : MonoBehaviour
{
	public event Action<CloverOfMisfortuneUIElement, Vector3> OnAnimationPaused;

	private float m_AppearDuration;
	private float m_LerpDuration;
	private Vector3 m_StartPosition;
	private Vector3 m_EndPosition;

	public void Init(float aAppearDuration, float aLerpDuration, Vector3 aStartPosition, Vector3 aEndPosition)
	{
		m_AppearDuration = aAppearDuration;
		m_LerpDuration = aLerpDuration;
		m_StartPosition = aStartPosition;
		m_EndPosition = aEndPosition;
		transform.position = aStartPosition;
	}

	public void Play()
	{
		StartCoroutine(Animate());
	}

	private IEnumerator Animate()
	{
		yield return new WaitForSeconds(m_AppearDuration);

		float time = 0f;
		while (time < m_LerpDuration)
		{
			time += Time.deltaTime;
			transform.position = Vector3.Lerp(m_StartPosition, m_EndPosition, time / m_LerpDuration);
			yield return null;
		}

		if (OnAnimationPaused != null)
		{
			OnAnimationPaused(this, transform.position);
		}
	}
}
