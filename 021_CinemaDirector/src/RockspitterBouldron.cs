/*
 * Replaces the firebreather's fireball with a spat projectile: SetupEnemy caches the data as
 * RockspitterBouldronData, and OnFireballLaunched plays the attack sound, spawns the spit effect
 * at the mouth and shoots it as a ballistic ball at the target. SetupEnemy must run first so
 * m_Nex17Data is set.
 */
using BelmeZa;
using UnityEngine;

public class RockspitterBouldron : FirebreatherBloblin
{
	protected RockspitterBouldronData m_Nex17Data;

    public override void SetupEnemy(EEnemy aEnemyToSpawn, bool aVortexSpawning)
    {
        base.SetupEnemy(aEnemyToSpawn, aVortexSpawning);
        m_Nex17Data = GetData() as RockspitterBouldronData;
    }
    
    protected override void OnFireballLaunched()
    {
        // No shot without a target, or when the enemy targets itself.
        if (!m_Target || m_Target == this)
            return;
        
        MonoSingleton<AudioManager>.Instance.PlaySound(GetEnemyData().Name + "_Attack_SFX", transform);
        
        PlayingFX kPlayingFx = PlayEnemyFX(m_Nex17Data.m_SpitFX, m_Visual.m_FireBallMouth.position, transform.forward, 0, -1, "CombatSpecific");
        GenericElectricBallProjectile kProjectile = kPlayingFx.GetComponent<GenericElectricBallProjectile>();
        kProjectile.Init(this, m_FireBallDamage, m_Nex17Data.m_SpitImpactFX, m_Nex17Data.m_HitFXColors);
        kProjectile.Shoot(m_Target.transform.position, 4f, mData.m_FireBallBallisticHeight);
    }
}
