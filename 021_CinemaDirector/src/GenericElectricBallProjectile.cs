/*
 * Runs a thrown ball that flies a ballistic arc, damages what it touches and removes itself. Init
 * must be called before any hit, because OnHit reads the HitData it builds from the damage and the
 * thrower. Shoot then sets the launch velocity and starts a lifetime countdown. The ball ends in
 * one of two ways: Update finds the lifetime spent, or OnHit finds a collider other than the
 * thrower. Either way it plays the coloured impact FX and calls Kill, which hands the object back
 * to its pool.
 */
using BelmeZa;
using System.Collections.Generic;
using UnityEngine;

public class GenericElectricBallProjectile : Projectile
{
    private CharacterController m_Thrower = null;
    private int m_ProjectileDamage;
    private float m_LifeTimeLeft;
    private RData m_ImpactFX;
    private HitData m_HitData;
    private List<FXColor> m_FxColor = null;

    public void Init(CharacterController aThrower, int aDamage, RData aImpactFX, List<FXColor> aFxColor)
    {
        m_Thrower = aThrower;
        m_ProjectileDamage = aDamage;
        m_ImpactFX = aImpactFX;
        m_FxColor = aFxColor;

        // Built once and reused for every hit. Because it holds the thrower, OnHit can recognise
        // the thrower's own collider.
        m_HitData = new HitData(m_ProjectileDamage, m_Thrower);

        // With a null thrower the layer mask is left as it was.
        if (aThrower != null)
        {
            InitLayerMask(aThrower.IsAlly());
        }
    }

    public void Shoot(Vector3 aTarget, float aLifetime, float aBalisticHeight)
    {
        m_LifeTimeLeft = aLifetime;

        TrajectoryPrediction trajectory = GetComponent<TrajectoryPrediction>();
        trajectory.enabled = true;
        // The velocity comes from the target, the current position and the apex height. It is set
        // before the body stops being kinematic.
        GetComponent<Rigidbody>().velocity = trajectory.BallisticVel(aTarget, transform.position, aBalisticHeight);
        GetComponent<Rigidbody>().isKinematic = false;

        trajectory.Init();
    }

    protected virtual void Update()
    {
        // Counts down from the lifetime given to Shoot. At zero or below, the ball bursts in
        // place.
        m_LifeTimeLeft -= Time.deltaTime;
        if (m_LifeTimeLeft <= 0)
        {
            PlayHitFX();
            Kill();
        }
    }

    protected override void OnHit(Collider aOther)
    {
        CharacterController hitCharacter = aOther.GetComponent<CharacterController>();
        // Touching the thrower's own character is ignored, and the ball keeps flying.
        if (hitCharacter != null && m_HitData.Hitter == hitCharacter)
        {
            return;
        }

        HitableObject hittedObject = aOther.gameObject.GetComponent<HitableObject>();
        if (hittedObject != null)
        {
            hittedObject.ReceiveHit(m_HitData);
        }

        // Any other collider, hitable or not, ends the ball.
        PlayHitFX();
        Kill();
    }

    void PlayHitFX()
    {
        Vector3 impactPos = transform.position;
        // Lifts the FX 0.3 units above the ball's position.
        impactPos.y += 0.3f;

        PlayingFX impactFX = MonoSingleton<FXManager>.Instance.PlayFX(m_ImpactFX, impactPos, transform.forward, 1.5f);
        impactFX.SetFxColor(m_FxColor);
    }

    public override void Kill()
    {
        StopAllCoroutines();

        // Kill only pools through PlayingFX. Without that component, nothing is released here.
        PlayingFX playingFX = GetComponent<PlayingFX>();
        if (playingFX != null)
        {
            playingFX.AddToPool();
            playingFX = null;
        }
    }
}
