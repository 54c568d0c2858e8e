/*
 * Deals periodic damage to the character it is attached to. Init copies the settings from
 * DamageOverTimeData, can attach a looping visual, and restarts a coroutine that hits every
 * HitFrequency seconds until EffectDone stops it. Damage is either a fixed HitData or, in percent
 * mode, is recomputed from the target's MaxHP before each hit. Subclasses change what a hit does
 * by overriding GiveHit.
 */
using System;
using System.Collections;
using UnityEngine;
using BelmeZa;

public class DamageOverTimeEffect : StatusEffect 
{	
	/// <summary>
	/// Counts the hits dealt since the last Init, which resets it to zero; GiveHit adds one per
	/// hit.
	/// </summary>
	public 		 int 			 mStacks;
	protected 	 float  		 mHitFrequency;
	protected 	 float 			 m_DamagePercent;
	protected 	 string 		 m_HitSound;
	protected 	 HitData  		 m_HitData;
	protected 	 PlayingFX 		 m_EffectFX;
	protected 	 PlayingFX 		 m_HitFX;
	protected 	 DamageOverTimeData m_Data;
	protected 	 bool 			 m_DamageIsPercent;
	protected Action<CharacterController, HitData> m_OnHitCallback;

	
	public override void Init(StatusEffectData aData)
	{
		base.Init(aData);
		
		DamageOverTimeData damageOverTimeData = aData as DamageOverTimeData;
		mHitFrequency = damageOverTimeData.HitFrequency;
		m_HitSound = damageOverTimeData.m_HitSound;
		m_OnHitCallback = damageOverTimeData.m_OnHitCallback;
		m_Data = damageOverTimeData;
		m_DamageIsPercent = damageOverTimeData.m_DamageIsPercent;
		// Percent mode uses a separate HitData that starts at zero damage, and the DamagePercent
		// setter fills in the amount from this target's MaxHP.
		m_HitData = m_DamageIsPercent ? new HitData(0, null, aData.m_PowerElement) : damageOverTimeData.m_HitData;
		m_HitData.PowerColor = aData.m_PowerColor;;
		DamagePercent = damageOverTimeData.m_DamagePercent;
		m_DamagePercent = damageOverTimeData.m_DamagePercent;
		mStacks = 0;
		// Init can run again on a component that already shows a visual, so the old visual is
		// pooled first.
		if (m_EffectFX != null)
		{
			m_EffectFX.AddToPool();
			m_EffectFX = null;
		}
		if (!RData.IsNullOrEmpty(damageOverTimeData.m_KnightEffectFX) && GetComponent<CharacterController>() != null)
		{
			m_EffectFX = MonoSingleton<FXManager>.Instance.PlayFX(damageOverTimeData.m_KnightEffectFX, Vector3.zero, Vector3.up, 0, damageOverTimeData.m_EffectFXPoolName, -1);
			if (damageOverTimeData.m_CustomParent != null)
			{
				m_EffectFX.transform.SetParent(damageOverTimeData.m_CustomParent, false);
			}
			else
			{
				m_EffectFX.transform.SetParent(transform, false);
			}
			m_EffectFX.transform.localPosition = Vector3.zero;
			m_EffectFX.transform.rotation = Quaternion.identity;
		}

		// Stopping the loop before starting it keeps only one hit loop running when Init is called
		// more than once.
		StopCoroutine("HitTarget");
		StartCoroutine("HitTarget");
	}


	private IEnumerator HitTarget()
	{
		while (true)
		{
			// No damage is dealt while the effect sits on its own caster, but the loop keeps
			// waiting.
			if (m_Controller != m_Caster)
			{
				if (m_HitSound != null)
				{
					MonoSingleton<GameAudioManager>.Instance.Play2DSound(m_HitSound);
				}
				// The percent is applied again before each hit so that a change in MaxHP is picked
				// up. Example: MaxHP 200 at 0.05 gives 10 damage.
				DamagePercent = m_DamagePercent;
				GiveHit(m_HitData);
			}

			yield return new WaitForSeconds(mHitFrequency);
		}
	}

	protected virtual void GiveHit(HitData aHitData)
	{
		if (!RData.IsNullOrEmpty(m_Data.m_StatusEffectFX))
		{
			m_HitFX = MonoSingleton<FXManager>.Instance.PlayFX(m_Data.m_StatusEffectFX, m_Controller.transform.position, Vector3.zero, 1, m_Data.m_PoolName, -1);
			if (m_Data.m_FXColorList != null)
			{
				FXStartColor startColor = m_HitFX.GetComponent<FXStartColor>();
				if (startColor != null)
				{
					startColor.SetColor(m_Data.m_FXColorList);
				}
			}
		}

		mStacks++;
		m_Controller.ReceiveHit(aHitData);
		if (m_OnHitCallback != null)
		{
			m_OnHitCallback(m_Controller, aHitData);
		}
	}

	public override void EndEffect()
	{
		base.EndEffect();
	}

	public virtual float DamagePercent
	{
		set
		{
			// In flat-damage mode this setter does nothing.
			if (m_DamageIsPercent)
			{
				int hp = Mathf.RoundToInt(m_Controller.MaxHP * value);
				m_HitData.ResetHitData(hp);
			}
		}
	}

	protected override void EffectDone()
	{
		m_OnHitCallback = null;
		if (m_EffectFX != null)
		{
			m_EffectFX.AddToPool();
			m_EffectFX = null;
		}
		
		if (m_HitFX)
		{
			m_HitFX.AddToPool();
			m_HitFX = null;
		}

		// The hit loop ends here, after both visuals have been released and before the base class
		// finishes the status.
		StopCoroutine("HitTarget");

		base.EffectDone();
	}
}
