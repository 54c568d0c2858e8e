/*
 * A projectile that flies on a ballistic arc, damages the first hittable object it touches, and
 * goes back to its pool. Init must run before Shoot. It records the thrower and the damage, and
 * sets the collision layers from the thrower's side. Shoot starts the lifetime and launches the
 * body. When the lifetime runs out (in Update) or something is hit (in OnHit), the impact effect
 * plays and then Kill runs.
 */
using UnityEngine;
using BelmeZa;

public class FireBallProjectile : Projectile
{
    private CharacterController m_Thrower;
    private int m_ProjectileDamage;
    private float m_LifeTimeLeft;

    public void Init(CharacterController aThrower, int aDamage)
    {
        m_Thrower = aThrower;
        m_ProjectileDamage = aDamage;

        if (aThrower != null)
        {
            // InitLayerMask receives the thrower's ally flag. With a null thrower the layer mask
            // is not set here, and the hit data carries a null thrower.
            InitLayerMask(aThrower.IsAlly());
        }
    }

    public void Shoot(Vector3 aTarget, float aLifetime, float aBalisticHeight)
    {
        m_LifeTimeLeft = aLifetime;
        TrajectoryPrediction traj = GetComponent<TrajectoryPrediction>();
        traj.enabled = true;
        // The body turns non-kinematic before its velocity is set, since a kinematic body ignores
        // it; it then starts moving on the computed arc right away.
        GetComponent<Rigidbody>().isKinematic = false;
        GetComponent<Rigidbody>().velocity = traj.BallisticVel(aTarget, this.transform.position, aBalisticHeight);
        traj.Init(string.Empty, true);
    }

    protected virtual void Update()
    {
        m_LifeTimeLeft -= Time.deltaTime;
        // A fireball that hits nothing still ends with an impact effect once the lifetime given to
        // Shoot runs out.
        if (m_LifeTimeLeft <= 0f)
        {
            PlayHitFX();
            Kill();
        }
    }

    protected override void OnHit(Collider aOther)
    {
        HitableObject characterControllerHit = aOther.gameObject.GetComponent<HitableObject>();

        if (characterControllerHit != null)
        {
            characterControllerHit.ReceiveHit(new HitData(m_ProjectileDamage, m_Thrower));
        }

        PlayHitFX();
        Kill();
    }

    private void PlayHitFX()
    {
        Vector3 impactPosition = transform.position;
        // The impact effect is raised 0.3 units above the projectile's position.
        impactPosition.y += 0.3f;
        MonoSingleton<FXManager>.Instance.PlayFX(EFX.FIREBALL_IMPACT, impactPosition, transform.forward, 1.5f, "CombatSpecific");
    }

    public override void Kill()
    {
        // If no PlayingFX component is attached, Kill only stops coroutines and nothing goes back
        // to a pool.
        StopAllCoroutines();
        PlayingFX fx = GetComponent<PlayingFX>();
        if (fx != null)
        {
            fx.AddToPool();
            fx = null;
        }
    }
}
