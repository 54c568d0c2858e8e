/*
 * A pooled fire wall that deals damage over time through its EffectZone. Init arms it, ramps the
 * fade value up and adds the damage status after a 0.2 s delay. StopAttack ramps the fade down
 * over about fifty frames and then returns the PlayingFX to the pool. Kill clears the zone and
 * pools it at once, and the pool hooks reset the fade for reuse.
 */
using System.Collections;
using UnityEngine;

public class GeneralMagmarVehicleFirewall : MonoBehaviour, BelmeZa.IPoolableObject
{
	public EffectZone m_EffectZone;
	private bool m_Active;
	private float m_CurrentVerticalFade;
	private DamageOverTimeData m_DamageOverTimeData = new DamageOverTimeData();
	
	public void Init(HitData aHitData, CharacterController aCaster)
	{
		m_Active = true;
		m_DamageOverTimeData.m_HitData = aHitData;
		m_DamageOverTimeData.m_Caster = aCaster;
		m_DamageOverTimeData.HitFrequency = 0.5f;
		m_DamageOverTimeData.m_StatusClass = typeof(DamageOverTimeEffect);

		StartCoroutine(FadeIn());
		StartCoroutine(ApplyDamageZone());
	}
	
	public void StopAttack()
	{
		m_Active = false;
		// The fade starts from full, so at 0.02 per frame FadeOut runs for about fifty frames.
		m_CurrentVerticalFade = 1f;
		StartCoroutine(FadeOut());
		m_EffectZone.ClearAllStatuses();
	}
	
	public void Kill()
	{
		m_EffectZone.ClearAllStatuses();
		m_EffectZone.ClearAllCrowdControl();
		m_DamageOverTimeData.m_Caster = null;
		m_Active = false;
		PlayingFX pfx = GetComponent<PlayingFX>();
		if (pfx != null)
		{
			pfx.AddToPool();
			pfx = null;
		}
	}

	IEnumerator FadeOut()
	{
		while (m_CurrentVerticalFade > 0f)
		{
			m_CurrentVerticalFade -= 0.02f;
			yield return null;
		}

		PlayingFX fx = this.GetComponent<PlayingFX>();
		if (fx != null)
		{
			fx.AddToPool();
			fx = null;
		}
	}

	IEnumerator ApplyDamageZone()
	{
		yield return new WaitForSeconds(0.2f);
		
		// Skips the status if StopAttack or Kill ran during the 0.2 s wait.
		if (m_Active && m_DamageOverTimeData.m_Caster != null)
		{
			m_EffectZone.AddStatus(m_DamageOverTimeData);
		}
	}

	IEnumerator FadeIn()
	{
		// At 0.1 per frame, the fade reaches full in about ten frames.
		while (m_CurrentVerticalFade < 1f)
		{
			m_CurrentVerticalFade += 0.1f;
			yield return null;
		}
		ApplyDamageZone();
	}

	public void OnEnterPool()
	{
		m_CurrentVerticalFade = 0f;
	}

	public void OnExitPool()
	{
		m_CurrentVerticalFade = 0f;
	}
}
