/*
 * A strip of stone that damages knights touching it until it sinks. Init arms it and starts the
 * sink timer. Sink then plays the animation, stops damage and returns the object to its pool.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using BelmeZa;

public class StonePath : DirectProjectile {
    int m_Damage;

    RData m_HitFx;
    CharacterController m_Hitter;

    bool m_ActiveCollider = true;

    public void Init(int aDamage, float aSinkDuration, RData aHitFx, CharacterController aHitter) {
        // The lifetime outlasts the sink by half a second, so the timed sink comes first: a sink
        // of 2 gives a lifetime of 2.5.
        m_LifeTime = aSinkDuration + 0.5f;
        gameObject.SetActive(true);
        m_Damage = aDamage;
        m_HitFx = aHitFx;
        m_Hitter = aHitter;
        m_ActiveCollider = true;
        StartCoroutine(Sink(aSinkDuration));
    }

    IEnumerator Sink(float aSinkDuration) {
        yield return new WaitForSeconds(aSinkDuration);
        if (GetComponentInChildren<Animator>()) {
            GetComponentInChildren<Animator>().SetTrigger("Sink");
        }
        m_ActiveCollider = false;
        Kill();
    }

    /// <summary>
    /// A hit does not kill the path, so a knight can be hit again each time OnHit fires while the
    /// path is armed.
    /// </summary>
    protected override void OnHit(Collider aOther) {
        if (m_ActiveCollider) {
            KnightController lKnight = aOther.GetComponent<KnightController>();
            if (lKnight != null) {
                HitData lHitData = new HitData(m_Damage, m_Hitter, null);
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
        }
    }
}
