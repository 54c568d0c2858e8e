/*
 * Lava guardian variant that adds tinted impact effects to its two attacks. A normal strike hides
 * the weapon trail, plays an impact effect on each knight in the attack collider, then applies
 * damage once through MeleeHit. A shatter strike plays its sound and effects at the protector's
 * own position and starts the KillShatter coroutine. It then damages and knocks back each knight
 * controller within the shatter range.
 */
using UnityEngine;
using System.Collections.Generic;
using BelmeZa;

public class StomperProtector : LavaGuardian
{
    protected StomperProtectorData m_Nex17Data;
    public override void SetupEnemy(EEnemy aEnemyToSpawn, bool aVortexSpawning)
    {
        base.SetupEnemy(aEnemyToSpawn, aVortexSpawning);
        m_Nex17Data = GetData() as StomperProtectorData;
    }

    protected override void OnStrike()
    {
        // disable the trails.
        m_VisualReference.m_WeaponTrail.SetActive(false);

        // check the knight in the range
        CollisionSampler col = m_VisualReference.m_AttackCollider;

        List<GameObject> targets = col.GetCollisions(LayerMaskConstants.KNIGHT);

        foreach (GameObject go in targets)
        {
            // The self-to-target direction orients the impact effect; this loop itself deals no
            // damage.
            Vector3 pushDir = go.transform.position - transform.position;

            // Add FX On Hit TargetFX
            PlayingFX pf = PlayEnemyFX(m_Nex17Data.m_ImpactFX, go.transform.position, pushDir, 1.0f);
            pf.SetFxColor(m_Nex17Data.m_HitFXColors);
            
        }
        // Damage is applied once for the whole collider after all effects have been spawned.
        MeleeHit(col, Damage);
    }

    protected override void OnShatterStrikeHit()
    {
        GameAudioManager.Instance.Play3DSoundWithParent(SPECIAL_HIT, transform);

        // don't show the glowing weapon
        m_VisualReference.m_WeaponGlow.SetActive(false);

        // don't show the trails 
        m_VisualReference.m_WeaponTrail.SetActive(false);

        // play the fx here
        // hits fx
        PlayEnemyFX(m_Data.m_HitShatterStrikeFX, transform.position, Vector3.zero, 0.5f);

        PlayingFX pf = PlayEnemyFX(m_Nex17Data.m_ImpactFX, transform.position, Vector3.zero, 1.0f);
        pf.SetFxColor(m_Nex17Data.m_HitFXColors);

        StartCoroutine("KillShatter");

        // check if hit the knights
        Collider[] hits = Physics.OverlapSphere(transform.position, m_Data.m_ShatterStrikeRange, 1 << LayerConstants.KNIGHT);
        for (int i = 0; i < hits.Length; i++)
        {
            KnightController knight = hits[i].GetComponent<KnightController>();

            if (knight != null)
            {
                // Damage knight
                knight.ReceiveHit(new HitData(m_ShatterDamage, this));

                // A knight exactly on the protector gives a zero direction, which normalizes to
                // zero and yields no push direction.
                Vector3 dir = (knight.transform.position - transform.position);

                // knockback
                knight.KnockBack(dir.normalized, m_Data.m_ShatterStrikeKnockback);
            }
        }
    }
}
