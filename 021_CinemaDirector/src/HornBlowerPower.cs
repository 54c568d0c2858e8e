/*
 * Summons a horn at a spot near the combat zone and, on a repeating timer, makes every living
 * enemy flee while speeding up the caster. Cast hands UnleashPower to the caster as a callback.
 * UnleashPower spawns the horn effect and starts three coroutines: one switches on the horn's
 * collider after a delay, one runs the repeating blows, and one replays the glow effect when the
 * duration ends. Fields filled in by UnleashPower are shared state for the later coroutines and
 * handlers, so Cast and UnleashPower must run first. ManagePowerDone ends the blow loop and the
 * caster's speed effect.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class HornblowerPower : Power
{
    private const float TWO_SECONDS = 2f;

    private HornblowerData           m_TypedPowerData;
    private PlayingFX                m_ActivateFX;
    private PlayingFX                m_KnightTrailFX;		
    private Animator                 m_Animator;
    private ChangeMoveSpeedEffectData m_EffectData;
    private FleeParams               m_FleeParams;
    private Collider                 m_HornCollider;
    private ChangeMoveSpeedEffect    m_Effect;

    /// <summary>
    /// Lifetime, in seconds, of the sound-wave and music-burst effects spawned on each blow.
    /// </summary>
    private const float HORN_BLOW_DURATION = 1.1f;
    private const string TRIIGER_ID        = "Sound";
    private const string FLEE_ID           = "Flee";

    public HornblowerPower()
    {
    }

    public override void Cast()
    {
        // The typed data is read here, so UnleashPower and every coroutine rely on Cast having run
        // first.
        m_TypedPowerData = mPowerData.SpecificData as HornblowerData;
        mCaster.CastPower(m_TypedPowerData.GenericData.PowerID, UnleashPower, null);
    }

    public override void UnleashPower()
    {
        base.UnleashPower();
        // Built once per cast and reused by every blow, because ApplyChangeMoveSpeedEffect only
        // initializes a newly added effect with it.
        m_EffectData                   = new ChangeMoveSpeedEffectData();
        m_EffectData.SpeedMultiplier   = GetNegatifEffect(m_TypedPowerData.m_SpeedModifier);
        m_EffectData.m_StatusClass     = typeof(ChangeMoveSpeedEffect);
        m_EffectData.m_Duration        = GetDuration();
        m_EffectData.m_PowerColor      = mPowerData.PowerColor;
        m_EffectData.m_PowerElement    = mPowerData.m_PowerElement;

        // The horn lives for the power duration plus the fade wait, so it stays visible briefly
        // after the power's time runs out.
        m_ActivateFX = PlayPowerFX(m_TypedPowerData.m_ActivateFX, GetSpawnPosition(),
                                   Vector3.zero, GetDuration()+m_TypedPowerData.m_WaitingTimeFadeParticules, GetDuration(),
                                   m_TypedPowerData.m_WantDissolveSpawnIn);

        // OnAddToPool removes this subscription, so the handler runs once for each cast.
        m_ActivateFX.OnAddedToPool += OnAddToPool;

        m_HornCollider = m_ActivateFX.GetComponentInChildren<Collider>();
        // The collider stays off until WaitAndActivateCollider switches it on after the configured
        // delay.
        m_HornCollider.enabled = false;
        StartCoroutine("WaitAndActivateCollider");

        // The horn object is the source that enemies flee from; a flee range of float.MaxValue
        // keeps the range from limiting the fear.
        m_FleeParams = new FleeParams { m_CasterGO   = m_ActivateFX.gameObject, m_Icon = EFX.FEAR_ICON, m_PoolName = "Power",
                                        m_Duration   = m_TypedPowerData.m_FearDuration, m_FleeRange = float.MaxValue, 
                                        m_TrailColors = m_TypedPowerData.m_FXColors };

        GameAudioManager.Instance.Play3DSound(m_TypedPowerData.m_AppearSFX, m_ActivateFX.gameObject.transform.position, 0, 500);

        m_Animator = m_ActivateFX.GetComponentInChildren<Animator>();

        PlayPowerFX(m_TypedPowerData.m_GlowFX, m_ActivateFX.transform.position,
                    Vector3.zero, TWO_SECONDS, -1, false);

        // Started by name so that ManagePowerDone can stop it by that same name.
        StartCoroutine("HornBlows");
        StartCoroutine(SpawnDesingrate());
    }

    private void KnockBackEnemies()
    {
        // Height is flattened to 0 so the enemy search and the knockback origin sit on the ground
        // plane.
        Vector3 l_KO_Position = m_ActivateFX.transform.position;
        l_KO_Position.y = 0;
        List<CharacterController> enemies = CombatEnemyUtil.FindEnemiesInRange(l_KO_Position, 
                                                                               m_TypedPowerData.m_KnockBackRange);
        for(int i =0; i < enemies.Count; i++)
        {
            CharacterController controller = enemies[i];
            // Null and untargetable entries are skipped, so only enemies that can be hit are
            // pushed back.
            if(controller != null && controller.IsTargetable())
            {
                controller.KnockBack(m_TypedPowerData.m_KnockBackForce, l_KO_Position, m_TypedPowerData.m_KnockBackRange);    
            }
        }
    }

    private void OnAddToPool(PlayingFX aPlayingFX)
    {
      // The handler unsubscribes before touching the material, so a pooled horn that is reused
      // later does not call back into this power.
      aPlayingFX.OnAddedToPool     -= OnAddToPool;
      m_ActivateFX.GetComponentInChildren<Renderer>().material.SetFloat("_Dissolve", -0.5f);
    }

    IEnumerator WaitAndActivateCollider()
    {
        yield return new WaitForSeconds(m_TypedPowerData.m_DelayBeforeColliderActive);
        m_HornCollider.enabled = true;

        CharacterController boss = CombatEnemyUtil.GetBoss();
        if(boss != null)
        {
            // The horn's collider is set to ignore the boss's collider, so the boss is never
            // blocked by it.
            Physics.IgnoreCollision(m_HornCollider, boss.Collider);
        }
    }

    IEnumerator HornBlows()
    {
        yield return new WaitForSeconds(m_TypedPowerData.m_IntroDuration);

        // The knockback happens only once, after the intro and before the first blow.
        KnockBackEnemies();

        // The loop has no exit condition; only the StopCoroutine call in ManagePowerDone ends it.
        while (true)
        {
            m_Animator.SetTrigger(TRIIGER_ID);

            PlayingFX m_SoundWaveFX = PlayPowerFX(m_TypedPowerData.m_SoundWaveFX, m_ActivateFX.transform.position,
                                                Vector3.zero, HORN_BLOW_DURATION, -1, false);
            // The first child listed in the sound wave's FXReference is turned off each time the
            // wave is spawned.
            m_SoundWaveFX.GetComponent<FXReference>().GetSpecificChild(0).SetActive(false);
                                                
            PlayPowerFX(m_TypedPowerData.m_MusicBurstFX, m_ActivateFX.transform.position,
                          Vector3.zero, HORN_BLOW_DURATION, -1, false);

            GameAudioManager.Instance.Play3DSound(m_TypedPowerData.m_EpicSoundSFX, m_ActivateFX.transform.position, 0, 500);

            ApplyFearEffect();
            ApplyChangeMoveSpeedEffect();
            yield return new WaitForSeconds(m_TypedPowerData.m_BlowFequence);
        }
    }

    private void ApplyFearEffect()
    {
        List<CharacterController> enemies = CombatEnemyUtil.GetEnemyAliveListExcept(null);
        for(int i = 0; i < enemies.Count; i++)
        {
            // All enemies share one FleeParams object, so its trail parent is set to each enemy
            // just before that enemy's call.
            m_FleeParams.m_TrailParent = enemies[i].transform;
            enemies[i].GetCrowdControlled(new CrowdControlledInfo(FLEE_ID, typeof(FleeBehaviour), ECrowdControlPriority.FEARED, 
                                                                  m_TypedPowerData.GenericData.PowerColor,
                                                                  m_FleeParams));
        }
    }

    void ApplyChangeMoveSpeedEffect()
    {
        m_Effect = mCaster.GetComponent<ChangeMoveSpeedEffect>();

        // If the caster already carries the effect, Reset is called on it instead of adding a
        // second copy.
        if (m_Effect != null)
        {
            m_Effect.Reset();
        }
        else
        {
            m_Effect = mCaster.AddStatusEffect<ChangeMoveSpeedEffect>(m_TypedPowerData.GenericData.PowerColor, false);
            if (m_Effect != null)
            {
                m_Effect.Init(m_EffectData);

                // The trail is created only once per power instance and lasts for the power's
                // remaining time, following the caster as its child.
                if(m_KnightTrailFX == null)
                {
                    m_KnightTrailFX = PlayPowerFX(m_TypedPowerData.m_PixelTrailFX, mCaster.Position,
                                                                        Vector3.zero, PowerActivationManager.Instance.RemainingTime, -1, false);
                    m_KnightTrailFX.transform.SetParent(mCaster.transform);
                }
            }
        }             
    }

    private Vector3 GetSpawnPosition()
    {
        Vector3 l_CasterPosition = mCaster.transform.position;

        if(EnemySpawnManager.Instance.IsFightOngoing)
        {
            Vector3 l_BossPos = EnemySpawnManager.Instance.GetCurrentCombatZone().m_Center.position;
            l_CasterPosition = l_BossPos;
            l_BossPos.y = mCaster.transform.position.y;
            Vector3 l_BossKnightVector = (l_BossPos - mCaster.transform.position);
            // Worked example: with an appear radius of 5 and the caster 3 units from the zone
            // centre, the offset is 2. The horn is placed 2 units past the centre, away from the
            // caster, which puts it 5 units from the caster. If the caster is farther away than
            // the radius, the horn goes at the centre itself.
            float l_BossOffset = m_TypedPowerData.m_AppearRadius - l_BossKnightVector.magnitude;

            if (l_BossOffset > 0)
            {
                l_BossKnightVector.Normalize();
                l_CasterPosition = l_BossPos + (l_BossKnightVector * l_BossOffset);
            }
        }

        // The result is always flattened to the ground, both in a fight and when the caster's own
        // position is used.
        l_CasterPosition.y = 0;

        return l_CasterPosition;
    }

    IEnumerator SpawnDesingrate()
    {
        // The wait matches the horn's fade start, so the glow replays as the horn begins to
        // vanish.
        yield return new WaitForSeconds(GetDuration());
        PlayPowerFX(m_TypedPowerData.m_GlowFX, m_ActivateFX.transform.position,
                    Vector3.zero, TWO_SECONDS, -1, false);
    }

    /// <summary>
    /// Only the horn blows and the speed effect are ended here; the horn FX expires by its own lifetime.
    /// </summary>
    protected override void ManagePowerDone(bool a_IsPowerCanceled)
    {
        // The name matches the StartCoroutine("HornBlows") call.
        StopCoroutine("HornBlows");
        if (m_Effect != null)
        {
            m_Effect.EndEffect();
        }
    }
}
