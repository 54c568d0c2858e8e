/*
 * Base for the combo power phase components. InitialisePhase takes the caster from the combat
 * manager and stores the power data, and subclasses update m_RemainingTime. PlayComboFX plays
 * effects in the "Power" pool and tracks them in m_PowerFXList; an effect that returns to the pool
 * on its own leaves the list through OnFXPooled. TerminatePhase stops coroutines and lets the
 * subclass clean up through ManagePhaseDone. It then releases the tracked effects and returns the
 * phase's own object to the pool.
 */
using UnityEngine;
using BelmeZa;
using System.Collections.Generic;


public abstract class ComboPowerPhase : MonoBehaviour
{
	protected MechController m_Caster = null;
	protected EComboCategory m_Category;
	protected GenericPowerData m_PowerData;
	protected float m_Duration;
	protected float m_RemainingTime;

	public const float GENERIC_FX_FADE_DURATION = 3;

	public float RemainingTime
	{
		get
		{
			return m_RemainingTime;
		}
	}

	/// <summary>
	/// Holds effects not yet pooled. OnFXPooled removes each one as it returns, so TerminatePhase
	/// only releases the effects that are still active.
	/// </summary>
	protected List< PlayingFX > m_PowerFXList = new List<PlayingFX>();

	public virtual void InitialisePhase(ComboPowerPhaseData aPhaseData, GenericPowerData aPowerData )
	{
		m_Caster = MonoSingleton<CombatManager>.Instance.GetControlledMech();
		m_PowerData = aPowerData;
	}

	protected virtual void CoroutineUpdate()
	{
	}

	protected PlayingFX PlayComboFX( RData aRData, Vector3 aPos, Vector3 aOrientation, float aDuration, float aStartFadeTime = -1 )
	{
		PlayingFX l_fx = MonoSingleton<FXManager>.Instance.PlayFX( aRData, aPos, aOrientation, aDuration, "Power", aStartFadeTime, false, false );
		m_PowerFXList.Add( l_fx );
		l_fx.OnAddedToPool += OnFXPooled;
		return l_fx;
	}

	protected PlayingFX PlayComboFX( EFX aFX, Vector3 aPos, Vector3 aOrientation, float aDuration, float aStartFadeTime = -1 )
	{
		PlayingFX l_fx = MonoSingleton<FXManager>.Instance.PlayFX( aFX, aPos, aOrientation, aDuration, "Power", aStartFadeTime, false, false );
		m_PowerFXList.Add( l_fx );
		l_fx.OnAddedToPool += OnFXPooled;
		return l_fx;
	}

	protected void OnFXPooled( PlayingFX aFx )
	{
		aFx.OnAddedToPool -= OnFXPooled;
		m_PowerFXList.Remove( aFx );
	}

	public virtual void TerminatePhase( bool aIsPowerCanceled )
	{
		StopAllCoroutines();
		ManagePhaseDone( aIsPowerCanceled );

		// The handlers are unhooked first. Otherwise pooling an effect below would call OnFXPooled
		// and remove items from the list while the loops are indexing through it.
		for(int i=0; i < m_PowerFXList.Count; ++i)
		{
			m_PowerFXList[i].gameObject.GetComponent< PlayingFX >().OnAddedToPool -= OnFXPooled;
		}

		if( aIsPowerCanceled )
		{
			for(int i=0; i < m_PowerFXList.Count; ++i)
			{
				m_PowerFXList[i].AddToPool();
			}
		}
		else
		{
			for(int i=0; i < m_PowerFXList.Count; ++i)
			{
				m_PowerFXList[i].FadeAndAddToPool( GENERIC_FX_FADE_DURATION );
			}
		}
		m_PowerFXList.Clear();
		// The phase's own object must carry a PlayingFX, because the phase is pooled the same way
		// as an effect.
		gameObject.GetComponent< PlayingFX >().AddToPool();
	}

	public abstract void ManagePhaseDone( bool aIsPowerCanceled );

	protected HitData CreateComboHitData( int aFlatDamage, float aPowerPercent, Color a_DamageColor, EPowerColor aPowerColour )
	{
		HitData l_Data = new HitData(aFlatDamage, m_Caster, m_PowerData.m_PowerElement);
		l_Data.AttackPowerPercent = aPowerPercent;
		l_Data.PowerColor = aPowerColour;
		l_Data.DamageColor = a_DamageColor;
		l_Data.IsCrit = true;
		return l_Data;
	}
}
