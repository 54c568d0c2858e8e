/*
 * Sparrow tornado variant that supplies no tornado data, damage zone or per-frame update of its
 * own. Instead it reacts to each enemy hit by building an escalating HitData and spawning a
 * MerlokSparrowAttack that strikes every enemy in the tornado's spinning and non-spinning sets.
 * Spawned sparrows are appended to the caller's list passed to Init.
 */
using UnityEngine;
using System.Collections.Generic;
using BelmeZa;

public class MerlokSparrowTornado : AbstractTornado
{
    private TheSwordOfMerlokData m_PowerSpecificData;
    private int m_EnemiesCounter;
    private float m_AttackPercent;
    private List<AbstractSparrow> m_Sparrows;
    protected override AbstractTornadoData Data
    {
        get
        {
            return null;
        }
    }

    public void Init(Vector3 aDirection, CharacterController aCaster, TheSwordOfMerlokData aData, List<AbstractSparrow> aSparrows)
    {
        m_PowerSpecificData = aData;
        // The counter and ratio are reset so a reused tornado starts its attack-power ratio again
        // from the first-hit value.
        m_EnemiesCounter = 0;
        m_AttackPercent = 0f;
        m_Sparrows = aSparrows;

        InitTornado(aDirection, aCaster, aData.GenericData);
    }

    protected override DamageOverTimeData ApplyDamageZone()
    {
        return null;
    }

    protected override void TornadoUpdate()
    {
    }

    protected override void OnHitEnemy_Pre(GameObject aEnemy)
    {
        base.OnHitEnemy_Pre(aEnemy);

        // The ratio depends on hit order: the first hit uses the first ratio, the second uses the
        // second, and later ones add the increment to the running value; for example, 1.0 and 1.5
        // with increment 0.25 give 1.75 and then 2.0.
        if (m_EnemiesCounter == 0)
        {
            m_AttackPercent = m_PowerSpecificData.m_TornadoFirstAPRatio;
        }
        else if (m_EnemiesCounter == 1)
        {
            m_AttackPercent = m_PowerSpecificData.m_TorandoSecondAPRatio;
        }
        else
        {
            m_AttackPercent += m_PowerSpecificData.m_TornadoAPRatioIncrement;
        }

        HitData hitData = new HitData(m_PowerSpecificData.m_TornadoBaseDamage, m_Caster,
            m_PowerSpecificData.GenericData.m_PowerElement)
        {
            AttackPowerPercent = m_AttackPercent,
            PowerColor = m_PowerSpecificData.GenericData.PowerColor,
            MerlokPowerWeakness = EPower.THE_SWORD_OF_MERLOK
        };
        
        SpawnSparrowToAttack(m_SpinningEnemies, m_InTornadoNotSpinningEnemies, hitData); 
        m_EnemiesCounter++;
    }

    private void SpawnSparrowToAttack(HashSet<CharacterController> aSpinningEnemies, HashSet<CharacterController> aInTornadoNotSpinningEnemies, HitData aHitData)
    {
        PlayingFX sparrowFX = FXManager.Instance.PlayFX(m_PowerSpecificData.m_TornadoSparrowFX, transform.position,
            Vector3.forward);
        MerlokSparrowAttack sparrow = sparrowFX.gameObject.AddComponent<MerlokSparrowAttack>();

        m_Sparrows.Add(sparrow);

        // Parented to the tornado transform, so the sparrow follows the tornado's movement while
        // its coroutine runs.
        sparrow.transform.SetParent(transform);

        sparrow.Init(transform, m_PowerSpecificData, aSpinningEnemies, aInTornadoNotSpinningEnemies, aHitData);
    }

    public override void PowerDone(bool aIsCanceled)
    {
        StopAllCoroutines();
        
        base.PowerDone(aIsCanceled);
    }
}
