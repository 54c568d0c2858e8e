/*
 * A pooled projectile bomb launched on a ballistic arc. After the auto-explode delay it plays a
 * telegraph FX that follows the bomb for one second. It then spawns an explosion FX, whose
 * FlamaUltimateHammerBombImpact deals the damage, plays a sound and hides the bomb. Its own OnHit
 * and Bounce do nothing, so damage comes only from the impact. Kill returns the bomb, the
 * telegraph and the explosion FX to their pools.
 */
using BelmeZa;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FlamaUltimateHammerBomb : Projectile
{
    public SphereCollider m_Collider;

    private const float TELEGRAPH_DURATION = 1f;
    private const float EXPLOSION_DURATION = 2f;
    private CharacterController m_Thrower;
    private int m_Damage;
    private float m_AutoExplodeDelay;
    private RData m_TelegraphFX;
    private RData m_BombFX;
    private PlayingFX m_Telegraph;
    private PlayingFX m_ExplosionFX;

    public void Init(CharacterController aThrower, int aDamage, float aAutoExplodeDelay, RData aTelegraphFX, RData aBombFX)
    {
        m_Thrower = aThrower;
        m_Damage = aDamage;
        m_AutoExplodeDelay = aAutoExplodeDelay;
        m_TelegraphFX = aTelegraphFX;
        m_BombFX = aBombFX;
        StartCoroutine(ExplodeDelay());
    }

    public override void OnEnterPool()
    {
        m_CollisionSampler.enabled = false;
        base.OnEnterPool();
    }

    public override void OnExitPool()
    {
        this.gameObject.SetActive(true);
        m_CollisionSampler.enabled = true;
        base.OnExitPool();
    }

    public void Shoot(Vector3 aTarget, Vector3 aFrom)
    {
        // Velocity is set once, and the rigidbody's physics carries the arc from there.
        GetComponent<Rigidbody>().velocity = BallisticVel(aTarget, aFrom, 30f);
    }

    private IEnumerator ExplodeDelay()
    {
        yield return new WaitForSeconds(m_AutoExplodeDelay);
        m_Telegraph = MonoSingleton<FXManager>.Instance.PlayFX(m_TelegraphFX, transform.position, Vector3.forward, 1f, "CombatSpecific");
        float timer = TELEGRAPH_DURATION;
        // The telegraph is moved every frame so it stays on the bomb while the bomb is still
        // moving.
        while (timer > 0f)
        {
            m_Telegraph.transform.position = transform.position;
            timer -= Time.deltaTime;
            yield return null;
        }
        m_ExplosionFX = MonoSingleton<FXManager>.Instance.PlayFX(m_BombFX, transform.position, Vector3.forward, EXPLOSION_DURATION, "CombatSpecific");
        FlamaUltimateHammerBombImpact impact = m_ExplosionFX.GetComponent<FlamaUltimateHammerBombImpact>();
        // The impact gets the same thrower and damage, so hits are credited to the bomb's thrower.
        impact.Init(m_Thrower, m_Damage);
        MonoSingleton<AudioManager>.Instance.PlaySound("FlamaUltimate_HammerBombExplosion_SFX", m_ExplosionFX.transform);
        // Only the bomb is hidden. The explosion FX holding the impact keeps playing for
        // EXPLOSION_DURATION seconds.
        gameObject.SetActive(false);
    }

    public override void Kill()
    {
        PlayingFX myFx = GetComponent<PlayingFX>();
        if (myFx != null)
        {
            myFx.AddToPool();
            myFx = null;
        }
        // Nulling each field after pooling means a second Kill does not return the same FX again.
        if (m_Telegraph != null)
        {
            m_Telegraph.AddToPool();
            m_Telegraph = null;
        }
        if (m_ExplosionFX != null)
        {
            m_ExplosionFX.AddToPool();
            m_ExplosionFX = null;
        }
    }

    protected override void OnHit(Collider aOther)
    {
    }

    public override void Bounce(Vector3 aDirection)
    {
    }
}
