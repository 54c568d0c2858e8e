/*
 * A pooled pepper that falls onto an enemy and sets it burning. Init stores the bolt and burn
 * data, subscribes OnHit to the collision sampler and pushes the body down. The first collision
 * with an enemy-layer object unsubscribes, adds a burn effect with fire FX chosen by enemy size,
 * and sends the pepper back to the pool, whose hooks freeze and unfreeze the rigidbody.
 */
using BelmeZa;

using UnityEngine;

public class PaprikaBoltPepper : UnityBehaviour, IPoolableObject
{
	public Rigidbody mBody;
	public CollisionSampler mSampler;

    const string m_HitSFX = "PaprikaBoltHit_SFX";

    const float IMPACT_DURATION = 3f;

    PaprikaBoltData mBoltData;
	BurnStatusData mBurnDoTData;

	public void Init(PaprikaBoltData aBoltData, BurnStatusData aBurnDoTData)
	{
		mBoltData = aBoltData;
		mBurnDoTData = aBurnDoTData;

		// Subscribed each time the pepper leaves the pool; any handler left from a previous use
		// without an enemy hit is removed first so only one stays subscribed.
		mSampler.OnCollisionStart -= OnHit;
		mSampler.OnCollisionStart += OnHit;

		// An impulse changes velocity by force over mass at once, so a drop speed of 20 on a body
		// of mass 2 gives 10 units per second downward; a kinematic body ignores it, so OnExitPool
		// must clear kinematic first.
		mBody.AddForce(Vector3.down * mBoltData.m_PepperDropSpeed, ForceMode.Impulse);
	}

	void OnHit(GameObject aHitObject)
	{
		// Other layers are ignored and the handler stays subscribed, so the pepper keeps falling
		// until it meets an enemy.
		if (aHitObject.layer == LayerConstants.ENEMY)
		{
			mSampler.OnCollisionStart -= OnHit;

			CharacterController lController = aHitObject.GetComponent<CharacterController>();

			if (lController)
			{
                MonoSingleton<GameAudioManager>.Instance.Play3DSound(m_HitSFX, lController.Position);

                BurnEffect lBurnDoT = lController.AddStatusEffect<BurnEffect>(mBurnDoTData.m_PowerColor, false);

                if (lBurnDoT)
                {
                    MonoSingleton<FXManager>.Instance.PlayFX(mBoltData.m_ImpactFX, lController.VisualReference.OverheadTransform.position, Vector3.zero, IMPACT_DURATION, FXManager.POWER_POOL_GROUP_NAME);

                    // Sizes other than BIG, MEDIUM and NORMAL leave fireFX null, and that null is
                    // still written into the burn data.
                    RData fireFX = null;
                    switch (lController.GetEnemyData().m_EnemySize)
                    {
                        case EEnemySize.BIG:
                            fireFX = mBoltData.m_FireLargeFX;
                            break;
                        case EEnemySize.MEDIUM:
                        case EEnemySize.NORMAL:
                            fireFX = mBoltData.m_FireFX;
                            break;
                    }

                    // This writes into the burn data object given to Init, so every holder of that
                    // object sees the FX for the latest size.
                    mBurnDoTData.BurnFX = fireFX;
                    lBurnDoT.Init(mBurnDoTData);
                    
                }
			}

            KillPepperFX();
		}
	}

    void KillPepperFX()
    {
        PlayingFX lFX = GetComponent<PlayingFX>();
        if (lFX)
        {
            lFX.AddToPool();
            lFX = null;
        }
    }

	void ResetBody()
	{
		mBody.angularVelocity = Vector3.zero;
		mBody.velocity = Vector3.zero;
		mBody.isKinematic = true;
	}

    public void OnEnterPool()
    {
        ResetBody();
    }

    public void OnExitPool()
    {
        mBody.isKinematic = false;
    }
}
