/*
 * Empowers the caster during the lion outcome. InitialisePhase builds a bleed hit template and
 * shows a jaws effect that follows the caster and faces the camera. It starts a fading-in loop
 * sound and gives the caster damage reduction and move speed. It also lights the weapon with the
 * glow for its knight type and subscribes to the caster's hits on enemies. Each hit on a
 * targetable enemy plays a claw effect and sound and adds a bleed. ManagePhaseDone unsubscribes
 * and stops or fades the sound, but does not remove the status effects.
 */
using BelmeZa;
using UnityEngine;

public class LionOutcome : ComboPowerOutcome
{
	private LionOutcomeData m_TypedData;

	private HitData m_DoTHitData;

	private AudioObject m_MagicLoopSfx;

	public override void InitialisePhase( ComboPowerPhaseData aPhaseData, GenericPowerData aPowerData )
	{
		base.InitialisePhase(aPhaseData, aPowerData);

		m_TypedData = aPhaseData as LionOutcomeData;
		
		// This one template is shared by every bleed this outcome adds.
		m_DoTHitData = new HitData(m_TypedData.m_DOTFlatDamage, m_Caster, m_PowerData.m_PowerElement);
		m_DoTHitData.AttackPowerPercent = m_TypedData.m_DOTDamagePercent;
		m_DoTHitData.PowerColor = m_PowerData.PowerColor;
		m_DoTHitData.IsCrit = true;
		
		StartJawsVfx();

		m_MagicLoopSfx = MonoSingleton<GameAudioManager>.Instance.Play2DSound(m_TypedData.m_MagicLoopSfx, 1f, m_TypedData.m_MagicLoopFadeIn);
		if ( m_MagicLoopSfx != null )
		{
			m_MagicLoopSfx.SetPlayingCompleteCallback(
				(aAudioObject) =>
				{
					m_MagicLoopSfx = null;
				}
			);
		}

		AddDefenseEffect();

		AddSpeedEffect();

		SetWeaponTrail();

		m_Caster.OnHitEnemy += OnHitEnemy;
	}

	private void StartJawsVfx()
	{
		// The jaws effect lasts for the remaining time and must carry SimpleFollow. SimpleLookat
		// is also needed when a camera exists.
		GameObject door = PlayComboFX(m_TypedData.m_JawsFx, m_Caster.VisualTransform.position, Vector3.zero, m_RemainingTime).gameObject;
		door.GetComponent<SimpleFollow>().m_Target = m_Caster.VisualTransform;
		
		if ( MonoSingleton<CombatManager>.Instance.GetCamera != null )
		{
			door.GetComponent<SimpleLookat>().target = MonoSingleton<CombatManager>.Instance.GetCamera.gameObject;
		}
	}
	
	private void OnHitEnemy( GameObject a_EnemyGO, HitData aDamage )
	{
		// Hit objects without an EnemyController, and enemies that are not targetable, get no
		// effect.
		EnemyController enemy = a_EnemyGO.GetComponent<EnemyController>();
		
		if ( enemy != null && enemy.IsTargetable() )
		{
			PlayComboFX(m_TypedData.m_ClawFx, enemy.VisualReference.OverheadTransform.position, Vector3.zero, m_TypedData.m_ClawFxDuration);

			MonoSingleton<GameAudioManager>.Instance.Play3DSound(m_TypedData.m_ClawHitSfx, m_Caster.Position, 0f, 500f);

			AddDoTEffect(enemy);
		}
	}

	private void AddDoTEffect( CharacterController a_Enemy )
	{
		// Unlike LionBehavior, there is no check for an existing bleed, so each hit asks
		// AddStatusEffect for one.
		DamageOverTimeEffect dot = a_Enemy.AddStatusEffect<DamageOverTimeEffect>(m_PowerData.PowerColor);
		
		if ( dot != null )
		{
			DamageOverTimeData dotData = new DamageOverTimeData();
			
			dotData.HitFrequency = m_TypedData.m_DOTTick;
            dotData.m_HitData = m_DoTHitData;
			dotData.m_KnightEffectFX = m_TypedData.m_BleedingFx;
			dotData.m_EffectFXPoolName = "Power";
			dotData.m_Caster = m_Caster;
			// Uses the full bleed duration, not capped by the time left in the phase.
			dotData.m_Duration = m_TypedData.m_DOTDuration;
			dotData.m_CustomParent = a_Enemy.VisualReference.OverheadTransform;
			dotData.m_StatusClass = typeof(DamageOverTimeEffect);
			dotData.m_PowerColor = m_PowerData.PowerColor;
			dotData.m_PowerElement = m_PowerData.m_PowerElement;
			
			dot.Init(dotData);
		}
	}

