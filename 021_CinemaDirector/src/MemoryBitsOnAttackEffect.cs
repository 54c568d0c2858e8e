/*
 * Gives the knight a chance, on each enemy hit, to make that enemy drop memory bits. Init reads
 * the drop percentages and the chance from the data and subscribes OnAttack to the knight's
 * OnHitEnemy event; EffectDone removes that subscription, so hits after the effect ends spawn
 * nothing.
 */
using BelmeZa;
using UnityEngine;

public class MemoryBitsOnAttackEffect : StatusEffect
{
    private KnightController	m_Knight;
    private float m_DropQtePercentEnemy;
    private float m_DropQtePercentBoss;
	private float m_ChanceOnHit;

    public MemoryBitsOnAttackEffect() { }

	public override void Init(StatusEffectData aData)
	{
        MemoryBitsOnAttackData typedData = aData as MemoryBitsOnAttackData;

        m_Knight            = typedData.m_Caster.GetComponent<KnightController>();
        m_DropQtePercentEnemy    = typedData.m_DropQtePercentEnemy;
        m_DropQtePercentBoss    = typedData.m_DropQtePercentBoss;
		m_ChanceOnHit		= typedData.m_ChanceToSpawnBits;

		m_Knight.OnHitEnemy += OnAttack;

		base.Init(aData);
	}

	protected override void EffectDone()
	{
        m_Knight.OnHitEnemy -= OnAttack;
        base.EffectDone();
    }

    void OnAttack(GameObject aEnemy, HitData aDamage)
    {
		// Random.value is compared against the chance, so 0.25 spawns bits on roughly one hit in
		// four and 0 never spawns any.
		if (Random.value < m_ChanceOnHit)
		{
            EnemyController enemy = aEnemy.GetComponent<EnemyController>();
            EnemyData data = enemy.GetData() as EnemyData;
            float dropQte = 0f;

            if (data.m_IsBoss)
            {
                dropQte = Random.Range(data.MemoryBitDropMin, data.MemoryBitDropMax);
                dropQte *= m_DropQtePercentBoss;
            }
            else
            {
                dropQte = Random.Range(data.MemoryBitDropMin, data.MemoryBitDropMax);
                dropQte *= m_DropQtePercentEnemy;
            }

            // Rounding up means any positive fraction yields at least one bit: a roll of 10 scaled
            // by a boss percent of 0.25 gives 2.5, which spawns 3.
            int actualDrop = Mathf.CeilToInt(dropQte);
            MonoSingleton<LootManager>.Instance.SpawnMemoryBit(actualDrop, enemy.VisualReference.HitFXParent.position, 
                null, false, true, true, "CombatGeneric");
        }
    }
}
