/*
 * Keeps m_Amount effects alive around this object, each placed at a random point on a horizontal
 * ring and moved to a new point every m_SwapDelay seconds. Update rebuilds the set whenever
 * m_Amount or m_SwapDelay changes and disposes the old effects with no fade. StopEmitter, which
 * also runs on disable, fades them out over m_FadingDuration instead. Each SwapingFX spawns its
 * effect through FXManager only after its random initial delay has passed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using BelmeZa;

public class FXEmitter : MonoBehaviour
{
	public int				m_Amount;
	public float			m_SwapDelay;
	public Range			m_Radius;
	public Range			m_InitialDelay;
	public float			m_FadingDuration;
	public RData			m_FX = null;
	public bool				m_AutoStart = false;
	
	class SwapingFX
	{
		public RData 		m_FXRef = null;
		public PlayingFX	m_StatusEffectFX = null;
		public float 		m_SwapTime;
		public float 		m_SwapDelay;
		public Func<Vector3> m_GetNewPosition;

		/// <summary>
		/// Does nothing until aTime passes m_SwapTime; the first pass spawns the effect, and later
		/// passes move it and schedule the next move m_SwapDelay ahead.
		/// </summary>
		public void Update(float aTime)
		{
			if(aTime > m_SwapTime && m_GetNewPosition != null)
			{
				if(m_StatusEffectFX == null)
				{
					m_StatusEffectFX = MonoSingleton<FXManager>.Instance.PlayFX(m_FXRef, m_GetNewPosition(), Vector3.forward, -1.0f, "Power", -1.0f, false, false);
				}
				else
				{
					m_StatusEffectFX.transform.position = m_GetNewPosition();
					m_SwapTime = aTime+m_SwapDelay;
				}
			}
		}

		public void Dispose(float aDuration)
		{
			if(m_StatusEffectFX != null)
				m_StatusEffectFX.FadeAndAddToPool(aDuration);

			m_StatusEffectFX = null;
			// Clearing the position delegate makes Update skip this entry from then on.
			m_GetNewPosition = null;
		}
	}

	List<SwapingFX>	m_PlayingFXs = null;
	private int 	m_LastAmount = 0;
	private float 	m_LastSwapDelay = 0.0f;
	private bool	m_IsStarted = false;

	private void OnEnable()
	{
		if(m_AutoStart)
		{
			StartEmitter();
		}
	}
	
	private void OnDisable()
	{
		StopEmitter();
	}

	public void StartEmitter()
	{
		m_IsStarted = true;
	}

	public void StopEmitter()
	{
		m_IsStarted = false;
		// Zeroing the cached values makes the first Update after the next StartEmitter see a
		// change and rebuild the effects.
		m_LastAmount = 0;
		m_LastSwapDelay = 0;

		BleedToDeathFX();
	}

	private void Update()
	{
		if(m_IsStarted)
		{
			if(m_Amount != m_LastAmount || m_SwapDelay != m_LastSwapDelay)
			{
				m_LastSwapDelay = m_SwapDelay;
				m_LastAmount = m_Amount;
				Refresh(m_Amount, m_SwapDelay);
			}
			float aTime = Time.time;
			FunctionUtil.uForEach<SwapingFX>(m_PlayingFXs, fx => fx.Update(aTime));
		}
	}

	void Refresh(float aAmount, float aSwapDelay)
	{
		HeadShotFX();
		if(aAmount > 0.0f)
		{
			m_PlayingFXs = new List<SwapingFX>(m_LastAmount);
			while(m_PlayingFXs.Count < m_LastAmount)
			{
				m_PlayingFXs.Add(new SwapingFX
				{
					m_FXRef = m_FX, 
					m_GetNewPosition = GetPositionEdgeOfCircle, 
					m_SwapTime = Time.time + FunctionUtil.uGetRandom(m_InitialDelay), 
					m_SwapDelay = m_LastSwapDelay,
				});
			}
		}
	}

	void HeadShotFX()
	{
		if(m_PlayingFXs != null)
			FunctionUtil.uForEach<SwapingFX>(m_PlayingFXs, fx => fx.Dispose(0.0f));
	}
	
	void BleedToDeathFX()
	{
		if(m_PlayingFXs != null)
			FunctionUtil.uForEach<SwapingFX>(m_PlayingFXs, fx => fx.Dispose(m_FadingDuration));
	}
	
	Vector3 GetPositionEdgeOfCircle()
	{
		// The direction is flattened to the XZ plane and normalized, then scaled by a value drawn
		// from m_Radius, so points lie on a horizontal ring around the emitter.
		Vector3 aDirection = new Vector3(UnityEngine.Random.Range(-1.0f, 1.0f), 0.0f, UnityEngine.Random.Range(-1.0f, 1.0f));
		aDirection.Normalize();
		return aDirection*FunctionUtil.uGetRandom(m_Radius)+transform.position;
	}
}
