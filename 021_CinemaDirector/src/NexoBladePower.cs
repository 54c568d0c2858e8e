/*
 * Turns the caster's weapon into a chain-lightning source. UnleashPower prepares a shared HitData,
 * the loop sound and an intro FX. CreepNexoBlade then waits 1.5 s, adds weapon FX matched to the
 * knight type and starts ChainLightningAttack. Every m_AttackFrenquence seconds, that loop picks a
 * random enemy in m_Range and chains from each target to the closest untouched enemy until
 * m_MaxChainCount slots are filled. Each target gets an electrode and, 1.5 s later, a hit whose
 * strength falls with its place in the chain.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using BelmeZa;
using UnityEngine;

public class NexoBladePower : Power
{
    private const int ENEMY_TEAM_LAYER_MASK = 65536;

    private NexoBladeData mTypedPowerData;

    /// <summary>
    /// Local rotation given to the weapon FX only when the caster is an AaronCharacterController;
    /// other knights keep zero.
    /// </summary>
    private readonly Vector3 m_AaronRotationOffset = new Vector3(1.812574f, 183.7566f, 9.914342f);
    private RData m_CurrentWeaponFX;
    private PlayingFX m_WeaponFXGO;
    private List<NexoBladeElectrode> m_Electrodes = new List<NexoBladeElectrode>();
    private List<CharacterController> m_EnemiesAlreadyTouched;
    private CharacterController m_PreviousEnemyTargeting;
    private CharacterController m_CurrentEnemyTargeting;
    private bool m_IsFinished;
    private AudioObject m_LoopSFX;

    private HitData m_HitData;

    public override void Cast()
    {
        mTypedPowerData = mPowerData.SpecificData as NexoBladeData;
        mCaster.CastPower(mPowerData.PowerID, UnleashPower);
    }

    public override void UnleashPower()
    {
        base.UnleashPower();
        // One HitData is shared by every Electrocute, and each sets AttackPowerPercent just before
        // its hit.
        m_HitData = new HitData(mTypedPowerData.m_TargetFlatBaseDamage, mCaster, mPowerData.m_PowerElement);
        m_HitData.PowerColor = mPowerData.PowerColor;
        m_HitData.HitStrength = EHitStrength.WEAK;
        m_LoopSFX = MonoSingleton<GameAudioManager>.Instance.Play2DSound("Power_NexoBlade", 1, 0);
        m_EnemiesAlreadyTouched = new List<CharacterController>();
        m_IsFinished = false;
        PlayingFX aFxIntro = PlayPowerFX(mTypedPowerData.m_Lightning_FX, mCaster.transform.position, Vector3.zero, GetDuration() + mTypedPowerData.m_WaitingTimeFadeParticules, GetDuration());
        aFxIntro.SetParent(mCaster.transform);
        StartCoroutine(CreepNexoBlade());
    }

    private IEnumerator CreepNexoBlade()
    {
        yield return new WaitForSeconds(1.5f);
        SetCurrentKnightFX();
        // SetCurrentKnightFX must run first because AddWeaponFX plays m_CurrentWeaponFX; a knight
        // type not in the switch leaves that field as it was.
        AddWeaponFX();
        StartCoroutine(ChainLightningAttack());
    }

    private void AddWeaponFX()
    {
        PlayPowerFX(mTypedPowerData.m_Weapon_Glow_FX, mCaster.GetWeaponBone().position, Vector3.zero, GetDuration() + mTypedPowerData.m_WaitingTimeFadeParticules, GetDuration());
        m_WeaponFXGO = PlayPowerFX(m_CurrentWeaponFX, mCaster.GetWeaponBone().position, Vector3.zero, GetDuration() + mTypedPowerData.m_WaitingTimeFadeParticules, GetDuration());
        // Parented to the weapon bone with zero local offset so it follows the bone exactly.
        m_WeaponFXGO.SetParent(mCaster.GetWeaponBone().transform);
        m_WeaponFXGO.transform.localPosition = Vector3.zero;
        m_WeaponFXGO.transform.localEulerAngles = Vector3.zero;

        if (mCaster is AaronCharacterController)
        {
            m_WeaponFXGO.transform.localEulerAngles = m_AaronRotationOffset;
        }

        if (m_WeaponFXGO.GetComponent<MeleeWeaponTrail>() != null)
        {
            m_WeaponFXGO.GetComponent<MeleeWeaponTrail>().enabled = true;
        }
    }

    private IEnumerator ChainLightningAttack()
    {
        bool aToAttack = true;
        while (!m_IsFinished)
        {
            if (aToAttack)
            {
                int aWaitTime = 0;
                aToAttack = false;
                // The touched list is rebuilt each round, so an enemy can be hit again in a later
                // round.
                m_EnemiesAlreadyTouched.Clear();
                CharacterController aRandomEnemy = CombatEnemyUtil.GetRandomCharacterInRange(mCaster.transform.position, mTypedPowerData.m_Range, ENEMY_TEAM_LAYER_MASK, null);

                if (aRandomEnemy != null)
                {
                    m_CurrentEnemyTargeting = aRandomEnemy;
                    m_EnemiesAlreadyTouched.Add(m_CurrentEnemyTargeting);
                    // StartCoroutine runs Electrocute up to its first yield at once, which sets
                    // m_PreviousEnemyTargeting to this target before the chain below reads it.
                    StartCoroutine(Electrocute(aWaitTime++));

                    // Chaining needs more than one targetable enemy; otherwise the round ends with
                    // the first hit.
                    if (CombatEnemyUtil.GetTargetableEnemyList().Count > 1)
                    {
                        while (m_EnemiesAlreadyTouched.Count < mTypedPowerData.m_MaxChainCount)
                        {
                            // Searches around the last real target and skips everyone already in
                            // the list. A null result still takes a slot, so the loop stops at
                            // m_MaxChainCount.
                            m_CurrentEnemyTargeting = CombatEnemyUtil.GetClosestEnemyInChainStrike(m_PreviousEnemyTargeting.transform.position, m_EnemiesAlreadyTouched);
                            m_EnemiesAlreadyTouched.Add(m_CurrentEnemyTargeting);

                            if (m_CurrentEnemyTargeting != null)
                            {
                                // Draws the bolt from the previous target to the new one before
                                // Electrocute makes the new one the previous target.
                                StartCoroutine(OrientedChainLight(m_PreviousEnemyTargeting.gameObject, m_CurrentEnemyTargeting.gameObject));
                            }
                            // aWaitTime is the slot index, 0 for the first target, then 1, 2 and
                            // so on, and it selects the damage percent.
                            StartCoroutine(Electrocute(aWaitTime++));
                        }
                    }
                }
            }
            // m_IsFinished is checked only after this wait, so the loop ends up to one interval
            // after the power is done.
            yield return new WaitForSeconds(mTypedPowerData.m_AttackFrenquence);
            aToAttack = true;
        }
    }

    private IEnumerator OrientedChainLight(GameObject aOrigin, GameObject aTarget)
    {
        BelmeZa.MonoSingleton<BelmeZa.AudioManager>.Instance.PlaySound("NexoBladeHit", 1.0f, 0.0f, 0.0f);
        PlayingFX aChainLight = PlayPowerFX(mTypedPowerData.m_Trail_FX, Vector3.zero, Vector3.zero, 2.0f, 1.8f);
        aChainLight.GetComponent<NexoBladeTargetingLightning>().Init(aOrigin, aTarget);

        // The coroutine only spawns and starts the trail, then ends after one frame.
        yield return 0;
    }

    private IEnumerator Electrocute(int aIndex)
    {
        // When the chain found no enemy, the previous target keeps its place and receives the
        // electrode.
        if(m_CurrentEnemyTargeting != null)
        { 
            m_PreviousEnemyTargeting = m_CurrentEnemyTargeting;
        }

        m_Electrodes.Add(new NexoBladeElectrode(mTypedPowerData.m_Electrocute_FX, m_PreviousEnemyTargeting));
        yield return new WaitForSeconds(1.5f);

        // Index 0 uses m_AttackPercent1, index 1 uses m_AttackPercent2 and every higher index uses
        // m_AttackPercent3.
        if (aIndex == 0)
        {
            m_HitData.AttackPowerPercent = mTypedPowerData.m_AttackPercent1;
        }
        else if (aIndex == 1)
        {
            m_HitData.AttackPowerPercent = mTypedPowerData.m_AttackPercent2;
        }
        else
        {
            m_HitData.AttackPowerPercent = mTypedPowerData.m_AttackPercent3;
        }

        // Setting the percent and the hit happen with no yield between them, so another
        // Electrocute cannot change the shared HitData in between; a null slot gets no hit.
        if (m_EnemiesAlreadyTouched[aIndex] != null)
        {
            m_EnemiesAlreadyTouched[aIndex].ReceiveHit(m_HitData);
        }
    }

    private void SetCurrentKnightFX()
    {
        switch (mCaster.GetKnightType())
        {
            case EKnightType.Clay:
                m_CurrentWeaponFX = mTypedPowerData.m_ClaySwordCircuits_2x;
                break;
            case EKnightType.Macy:
                m_CurrentWeaponFX = mTypedPowerData.m_MacyMace_2x;
                break;
            case EKnightType.Aaron:
                m_CurrentWeaponFX = mTypedPowerData.m_AaronCrossbowCircuits_2x;
                break;
            case EKnightType.Lance:
                m_CurrentWeaponFX = mTypedPowerData.m_LanceLanceCircuits_2x;
                break;
            case EKnightType.Axl:
                m_CurrentWeaponFX = mTypedPowerData.m_AxlAxeCircuits_2X;
                break;
        }
    }

    protected override void ManagePowerDone(bool a_IsPowerCanceled)
    {
        // Only ChainLightningAttack reads this flag.
        m_IsFinished = true;

        if (m_LoopSFX != null)
        {
            m_LoopSFX.Stop();
        }
    }
}