	private void AddDefenseEffect()
	{
		ReceivedDamageModifierEffect effect = m_Caster.GetComponent<ReceivedDamageModifierEffect>();
		
		// If the caster already has this effect, it is Reset and this cast's reduction value is
		// not applied.
		if ( effect != null )
		{
			effect.Reset();
			return;
		}
		
		effect = m_Caster.AddStatusEffect<ReceivedDamageModifierEffect>(m_PowerData.PowerColor);
		
		if ( effect != null )
		{
			ReceivedDamageModifierEffectData effectData = new ReceivedDamageModifierEffectData();
			effectData.m_Caster = m_Caster;
			effectData.m_Duration = m_TypedData.m_Duration;
            effectData.m_PowerColor = m_PowerData.PowerColor;
			effectData.m_PowerElement = m_PowerData.m_PowerElement;
			effectData.m_StatusClass = typeof(ReceivedDamageModifierEffect);
            // The reduction percent is scaled by the power color through PowerUtil.GetEffect.
            effectData.DamageReduction = PowerUtil.GetEffect(m_TypedData.m_DefensePercent, m_PowerData.PowerColor);
			
			effect.Init(effectData); 
		}
	}
	
	private void AddSpeedEffect()
	{
		ChangeMoveSpeedEffect effect = m_Caster.GetComponent<ChangeMoveSpeedEffect>();
		
		// Same rule as the defense effect: an existing speed effect is only Reset.
		if ( effect != null )
		{
			effect.Reset();
			return;
		}
		
		effect = m_Caster.AddStatusEffect<ChangeMoveSpeedEffect>(m_PowerData.PowerColor);
		
		if ( effect != null )
		{
			ChangeMoveSpeedEffectData effectData = new ChangeMoveSpeedEffectData();
			effectData.m_Caster = m_Caster;
            effectData.SpeedMultiplier = PowerUtil.GetEffect(m_TypedData.m_SpeedPercent, m_PowerData.PowerColor);
			effectData.m_Duration = m_TypedData.m_Duration;
			effectData.m_StatusClass = typeof(ChangeMoveSpeedEffect);
            effectData.m_PowerColor = m_PowerData.PowerColor;
			effectData.m_PowerElement = m_PowerData.m_PowerElement;
			
			effect.Init( effectData ); 
		}
	}
	
	private void SetWeaponTrail()
	{
		// The mech type is mapped to a knight type. The first glow entry with that type is used,
		// and break skips the rest.
		EKnightType knightType = MechUtil.GetKnightTypeByMechType(m_Caster.GetKnightType());
		for ( int i = 0; i < m_TypedData.m_WeaponGlowDataList.Count; ++i )
		{
			if ( m_TypedData.m_WeaponGlowDataList[i].m_Type == knightType )
			{
				Transform weaponBone = m_Caster.KnightVisualRef.WeaponBone.transform;
				// The glow's second time value is one second shorter than the duration: 10 gives
				// 9.
				PlayingFX fx = PlayComboFX(m_TypedData.m_WeaponGlowDataList[i].m_WeaponFx, weaponBone.position, Vector3.zero, m_TypedData.m_Duration, m_TypedData.m_Duration - 1.0f);
				fx.SetFxColor(m_TypedData.m_WeaponGlowDataList[i].m_WeaponFxColorList);
				fx.transform.SetParent(weaponBone, true);
				// The effect must have an FXReference with children 0 and 1. Both are hidden.
				FXReference fxRef = fx.gameObject.GetComponent<FXReference>();
				fxRef.GetSpecificChild(0).SetActive(false);
				fxRef.GetSpecificChild(1).SetActive(false);
				// After parenting, the local rotation is reset so the glow lines up with the
				// weapon bone.
				fx.transform.localRotation = Quaternion.identity;
				break;
			}
		}
	}
	
	public override void ActivateEffects()
	{
	}
	
	public override void ManagePhaseDone( bool aIsPhaseCanceled )
	{
		// The null check keeps a destroyed or missing caster from throwing during cleanup.
		if ( m_Caster != null )
		{
			m_Caster.OnHitEnemy -= OnHitEnemy;
		}

		// On cancel the sound stops at once; otherwise it fades over m_MagicLoopFadeOut.
		if ( aIsPhaseCanceled )
		{
			if ( m_MagicLoopSfx != null )
			{
				m_MagicLoopSfx.Stop();
			}
		}
		else if ( m_MagicLoopSfx != null )
		{
			m_MagicLoopSfx.Stop(m_TypedData.m_MagicLoopFadeOut);
		}
	}
}
