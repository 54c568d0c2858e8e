/*
 * Tornado component for the sparrow power that provides no damage-over-time zone of its own. Each
 * enemy hit reported by the base class instead spawns a SparrowToAttack effect carrying a HitData,
 * and that HitData's attack percent rises with every hit. Spawned sparrows go into the list shared
 * with the power, so ending the power reaches them too.
 */
using BelmeZa;
using System.Collections.Generic;
using UnityEngine;

public class SparrowTornado : AbstractTornado  {
    SparrowTornadoData m_PowerData;

    private int m_EnemiesCounter;
    private float m_AttackPercent;
    private List<AbstractSparrow> m_Sparrows;

    protected override AbstractTornadoData Data { get {
            return m_PowerData;
        }
    }

    public void Init(Vector3 aDirection, CharacterController aCaster, SparrowTornadoData aData, List<AbstractSparrow> aSparrows)
    {
        m_PowerData = aData;
        m_EnemiesCounter = 0;
        m_AttackPercent = 0f;
        m_Sparrows = aSparrows;
        InitTornado(aDirection, aCaster, aData);
    }

    protected override DamageOverTimeData ApplyDamageZone()
    {
        return null;
    }

	protected override void OnHitEnemy_Pre(GameObject aEnemy)
	{
        base.OnHitEnemy_Pre(aEnemy);

		// The counter counts hits, not distinct enemies. With the defaults the percent runs
		// m_1stDamageAttackPercent, then 1.5, 2.0, 2.5, adding m_AP_Delta on each hit after the
		// second.
		if (m_EnemiesCounter == 0)
        {
            m_AttackPercent = m_PowerData.m_1stDamageAttackPercent;
        }
        else if (m_EnemiesCounter == 1)
        {
            m_AttackPercent = m_PowerData.m_2stDamageAttackPercent;
        }
        else 
        {
            m_AttackPercent += m_PowerData.m_AP_Delta;
        }

        HitData hitData = new HitData(m_PowerData.m_FlatBaseDamage, m_Caster, m_PowerData.GenericData.m_PowerElement);
        hitData.AttackPowerPercent = m_AttackPercent;
        hitData.PowerColor = m_PowerData.GenericData.PowerColor;

        SpawnSparrowToAttack(m_SpinningEnemies, m_InTornadoNotSpinningEnemies, hitData);

        m_EnemiesCounter++;
    }

    void SpawnSparrowToAttack(HashSet<CharacterController> aSpinningEnemies, HashSet<CharacterController> aInTornadoNotSpinningEnemies, HitData aHitData)
    {
        PlayingFX fx = MonoSingleton<FXManager>.Instance.PlayFX(m_PowerData.m_SparrowFX, transform.position, Vector3.forward, 0, "Power");
        SparrowToAttack sparrow = fx.gameObject.AddComponent<SparrowToAttack>();
        m_Sparrows.Add(sparrow);
        // Parented to the tornado so the attacking sparrow moves along with it.
        sparrow.transform.SetParent(transform);
        sparrow.Init(transform, m_PowerData, aSpinningEnemies, aInTornadoNotSpinningEnemies, aHitData);
    }

    public override void PowerDone(bool aIsCanceled)
    {
        StopAllCoroutines();

        base.PowerDone(aIsCanceled);
    }
}
