/*
 * Casts a pull-then-stun area power. Cast stores the typed data and hands UnleashPower to the
 * caster as a callback. UnleashPower builds the stun and hit payloads, plays the activation FX,
 * records its position as the pull centre and starts FadeLight. FadeLight runs the timeline: after
 * a wait it starts StartAttraction, which drags enemies toward the centre each frame and gives
 * each newly pulled enemy one trail. Shortly after, ApplyStunnedEffect stops the pull, stuns and
 * hits everyone in range and freezes the trails, which FadeParticules stops emitting one second
 * later.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using BelmeZa;
using UnityEngine;

public class MagnetizePower : Power
{
	/// <summary>
	/// Time from FadeLight start until the stun. Attraction runs for EXPLOSION_START_DELAY minus
	/// TIME_BEFORE_EXPLOSION, so with 2.2 and 2.1 enemies are pulled for only about 0.1 s.
	/// </summary>
	private const float EXPLOSION_START_DELAY = 2.2f;
	/// <summary>
	/// Time from FadeLight start until StartAttraction begins.
	/// </summary>
	private const float TIME_BEFORE_EXPLOSION = 2.1f;
    /// <summary>
    /// Delay after the stun before the pull trails stop emitting.
    /// </summary>
    private const float FADE_PARTICULES_BEFORE_END     = 1.0f;

    private MagnetizeData m_TypedPowerData;
	private List<PlayingFX> m_PullTrails;
	/// <summary>
	/// Re-queried every attraction frame and again at stun time; the stun and hit use only that
	/// last query.
	/// </summary>
	private List<CharacterController> m_EnnemiesInRange;
	/// <summary>
	/// Enemies that already have a trail, so each enemy gets at most one; it shares its indices
	/// with m_PullTrails.
	/// </summary>
	private List<CharacterController> m_EnnemiesAlreadyPulled;
	/// <summary>
	/// Set once the stun lands, so Update no longer moves the trails.
	/// </summary>
	private bool m_StopPull_FX;
	private Vector3 m_CastPosition;

	private HitData m_HitData;
	private StatusEffectData m_StunData;
	
	private PlayingFX m_ActivateFx;

	private const string NOVA_CHARGE_SFX = "Nova_Charge";
	private const string ENEMY_PULLED_SFX = "Enemy_Pulled";
	private const string MAGNETIZE_HIT_SFX = "Magnetize_Hit_SFX";
	private const string ENNEMY_STUNNED_SFX = "Enemy_Stunned";

	public override void Cast()
	{
		m_TypedPowerData = mPowerData.SpecificData as MagnetizeData;

		// The payloads are built in UnleashPower, which CastPower receives as its callback, not
		// here.
		mCaster.CastPower(mPowerData.PowerID, UnleashPower);
	}

	void Update()
	{
		// Trails are indexed in step with m_EnnemiesAlreadyPulled, one trail per pulled enemy
		// at the same index; once the stun lands m_StopPull_FX freezes the trails in place.
		if(!m_StopPull_FX && m_EnnemiesInRange != null && m_PullTrails.Count >= 1 && m_PullTrails != null && m_PullTrails.Count >= 1)
		{
			for (int indexEnnemi =  0; indexEnnemi < m_PullTrails.Count; indexEnnemi++)
			{
				m_PullTrails[indexEnnemi].transform.position = m_EnnemiesAlreadyPulled[indexEnnemi].transform.position;
			}
		}
	}

	public override void UnleashPower()
	{
		base.UnleashPower();

		m_StunData = new StatusEffectData()
		{
			m_Duration = PowerUtil.GetDuration(m_TypedPowerData.m_StunnedDuration, mPowerData.PowerColor),
			m_StatusClass = typeof(StunnedEffect),
			m_PowerColor = mPowerData.PowerColor,
			m_PowerElement = mPowerData.m_PowerElement
		};

		m_HitData = new HitData(
			m_TypedPowerData.m_ImpactFlatBaseDamage,
			mCaster,
			mPowerData.m_PowerElement)
		{
			PowerColor = mPowerData.PowerColor,
			HitStrength = EHitStrength.WEAK,
			HitSoundName = MAGNETIZE_HIT_SFX,
            FxPoolName = "Power",
            
		};

		m_EnnemiesAlreadyPulled = new List<CharacterController>();

		MonoSingleton<AudioManager>.Instance.PlaySound(NOVA_CHARGE_SFX, 1.0f, 0.0f, 0.0f);

		// PowerFX Activation
		m_ActivateFx = PlayPowerFX(m_TypedPowerData.m_FX_Activate, mCaster.transform.position, Vector3.zero, m_TypedPowerData.Duration, -1.0f, false);
		// Enemies are pulled to where the caster stood at unleash, even if the caster moves
		// afterwards.
		m_CastPosition = m_ActivateFx.transform.position;

		// PowerFX Cloud (Pull Effect)
		PlayPowerFX(m_TypedPowerData.m_FX_WeaponFloorImpact, mCaster.transform.position, Vector3.zero, m_TypedPowerData.Duration, -1.0f, false);

		m_PullTrails = new List<PlayingFX>();
		
		// Stopping by name first makes a repeated unleash restart the timeline instead of running
		// two copies at once.
		StopCoroutine("FadeLight");
		StartCoroutine("FadeLight");
	}

    IEnumerator FadeLight()
    {
		MonoSingleton<AudioManager>.Instance.StopSound(NOVA_CHARGE_SFX);
		MonoSingleton<AudioManager>.Instance.PlaySound(ENEMY_PULLED_SFX, 1.0f, 0.0f, 0.0f);
        float explosionStartDelay = EXPLOSION_START_DELAY;
		float timeBeforeExplosion = TIME_BEFORE_EXPLOSION;
		
        float time = 0f;
        while (time < timeBeforeExplosion) // wait before exploding
        {
			time += Time.deltaTime;
            yield return 0;
        }


		StartCoroutine("StartAttraction");
    	time = 0f;
        while (time < (explosionStartDelay - timeBeforeExplosion)) // wait before stunning enemies
        {
			time += Time.deltaTime;
            yield return 0;
        }

		// ApplyStunnedEffect also stops StartAttraction, so the pull ends here.
		ApplyStunnedEffect();

		StartCoroutine("StartFadeParticules");

		MonoSingleton<AudioManager>.Instance.StopSound(ENEMY_PULLED_SFX);
    }

    IEnumerator StartFadeParticules()
    {
    	float time = 0f;
        while (time < FADE_PARTICULES_BEFORE_END) // FadeParticules starts
        {
			time += Time.deltaTime;
            yield return 0;
        }

    	FadeParticules();
    }

	IEnumerator StartAttraction()
	{
		while(true)
		{
			// Querying each frame catches enemies that enter the radius while the pull is running.
			m_EnnemiesInRange = CombatEnemyUtil.GetEnemiesInRange(m_CastPosition, m_TypedPowerData.m_AttractionRadius);
			
			for (int indexEnnemi =  0; indexEnnemi < m_EnnemiesInRange.Count; indexEnnemi++)
			{
				 CharacterController specificEnnemi = m_EnnemiesInRange[indexEnnemi];

				 // Immune enemies are neither moved nor given a trail, but ApplyStunnedEffect
				 // still counts, stuns and hits them.
				 if(specificEnnemi.IsImmuneToCrowdControl)
				 {
					continue;
				 }

				 Vector3 m_DirToPullPos = (m_CastPosition - specificEnnemi.transform.position).normalized;
				 // The step is a fixed m_AttractionForce per frame, not scaled by Time.deltaTime.
				 // An enemy exactly at the centre gets a zero direction and stays put.
				 specificEnnemi.transform.position +=  m_DirToPullPos * m_TypedPowerData.m_AttractionForce;
				 // The trail and the enemy are added together, so Update's index pairing between
				 // the two lists holds.
				 if(!m_EnnemiesAlreadyPulled.Contains(specificEnnemi))
				 {
					 PlayingFX m_GeneratedTrail = PlayPowerFX(m_TypedPowerData.m_FX_PullTrail, specificEnnemi.transform.position, Vector3.zero, 0, -1.0f, false);
					 FXStartColor m_FXStartColor = m_GeneratedTrail.GetComponent<FXStartColor>();
					 if (m_FXStartColor != null)
					 {
						 m_FXStartColor.ActiveTrail(GENERIC_TRAIL_ID.MAGNETIZE);
					 }

				 	 m_PullTrails.Add(m_GeneratedTrail);
					 m_EnnemiesAlreadyPulled.Add(specificEnnemi);
				 }
			}

			yield return null;
		}
	}

	private void ApplyStunnedEffect()
	{
		// Enemies pulled earlier but now outside the radius get no stun and no hit.
		m_EnnemiesInRange = CombatEnemyUtil.GetEnemiesInRange(m_CastPosition, m_TypedPowerData.m_AttractionRadius);
		
		StopCoroutine("StartAttraction");

		for (int indexEnnemi =  0; indexEnnemi < m_EnnemiesInRange.Count; indexEnnemi++)
		{
			 CharacterController specificEnnemi = m_EnnemiesInRange[indexEnnemi];

			StunnedEffect m_StunnedEffect = specificEnnemi.AddStatusEffect<StunnedEffect>(mPowerData.PowerColor);
			if (m_StunnedEffect != null)
			{
				m_StunnedEffect.Init(m_StunData);
			}

			// The bonus counts every enemy in range, immune ones included. For example, base 100
			// plus 10 per enemy with 3 enemies gives 130. The value is the same on every
			// iteration.
			m_HitData.AttackPowerPercent = m_TypedPowerData.m_ImpactAttackPowerPercent + m_TypedPowerData.m_ImpactByEnemyPulledPercent * m_EnnemiesInRange.Count;

			specificEnnemi.ReceiveHit(m_HitData);
		}

		MonoSingleton<AudioManager>.Instance.PlaySound(ENNEMY_STUNNED_SFX, 1.0f, 0.0f, 0.0f);

		m_StopPull_FX = true;
	}

	private void FadeParticules()
	{
		// Trails only stop emitting; they stay in the list.
		for (int indexTrails =  0; indexTrails < m_PullTrails.Count; indexTrails++)
        {
			MonoSingleton<FXManager>.Instance.StopParticleEmitters(m_PullTrails[indexTrails].gameObject);
		}
	}

	protected override void ManagePowerDone(bool a_IsPowerCanceled)
	{
		// Ends the timeline wherever it is, so a power finished before the stun never applies it.
		StopAllCoroutines();
	}
}
