using UnityEngine;

/// Class that inherit from LavaBloblin... It is just the same but uses an electric aura as its self effect.
public class SparkingBouldron : LavaBloblin
{
    protected SparkingBouldronData m_Nex17Data;
    
    public override void SetupEnemy(EEnemy aEnemyToSpawn, bool aVortexSpawning)
    {
        base.SetupEnemy(aEnemyToSpawn, aVortexSpawning); 
        m_Nex17Data = GetEnemyData() as SparkingBouldronData;
    }

    protected override void OnExitSpawning()
    {
        // Power-created bouldrons register as allies; others register as regular enemies.
        if (m_isCreatedByPower)
        {
            // for allies we skip opc evaluation, ally are always a priority...
            BelmeZa.MonoSingleton<CombatManager>.Instance.RegisterEnemyAsAlly(this, true, false);
        }
        else
        {
            BelmeZa.MonoSingleton<CombatManager>.Instance.RegisterEnemy(this);
        }


        #region SELF FIRE SPAWN
        // This replaces the base self-flame with the electric aura, parented to the flame anchor.
        m_SelfFire = PlayEnemyFX(m_Nex17Data.m_ElectricAuraLargeFX, transform.position, Vector3.zero, 0, -1, "CombatSpecific", false);
        if (m_SelfFire != null)
        {
            m_SelfFire.transform.parent = mVisualReference.m_SelfFlameTransform;
            m_SelfFire.transform.localPosition = Vector3.zero;
        }
        #endregion
        
    }
}
