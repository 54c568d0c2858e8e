// Stand-in for the UI tweening library: a tween runs while enabled, from Update over its duration (after its delay) in
// unscaled time, setting its target at its (linear) factor; played once, it stops at its end and calls its finished
// callbacks.
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	public float delay;
	public float duration = 1f;
	public List<Action> onFinished = new List<Action>();

	private bool m_Started;
	private float m_StartTime;
	private float m_AmountPerDelta = 1000f;
	private float m_Factor;

	public float tweenFactor { get { return m_Factor; } set { m_Factor = Mathf.Clamp01(value); } }

	private float AmountPerDelta
	{
		get
		{
			if (duration == 0f) return 1000f;
			float lAmount = 1f / duration;
			return m_AmountPerDelta < 0f ? -lAmount : lAmount;
		}
	}

	private void Update()
	{
		if (!m_Started)
		{
			m_Started = true;
			m_StartTime = Time.unscaledTime + delay;
		}
		if (Time.unscaledTime < m_StartTime)
			return;
		m_AmountPerDelta = AmountPerDelta;
		m_Factor += m_AmountPerDelta * Time.unscaledDeltaTime;
		bool lEnded = duration == 0f || m_Factor > 1f || m_Factor < 0f;
		m_Factor = Mathf.Clamp01(m_Factor);
		OnUpdate(m_Factor);
		if (!lEnded)
			return;
		enabled = false;
		foreach (Action lCallback in onFinished.ToArray())
			lCallback();
	}

	protected abstract void OnUpdate(float aFactor);

	public void SetOnFinished(Action aCallback)
	{
		onFinished.Clear();
		onFinished.Add(aCallback);
	}

	public void AddOnFinished(Action aCallback)
	{
		onFinished.Add(aCallback);
	}

	public void PlayForward() { Play(true); }

	public void PlayReverse() { Play(false); }

	private void Play(bool aForward)
	{
		m_AmountPerDelta = Mathf.Abs(AmountPerDelta) * (aForward ? 1f : -1f);
		enabled = true;
		Update();
	}

	/// Back to the start (the end when playing in reverse), shown at once; the delay counts again.
	public void ResetToBeginning()
	{
		m_Started = false;
		m_Factor = m_AmountPerDelta < 0f ? 1f : 0f;
		OnUpdate(m_Factor);
	}
}
