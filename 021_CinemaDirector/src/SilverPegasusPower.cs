/*
 * SilverPegasusData holds the tuning values and effect references. SilverPegasusPower, while
 * active, puts a coloured effect on the caster's weapon and listens to the caster's own hits. Each
 * hit on a targetable enemy launches it upward, puts it under a knocked-in-air crowd control and
 * pulls it down one second later. When that crowd control finishes, the enemy is squished, takes
 * the power's damage and drops memory bits. The enemy dictionary maps each airborne enemy to the
 * trail attached to it, and ending the power returns every remaining trail to the pool.
 */
using UnityEngine;
using System.Collections.Generic;
using BelmeZa;

public class SilverPegasusData : PowerData
{
    public RData m_CastingBurstFX;
    public RData m_ActivateFX;
    public RData m_AuraFX;
    public RData m_ImpactFX;
    public RData m_EnemyTrailFX;
    public RData m_EnemyLandingFX;
    
    /// <summary>
    /// One weapon effect per knight; SetCurrentKnightFX picks the one that matches the caster.
    /// </summary>
    public RData m_AaronWeapFX;
    public RData m_LanceWeapFX;
    public RData m_ClayWeapFX;
    public RData m_MacyWeapFX;
    public RData m_AxelWeapFX;

    /// <summary>
    /// Colour set applied to the weapon effect and to the casting burst.
    /// </summary>
    public List<FXColor> m_FXColors;

    /// <summary>
    /// Overrides the trail colours and the particle start colour of the weapon effect.
    /// </summary>
    public Color m_WeaponFXColor = Color.red;

    public int m_FlatBaseDamage;
    /// <summary>
    /// Used as the attack power percent of the damage dealt when an enemy lands.
    /// </summary>
    public float m_AP;
    /// <summary>
    /// Upward velocity change applied on each hit; m_KnockDownStrength is the downward change
    /// applied one second later.
    /// </summary>
    public float m_KnockUpStrength = 300f;
    public float m_KnockDownStrength = 300f;
    public float m_SquishedDuration;
    public float m_MemoryBits;
    public string m_LoopSFX;

    public string m_HitSFX;
    public string m_HitGroundSFX;

}

public class SilverPegasusPower : Power
{
    /// <summary>
    /// ACTIVATE_DURATION times the burst and activation effects; LANDING_DURATION is passed to the
    /// knocked-in-air behaviour together with the landing effect.
    /// </summary>
    private const float ACTIVATE_DURATION = 3f;
    private const float IMPACT_DURATION = 0.8f;
    private const float LANDING_DURATION = 2f;
    private const float FADE_OUT = 2f;

    /// <summary>
    /// Tags the crowd control started here, so OnBehaviourDone reacts only when this one ends.
    /// </summary>
    private const string KNOCK_UP_ID = "KnockedUP";

    private ParticleSystem[] m_ParticleSystems;
    private SilverPegasusData m_TypedPowerData;
    private HitData m_HitData;
    private RData m_CurrentWeapFX;
    private PlayingFX m_Weapon2xFX;
    /// <summary>
    /// Enemies currently knocked up, each with its trail; a present key means the impact effect has
    /// already played for that flight.
    /// </summary>
    private Dictionary<CharacterController, PlayingFX> m_Enemies;

    private AudioObject m_LoopSFX;

    public override void Cast()
    {
        m_TypedPowerData = mPowerData.SpecificData as SilverPegasusData;
        mCaster.CastPower(m_TypedPowerData.GenericData.PowerID, UnleashPower);
    }

