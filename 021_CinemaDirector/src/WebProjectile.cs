/*
 * Web projectile fired by the webcrawler. Init keeps the data, picks the collision mask from the
 * thrower's side and starts a four-second fallback, and Shoot then sets a level velocity toward
 * the target. A hit on a hitable object paralyzes its character. Every hit, like the fallback,
 * ends in Kill, which plays the web impact, pools the effect and stops the fallback.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using BelmeZa;

public class WebProjectile : Projectile
{
    private SpiderWebcrawlerData mData;
    readonly Color STATUS_EFFECT_COLOR = new Color(1.0f, 1.0f, 1.0f, 0.5f);

    public void Init(CharacterController aThrower, SpiderWebcrawlerData aData)
    {
        mData = aData;

        if (aThrower != null)
        {
            InitLayerMask(aThrower.IsAlly());
        }

        StartCoroutine("FailSafeKill");
    }

    public void Shoot(Vector3 aTarget, Vector3 aFrom, float aLifetime)
    {
        GetComponent<Rigidbody>().velocity = BallisticVel(aTarget, aFrom);
    }

    private Vector3 BallisticVel(Vector3 aTarget, Vector3 aFrom) 
    {
        Vector3 vDir = aTarget - aFrom;
        // Height is dropped so the web flies level. From (0,2,0) toward (3,0,4) with speed 10, the
        // velocity is (6,0,8); a target straight above or below gives zero.
        vDir.y = 0;
        return mData.m_WebBallSpeed * vDir.normalized;
    }

    protected override void OnHit(Collider aOther)
    {
        HitableObject vHitableObject = aOther.gameObject.GetComponent<HitableObject>();

        if (vHitableObject != null)
        {
            AudioManager.Instance.PlaySound("SpiderWebcrawler_SpecialAttack_Hit_SFX", transform.position);

            CharacterController victim = vHitableObject.GetComponent<CharacterController>();
            ParalyzedEffect effect = victim.AddStatusEffect<ParalyzedEffect>(EPowerColor.NONE);

            // Configured only when AddStatusEffect returned an effect; the stun lasts
            // m_ImmobilizeDuration with a half-transparent white tint.
            if (effect != null)
            {
                ParalyzedEffectData data = new ParalyzedEffectData();
                data.m_StatusClass = typeof(ParalyzedEffect);
                data.m_Duration = mData.m_ImmobilizeDuration;
                data.m_Color = STATUS_EFFECT_COLOR;
                data.m_CCBehaviorVisual = EFX.STUNNED_FX;

                effect.Init(data);
            }
        }

        Kill();
    }

    private IEnumerator FailSafeKill()
    {
        yield return new WaitForSeconds(4.0f);
        Kill();
    }

    public override void OnExitPool()
    {
        base.OnExitPool();
    }

    public override void Kill()
    {
        FXManager.Instance.PlayFX(mData.m_WebImpact, transform.position, transform.forward, 1.5f);

        PlayingFX vProjectileAnimFx = GetComponent<PlayingFX>();
        if (vProjectileAnimFx != null)
        {
            vProjectileAnimFx.AddToPool();
            vProjectileAnimFx = null;
        }

        // Stopped by the same name it was started under, so a projectile already killed by a hit
        // is not killed again when four seconds pass.
        StopCoroutine("FailSafeKill");
    }
}
