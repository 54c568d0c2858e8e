/*
 * Heal sphere that, once Init supplies heal data and a caster mech, moves each frame toward that
 * mech's spine bone. It heals the first knight-layer MechController its collision sampler reports,
 * then returns its FX to the pool. OnEnterPool removes the collision handler and stops the travel
 * coroutine, so a pooled sphere stays idle until Init runs again.
 */
using System.Collections;
using BelmeZa;
using UnityEngine;

public class SpiritBehaviorReturnHeal : UnityBehaviour, IPoolableObject
{
    public CollisionSampler mSampler;
    private HealEffectData mHealData;
    private const float HEAL_BALL_SPEED = 7f;
    private MechController mTheCaster;

    public void Init(HealEffectData aTheData, MechController aTheCaster)
    {
        mHealData = aTheData;
        mTheCaster = aTheCaster;
        mSampler.OnCollisionStart += OnHitMech;
        // Started by name so OnEnterPool can stop it with the same string.
        StartCoroutine("MakeProjectileTravel");
    }

    private IEnumerator MakeProjectileTravel()
    {
        while (true)
        {
            MoveToTarget(mTheCaster);
            yield return new WaitForEndOfFrame();
        }
    }

    private void MoveToTarget(MechController aTarget)
    {
        // Uses the literal 7, which equals HEAL_BALL_SPEED. At 60 fps that is about 0.117 units
        // per frame, clamped so it never passes the spine bone.
        transform.position = Vector3.MoveTowards(transform.position, aTarget.MechVisualReference.SpineBone.position, 7f * Time.deltaTime);
    }

    private void OnHitMech(GameObject aHitObject)
    {
        if (aHitObject.layer == LayerConstants.KNIGHT)
        {
            // Unsubscribed before the component check, so only the first knight-layer contact is
            // handled.
            mSampler.OnCollisionStart -= OnHitMech;
            MechController mech = aHitObject.GetComponent<MechController>();
            if (mech)
            {
                mech.Heal(mHealData);
                KillHealFX();
            }
        }
    }

    private void KillHealFX()
    {
        PlayingFX fxToKill = GetComponent<PlayingFX>();        
        if (fxToKill)
        {
            fxToKill.AddToPool();
            fxToKill = null;
        }
    }

    public void OnEnterPool()
    {
        // The collision handler is removed here as well as on a hit.
        mSampler.OnCollisionStart -= OnHitMech;
        StopCoroutine("MakeProjectileTravel");
    }

    public void OnExitPool()
    {
    }
}