    public override void UnleashPower()
    {
        base.UnleashPower();

        // Every hit the caster lands while the power is active goes through OnHitEnemy until
        // ManagePowerDone unsubscribes.
        mCaster.OnHitEnemy += OnHitEnemy;
        m_Enemies = new Dictionary<CharacterController, PlayingFX>();
        AddWeaponFX();
        // Built once and reused for every landing hit.
        m_HitData = new HitData(m_TypedPowerData.m_FlatBaseDamage, mCaster, mPowerData.m_PowerElement);
        m_HitData.PowerColor = m_TypedPowerData.GenericData.PowerColor;
        m_HitData.AttackPowerPercent = m_TypedPowerData.m_AP;

        PlayStartFX();

        m_LoopSFX = MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(m_TypedPowerData.m_LoopSFX, mCaster.transform);
        if (m_LoopSFX != null)
        {
            // Clears the field when playback completes, so ManagePowerDone only fades a sound that
            // is still playing.
            m_LoopSFX.SetPlayingCompleteCallback((IAudioObject aAudioObject) =>
            {
                m_LoopSFX = null;
            });
        }
    }

    private void AddWeaponFX()
    {
        SetCurrentKnightFX();
        // The effect lasts the power's duration, and the last argument is that duration minus the
        // fade time, e.g. 10 s and 2 s give 8 s.
        m_Weapon2xFX = PlayPowerFX(m_CurrentWeapFX, mCaster.GetWeaponBone().position, Vector3.zero, GetDuration(), GetDuration() - m_TypedPowerData.m_WaitingTimeFadeParticules);
        m_Weapon2xFX.SetFxColor(m_TypedPowerData.m_FXColors);
        // Parented to the weapon bone with zero local offset and rotation, so it follows the
        // weapon.
        m_Weapon2xFX.transform.parent = mCaster.GetWeaponBone().transform;
        m_Weapon2xFX.transform.localPosition = Vector3.zero;
        m_Weapon2xFX.transform.localEulerAngles = Vector3.zero;
        // Every knight except Aaron gets the melee trail enabled and recoloured; for Aaron only
        // the particle colours are set.
        if (mCaster.GetKnightType() != EKnightType.Aaron)
        {
            m_Weapon2xFX.GetComponent<MeleeWeaponTrail>().enabled = true;
        }
        SetWeaponFXColor();
    }

    private void SetWeaponFXColor()
    {
        m_ParticleSystems = m_Weapon2xFX.GetComponentsInChildren<ParticleSystem>();

        if (mCaster.GetKnightType() != EKnightType.Aaron)
        {
            MeleeWeaponTrail L_Trail = m_Weapon2xFX.GetComponent<MeleeWeaponTrail>();
            // Every entry of the trail colours is replaced, then the array is assigned back to the
            // trail.
            Color[] L_Colors = L_Trail._colors;
            for (int i = 0; i < L_Colors.Length; ++i)
            {
                L_Colors[i] = m_TypedPowerData.m_WeaponFXColor;
            }
            L_Trail._colors = L_Colors;
        }

        for (int i = 0; i < m_ParticleSystems.Length; i++)
        {
            // MainModule is a struct view, but setting startColor on it writes straight to the
            // particle system.
            ParticleSystem.MainModule L_MainM = m_ParticleSystems[i].main;
            L_MainM.startColor = m_TypedPowerData.m_WeaponFXColor;
        }
    }

    private void OnHitEnemy(GameObject aEnemy, HitData aDamage)
    {
        EnemyController job = aEnemy.GetComponent<EnemyController>();
        if (job.IsTargetable())
        {
            // Impact and trail play only on the first hit of a flight; later hits while the enemy
            // is airborne only knock it up again.
            if (!(m_Enemies.ContainsKey(job)))
            {
                MonoSingleton<GameAudioManager>.Instance.Play3DSound(m_TypedPowerData.m_HitSFX, job.Position);
                PlayPowerFX(m_TypedPowerData.m_ImpactFX, aEnemy.transform.position, Vector3.zero, IMPACT_DURATION);
                PlayingFX L_Trail = PlayPowerFX(m_TypedPowerData.m_EnemyTrailFX, aEnemy.transform.position, Vector3.zero);
                L_Trail.transform.SetParent(aEnemy.transform);
                m_Enemies.Add(job, L_Trail);
            }
            KnockUpEnemy(job);
        }
    }

