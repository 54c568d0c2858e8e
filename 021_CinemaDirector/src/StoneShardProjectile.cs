/*
 * A stone shard that damages the first knight it hits and then returns to its pool. Init must run
 * first to set the damage, the hit effect and the attacker.
 */
using UnityEngine;
using BelmeZa;

public class StoneShardProjectile : DirectProjectile {
    int m_Damage;

    RData m_HitFx;
    CharacterController m_Hitter;

    public void Init(int aDamage, RData aHitFx, CharacterController aHitter) {
        gameObject.SetActive(true);
        m_Damage = aDamage;
        m_HitFx = aHitFx;
        m_Hitter = aHitter;
    }

    protected override void OnHit(Collider aOther) {
        // Colliders without a KnightController leave the shard flying.
        KnightController lKnight = aOther.GetComponent<KnightController>();
        if (lKnight != null) {
            int cdmd = Mathf.RoundToInt(m_Damage);
            HitData lHitData = new HitData(cdmd, m_Hitter, null);
            lHitData.HitFX = m_HitFx;
            lHitData.FxPoolName = "CombatSpecific";
            lKnight.ReceiveHit(lHitData);
            // The shard ends on its first knight hit, so one shard cannot damage twice.
            Kill();
        }
    }

    public override void Kill() {
        PlayingFX pfx = GetComponent<PlayingFX>();
        if (pfx != null) {
            gameObject.SetActive(true);
            pfx.AddToPool();
            pfx = null;
        }
    }
}
