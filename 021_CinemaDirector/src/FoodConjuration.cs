/*
 * Conjures an impact point in front of the caster's mech and pulls nearby enemies toward it for
 * the phase duration. InitialisePhase moves this object's transform to that point, plays the
 * conjure and glow effects and a sound, builds one shared PullEffectData, then calls
 * AttractEnemies. That method disables the caster's physics, knocks each enemy in range upward,
 * attaches a coloured trail, and applies a PullEffect. ManagePhaseDone re-enables the caster's
 * physics, and CallConjurationDoneEvent reports the impact point.
 */
using UnityEngine;
using System.Collections.Generic;
using BelmeZa;

public class FoodConjuration : ComboPowerConjuration
{
	/// <summary>
	/// Seconds before the end of the phase at which the effects begin fading.
	/// </summary>
	private const float ANIM_FADEOUT = 1f;
	
	private FoodConjurationData mData;
	private Transform mImpactPoint;
	private PullEffectData mPullEffect;

	public FoodConjuration()
	{
	}

	public override void InitialisePhase(ComboPowerPhaseData aPhaseData, GenericPowerData aPowerData)
	{
		base.InitialisePhase(aPhaseData, aPowerData);

		mData = aPhaseData as FoodConjurationData;

		// This object's own transform serves as the impact point, so placing the point moves the
		// object.
		mImpactPoint = transform;
		mImpactPoint.position = m_Caster.MechVisualController.transform.position + m_Caster.MechVisualController.transform.forward * mData.m_FWDDistanceFromMech;

		PlayComboFX(mData.m_ConjurFX, mImpactPoint.position, Vector3.zero, m_Duration, m_Duration - ANIM_FADEOUT );

		BelmeZa.MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(mData.m_AppearSFX, mImpactPoint);

		PlayingFX fx = BelmeZa.MonoSingleton<FXManager>.Instance.PlayFX(mData.m_MechGlowFX, m_Caster.Position, Vector3.zero, m_Duration, "Power", m_Duration - ANIM_FADEOUT);
		fx.transform.SetParent(m_Caster.MechVisualReference.SpineBone.transform);

		// One data object is shared by every pulled enemy. All of them pull toward the same origin
		// for the full duration.
		mPullEffect = new PullEffectData()
		{
			m_StatusClass = typeof(PullEffect),
			m_Duration = m_Duration,
			m_Caster = m_Caster,
			m_PowerColor = aPowerData.PowerColor,
			m_PullAcc = mData.m_AttractionStrength,
			m_PullOrigin = mImpactPoint.position,
			m_PowerElement = aPowerData.m_PowerElement
		};

		AttractEnemies(mImpactPoint, aPowerData.PowerColor);
	}

	void AttractEnemies(Transform aImpactPoint, EPowerColor aPowerColor)
	{
		// These physics changes are reversed only by EnablePhysics in ManagePhaseDone.
		m_Caster.DisablePhysics(true, true, true);	
		
		List<CharacterController> enemies = CombatEnemyUtil.FindEnemiesInRange(aImpactPoint.position, mData.m_AttractionRange);

		for (int i = 0; i < enemies.Count; i++)
		{
			enemies[i].KnockBack(Vector3.up, mData.m_KnockupStrength);

			PlayingFX trail = BelmeZa.MonoSingleton<FXManager>.Instance.PlayFX(mData.m_TrailFX, enemies[i].Position, Vector3.zero, m_Duration, "Power");
			FXReference trailFXRef = trail.GetComponent<FXReference>() as FXReference;
			// The trail effect must have an FXReference whose child carries an FXStartColor.
			trailFXRef.ChildFx.GetComponent<FXStartColor>().SetColor(mData.m_MechCastColorArray);
			trail.transform.SetParent(enemies[i].transform);
			
			PullEffect pullEffect = enemies[i].AddStatusEffect<PullEffect>(aPowerColor);
			// The status can come back unset, for example if it was not added. In that case the
			// enemy stays knocked up and trailed but is not pulled.
			if (pullEffect)
			{
				pullEffect.Init(mPullEffect);
			}
		}
	}

	protected override void CallConjurationDoneEvent()
	{
		ConjurationDone(mImpactPoint, this);
	}

	public override void ManagePhaseDone(bool aIsPhaseCanceled)
	{
		StopAllCoroutines();

		m_Caster.EnablePhysics();
	}
}