    private void KnockUpEnemy(EnemyController aEnemy)
    {
        KnockBackEnemy(aEnemy, Vector3.up, m_TypedPowerData.m_KnockUpStrength);
        aEnemy.GetCrowdControlled(new CrowdControlledInfo(KNOCK_UP_ID,
                                                          typeof(KnockedInAirBehavior),
                                                          ECrowdControlPriority.KNOCKED_IN_AIR,
                                                          m_TypedPowerData.GenericData.PowerColor,
                                                          new object[]{m_TypedPowerData.m_EnemyLandingFX, LANDING_DURATION,
                                                          m_TypedPowerData.m_HitGroundSFX
        }));
        // Removing before adding keeps one handler per enemy, so repeated hits in the air do not
        // make OnBehaviourDone, and its damage, run more than once.
        aEnemy.CrowdControlledBehaviorDone -= OnBehaviourDone;
        aEnemy.CrowdControlledBehaviorDone += OnBehaviourDone;
    }

    public void KnockBackEnemy(CharacterController aEnemy, Vector3 aDir, float aStrength)
    {
        EnemyController L_EnemyController = aEnemy.GetComponent<EnemyController>();
        // Immune enemies receive neither the upward push nor the delayed downward one.
        if (L_EnemyController != null && L_EnemyController.IsImmuneToCrowdControl) return;

        aDir.Normalize();
        aEnemy.GetComponent<Rigidbody>().AddForce(aDir * aStrength, ForceMode.VelocityChange);
        // Pulls the enemy down one second after launch; e.g. with both strengths at 300, it gains
        // 300 upward now and 300 downward a second later.
        StartCoroutine(CrashEnemy(aEnemy, Vector3.down));
    }

    public System.Collections.IEnumerator CrashEnemy(CharacterController aEnemy, Vector3 aDir)
    {
        yield return new WaitForSeconds(1f);
        aDir.Normalize(); 
        aEnemy.GetComponent<Rigidbody>().AddForce(aDir * m_TypedPowerData.m_KnockDownStrength, ForceMode.VelocityChange);
    }

    private void OnBehaviourDone(CharacterController aEnemy, string aCcId)
    {
        // Other crowd controls ending on the same enemy are ignored and leave the handler
        // attached.
        if (aCcId == KNOCK_UP_ID)
        {
            ApplySquishedEffect(aEnemy);
            aEnemy.CrowdControlledBehaviorDone -= OnBehaviourDone;
            aEnemy.ReceiveHit(m_HitData);
            SpawnMemoryBits(aEnemy);
            // A knock-up can end after ManagePowerDone has dropped the dictionary, hence the null
            // test.
            if (m_Enemies != null)
            {
                PlayingFX L_Trail = null;
                m_Enemies.TryGetValue(aEnemy, out L_Trail);
                if (L_Trail != null)
                {
                    L_Trail.AddToPool();
                }
                // Removing the entry makes the next hit on this enemy play the impact and trail
                // again.
                m_Enemies.Remove(aEnemy);
            }
        }
    }

    private void ApplySquishedEffect(CharacterController aEnemy)
    {
        // Only targetable enemies are squished; the damage and memory bits that follow still apply
        // to the others.
        if (aEnemy != null && aEnemy.IsTargetable())
        {
            SquishedEffect L_StatusEffect = aEnemy.AddStatusEffect<SquishedEffect>(m_TypedPowerData.GenericData.PowerColor, false);
            if (L_StatusEffect != null)
            {
                StatusEffectData L_Data = new StatusEffectData();
                L_Data.m_StatusClass = typeof(SquishedEffect);
                L_Data.m_Duration = m_TypedPowerData.m_SquishedDuration;
                L_Data.m_PowerColor = mPowerData.PowerColor;
                L_Data.m_PowerElement = mPowerData.m_PowerElement;
                L_StatusEffect.Init(L_Data);

            }
        }
    }

