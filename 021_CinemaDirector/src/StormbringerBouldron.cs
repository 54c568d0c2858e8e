/*
 * Changes what the inherited enemy spawns and the aura it wears, and registers as ally or enemy
 * depending on how it was created.
 */
using UnityEngine;
using BelmeZa;
 
public class StormbringerBouldron : FirestarterBloblin
{
    protected StormbringerBouldronData m_Nex17Data;

    public override void SetupEnemy(EEnemy aEnemyToSpawn, bool aVortexSpawning)
    {
        // Set before the base call so that the value is already in place while the base setup
        // runs.
        m_EnemyToSpawn = EEnemy.STORM_GRAVELLER;
        base.SetupEnemy(aEnemyToSpawn, aVortexSpawning);

        m_Nex17Data = GetEnemyData() as StormbringerBouldronData;
    }

    protected override void OnExitSpawning()
    {
        if (m_isCreatedByPower)
        {
            CombatManager.Instance.RegisterEnemyAsAlly(this, true);
        }
        else
        {
            CombatManager.Instance.RegisterEnemy(this);
        }

        m_Fire = PlayEnemyFX(m_Nex17Data.m_ElectricAuraLargeFX, transform.position);
		// The aura is attached only if the effect call returned one.
		if(m_Fire)
		{
			m_Fire.transform.parent = m_Visual.m_FlameBase;
			m_Fire.transform.localPosition = Vector3.zero;
		}
    }
}
