/*
 * Pooled projectile that moves each frame toward a given enemy, or toward a fixed point when that
 * enemy is gone or dead, and acts on the first enemy-layer object its collision sampler reports.
 * On that contact it applies the stored hit, plays impact FX and sound, and spawns a heal sphere
 * whose SpiritBehaviorReturnHeal receives the heal data built in Init. It then returns its own FX
 * to the pool. Init must run first: it fills the data that the coroutine and the collision handler
 * read, subscribes the handler and starts travel. OnEnterPool undoes the subscription and stops
 * the coroutine.
 */
using System.Collections;
using BelmeZa;
using UnityEngine;

public class SpiritBehaviorGhostProjectile : UnityBehaviour, IPoolableObject
{
    public CollisionSampler mSampler;
    private const float BACK_TO_MECH_SPEED = 10f;
    private const float DESTROY = 2f;
    private SpiritBehaviorData mData;
    private HitData mGhostHitData;
    public CharacterController mGivenTarget;
    private PlayingFX mHealBallFX;
    private HealEffectData mHealData;
    private MechController mCaster;
    private Vector3 mBaseDestination;

    public void Init(SpiritBehaviorData aData, GenericPowerData aPowerData, HitData aHitData, MechController aCaster, CharacterController aGivenTarget, Vector3 aBaseDirection)
    {
        mData = aData;
        mGhostHitData = aHitData;
        mGivenTarget = aGivenTarget;
        mCaster = aCaster;
        mBaseDestination = aBaseDirection;
        // The heal package is built now rather than at impact, so the heal sphere spawned on a hit
        // gets complete data together with the caster.
        mHealData = new HealEffectData(mData.m_ReturnHealPercent);
        mHealData.m_Caster = aCaster;
        mHealData.m_PowerElement = aPowerData.m_PowerElement;
        mHealData.m_PowerColor = aPowerData.PowerColor;
        mHealData.m_StatusEffectFX = mData.m_GenHealFX;
        mHealData.m_PoolName = "Power";
        mHealData.m_StatusClass = typeof(HealEffect);
        mHealData.m_SFX = aData.m_HealSFX;
        mHealData.m_WantFX = true;
        mHealData.m_WantSFX = true;
        // Subscribed on each Init. Both the hit path and OnEnterPool unsubscribe, so a reused
        // pooled instance does not stack handlers.
        mSampler.OnCollisionStart += OnGhostCollide;
        MonoSingleton<GameAudioManager>.Instance.Play3DSound(mData.m_ApparitionSFX, transform.position, 0f, 500f);
        // Started by name so that OnEnterPool can stop it with the same string.
        StartCoroutine("MakeProjectileTravel");
    }

    private void OnGhostCollide(GameObject aHitObject)
    {
        if (aHitObject.layer == LayerConstants.ENEMY)
        {
            // Removed before anything else, so only the first enemy-layer contact counts.
            mSampler.OnCollisionStart -= OnGhostCollide;
            CharacterController controller = aHitObject.GetComponent<CharacterController>();
            if (controller)
            {
                controller.ReceiveHit(mGhostHitData);
                MonoSingleton<FXManager>.Instance.PlayFX(mData.m_ImpactFX, controller.Position, Vector3.zero, 2f, "Power", -1f, false, false);
                MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(mData.m_SpiritHitSFX, controller.transform, 1f, 0f);
                mHealBallFX = MonoSingleton<FXManager>.Instance.PlayFX(mData.m_HealSphereFX, transform.position, Vector3.zero, mData.m_Duration, "Power", -1f, false, false);
                mHealBallFX.GetComponent<SpiritBehaviorReturnHeal>().Init(mHealData, mCaster);
            }
            // Runs even when the enemy-layer object has no CharacterController, so the projectile
            // is recycled either way.
            Kill();
        }
    }

    private IEnumerator MakeProjectileTravel()
    {
        bool isCancelled = false;
        while (true)
        {
            // Homes on the target while it exists and is alive; otherwise the else branch heads
            // for mBaseDestination.
            if (mGivenTarget && !mGivenTarget.IsDead() && !isCancelled)
            {
                MoveToTarget(Vector3.zero, mGivenTarget);
            }
            else
            {
                MoveToTarget(mBaseDestination, mGivenTarget);
            }
            // Yielding WaitForEndOfFrame gives one movement step per frame.
            yield return new WaitForEndOfFrame();
        }
    }

    private void MoveToTarget(Vector3 mOtherDestination, CharacterController aTarget = null)
    {
        // A non-null aTarget wins. mOtherDestination is used only when aTarget is null or
        // destroyed.
        if (aTarget)
        {
            // MoveTowards never overshoots the goal: a speed of 10 over a 0.02 s frame moves at
            // most 0.2 units.
            transform.position = Vector3.MoveTowards(transform.position, aTarget.VisualReference.HitFXParent.position, mData.m_GhostTravelSpeed * Time.deltaTime);
        }
        else
        {
            transform.position = Vector3.MoveTowards(transform.position, mOtherDestination, mData.m_GhostTravelSpeed * Time.deltaTime);
        }
    }

    public void Kill()
    {
        // Returns the PlayingFX on this same object to the pool.
        PlayingFX fxToKill = GetComponent<PlayingFX>();   
        if (fxToKill)
        {
            fxToKill.AddToPool();
            fxToKill = null;
        }
    }

    /// <summary>
    /// Pool hook: detaches travel and collision so a pooled instance stays inert until Init runs
    /// again.
    /// </summary>
    public void OnEnterPool()
    {
        StopCoroutine("MakeProjectileTravel");
        mSampler.OnCollisionStart -= OnGhostCollide;
    }

    public void OnExitPool()
    {
    }
}
