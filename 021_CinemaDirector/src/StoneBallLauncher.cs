/*
 * A stationary turret that shoots at a target on a fixed interval until it sinks. Update fires
 * through OnStoneShard, so subscribers create the projectile. The crumble timer or BreakGPI starts
 * the sink, and OnBreak then hands back the PlayingFX.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class StoneBallLauncher : DestructableGPI {
    public Action<Vector3, Vector3, int> OnStoneShard;
    public Action<PlayingFX> OnBreak;

    public Transform m_SpawnPoint;

    [HideInInspector]
    public bool m_BrokenFromGPI;

    int m_Damage;
    float m_AttackDelay;
    float m_NextAttackTime;
    float m_CrumbleTime;

    HitableObject m_Target;

    public void Init(ref HitableObject aTarget, float aAttackDelay, float aCrumbleTime, int aAttackDamage) {
        gameObject.SetActive(true);
        m_Target = aTarget;
        m_BrokenFromGPI = false;
        m_AttackDelay = aAttackDelay;
        // The first shot waits one full delay after Init.
        m_NextAttackTime = Time.time + m_AttackDelay;
        m_Damage = aAttackDamage;
        m_CrumbleTime = aCrumbleTime;
        StartCoroutine(SinkDelayed());
    }

    public override void BreakGPI(Vector3 aOrigin) {
        m_BrokenFromGPI = true;
        StartCoroutine(Sink());
    }

    IEnumerator Sink() {
        StopCoroutine(SinkDelayed());
        GetComponentInChildren<Animator>().SetTrigger("Sink");
        yield return new WaitForSeconds(1.0f);
        // The object hides and reports only when OnBreak has a listener.
        if (OnBreak != null) {
            gameObject.SetActive(false);
            OnBreak(GetComponent<PlayingFX>());
        }
    }

    IEnumerator SinkDelayed() {
        // Waits one second less than the crumble time, since Sink adds its own one-second wait: a
        // crumble time of 5 gives 4 + 1 = 5 seconds in total.
        yield return new WaitForSeconds(m_CrumbleTime - 1.0f);
        StartCoroutine(Sink());
    }

    void Update() {
        if (m_NextAttackTime <= Time.time) {
            m_NextAttackTime = Time.time + m_AttackDelay;
            if (OnStoneShard != null && m_Target != null) {
                Vector3 lOrigin = m_SpawnPoint.position;
                // The direction is recomputed for each shot, so shards aim at where the target is
                // now.
                Vector3 lDirection = (m_Target.gameObject.transform.position - m_SpawnPoint.position).normalized;
                OnStoneShard(lOrigin, lDirection, m_Damage);
            }
        }
    }

    public void Kill() {
        PlayingFX pfx = GetComponent<PlayingFX>();
        if (pfx != null) {
            gameObject.SetActive(true);
            pfx.AddToPool();
            pfx = null;
        }
    }

    public override bool IsTargetable() {
        return false;
    }
}
