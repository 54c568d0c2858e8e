/*
 * The decoy left behind by the electric spider. It uses the same countdown and blast as the fire
 * decoy, but recolors its explosion effect from its own data.
 */
using BelmeZa;
using UnityEngine;
using static CharacterController;
using static SpiderFireshifterDecoy;

public class SpiderElectricshifterDecoy : SpiderFireshifterDecoy
{
    protected SpiderElectricshifterDecoyData m_Nex17Data;

    public override void SetupEnemy(EEnemy aEnemyToSpawn, bool aVortexSpawning)
    {
        base.SetupEnemy(aEnemyToSpawn, aVortexSpawning);
        // Base setup has filled m_Data first, so this cast sees the decoy's own asset.
        m_Nex17Data = m_Data as SpiderElectricshifterDecoyData;
    }

    /// <summary>
    /// Replaces the parent KO entirely instead of calling it. It repeats the pooling, sound and
    /// knight-layer damage so that the explosion effect can be colored. Damage and effect still use
    /// this transform's position after ReturnToPool.
    /// </summary>
    protected override void OnEnterKO()
    {
        MonoSingleton<AudioManager>.Instance.PlaySound("SpiderFireshifterDecoy_Death_SFX");

        SpawnBlueprint();
        RemoveFromCombatManager();
        ReturnToPool(false);

        HitData explosionHit = new(m_ExplosionDamage, this);
        explosionHit.HitStrength = EHitStrength.STRONG;

        Collider[] colliders = Physics.OverlapSphere(this.transform.position, m_Data.m_ExplosionRadius, (int)LayerMaskConstants.KNIGHT);
        for (int i = 0; i < colliders.Length; ++i)
        {
            if (colliders[i].GetComponent<HitableObject>() != null)
                colliders[i].GetComponent<HitableObject>().ReceiveHit(explosionHit);
        }

        PlayingFX explosionFX = PlayEnemyFX(m_Data.m_ExplosionFX, m_Ref.m_ExplosionTransform.position,
            Vector3.zero, 1f);
        explosionFX.SetFxColor(m_Nex17Data.m_HitFXColors);
    }
}
