/*
 * Runs a fireball-spawning pool power for either a knight or an enemy caster. Cast picks the
 * caster and the damage scale; for a knight it hands UnleashPower to the caster as the callback.
 * UnleashPower builds the hit and stun data, starts the pool and zone effects and the loop sound,
 * then runs the SpawnProjectiles coroutine. Each launched fireball reports its landing to
 * PlayImpact, which damages and stuns the opposing side around the impact. ManagePowerDone fades
 * the loop sound and detaches all fireballs still in flight, so later landings do nothing.
 */
using BelmeZa;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class VolcanicVengeancePower : Power
{
	public VolcanicVengeancePower()
	{
	}

	public override void Cast()
    {
        // The rest of the class reads this cast result without a null check, so the power's
        // specific data must be a VolcanicVengeanceData.
        m_TypedPowerData = mPowerData.SpecificData as VolcanicVengeanceData;

        if(IsCasterKnight)
        {
            m_PowerCaster = mCaster;
            // A knight deals full damage, while an enemy caster is scaled by the boss ratio;
            // UnleashPower applies this scale to the attack-power percent.
            m_DmgRatio = 1f;
            mCaster.CastPower(mPowerData.PowerID, UnleashPower);
        }
        else
        {
            m_PowerCaster = mEnemyCaster;
            m_DmgRatio = m_TypedPowerData.m_BossDmgRatio;
        }
	}

    public override void UnleashPower()
    {
		base.UnleashPower ();

        m_SpawnPos = GetRandomPositionAroundCenter(0f, 0f, null, 0.2f);

        m_Projectiles = new List<VolcanicVengeanceProjectile>();

        // Built once and shared by every impact, so all fireballs of one cast deal the same
        // damage.
        m_HitData = new HitData(m_TypedPowerData.m_FlatBaseDamage, m_PowerCaster, mPowerData.m_PowerElement)
        {
            AttackPowerPercent = m_TypedPowerData.m_AP * m_DmgRatio,
            PowerColor = mPowerData.PowerColor
        };

        m_StunEffectData = new StatusEffectData(
        )
        {
            m_Caster = m_PowerCaster,
            m_Duration =  m_TypedPowerData.m_StunDuration,
            m_StatusClass = typeof(StunnedEffect),
            m_PowerColor = mPowerData.PowerColor,
            m_PowerElement = mPowerData.m_PowerElement
        };

        if(IsCasterKnight)
        {
            PlayAuraFX(m_TypedPowerData.m_GenericAuraFX, m_TypedPowerData.Colors);
        }

        PlayZoneFX(m_TypedPowerData.m_GenericZoneFX, m_TypedPowerData.Colors, m_SpawnPos, GetDuration() - 2, GetDuration() - m_TypedPowerData.m_WaitingTimeFadeParticules - 2);

        m_VolcanicPoolFX = PlayPowerFX(m_TypedPowerData.m_ActivateFX, m_SpawnPos, Vector3.zero, GetDuration(), GetDuration() - m_TypedPowerData.m_WaitingTimeFadeParticules);

        // The first child animator of the pool effect plays the pool's exit. Clearing a leftover
        // Out trigger holds that exit until SpawnProjectiles sets the trigger after the last
        // fireball.
        m_Animator = m_VolcanicPoolFX.GetComponent<FXReference>().GetSpecificChild(0).GetComponent<Animator>();

        m_Animator.ResetTrigger(OUT);

        StartCoroutine(SpawnProjectiles());

        m_LoopSFX = GameAudioManager.Instance.Play2DSound(m_TypedPowerData.m_LoopSFX, 1, GetDuration());

        if(m_LoopSFX != null)
        {
            // Clears the field when the sound ends on its own, so ManagePowerDone does not fade a
            // sound that has already finished.
            m_LoopSFX.SetPlayingCompleteCallback((aAudioObject) => { m_LoopSFX = null; });
        }

        GameAudioManager.Instance.Play3DSound(m_TypedPowerData.m_AppearSFX, m_SpawnPos, 0f, 500f);
    }

    private IEnumerator SpawnProjectiles()
    {
        // Starts at WAIT_TO_FIRE because the loop does not count the first wait below. laughTime
        // starts at its threshold, so the first pass laughs at once.
        float elapsedTime = WAIT_TO_FIRE;
        float laughTime = WAIT_TO_LAUGH;
        int countDown = 0;
        yield return new WaitForSeconds(WAIT_TO_FIRE);
        Vector3 startLaunchPos = m_SpawnPos + Vector3.up * m_TypedPowerData.m_ProjectilOffsetInY;
        float coolDownTime = 0;

		// Fires one fireball per cooldown until the fade time. Example: with duration 20, fade 2
		// and cooldown 1, fireballs launch at about 5, 6, … 18 seconds, fourteen in all. Each pass
		// adds about 1 to laughTime, so a laugh plays on every second pass.
		while(elapsedTime < GetDuration() - m_TypedPowerData.m_WaitingTimeFadeParticules)
		{
            coolDownTime = 0;
            if(laughTime >= WAIT_TO_LAUGH)
            {
                GameAudioManager.Instance.Play3DSound(m_TypedPowerData.m_LaughSFX, m_SpawnPos, 0f, 500f);
                laughTime = 0;
            }

            while(coolDownTime < m_TypedPowerData.m_CoolDownFireBall)
            {
                coolDownTime += Time.deltaTime;
                elapsedTime += Time.deltaTime;
                laughTime += Time.deltaTime;
                yield return null;
            }

            countDown++;

            Vector3 target;
            // A knight caster aims every third fireball at a random enemy in range. If no enemy is
            // found, countDown is not reset, so the next fireball tries again, and this one lands
            // at a random spot around the pool.
            if(IsCasterKnight && countDown >= TARGET_ON_ENEMY_COUNTDOWN)
            {
                CharacterController enemy = CombatEnemyUtil.GetRandomEnemyInRange(m_SpawnPos, m_TypedPowerData.m_FireBallMaxRange);

                if(enemy != null)
                {
                    target = enemy.Position;
                    countDown = 0;
                }
                else
                {
                    target = CombatEnemyUtil.GetRandomPositionAround(m_VolcanicPoolFX.transform, m_TypedPowerData.m_FireBallMaxRange, m_TypedPowerData.m_FireBallMinRange, 0.7f);
                }
            }
            else
            {
                target = CombatEnemyUtil.GetRandomPositionAround(m_VolcanicPoolFX.transform, m_TypedPowerData.m_FireBallMaxRange, m_TypedPowerData.m_FireBallMinRange, 0.7f);
            }

            PlayingFX projectilePFX = PlayPowerFX(m_TypedPowerData.m_ProjectileFX, startLaunchPos);
            VolcanicVengeanceProjectile projectile = projectilePFX.GetComponent<VolcanicVengeanceProjectile>();

            // The collision mask given to the projectile depends on which side cast the power.
            int layerMask = IsCasterKnight ? 66560 : 33792;

            projectile.Init(m_TypedPowerData, startLaunchPos, target, layerMask);
            // Subscribed here and removed in PlayImpact or ManagePowerDone, so m_Projectiles holds
            // the fireballs still in flight.
            projectile.OnHitGroundOrEnemy += PlayImpact;

            m_Projectiles.Add(projectile);

            GameAudioManager.Instance.Play3DSoundWithParent(m_TypedPowerData.m_FireSFX, projectile.transform, 1f);
        }

        m_Animator.SetTrigger(OUT);
	}

    private void PlayImpact(VolcanicVengeanceProjectile aProjectile)
    {
        // Unsubscribes first, so a projectile that Kill has returned to the pool cannot call back
        // into this cast.
        aProjectile.OnHitGroundOrEnemy -= PlayImpact;

        m_Projectiles.Remove(aProjectile);

        PlayPowerFX(m_TypedPowerData.m_ImpactFX, aProjectile.transform.position, Vector3.zero, 2f);
        GameAudioManager.Instance.Play3DSound(m_TypedPowerData.m_HitSFX, aProjectile.transform.position, 0f, 500f);

        // A knight's fireballs hit enemies and an enemy's fireballs hit knights, each within the
        // data's effect range around the impact point.
        if(IsCasterKnight)
        {
            List<CharacterController> foes = CombatEnemyUtil.GetEnemiesInRange(aProjectile.transform.position, m_TypedPowerData.m_FireBallEffectRange, null, (int)LayerMaskConstants.ENEMY);

            for(int i = 0; i < foes.Count; i++)
            {
                ApplyStunnedEffect(foes[i]);
            }
        }
        else
        {
            List<CharacterController> characters = CombatEnemyUtil.GetCharactersInRange(aProjectile.transform.position, m_TypedPowerData.m_FireBallEffectRange, (int)LayerMaskConstants.KNIGHT);

            for(int i = 0; i < characters.Count; i++)
            {
                ApplyStunnedEffect(characters[i]);
            }
        }
    }

    private void ApplyStunnedEffect(CharacterController aCharacter)
    {
        // Damage applies on every impact, but a stun is added only when the target has none, so
        // stuns neither stack nor restart.
        if(aCharacter.IsTargetable())
        {
            aCharacter.ReceiveHit(m_HitData);

            StunnedEffect stunStatusEffect = aCharacter.GetComponent<StunnedEffect>();
            
            if(stunStatusEffect == null)
            {
                stunStatusEffect = aCharacter.AddStatusEffect<StunnedEffect>(mPowerData.PowerColor);

                if(stunStatusEffect != null)
                {
                    stunStatusEffect.Init(m_StunEffectData);
                }
            }
        }
    }

    /// <summary>
    /// Because the handlers are detached here, fireballs still in flight when the power ends land
    /// with no damage, stun, impact effect or sound.
    /// </summary>
    protected override void ManagePowerDone(bool a_IsPowerCanceled)
    {
        if(m_LoopSFX != null)
        {
            m_LoopSFX.FadeOut(2f);
            m_LoopSFX = null;
        }

        if(m_Projectiles != null)
        {
            for(int i = 0; i < m_Projectiles.Count; ++i)
            {
                m_Projectiles[i].OnHitGroundOrEnemy -= PlayImpact;
            }

            m_Projectiles.Clear();
        }
    }

    private VolcanicVengeanceData m_TypedPowerData;

    private CharacterController m_PowerCaster;

    /// <summary>
    /// 1 for a knight caster; the data's boss ratio for an enemy caster.
    /// </summary>
    private float m_DmgRatio;

    private Vector3 m_SpawnPos;

    private PlayingFX m_VolcanicPoolFX;

    private Animator m_Animator;

    private HitData m_HitData;

    private StatusEffectData m_StunEffectData;

    private AudioObject m_LoopSFX;

    private List<VolcanicVengeanceProjectile> m_Projectiles;

    private const string OUT = "Out";

    /// <summary>
    /// Number of fireballs between attempts to aim at an enemy.
    /// </summary>
    private const int TARGET_ON_ENEMY_COUNTDOWN = 3;

    /// <summary>
    /// Seconds from unleash to the start of the first cooldown.
    /// </summary>
    private const float WAIT_TO_FIRE = 4f;

    /// <summary>
    /// Minimum seconds between laugh sounds.
    /// </summary>
    private const float WAIT_TO_LAUGH = 2f;
}
