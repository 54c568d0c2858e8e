/*
 * A bowling ball launched from the tornado toward a target position with a ballistic velocity.
 * From 0.2 s after Init its mass grows every frame until the ball first touches ground. The first
 * ground contact plays the impact sound and effect, freezes the body and starts a coroutine that
 * plays the dissolution effect 1.5 s later. Each contact with an enemy-layer collider schedules a
 * hit and knockback on that enemy 0.2 s later. Pool entry and Kill stop every coroutine and make
 * the body dynamic again.
 */
using UnityEngine;
using System.Collections;
using BelmeZa;

public class BowlingCyclonePowerBall : Projectile
{
	const string m_ImpactSFX = "BowlingHit_SFX";
	/// <summary>
	/// Added once per frame after the first 0.2 s. For example, after 10 frames the mass is 1 + 15
	/// = 16.
	/// </summary>
	const float MASS_INCREASE = 1.5f;
	BowlingCycloneData mData;

	WaitForSeconds mGroundHitDelay = new WaitForSeconds(0.2f);
	WaitForSeconds mDissolutionDelay = new WaitForSeconds(1.5f);

	public SphereCollider mSphereColl;
	public Rigidbody mBody;
	HitData mHitData;
	/// <summary>
	/// Lets the ground impact run once and ends the IncreaseBallMass loop.
	/// </summary>
	bool hasHit = false;

	public void Init(BowlingCycloneData aData, HitData aHitData, Vector3 aLaunchVector, Vector3 anInitialPos)
	{
		mData = aData;
		mHitData = aHitData;
		hasHit = false;

		mSphereColl.radius = mData.m_BallHitAOERange;
		mBody.mass = 1;
		// Mass is reset to 1 before the base class's BallisticVel sets the launch toward the
		// target.
		mBody.velocity = BallisticVel(aLaunchVector, anInitialPos, 75f);
		StartCoroutine("IncreaseBallMass");
	}

	protected override void OnHit(Collider aOther)
	{
		if(aOther != null)
		{
			// Only the first ground contact counts, while enemy contacts are not gated, so each
			// enemy collision schedules its own hit.
			if(aOther.gameObject.layer == LayerConstants.GROUND && !hasHit)
			{
				hasHit = true;

				MonoSingleton<GameAudioManager>.Instance.Play3DSound(m_ImpactSFX, aOther.transform.position);
				MonoSingleton<FXManager>.Instance.PlayFX(mData.m_ImpactFX, transform.position, Vector3.zero, mData.Duration, "Power");

				InertiateBody(true);
				StartCoroutine("WaitForDissolution");
			}
			if(aOther.gameObject.layer == LayerConstants.ENEMY)
			{
				StartCoroutine(WaitForImpact(aOther));
			}
			
		}
	}

	/// <summary>
	/// With true, both velocities are zeroed and the body becomes kinematic. With false, the
	/// velocities are kept and only kinematic is turned off. Mass returns to 1 either way.
	/// </summary>
	void InertiateBody(bool isStopped)
	{
		mBody.velocity = isStopped ? Vector3.zero : mBody.velocity;
		mBody.angularVelocity = isStopped ? Vector3.zero : mBody.angularVelocity;
		mBody.mass = 1;
		mBody.isKinematic = isStopped;
	}
	
	IEnumerator IncreaseBallMass()
	{
		yield return new WaitForSeconds(0.2f);
		while(!hasHit)
		{
			mBody.mass += MASS_INCREASE;
			yield return new WaitForEndOfFrame();
		}
	}
	
	IEnumerator WaitForDissolution()
	{
		yield return mDissolutionDelay;
		MonoSingleton<FXManager>.Instance.PlayFX(mData.m_DissolutionFX, transform.position, Vector3.zero, mData.Duration, "Power");
	}
	
	IEnumerator WaitForImpact(Collider aOther)
	{
		yield return mGroundHitDelay;

		CharacterController enemy = aOther.GetComponent<CharacterController>();
		if(enemy)
		{
			enemy.ReceiveHit(mHitData);
			// The knockback direction runs from the enemy toward the ball's position.
			enemy.KnockBack(transform.position - enemy.Position, mData.m_KnockBackStrength);
		}
	}

	public override void OnEnterPool()
	{
		base.OnEnterPool();
		// Stopping the coroutines first keeps a pending enemy hit or dissolution effect from
		// firing on a pooled ball.
		StopAllCoroutines();
		InertiateBody(false);
	}

	public override void Kill()
	{
		StopAllCoroutines();
		InertiateBody(false);
	}
}
