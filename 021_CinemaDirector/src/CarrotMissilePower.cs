/*
 * Rains carrots onto random enemy-zone points around the caster, one every m_CarrotFallCD seconds,
 * with each new carrot hitting whatever it touches, then makes them all explode together.
 * UnleashPower builds the hit and explosion data and the heal particle settings, plays the casting
 * effect on the caster and starts CarrotRain. That coroutine spawns the carrots and hands off to
 * Explode, which triggers their exit animation, damages enemies around each carrot, sends a
 * healing particle from each towards the caster, pools the carrots, and ends the power after the
 * longest random delay.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CarrotMissilePower : Power
{
    private const string FALL_SFX           = "CarrotMissile_Fall";
    private const string HIT_SFX            = "CarrotMissile_Hit";
    private const string EXPLOSION_SFX      = "CarrotMissile_Explode";
    
    private const float MIN_RANDOM_RANGE    = 0.5f;
    private const float EXPLOSION_DURATION  = 2f;
    private const float MAX_PARTICLE_LIFETIME = 2f;

    /// <summary>
    /// Carrots spawned this cast in spawn order, so index i matches the rain loop counter.
    /// </summary>
    private List<PlayingFX> m_Carrots       = null;
    private CarrotMissileData               m_PowerData;

    private WaitForSeconds m_RainCD;

    /// <summary>
    /// Shared template; Explode overwrites the per-carrot fields before each Init.
    /// </summary>
    private FollowParticle.Param m_FollowParams = default(FollowParticle.Param);
    private HitData m_HitData                   = null;
    private HitData m_ExplosionData             = null;

    public override void Cast()
    {
        m_PowerData = this.mPowerData.SpecificData as CarrotMissileData;        
        mCaster.CastPower(this.mPowerData.PowerID, UnleashPower);

        
    }

    public override void UnleashPower()
    {
        base.UnleashPower();
        m_Carrots = new List<PlayingFX>();

        m_RainCD = new WaitForSeconds(m_PowerData.m_CarrotFallCD);

        EPowerColor tColor = mPowerData.PowerColor;
        List<EElement> tElements = mPowerData.m_PowerElement;
        m_HitData = new HitData(m_PowerData.m_FlatHitDmg, mCaster, tElements)
                    {
                        AttackPowerPercent = m_PowerData.m_HitAttackPower,
                        PowerColor         = tColor,
                    };
        m_ExplosionData = new HitData(m_PowerData.m_FlatExplosionDmg, mCaster, tElements)
                            {
                                AttackPowerPercent = m_PowerData.m_ExplosionAttackPower,
                                PowerColor         = tColor,
                            };

        HealEffectData tHealData = new HealEffectData(GetEffect(m_PowerData.m_HealPercent));

        m_FollowParams = new FollowParticle.Param()
        {
            m_HealData          = tHealData,
            m_TargetToHeal      = mCaster,
            m_Target            = this.mCaster.VisualTransform,
            m_MaxDistanceToFade = m_PowerData.m_ParticleArrivalDistance,
            m_PoolDelay         = 0.25f,
        };

        PlayPowerFX(m_PowerData.m_CastingFX, 
                    mCaster.Position, 
                    Vector3.zero, 
                    GetDuration() + m_PowerData.m_WaitingTimeFadeParticules, 
                    GetDuration() ).transform.SetParent(mCaster.transform);

        StartCoroutine("CarrotRain");
    }

    private IEnumerator CarrotRain()
    {
        yield return null; // Delays the coroutine by one frame so the caster keeps its teams
        for (int i = 0; i < m_PowerData.m_NbOfCarrots; ++i)
        {
            GameAudioManager.Instance.Play2DSound(FALL_SFX);

            m_Carrots.Add(   PlayPowerFX(m_PowerData.m_CarrotFX, 
                                         CombatEnemyUtil.GetRandomZoneTarget(mCaster, 
                                                                             m_PowerData.m_RainRange, 
                                                                             (int)LayerMaskConstants.ENEMY), 
                                         Vector3.zero, 
                                         GetDuration())
            );
            // If a carrot is pooled early, OnCarrotPooled removes its collision handler.
            m_Carrots[i].OnAddedToPool += OnCarrotPooled;

            var lSampler = m_Carrots[i].GetComponent<FXReference>().GetSpecificScript(0) as CollisionSampler;
            // Each carrot deals contact damage only during its own m_CarrotFallCD wait; the
            // handler is removed right after.
            lSampler.OnCollisionStart  += OnCollisionStart;
            yield return m_RainCD;
            lSampler.OnCollisionStart  -= OnCollisionStart;
        }

        StartCoroutine("Explode");
    }

    private void OnCarrotPooled(PlayingFX aFX)
    {
        aFX.OnAddedToPool -= OnCarrotPooled;
        var lSampler = aFX.GetComponent<FXReference>().GetSpecificScript(0) as CollisionSampler;
        lSampler.OnCollisionStart -= OnCollisionStart;
    }


    /// <summary>
    /// The hit sound plays for any collision, but damage needs a CharacterController on the other
    /// object.
    /// </summary>
    private void OnCollisionStart(GameObject aOther)
    {
        GameAudioManager.Instance.Play3DSound(HIT_SFX, aOther.transform.position);

        var lCharacter = aOther.GetComponent<CharacterController>();
        if (lCharacter != null)
        {
            lCharacter.ReceiveHit(m_HitData);
        }
    }

    private IEnumerator Explode()
    {
        StopCoroutine("CarrotRain");

        var lLength = m_Carrots.Count;
        for (int i = 0; i < lLength; ++i)
        {
            // Every carrot gets the "out" trigger before the shared explosion delay.
            m_Carrots[i].GetComponentInChildren<Animator>().SetTrigger("out");
        }

        yield return new WaitForSeconds(m_PowerData.m_DelayBeforeExplosion);

        GameAudioManager.Instance.Play2DSound(EXPLOSION_SFX);

        // Resize random range according to remaining time, to prevent exceeding power duration.
        float tMaxRandom = RemainingTime > EXPLOSION_DURATION ? EXPLOSION_DURATION : RemainingTime;

        // Animation and explosion
        for (int i = 0; i < lLength; ++i)
        {
            // Random delay
            float tCarrotsDelay = Random.Range(MIN_RANDOM_RANGE, tMaxRandom);

            // Make the carrot explode on the ground, then hide it
            var lCurrentFX = m_Carrots[i];
            PlayPowerFX(m_PowerData.m_ExplosionFX, lCurrentFX.transform.position, Vector3.zero, EXPLOSION_DURATION);
            DamageEnemies(lCurrentFX.transform.position);            

            // Play particle coming from explosion
            var lParticle = PlayPowerFX(m_PowerData.m_HealParticle, lCurrentFX.transform.position, Vector3.zero, RemainingTime);
            
            m_FollowParams.m_StartingPoint    = lCurrentFX.transform.position;
            // The delay is split 75/25: a delay of 1.6 gives 1.2 s for position and 0.4 s for
            // rotation.
            m_FollowParams.m_PositionDuration = tCarrotsDelay * 0.75f;
            m_FollowParams.m_RotationDuration = tCarrotsDelay * 0.25f;

            var lFollow = lParticle.GetComponentInChildren<FollowParticle>();
            lFollow.Init(m_FollowParams, lParticle);

            // Pooling the carrot right after its explosion also fires OnCarrotPooled.
            lCurrentFX.AddToPool();
        }
        
        // Waits the longest possible random delay so the heal particles can arrive before the
        // power ends.
        yield return new WaitForSeconds(tMaxRandom);

        PowerActivationManager.Instance.ForcePowerDone(mPowerData.PowerID);
    }

    private void DamageEnemies(Vector3 aPos)
    {
        // Ranges can overlap, so an enemy near several carrots takes one explosion hit per carrot.
        List<CharacterController> tEnemies = CombatEnemyUtil.FindEnemiesInRange(aPos, m_PowerData.m_ExplosionRange);
        for (int i = 0; i < tEnemies.Count; i++)
        {
            tEnemies[i].ReceiveHit(m_ExplosionData);
        }
    }

    protected override void ManagePowerDone(bool a_IsPowerCanceled)
    {
        StopAllCoroutines();
    }
}
