/*
 * Drives one summoned frog that keeps jumping and damages enemies each time it lands. Init takes
 * the animator, collider, sampler, body and root transform from a child FrogBehaviorFroggy. It
 * drops the body from the start point with gravity on and starts two endless coroutines that share
 * isJumping and mDestination. While the frog is grounded, DoTheJump picks a target, waits the jump
 * delay and fires the Jump trigger. Leaving the ground sets isJumping, and
 * MoveTowardsDesignatedPoint then slides the body toward the target every frame. Touching the
 * ground again stops the body, clears isJumping and squashes enemies in range. OnEnterPool stops
 * the body and calls Kill, which stops the coroutines and unsubscribes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using BelmeZa;

public class FrogBehaviorFrogSquash : UnityBehaviour, IPoolableObject
{
	const float GROUND_OFFSET = 0.2f;
	const string JUMP_TRIGGER = "Jump";

	CollisionSampler mCollisionSampler;
	BoxCollider mImpactZone;
	Animator mAnimator;
	Rigidbody mBody;
	Transform m_BaseTransform;

	FrogBehaviorData mData;
	HitData mJumpImpact;
	GenericPowerData mPowerData;
	Vector3 mDestination;
	MechController mCaster;

	WaitForSeconds mJumpDelay;
	bool isJumping;
	bool mHasInitiallyLanded;

	public void Init(
		FrogBehaviorData aData,
		MechController aCaster,
		HitData aJumpImpact,
		GenericPowerData aPowerData,
		Vector3 mStart
	)
	{
		FrogBehaviorFroggy lHolder = GetComponentInChildren<FrogBehaviorFroggy>();
		mAnimator = lHolder.m_Animator;
		mImpactZone = lHolder.m_Collider;
		mCollisionSampler = lHolder.m_Sampler;
		mBody = lHolder.m_Body;

		// Gravity lets the frog fall from its raised spawn point; StopBody switches it off at the
		// first ground contact, and only this line turns it back on.
		mBody.useGravity = true;
		mBody.transform.position = mStart;

		// These subscriptions are added on every Init and removed in Kill, which OnEnterPool
		// calls.
		mCollisionSampler.OnCollisionStart += OnCollisionStart;
		mCollisionSampler.OnCollisionEnd += OnCollisionEnd;

		m_BaseTransform = lHolder.m_RootTransform;

		mData = aData;
		mJumpImpact = aJumpImpact;
		mPowerData = aPowerData;
		mCaster = aCaster;
		mHasInitiallyLanded = false;

		// The box footprint is a square of the impact radius with height 1; the default 2.6 gives
		// 2.6 x 1 x 2.6.
		mImpactZone.size = new Vector3()
		{
			x = mData.m_ImpactRadius,
			y = 1,
			z = mData.m_ImpactRadius
		};

		isJumping = false;
		// Built once per Init, so each loop of DoTheJump reuses the same wait object.
		mJumpDelay = new WaitForSeconds(mData.m_JumpDelay);
		// Both coroutines are started by name and never end on their own; only StopAllCoroutines
		// in Kill halts them.
		StartCoroutine("DoTheJump");
		StartCoroutine("MoveTowardsDesignatedPoint");
	}

	Vector3 ChooseTarget()
	{
		// Prefers a random enemy's position; with no enemy, falls back to a random point around
		// the body within m_FrogJumpMAXRange.
		CharacterController lTarget = CombatEnemyUtil.GetRandomEnemy();
		if (lTarget != null)
		{
			return lTarget.Position;
		}
		return CombatEnemyUtil.GetRandomPositionAround(mBody.transform, mData.m_FrogJumpMAXRange, 0.0f, 0.7f);
	}

	IEnumerator DoTheJump()
	{
		while (true)
		{
			// If isJumping is still false on the next frame after the trigger, another target is
			// chosen and another full delay runs before the trigger fires again.
			if (!isJumping)
			{
				mDestination = ChooseTarget();

				// The first pick happens while the frog is still dropping in, so the root is only
				// turned toward targets after it has landed once.
				if (mHasInitiallyLanded)
				{
					m_BaseTransform.LookAt(mDestination);
				}

				yield return mJumpDelay;

				MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(mData.m_JumpSFX, transform);
				// wiggle
				mAnimator.SetTrigger(JUMP_TRIGGER);
			}
			yield return null;
		}
	}

	void OnCollisionEnd(GameObject aOtherObject)
	{
		if (aOtherObject.layer == LayerConstants.GROUND)
		{
			// Only leaving the ground layer starts a jump; losing contact with any other layer
			// leaves isJumping unchanged.
			if (!isJumping)
			{
				isJumping = true;
			}
		}
	}

	private IEnumerator MoveTowardsDesignatedPoint()
	{
		while (true)
		{
			if (isJumping)
			{
				// The transform is moved directly, not through velocity. MoveTowards never
				// overshoots; at m_JumpSpeed 5 and a 0.02 s frame, the step is 0.1 units.
				if (Vector3.Distance(mBody.transform.position, mDestination) > 0.0f)
				{
					mBody.transform.position = Vector3.MoveTowards(mBody.transform.position, mDestination, mData.m_JumpSpeed * Time.deltaTime);
				}
			}
			yield return null;
		}
	}

	void AddSquashEffect(CharacterController a_EnemyController)
	{
		// An existing squish from this same caster is reset rather than stacked. If another
		// caster's squish is present, a new one is added.
		SquishedEffect lSquishedEffect = a_EnemyController.gameObject.GetComponent<SquishedEffect>();
		if (lSquishedEffect != null && lSquishedEffect.Caster == mCaster)
		{
			lSquishedEffect.Reset();
			return;
		}

		lSquishedEffect = a_EnemyController.AddStatusEffect<SquishedEffect>(mPowerData.PowerColor);
		if (lSquishedEffect != null)
		{
			StatusEffectData lEffectData = new StatusEffectData()
			{
				m_StatusClass = typeof(SquishedEffect),

				m_Duration = PowerUtil.GetEffect(mData.m_SquishDuration, mPowerData.PowerColor),

				m_PowerColor = mPowerData.PowerColor,
				m_PowerElement = mPowerData.m_PowerElement,
				m_Caster = mCaster
			};
			lSquishedEffect.Init(lEffectData);
		}
	}

	void AddShakeAndCrackFX()
	{
		// The crack FX is pinned to GROUND_OFFSET height, not to the body's height, so it sits on
		// the floor under the frog.
		Vector3 lPosition = new Vector3()
		{
			x = mBody.transform.position.x,
			y = GROUND_OFFSET,
			z = mBody.transform.position.z
		};

		MonoSingleton<FXManager>.Instance.PlayFX(
			mData.m_SmashFX,
			lPosition,
			Vector3.zero,
			mData.m_CrackDuration,
			"Power");
		// add camera shake  
		MonoSingleton<CombatManager>.Instance.AddCameraShake(new CamShake(
			mData.m_CamShakeDuration,
			mData.m_CamShakeInstensity,
			mData.m_CamShakeDampening
));
	}

	void OnCollisionStart(GameObject aOtherObject)
	{
		if (aOtherObject.layer == LayerConstants.GROUND)
		{
			// Each landing zeroes velocity and turns gravity off, so the body stays put until the
			// next jump moves it.
			StopBody();

			if (isJumping)
			{
				isJumping = false;
			}
			if (!mHasInitiallyLanded)
			{
				mHasInitiallyLanded = true;
			}

			// Squashing runs on every ground contact, including the first drop from the spawn
			// point.
			SquashEnemies();
		}
	}

	void StopBody()
	{
		mBody.useGravity = false;
		mBody.velocity = Vector3.zero;
		mBody.angularVelocity = Vector3.zero;
	}

	void SquashEnemies()
	{
		AddShakeAndCrackFX();

		List<CharacterController> lCharacters = CombatEnemyUtil.GetEnemiesInRange(
			mBody.transform.position, 
			mData.m_ImpactRadius);
		
		for(int i = 0; i < lCharacters.Count;i++)
		{
			CharacterController lCharacter = lCharacters[i];

			// Every enemy receives the same HitData instance built by FrogBehavior.
			lCharacter.ReceiveHit(mJumpImpact);
			AddSquashEffect(lCharacter);
		}
		lCharacters.Clear();
		lCharacters = null;
	}

	public void Kill()
	{
		StopAllCoroutines();

		mCollisionSampler.OnCollisionStart -= OnCollisionStart;
		mCollisionSampler.OnCollisionEnd -= OnCollisionEnd;
		mAnimator.ResetTrigger(JUMP_TRIGGER);

		// Init fetches these again from the holder, so a reused instance rebinds before use.
		mCollisionSampler = null;
		mImpactZone = null;
	}

	public void OnEnterPool()
	{
		// The body is stopped before Kill so a pooled frog carries no leftover velocity or gravity
		// into its next use.
		StopBody();
		Kill();
	}

	public void OnExitPool()
	{
		
	}
}
