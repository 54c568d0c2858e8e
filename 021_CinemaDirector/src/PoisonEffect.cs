/*
 * Damages a character repeatedly while the effect lasts. Init tints the status green, builds or
 * takes the HitData, spawns a poison FX on the object, and starts PoisonTarget, which hits at once
 * and then every HitFrequency seconds, raising OnHitCallback with the running hit count.
 * EffectDone stops that loop by name and pools the FX.
 */
using BelmeZa;

using System;
using System.Collections;

using UnityEngine;

public class PoisonEffect : StatusEffect
{
    #region Events
    public event Action<int, CharacterController> OnHitCallback;
    #endregion

    float			mHitFrequency;
    PlayingFX		m_PoisonFX;
    int				m_HitCounter;
    HitData			m_HitDataUsed;
    #region MonoBehaviour
    public override void Init(StatusEffectData aStatusData)
	{
		// The color is set on the data before base.Init, so it is already green when the base
		// runs.
		aStatusData.m_Color = UnityEngine.Color.green;
		base.Init(aStatusData);

		PoisonStatusData typedData = aStatusData as PoisonStatusData;
		mHitFrequency = typedData.HitFrequency;
		if (typedData.m_HitData == null)
		{
			// DamagePerHit is truncated to int, so 7.9 deals 7.
			m_HitDataUsed = new HitData((int) typedData.DamagePerHit, null, m_StatusElement);
			m_HitDataUsed.PowerColor = typedData.m_PowerColor;
		}
		else
		{
			m_HitDataUsed = typedData.m_HitData;
		}

		m_HitDataUsed.HitSoundName = "PoisonDamage_SFX";
		m_HitCounter = 0;
		
		ApplyPoisonVisual();
		
		StartCoroutine("PoisonTarget");
	}

	void ApplyPoisonVisual()
	{
		m_PoisonFX = MonoSingleton<FXManager>.Instance.PlayFX(EFX.POISON_STATE, m_Controller.VisualReference.OverheadTransform.position
			, UnityEngine.Vector3.zero, 0f, "CombatGeneric");
		m_PoisonFX.transform.SetParent(transform);
	}

	IEnumerator PoisonTarget()
	{
		while (true)
		{
			m_Controller.ReceiveHit(m_HitDataUsed);
			m_HitCounter++;
			if (OnHitCallback != null)
			{
				OnHitCallback(m_HitCounter, m_Controller);
			}

			yield return new UnityEngine.WaitForSeconds(mHitFrequency);
		}
	}

	protected override void EffectDone()
	{
		StopCoroutine("PoisonTarget");
		if(MonoSingleton<FXManager>.IsInstantiated && m_PoisonFX != null)
		{
			m_PoisonFX.AddToPool();
			m_PoisonFX = null;
		}

		base.EffectDone();
	}
    #endregion    
}
