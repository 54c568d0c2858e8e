/*
 * Changes an enemy's memory-bit loot while the effect lasts. Init saves the original drop chance
 * and min and max drop, writes new values into the enemy's LootStats, sets DropMemoryBitsInTryIt
 * and plays an FX attached to the enemy. EffectDone writes the saved values back, clears the flag
 * and returns the FX to its pool.
 */
using UnityEngine;

public class LootMemoryBitModifier : StatusEffect {
    private const float FADE_DURATION = 2.0f;
    EnemyController m_Enemy;

    float m_BaseDropChance;
    int m_BaseMin;
    int m_BaseMax;

    LootStats m_LootStats;
    LootMemoryBitModifierData m_Data;
    PlayingFX m_GO;

	public override void Init (StatusEffectData aData){
		base.Init(aData);
        m_Data = aData as LootMemoryBitModifierData;
        m_Enemy = m_Controller as EnemyController;
        // The FX fade starts FADE_DURATION (two seconds) before the end.
        m_GO = FXManager.Instance.PlayFX( m_Data.m_StatusEffectFX, m_Enemy.transform.position, Vector3.zero, m_Data.m_Duration, "Power", m_Data.m_Duration - FADE_DURATION);
        m_GO.transform.parent = m_Enemy.transform;

        m_LootStats = m_Enemy.LootStats;

        m_BaseDropChance = m_LootStats.m_DropChance;

        float rewardModifier = LootManager.Instance.MemoryBitGainedModifier;
        // Base min and max hold the raw values, so EffectDone restores them; the global reward
        // modifier is applied only to the values set while the effect lasts.
        m_BaseMax = m_LootStats.m_MaxDrop;
        m_BaseMin = m_LootStats.m_MinDrop;

        // Either uses the modifier as the new chance directly or raises the base chance by that
        // fraction; for example, base 0.2 with modifier 0.5 gives 0.3.
        m_LootStats.SetDropChance( m_Data.m_IsChanceSetDirectly ? 
            m_Data.m_MemoryBitChanceModifier : 
            m_BaseDropChance + ( m_BaseDropChance * m_Data.m_MemoryBitChanceModifier ) );

        // Scales by the reward modifier, truncates, scales by the drop-rate modifier and rounds
        // up. For example, max 10 with reward 1.5 and rate 1.3 gives 15, then 19.5, then 20.
        m_LootStats.SetMaxDrop( (int)Mathf.Ceil( (int) (m_BaseMax * rewardModifier) * m_Data.m_MemoryBitDropRateModifier ) );
        m_LootStats.SetMinDrop( (int)Mathf.Ceil( (int) (m_BaseMin * rewardModifier) * m_Data.m_MemoryBitDropRateModifier ) );

        m_Enemy.LootStats = m_LootStats;

        m_Enemy.DropMemoryBitsInTryIt = true;

	}

    protected override void EffectDone() {
        m_LootStats.SetDropChance( m_BaseDropChance ) ;
        m_LootStats.SetMinDrop( m_BaseMin ) ;
        m_LootStats.SetMaxDrop( m_BaseMax ) ;

        m_Enemy.LootStats = m_LootStats;
        m_Enemy.DropMemoryBitsInTryIt = false;

        if( m_GO != null){
            m_GO.AddToPool();
            m_GO = null;
        }

        base.EffectDone();
    }
}

public class LootMemoryBitModifierData : StatusEffectData
{
    public float m_MemoryBitDropRateModifier;
    public float m_MemoryBitChanceModifier;
    public bool m_IsChanceSetDirectly;

    public LootMemoryBitModifierData() {
    }
}