    private void SpawnMemoryBits(CharacterController aEnemy)
    {
        EnemyData L_Data = aEnemy.GetEnemyData();
        // Random.Range with ints excludes the maximum, so 1 is added; e.g. min 2 and max 4 yield
        // 2, 3 or 4.
        int L_BitQty = UnityEngine.Random.Range(L_Data.MemoryBitDropMin, L_Data.MemoryBitDropMax + 1);

        // At least one bit always drops, e.g. min 0 and max 0 still give 1.
        if (L_BitQty <= 0)
        {
            L_BitQty = 1;
        }

        MonoSingleton<LootManager>.Instance.SpawnMemoryBit(L_BitQty, aEnemy.Position, null, false, true, true, "CombatGeneric");
    }

    private void PlayStartFX()
    {
        // Burst and activation last ACTIVATE_DURATION plus the fade time, with ACTIVATE_DURATION
        // as the last argument; e.g. a 1 s fade gives 4 s and 3 s. All three effects are parented
        // to the caster so they follow it.
        PlayingFX L_Fx = PlayPowerFX(m_TypedPowerData.m_CastingBurstFX, mCaster.Position, Vector3.zero, ACTIVATE_DURATION + m_TypedPowerData.m_WaitingTimeFadeParticules, ACTIVATE_DURATION);
        L_Fx.transform.SetParent(mCaster.transform);
        L_Fx.GetComponent<FXStartColor>().SetColor(m_TypedPowerData.m_FXColors);

        PlayingFX L_Fx2 = PlayPowerFX(m_TypedPowerData.m_ActivateFX, mCaster.Position, Vector3.zero, ACTIVATE_DURATION + m_TypedPowerData.m_WaitingTimeFadeParticules, ACTIVATE_DURATION);
        L_Fx2.transform.SetParent(mCaster.transform);

        // The aura, like the weapon effect, spans the whole power.
        PlayingFX L_Fx3 = PlayPowerFX(m_TypedPowerData.m_AuraFX, mCaster.Position, Vector3.zero, GetDuration(), GetDuration() - m_TypedPowerData.m_WaitingTimeFadeParticules);
        L_Fx3.transform.SetParent(mCaster.transform);
    }

    private void SetCurrentKnightFX()
    {
        // A knight type without a case leaves m_CurrentWeapFX unchanged.
        switch (mCaster.GetKnightType())
        {
            case EKnightType.Clay:
                {
                    m_CurrentWeapFX = m_TypedPowerData.m_ClayWeapFX;
                    break;
                }
            case EKnightType.Macy:
                {
                    m_CurrentWeapFX = m_TypedPowerData.m_MacyWeapFX;
                    break;
                }
            case EKnightType.Aaron:
                {
                    m_CurrentWeapFX = m_TypedPowerData.m_AaronWeapFX;
                    break;
                }
            case EKnightType.Lance:
                {
                    m_CurrentWeapFX = m_TypedPowerData.m_LanceWeapFX;
                    break;
                }
            case EKnightType.Axl:
                {
                    m_CurrentWeapFX = m_TypedPowerData.m_AxelWeapFX;
                    break;
                }
        }
    }

    protected override void ManagePowerDone(bool a_IsPowerCanceled)
    {
        if (m_LoopSFX != null)
        {
            // The loop sound fades over FADE_OUT seconds rather than stopping at once.
            m_LoopSFX.FadeOut(FADE_OUT);
        }

        if (mCaster != null)
        {
            mCaster.OnHitEnemy -= OnHitEnemy;
        }
        if (m_Enemies != null)
        {
            // Returns the trails of enemies still in the air; their OnBehaviourDone handlers stay
            // attached and then meet a null dictionary.
            foreach(KeyValuePair<CharacterController, PlayingFX> kv in m_Enemies)
            {
                kv.Value.AddToPool();
            }
            m_Enemies.Clear();
            m_Enemies = null;
        }
    }
}
