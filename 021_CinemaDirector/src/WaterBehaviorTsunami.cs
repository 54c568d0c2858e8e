using UnityEngine;

/// <summary>
/// Drives the tsunami wave. Init builds a critical hit and subscribes to the collision sampler. It
/// chains the tweens: when the position tween ends the scale tween plays, and when that ends KillFX
/// runs. Each enemy the sampler reports in between is hit and, if it survives, slowed.
/// </summary>
public class WaterBehaviorTsunami : BelmeZa.UnityBehaviour{

    public CollisionSampler mCollisionSampler;
    public TweenScale mTweenerScale;
    public TweenPosition mTweenerPos;

    private WaterBehaviorData mData;
    private ChangeMoveSpeedEffectData mSlowEffectData;
    private HitData mHitData;

    #region Init
    public void Init(WaterBehaviorData aData, ChangeMoveSpeedEffectData aSlowData, CharacterController aCaster, GenericPowerData aPowerData)
    {
        mData = aData;
        mSlowEffectData = aSlowData;

        // Every wave hit is flagged as a critical.
        mHitData = new HitData(mData.m_FlatDamage, aCaster, aPowerData.m_PowerElement) { AttackPowerPercent = mData.m_AttackPowerPercent, PowerColor = aPowerData.PowerColor, IsCrit = true };
        mCollisionSampler.OnCollisionStart += OnWaveHit;

        // The scale tween is rewound so that a reused FX starts from its first frame.
        mTweenerScale.ResetToBeginning();

        mTweenerPos.AddOnFinished(() =>
        {
            mTweenerScale.enabled = true;
            mTweenerScale.PlayForward();
        });
        mTweenerScale.AddOnFinished(() =>
        {
            KillFX();
        });
    }
    #endregion

    #region

    private void OnWaveHit(GameObject aHitObject)
    {
        // Only objects on the enemy layer that carry a targetable CharacterController are
        // affected.
        if (aHitObject.layer == LayerConstants.ENEMY)
        {
            CharacterController characterController = aHitObject.GetComponent<CharacterController>();
            if (characterController && characterController.IsTargetable())
            {
                characterController.ReceiveHit(mHitData);
                // The slow is skipped for enemies the hit killed and for those immune to status
                // effects.
                if (!characterController.IsDead() && !characterController.IsImmuneToStatusEffect)
                {
                    ChangeMoveSpeedEffect effect = characterController.AddStatusEffect<ChangeMoveSpeedEffect>(mHitData.PowerColor);
                    if (effect) effect.Init(mSlowEffectData);
                }
            }
        }
    }

    public void KillFX()
    {
        // Once unsubscribed, later collisions are ignored, so the wave can no longer hit anyone.
        mCollisionSampler.OnCollisionStart -= OnWaveHit;

        if (mTweenerScale) mTweenerScale.enabled = false;
    }
    #endregion
}
