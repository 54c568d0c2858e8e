/*
 * Lava soldier variant with its own effects on both attacks. The charged hit gives each knight in
 * the attack sampler a hit worth mChargedAttackDamage, plays the special effect toward it and
 * knocks back any knight controller. The normal hit plays a tinted impact effect on each target,
 * then hits it for Damage. The data is cached at setup and read by both hits.
 */
using UnityEngine;
using System.Collections.Generic;
using BelmeZa;

public class StomperWarrior : LavaSoldier
{
    private StomperWarriorData m_Nex17Data;
    public override void SetupEnemy(EEnemy aEnemyToSpawn, bool aVortexSpawning)
    {
        base.SetupEnemy(aEnemyToSpawn, aVortexSpawning);
        m_Nex17Data = GetEnemyData() as StomperWarriorData;
    }
    
    protected override void OnChargedAttackHit()
    {
        AudioManager.Instance.PlaySound("LavaSoldier_SpecialAttack_Hit_SFX", transform);

        List<GameObject> vHits = (VisualReference as LavaSoldierVisualReference).AttackHitSampler.GetCollisions(LayerMaskConstants.KNIGHT);

        for (int i = vHits.Count - 1; i >= 0; i--)
        {
            vHits[i].GetComponent<HitableObject>().ReceiveHit(new HitData(mChargedAttackDamage, this));

            Vector3 vDir = vHits[i].transform.position - transform.position;

            PlayEnemyFX(m_Nex17Data.m_SpecialAttackFX, vHits[i].transform.position, vDir);

            // Knockback
            KnightController vHitKnight = vHits[i].GetComponent<KnightController>();

            if (vHitKnight != null)
            {
                // Push along the normalized self-to-target direction, height difference included,
                // at a fixed strength of 10.
                vHitKnight.KnockBack(vDir.normalized, 10.0f);
            }
        }
    }

    public override void OnNormalAttackHit()
    {
        AudioManager.Instance.PlaySound("LavaSoldier_Attack_SFX", transform.position);

        List<GameObject> vHits = (VisualReference as LavaSoldierVisualReference).AttackHitSampler.GetCollisions(LayerMaskConstants.KNIGHT);

        for (int i = vHits.Count - 1; i >= 0; i--)
        {
            Vector3 vDir = vHits[i].transform.position - transform.position;

            var hitFx = PlayEnemyFX(m_Nex17Data.m_AttackImpactFX, vHits[i].transform.position, vDir);
            // The tint is applied only when an effect was actually returned.
            if (hitFx) {
                hitFx.SetFxColor(m_Nex17Data.m_HitFXColors);
            }

            vHits[i].GetComponent<HitableObject>().ReceiveHit(new HitData(Damage, this));
        }
    }
}
