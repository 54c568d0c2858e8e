/*
 * Runs the chicken's outcome phase. InitialisePhase starts InitiateAutoFire, which calls TossChick
 * every m_FireRate seconds. Each toss launches a pooled chick effect from the caster toward a
 * random enemy and tracks it in chickList until the effect returns to the pool. ManagePhaseDone
 * stops firing and kills every chick still tracked.
 */
using BelmeZa;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ChickenOutcome : ComboPowerOutcome
{
    private ChickenOutcomeData m_Data;
    private PlayingFX m_ChickProjectile;
    private List<ChickenOutcomeProjectileChicken> chickList;

    public override void InitialisePhase(ComboPowerPhaseData aPhaseData, GenericPowerData aPowerData)
    {
        base.InitialisePhase(aPhaseData, aPowerData);

        m_Data = aPhaseData as ChickenOutcomeData;
        chickList = new List<ChickenOutcomeProjectileChicken>();

        StartCoroutine("InitiateAutoFire");
    }

    IEnumerator InitiateAutoFire()
    {
        while (true)
        {

            float TimeLeft = m_Data.m_FireRate;

            while (TimeLeft > 0)
            {
                TimeLeft -= Time.deltaTime;
                yield return null;
            }

            // With m_FireRate at 1, the first chick is tossed about one second after
            // InitialisePhase.
            TossChick();
        }
    }

    void TossChick()
    {
        CharacterController target = CombatEnemyUtil.GetRandomEnemy();
        // No chick is tossed when there is no enemy, but the timer still restarts.
        if (target)
        {
            MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(m_Data.m_ShootSFX, transform, 1, 0);
            m_ChickProjectile = MonoSingleton<FXManager>.Instance.PlayFX(m_Data.m_ChickenFX, m_Caster.Position, Vector3.zero, m_Duration, "Power", -1, false, false);
            m_ChickProjectile.OnAddedToPool += OnChickReturnToPool;
            var chick = m_ChickProjectile.GetComponent<ChickenOutcomeProjectileChicken>();
            // The target position is a copied Vector3, so the chick is given the spot where the
            // enemy stood at toss time.
            chick.Init(m_Data, target.Position, m_Caster.Position, m_PowerData);
            chickList.Add( chick );
        }
    }

    void OnChickReturnToPool(PlayingFX aChickFx)
    {
        aChickFx.OnAddedToPool -= OnChickReturnToPool;
        chickList.Remove(aChickFx.GetComponent<ChickenOutcomeProjectileChicken>());
    }

    public override void ManagePhaseDone(bool aIsPhaseCanceled)
    {
        StopAllCoroutines();

        if(chickList != null)
        {
            for (int i = 0; i < chickList.Count; i++)
            {
                // Unsubscribing before Kill keeps OnChickReturnToPool from removing entries from
                // chickList while this index loop walks it, in case Kill returns the chick to the
                // pool.
                chickList[i].GetComponent<PlayingFX>().OnAddedToPool -= OnChickReturnToPool;
                chickList[i].Kill();
            }

            chickList.Clear();
        }
    }

    public override void ActivateEffects()
    {
    }
}
