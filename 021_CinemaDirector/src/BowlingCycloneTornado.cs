/*
 * Tornado behaviour for the bowling cyclone. After InitTornado, Init starts a loop that launches a
 * ball every m_BallThrowInterval seconds, plus a timer that stops that loop after the given
 * duration. Each ball aims at a random enemy within the maximum throw distance, or else at a
 * random point between the minimum and maximum distances. All balls share the one HitData built in
 * Init. PowerDone stops the coroutines, pools the tracked balls only on cancel, and drops the
 * list.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using BelmeZa;

public class BowlingCycloneTornado : AbstractTornado
{
	/// <summary>
	/// Hands the typed bowling data to the base tornado logic.
	/// </summary>
	protected override AbstractTornadoData Data{
		get{
			return mData;
		}
	}
	
	WaitForSeconds mBallLaunchDelay;
	
	const float Y_BALL_OFFSET = 1.5f;
	const string m_BallThrowSFX = "BowlingFire_SFX";

	BowlingCycloneData mData;
	HitData mBallHitData;
	List<PlayingFX> mBowlingBalls;
	Coroutine mLaunchBallsCoroutine;
	
	float mCycloneDuration;
	
	public void Init(Vector3 aDirection, CharacterController aCaster, BowlingCycloneData aData, float aTornadoDuration, GenericPowerData mPowerData)
	{
		mData = aData;
		InitTornado(aDirection, aCaster, aData);
		mBowlingBalls = new List<PlayingFX>();
		mCycloneDuration = aTornadoDuration;
		mBallLaunchDelay = new WaitForSeconds(mData.m_BallThrowInterval);
		
		StopCoroutine(ManageBallSpawn());
		mLaunchBallsCoroutine = StartCoroutine(ManageBallSpawn());
		
		StartCoroutine(BowlingTornadoLogic(aTornadoDuration));
		// Building this after the launch loop starts is still in time, because that loop yields
		// before its first LaunchBalls.
		mBallHitData = new HitData(mData.m_FlatDamageBall, aCaster, mPowerData.m_PowerElement)
		{
			AttackPowerPercent = mData.m_AttackPowerBall,
			PowerColor = mPowerData.PowerColor,
		};
	}
	
	private IEnumerator BowlingTornadoLogic(float aTornadoDuration)
	{
		yield return new WaitForSeconds(aTornadoDuration);
		// Once the duration has passed no more balls are launched, even though the tornado effect
		// may still be playing.
		StopCoroutine(mLaunchBallsCoroutine);
		mLaunchBallsCoroutine = null;
	}
	
	private IEnumerator ManageBallSpawn()
	{
		while(true)
		{
			yield return mBallLaunchDelay;
			LaunchBalls();
		}
	}
	
	private Vector3 GetCycloneLaunchPoint()
	{
		// Balls spawn 1.5 units above the tornado's position.
		return new Vector3(transform.position.x, transform.position.y + Y_BALL_OFFSET, transform.position.z);
	}
	
	private void LaunchBalls()
	{
		Vector3 targetPosition;
		CharacterController target = CombatEnemyUtil.GetRandomEnemyInRange(transform.position, mData.m_MAXBallThrowDistance);
		
		if(target)
		{
			targetPosition = target.Position;
		}
		else
		{
			targetPosition = CombatEnemyUtil.GetRandomPositionAroundPosition(transform.position, mData.m_MAXBallThrowDistance, mData.m_MINBallThrowDistance);
		}
		
	    // Each ball effect lives for the cyclone duration, with m_BallDissolutionStartTime as the
	    // last argument.
	    var cyclone = MonoSingleton<FXManager>.Instance.PlayFX(mData.m_ProjectileFX, GetCycloneLaunchPoint(), Vector3.zero, mCycloneDuration, "Power", mData.m_BallDissolutionStartTime);
		// The ball gets the chosen target and the tornado's unraised position as its initial
		// position.
		cyclone.GetComponentInChildren<BowlingCyclonePowerBall>().Init(mData, mBallHitData, targetPosition, transform.position);
		
		MonoSingleton<GameAudioManager>.Instance.Play3DSound(m_BallThrowSFX, GetCycloneLaunchPoint());
		// Tracked so that PowerDone can pool the balls when the power is canceled.
		mBowlingBalls.Add(cyclone);
	}
	
	public override void OnEnterPool()
	{
		StopAllCoroutines();
		base.OnEnterPool();
	}
	
	public override void OnExitPool()
	{
		base.OnExitPool();
	}
	
	public override void PowerDone(bool aIsCanceled)
	{
		StopAllCoroutines();

		if(mBowlingBalls != null)
		{
			for (int i = 0; i < mBowlingBalls.Count; i++)
			{
				// On a normal end the balls are left out to expire on their own effect duration.
				if(aIsCanceled)
				{
					mBowlingBalls[i].AddToPool();
				}  
			}
			mBowlingBalls.Clear();
			// Nulling the list makes a repeated PowerDone skip the loop.
			mBowlingBalls = null;
		}
		
		base.PowerDone(aIsCanceled);
	}
}
