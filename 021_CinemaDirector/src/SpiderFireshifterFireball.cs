/*
 * A lobbed projectile fired by the fire-shifting spiders. Shoot sets a ballistic velocity toward a
 * point with a given peak height and briefly disables the collider. It also takes its hit mask
 * from the thrower's side. On its first hit it damages any hitable target, plays an impact effect
 * on the ground below, plays a sound and returns itself to the pool.
 */
using System.Collections;
using System.Collections.Generic;
using BelmeZa;
using UnityEngine;

public class SpiderFireshifterFireball : Projectile
{
    private SpiderFireshifterData       m_Data;
    private CharacterController         m_Thrower;
    private int                         m_Damage;
    private List<FXColor>               m_HitFXColors;

    public void Shoot(Vector3 aTarget, int aDamage, CharacterController aThrower, float aMaxHeight,
        SpiderFireshifterData aData, List<FXColor> aHitFXColors = null)
    {
        //Disable collider to prevent hitting owner
        GetComponent<Collider>().enabled                    = false;

        TrajectoryPrediction trajectoryPrediction            = GetComponent<TrajectoryPrediction>();
        trajectoryPrediction.enabled                        = true;
        trajectoryPrediction.Init(string.Empty, true);

        m_Data                      = aData;
        m_Thrower                   = aThrower;
        m_Damage                    = aDamage;
        m_HitFXColors               = aHitFXColors;
        // Velocity is zeroed and then replaced by the ballistic solution from the current
        // position, with a random torque of up to 100 per axis added.
        GetComponent<Rigidbody>().velocity                  = Vector3.zero;
        GetComponent<Rigidbody>().velocity                  = 
            trajectoryPrediction.BallisticVel(aTarget, this.transform.position, aMaxHeight);
        GetComponent<Rigidbody>().AddTorque(new Vector3(
            Random.Range(0f, 100f), Random.Range(0f, 100f), Random.Range(0f, 100f)));

        gameObject.layer = LayerConstants.PROJECTILE;

        // With a null thrower no layer mask is set here.
        if (aThrower != null)
        {
            InitLayerMask(aThrower.IsAlly());
        }

        StartCoroutine(WaitAndActivateCollider());
    }

    private IEnumerator WaitAndActivateCollider()
    {
        yield return new WaitForSeconds(0.15f);
        // The collider comes back 0.15 s after Shoot; until then the fireball cannot trigger
        // OnHit.
        GetComponent<Collider>().enabled        = true;
    }

    public override void Kill()
    {
        // Only returns the attached effect to the pool; clearing fx affects just the local
        // variable.
        PlayingFX fx = GetComponent<PlayingFX>();
        if (fx != null)
        {
            fx.AddToPool();
            fx = null;
        }
    }

    protected override void OnHit(Collider aOther)
    {
        HitableObject hitable = aOther.gameObject.GetComponent<HitableObject>();
        
        if (hitable != null)
        {
            // The hit carries the thrower, so damage is credited to the spider that fired.
            hitable.ReceiveHit(new HitData(m_Damage, m_Thrower));
        }

        // Explosion, sound and pooling happen for any collider that triggers OnHit, hitable or
        // not.
        Explode();
        MonoSingleton<AudioManager>.Instance.PlaySound("FireballHitSFX", transform.position);
        Kill();
    }

    private void Explode()
    {
        // The ray starts one unit above the ball and points straight down against the ground layer
        // with no length limit. The impact therefore lands on the floor below even after hitting
        // something higher. If no ground is found, no impact effect plays.
        Ray r1 = new Ray(transform.position + Vector3.up, -Vector3.up);
        
        if (Physics.Raycast(r1, out RaycastHit hit, Mathf.Infinity, (int)LayerMaskConstants.GROUND))
        {
            Vector3 impactPos = hit.point;
            PlayingFX fireballImpactFX = MonoSingleton<FXManager>.Instance.
                PlayFX(m_Data.m_FireballImpact, impactPos, Vector3.forward, 
                1.5f, "CombatSpecific", -1f);
            // Colors only when given; the base fire spider passes none.
            if (m_HitFXColors != null)
            {
                fireballImpactFX.SetFxColor(m_HitFXColors);
            }
        }
    }
}
