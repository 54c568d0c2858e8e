/*
 * A Bloblin variant spawns gravellers. On landing, it plays a coloured melee effect and then
 * pounds unless it is dead or crowd-controlled, choosing the hit or miss sound from the pound's
 * result.
 */
using UnityEngine;
using BelmeZa;
 
public class Bouldron : Bloblin
{
    private BouldronData m_Nex17Data;

    public override void SetupEnemy(EEnemy aEnemyToSpawn, bool aVortexSpawning)
    {
        // Set before base setup, because Bloblin.SetupEnemy passes this value to
        // InitPoundingGoblin.
        m_EnemyToSpawn = EEnemy.GRAVELLER;
        base.SetupEnemy(aEnemyToSpawn, aVortexSpawning);
        m_Nex17Data = GetEnemyData() as BouldronData;
    }

    protected override void OnLand()
    {
        ReturnTargetFXToPool();

        // The landing effect plays even when the pound below is skipped.
        PlayingFX tMeleeAttackFXObject = PlayEnemyFX(m_Nex17Data.m_MeleeAttackFX, this.transform.position, Vector3.forward, 1.5f, -1, "CombatSpecific");
        tMeleeAttackFXObject.SetFxColor(m_Nex17Data.m_HitFXColors);

        // Nex is dead nothing happens on landing
        if (IsDead() || IsCrowdControlled())
        {
            AudioManager.Instance.PlaySound("Bloblin_MissAttack_SFX", transform, 1, 0, 0);
            return;
        }

        // Nex is alive poound !
        if (PoundAttack(transform.position, 1.5f, m_PoundAttackDamage, m_PoundDuration))
        {
            AudioManager.Instance.PlaySound("Bloblin_HitAttack_SFX", transform, 1, 0, 0);
        }
        else
        {
            AudioManager.Instance.PlaySound("Bloblin_MissAttack_SFX", transform, 1, 0, 0);
        }
    }
}
