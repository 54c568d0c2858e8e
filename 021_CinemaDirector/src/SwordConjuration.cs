/*
 * Conjures a single sword in front of the caster and damages the area where it lands. The spawn
 * point is pushed forward by the spawn distance, flattened to y 0.1 and clamped inside the arena
 * with a 3-unit padding. After a 0.3 s delay the land sound plays, and each valid enemy within the
 * AoE radius receives one critical hit plus a hit FX. The sword's transform is reported as the
 * conjuration's location.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using BelmeZa;

public class SwordConjuration : ComboPowerConjuration
{
    #region private attributes
    private const string APPEAR_SFX = "SwordConjuration_Appear";
    private const string LAND_SFX = "SwordConjuration_Land";
    private const float FADE_TIME = 3f;
    private const float PADDING = 3f;
    private const float DAMAGE_DELAY = 0.3f;
    private SwordConjurationData m_TypedData = null;
    private PlayingFX m_SwordFX = null;
    private HitData m_HitData;
    #endregion

    public override void InitialisePhase(ComboPowerPhaseData aPhaseData, GenericPowerData aPowerData)
    {
        base.InitialisePhase(aPhaseData, aPowerData);

        m_TypedData = aPhaseData as SwordConjurationData;

        this.m_HitData = new HitData(m_TypedData.m_FlatBaseDmg, this.m_Caster, this.m_PowerData.m_PowerElement)
        {
            AttackPowerPercent = this.m_TypedData.m_AttackPower,
            PowerColor = this.m_PowerData.PowerColor,
            IsCrit = true
        };

        GameAudioManager.Instance.Play3DSound(APPEAR_SFX, m_Caster.transform.position);
        
        Vector3 lSpawnPosition = m_Caster.transform.position + m_Caster.transform.forward * this.m_TypedData.m_SpawnDistance;
        // For example, a caster at the origin facing +z with the default distance of 3 gives (0,
        // 0.1, 3) before the arena clamp.
        lSpawnPosition = MonoSingleton<CombatManager>.Instance.GetClosestPositionInArenaForObject(null, new Vector3(lSpawnPosition.x, 0.1f, lSpawnPosition.z), PADDING);

        m_SwordFX = PlayComboFX(m_TypedData.m_SwordFX, lSpawnPosition, Vector3.zero, m_RemainingTime + FADE_TIME, m_RemainingTime);   

        StartCoroutine("WaitAndDamage");
    }

    IEnumerator WaitAndDamage()
    {
        yield return new WaitForSeconds(DAMAGE_DELAY);

        GameAudioManager.Instance.Play3DSound(LAND_SFX, m_SwordFX.transform.position);

        List<CharacterController> lEnemies = CombatEnemyUtil.GetEnemiesInRange(m_SwordFX.transform.position, m_TypedData.m_AoERadius);

        for (int i = 0; i < lEnemies.Count; ++i)
        {
            // Null and untargetable entries are skipped, so they get neither FX nor damage.
            if (lEnemies[i] != null && lEnemies[i].IsTargetable())
            {
                PlayComboFX(m_TypedData.m_HitFX, lEnemies[i].transform.position, Vector3.zero, 1f, -1);
                lEnemies[i].ReceiveHit(this.m_HitData);
            }
        }
    }

    protected override void CallConjurationDoneEvent()
    {
        // Uses the spawned sword's transform, so this needs InitialisePhase to have run.
        this.ConjurationDone(m_SwordFX.transform, this);
    }

    public override void ManagePhaseDone(bool aIsPhaseCanceled)
    {
        // Stops WaitAndDamage, so a phase that ends within the first 0.3 s deals no damage.
        StopAllCoroutines();
    }
}
