/*
 * Protects and heals the caster during the light outcome. ActivateEffects starts a loop sound,
 * subscribes to hits the caster receives and adds a heal status with an effect on the spine bone.
 * It reads the typed data set in InitialisePhase. Each hit that has a hitter plays impact and
 * bounce-back effects and sends a critical hit back for a share of the damage. ManagePhaseDone
 * always unsubscribes. On cancel it ends the heal and cuts the sound; otherwise it only fades the
 * sound.
 */
using BelmeZa;
using UnityEngine;

public class LightOutcome : ComboPowerOutcome
{
	private LightOutcomeData m_TypedData;

	private HealEffect m_HealEffect;

	private AudioObject m_MagicLoopSfx;
	
	public override void InitialisePhase( ComboPowerPhaseData aPhaseData, GenericPowerData aPowerData )
	{
		base.InitialisePhase(aPhaseData, aPowerData);

		m_TypedData = aPhaseData as LightOutcomeData;
	}
	
	public override void ActivateEffects()
	{
		StartLoopSfx();

		m_Caster.OnReceiveHit += OnReceiveHit;

		AddHealEffect();
	}

	private void StartLoopSfx()
	{
		// The callback clears the field when the sound finishes, so ManagePhaseDone does not stop
		// a sound that is already done.
		m_MagicLoopSfx = MonoSingleton<GameAudioManager>.Instance.Play2DSound(m_TypedData.m_LoopSfx, 1f, 0f);
		if ( m_MagicLoopSfx != null )
		{
			m_MagicLoopSfx.SetPlayingCompleteCallback(
				(aAudioObject) =>
				{
					m_MagicLoopSfx = null;
				}
			);
		}
	}

	private void OnReceiveHit( HitData a_HitData )
	{
        if ( a_HitData == null )
        {
            return;
        }

		CharacterController hitter = a_HitData.Hitter;

		// A hit with no hitter gets no effects and no reflected damage.
		if ( hitter != null )
		{
			PlayComboFX(m_TypedData.m_ImpactFx, m_Caster.VisualTransform.position, Vector3.zero, m_TypedData.m_ImpactFxDuration);
            PlayComboFX(m_TypedData.m_BounceBackFx, hitter.VisualTransform.position, Vector3.zero, m_TypedData.m_BounceBackFxDuration);

            // The reflected share is rounded: 75 damage at ratio 0.5 gives 37.5, which becomes 38.
            int damage = Mathf.RoundToInt(a_HitData.Damage * m_TypedData.m_ReflectedDamageRatio);

            // The reflected hit comes from the caster, with this power's element and color, and is
            // marked as critical.
            HitData hitData = new HitData(damage, m_Caster, m_PowerData.m_PowerElement); 
            hitData.PowerColor = m_PowerData.PowerColor; 
            hitData.IsCrit = true; 

			hitter.ReceiveHit(hitData);
		}
	}

	private void AddHealEffect()
	{
		m_HealEffect = m_Caster.GetComponent<HealEffect>();
		
		// An existing heal that this same caster cast is ended first. A heal from another caster
		// is left running.
		if ( m_HealEffect != null && m_HealEffect.Caster == m_Caster.gameObject )
		{
			m_HealEffect.EndEffect();
		}
		
		m_HealEffect = m_Caster.AddStatusEffect<HealEffect>(m_PowerData.PowerColor, true);
		
		if ( m_HealEffect != null )
		{	
			HealEffectData healEffectData = new HealEffectData(PowerUtil.GetEffect(m_TypedData.m_HealEffectRatio, m_PowerData.PowerColor), 
			                                                   m_TypedData.m_HealEffectTick, 
			                                                   0f);
			
			healEffectData.m_Caster = m_Caster;
			healEffectData.m_Duration = m_TypedData.m_Duration;
			healEffectData.m_WantFX = true;
			healEffectData.m_StatusEffectFX = m_TypedData.m_HealFx;
			healEffectData.m_PoolName = "Power";
			// The cast assumes the caster has a MechVisualReference; any other visual reference
			// would throw here.
			healEffectData.m_FxParent = (m_Caster.VisualReference as MechVisualReference).SpineBone;
			healEffectData.m_StatusClass = typeof(HealEffect);
			healEffectData.m_PowerColor = m_PowerData.PowerColor;
			healEffectData.m_PowerElement = m_PowerData.m_PowerElement;
			
			m_HealEffect.Init(healEffectData);
			
			AddHealFx((m_Caster.VisualReference as MechVisualReference).SpineBone);
		}
	}
	
	private void AddHealFx( Transform a_Transform )
	{
		// The effect is parented with its world position kept, so it follows the spine bone from
		// where it was spawned.
		PlayingFX healFx = PlayComboFX(m_TypedData.m_HealFx, a_Transform.position, Vector3.zero, m_Duration, m_Duration + 3f);
		
		healFx.transform.SetParent(a_Transform, true);
	}

	public override void ManagePhaseDone( bool aIsPhaseCanceled )
	{
		// Unsubscribes in both cases, so hits after the phase are no longer reflected.
		m_Caster.OnReceiveHit -= OnReceiveHit;

		if ( aIsPhaseCanceled )
		{
			if ( m_HealEffect != null )
			{
				m_HealEffect.EndEffect();

				m_HealEffect = null;
			}

			if ( m_MagicLoopSfx != null )
			{
				m_MagicLoopSfx.Stop();
			}
		}
		else if ( m_MagicLoopSfx != null )
		{
			m_MagicLoopSfx.Stop(m_TypedData.m_LoopSfxFadeOut);
		}
	}
}
