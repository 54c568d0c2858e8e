/*
 * Runs a ranged volley behavior. ActivateEffects plays the area and volley FX, shakes the combat
 * camera and starts DamageBurst. DamageBurst hits every enemy in a radius on a fixed interval
 * until ManagePhaseDone stops it. The hit data is built once in InitialisePhase and reused for
 * every hit.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using BelmeZa;

public class RangedWeaponBehavior : ComboPowerBehavior
{
    private RangedWeaponBehaviorData m_TypedData;
    private HitData m_HitData;
    private CombatCamera m_CombatCam;

    public override void InitialisePhase(ComboPowerPhaseData aPhaseData, GenericPowerData aPowerData)
    {
        base.InitialisePhase(aPhaseData, aPowerData);
        m_TypedData = aPhaseData as RangedWeaponBehaviorData;
        // Every hit is flagged as a crit, with impact FX taken from the "Power" pool.
        m_HitData = new HitData(m_TypedData.m_FlatDamage, m_Caster, aPowerData.m_PowerElement)
        {
            AttackPowerPercent = m_TypedData.m_AttackPowerPercent,
            PowerColor = aPowerData.PowerColor,
            HitFX = m_TypedData.m_ImpactFX,
            FxPoolName = "Power",
            IsCrit = true
        };
    }

    public override void ActivateEffects()
    {
        m_CombatCam = MonoSingleton<CombatManager>.Instance.GetCombatCamera;

        MonoSingleton<GameAudioManager>.Instance.Play2DSound(m_TypedData.m_BehaviorAppear_SFX);

        // Each FX gets its duration plus fade-out as the total (default 4 + 1 = 5) and the plain
        // duration as the last argument.
        PlayComboFX(m_TypedData.m_AoeFX, transform.position, Vector3.zero, m_TypedData.m_AoeDuration + m_TypedData.m_AoeFadeoutDuration, m_TypedData.m_AoeDuration);
        PlayComboFX(m_TypedData.m_VolleyFX, transform.position, Vector3.zero, m_TypedData.m_VolleyDuration + m_TypedData.m_VolleyFadeoutDuration, m_TypedData.m_VolleyDuration);
        if (m_CombatCam != null)
            m_CombatCam.AddCameraShake(m_TypedData.m_VolleyCameraShake);

        StartCoroutine("DamageBurst");
    }

    IEnumerator DamageBurst()
    {
        while (true)
        {
            // With the default 0.2 s delay, each enemy that stays within m_DamageZoneRadius
            // (default 10) takes about five hits per second.
            FunctionUtil.uForEach(CombatEnemyUtil.FindEnemiesInRange(transform.position, m_TypedData.m_DamageZoneRadius), aCharacter => { aCharacter.ReceiveHit(m_HitData); });
            yield return new WaitForSeconds(m_TypedData.m_DelayBetweenDamage);
        }
    }

    public override void ManagePhaseDone(bool aIsPhaseCanceled)
    {
        StopAllCoroutines();

        // The camera shake is stopped only for a canceled phase.
        if (aIsPhaseCanceled && m_CombatCam)
            m_CombatCam.StopCamShake();
    }
}
