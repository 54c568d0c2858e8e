/*
 * Summons a large bomb that slows enemies and explodes on the ground punch. InitialisePhase
 * gathers targetable enemies, builds a critical hit and a slow effect, then calls Unleash at once.
 * Unleash slows enemies and places the bomb in front of the caster inside the arena.
 * CoroutineUpdate keeps slowing newly listed enemies. OnGroundPunch runs Explode, which pools the
 * bomb, shakes the camera, plays the explosion FX and hits each enemy in the current list.
 */
using UnityEngine;
using BelmeZa;
using System.Collections.Generic;

public class ExplosionConjuration : ComboPowerConjuration
{
    const string APPEAR_SFX   = "ExplosionConjuration_Appear_SFX";
    const string EXPLODE_SFX  = "ExplosionConjuration_Explode_SFX";
    const float FX_DURATION   = 2f;

    ExplosionConjurationData m_TypedData;

    PlayingFX m_BigBombFX;

    ChangeGlobalSpeedEffectData m_EffectData;

    HitData m_HitData;

    List<CharacterController> m_Enemies;

    Vector3 m_SpawnPos;

    #region Public Functions

    public ExplosionConjuration()
        : base()
    {
    }

    public override void InitialisePhase(ComboPowerPhaseData aPhaseData, GenericPowerData aPowerData)
    {
        base.InitialisePhase(aPhaseData, aPowerData);
		m_TypedData = aPhaseData as ExplosionConjurationData;

        m_Enemies = CombatEnemyUtil.GetTargetableEnemyList();

        // The damage is a flat base plus a share of attack power; with the defaults, that is 100
        // plus 0.75.
        m_HitData = new HitData(m_TypedData.m_FlatBaseDmg, m_Caster, m_PowerData.m_PowerElement);
        m_HitData.AttackPowerPercent = m_TypedData.m_AttackPower;
        m_HitData.PowerColor = m_PowerData.PowerColor;
        m_HitData.IsCrit = true;

        m_EffectData = new ChangeGlobalSpeedEffectData();
        m_EffectData.m_Duration = m_TypedData.m_SlowDuration;
        m_EffectData.m_SpeedMultiplier = m_TypedData.m_SlowPower;
        m_EffectData.m_PowerColor = m_PowerData.PowerColor;
        m_EffectData.m_Caster = m_Caster;
        m_EffectData.m_Color = m_TypedData.m_EffectColor;
        m_EffectData.m_SlowFX = m_TypedData.m_SlowFX;
        m_EffectData.m_PoolName = "Power";
        m_EffectData.m_StatusClass = typeof(ChangeGlobalSpeedEffect);
        m_EffectData.m_PowerElement = m_PowerData.m_PowerElement;

        Unleash();
    }
    
    void Unleash()
    {
        MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(APPEAR_SFX, m_Caster.transform, 1f, 0);

        ApplySlowToEnemies();

        m_SpawnPos = m_Caster.transform.position + m_Caster.transform.forward * m_TypedData.m_SpawnDistance;
        // The point is lifted to y = 1 for the arena lookup, then lowered to 0.1 so the bomb sits
        // just above the floor.
        m_SpawnPos = MonoSingleton<CombatManager>.Instance.GetClosestPositionInArenaForObject(null, new Vector3(m_SpawnPos.x, 1, m_SpawnPos.z), 2);
        m_SpawnPos.y = 0.1f;
        m_BigBombFX = PlayComboFX(m_TypedData.m_BigBombFX, m_SpawnPos, Vector3.zero, m_RemainingTime, -1f);

        // The default speed of 0.2 plays the bomb's animation at a fifth of normal speed.
        m_BigBombFX.GetComponentInChildren<Animator>().speed = m_TypedData.m_AnimationSpeed;
        // Moving this object here means CallConjurationDoneEvent reports the bomb position.
        transform.position = m_SpawnPos;
        Shadow shadow = PlayComboFX(m_TypedData.m_Shadow, m_SpawnPos, Vector3.zero, m_RemainingTime, -1f).GetComponentInChildren<Shadow>();
        shadow.Init(m_TypedData.m_ShadowScale, m_TypedData.m_ShadowDuration);
    }

    protected override void CoroutineUpdate()
    {
        if (m_Enemies == null)
        {
            return;
        }

        // Refreshed on each call, so enemies that appear during the phase are slowed too.
        m_Enemies = CombatEnemyUtil.GetTargetableEnemyList();
        ApplySlowToEnemies();
    }

    void ApplySlowToEnemies()
    {
        for (int i = 0; i < m_Enemies.Count; ++i)
        {
            ChangeGlobalSpeedEffect gEffect = m_Enemies[i].GetComponent<ChangeGlobalSpeedEffect>();
            // Enemies that already carry a speed effect are skipped, so the slow never stacks or
            // refreshes.
            if (gEffect != null)
                continue;

            gEffect = m_Enemies[i].AddStatusEffect<ChangeGlobalSpeedEffect>(m_PowerData.PowerColor, false);
            if (gEffect != null)
            {
                gEffect.Init(m_EffectData);
            }
        }
    }

    void Explode()
    {
        m_BigBombFX.AddToPool();
        MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(EXPLODE_SFX, m_Caster.transform, 1f, 0);
        
        MonoSingleton<CombatManager>.Instance.AddCameraShake(new CamShake(m_TypedData.m_CamShakeDuration, m_TypedData.m_CamShakeStrenght, m_TypedData.m_CamShakeDamping));

        PlayComboFX(m_TypedData.m_BigExplosionFX ,m_SpawnPos, Vector3.zero, FX_DURATION, -1f);
        PlayComboFX(m_TypedData.m_ShockWaveFX, m_SpawnPos, Vector3.zero, FX_DURATION, -1f);

        // Each enemy from the last refreshed list is hit, without a new targetability check.
        for (int i = 0; i < m_Enemies.Count; ++i)
        {
            m_Enemies[i].ReceiveHit(m_HitData);
        }
    }

    protected override void CallConjurationDoneEvent()
    {
        ConjurationDone(transform, this);
    }

    public override void OnGroundPunch()
    {
        // The explosion runs before the base ground-punch handling.
        Explode();

        base.OnGroundPunch();
    }

    public override void ManagePhaseDone(bool aIsPhaseCanceled)
    {
    } 

    #endregion
}
