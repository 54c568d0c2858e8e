/*
 * A spike that deals at most one hit. Init arms it, and the first collider it touches disarms it.
 */
using UnityEngine;
using BelmeZa;

public class StoneSpike : DirectProjectile {
    int m_Damage;
    bool m_Active;

    RData m_HitFx;
    CharacterController m_Hitter;

    public void Init(int aDamage, float aCrumbleTime, RData aHitFx, CharacterController aHitter) {
        gameObject.SetActive(true);
        m_Damage = aDamage;
        m_Active = true;
        m_HitFx = aHitFx;
        m_Hitter = aHitter;
    }

    protected override void OnHit(Collider aOther) {
        if (m_Active) {
            // Disarming happens before the knight check, so a first contact with anything else
            // uses up the hit.
            m_Active = false;
            KnightController lKnight = aOther.GetComponent<KnightController>();
            if (lKnight != null) {
                int cdmd = Mathf.RoundToInt(m_Damage);
                HitData lHitData = new HitData(cdmd, m_Hitter, null);
                lHitData.HitFX = m_HitFx;
                lHitData.FxPoolName = "CombatSpecific";
                lKnight.ReceiveHit(lHitData);
            }
        }
    }

    public override void Kill() {
        PlayingFX pfx = GetComponent<PlayingFX>();
        if (pfx != null) {
            gameObject.SetActive(true);
            pfx.AddToPool();
            pfx = null;

            // The spike is hidden after it is handed to the pool.
            gameObject.SetActive(false);
        }
    }
}
