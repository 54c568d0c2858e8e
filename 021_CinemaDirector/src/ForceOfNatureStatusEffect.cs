/*
 * Holds a rooted target in place and damages it on a timer. Init stops the target's animation
 * through crowd control unless the target is immune, then picks the hit data. It starts a
 * coroutine that hits and plays an impact FX at once, then again every m_HitFrequency seconds.
 * EffectDone stops that coroutine and releases the crowd control.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using BelmeZa;

public class ForceOfNatureStatusEffect : StatusEffect
{
    #region Members

	private const string CCID = "AnimationStopped";

	private float m_HitFrequency;
	private HitData m_HitData;
	private RData m_FX_Impact;
	private PlayingFX m_PlayedImpactFX = null;
    #endregion

	#region Behaviour
	
	public override void Init(StatusEffectData aStatusData)
    {
        base.Init(aStatusData);

		ForceOfNatureStatusEffectData lStatusData = aStatusData as ForceOfNatureStatusEffectData;

        if(!m_Controller.IsImmuneToCrowdControl)
		{
			m_Controller.GetCrowdControlled(	new CrowdControlledInfo(CCID, typeof(StopAnimationBehaviour), ECrowdControlPriority.ANIMATION_STOPPED, lStatusData.m_PowerColor, lStatusData.m_Duration, EFX.STUNNED_FX));
		}else
		{
			// Immune targets get the immune icon instead, but the damage below still ticks.
			m_Controller.AddIcon(EFX.IMMUNE_ICON, 1.5f);
		}

		m_HitFrequency = lStatusData.m_HitFrequency;
		m_FX_Impact = lStatusData.m_FX_Impact;

		if(lStatusData.m_DamageData != null)
		{
			m_HitData = lStatusData.m_DamageData;
		}else
		{
			// When no hit data is supplied, damage per hit is truncated to an int, e.g. 1.9
			// becomes 1.
			m_HitData = new HitData((int)lStatusData.m_DamagePerHit, null, m_StatusElement);
			m_HitData.PowerColor = lStatusData.m_PowerColor;
		}

		// Started by name so that EffectDone can stop it with the same string.
		StartCoroutine("RootDamageTarget");
		
	}

	private IEnumerator RootDamageTarget()
	{
		while(true)
		{
			m_Controller.ReceiveHit(m_HitData);
			if(m_PlayedImpactFX != null)
			{
				// The previous impact FX is pooled before a new one plays, so at most one stays
				// alive per target.
				m_PlayedImpactFX.AddToPool();
				m_PlayedImpactFX = null;
			}
			m_PlayedImpactFX = MonoSingleton<FXManager>.Instance.PlayFX(m_FX_Impact, m_Controller.transform.position, Vector3.forward, 1f, "Power");
			yield return new WaitForSeconds(m_HitFrequency);
		}
	}
	
	protected override void EffectDone()
	{
		StopCoroutine("RootDamageTarget");

		if(m_Controller.IsCrowdControlled(CCID))
		{
			m_Controller.ReleaseCrowdControl(CCID);
		}

		base.EffectDone();
	}

	public override void Reset()
	{
        base.Reset();

		StopAnimationBehaviour lStopAnimationBehaviour = m_Controller.GetComponent<StopAnimationBehaviour>();

		if(lStopAnimationBehaviour != null)
		{	
			lStopAnimationBehaviour.Reset();
		}
	}

	#endregion
}
