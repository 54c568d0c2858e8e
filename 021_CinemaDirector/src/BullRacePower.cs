/*
 * Sends a series of stampede FX across the arena that hit, knock up and crowd-control the enemies
 * they touch. Once the cast calls UnleashPower, a coroutine plays the intro and starts the first
 * pass. Each pass spawns a stampede and reads its collision sampler and position tween; when the
 * tween finishes, the direction flips and either the next pass is scheduled or the power is forced
 * done. ManagePowerDone stops coroutines and detaches callbacks, so nothing fires after the power
 * ends.
 */
using System.Collections; 
using BelmeZa;
using UnityEngine; 

public class BullRacePower : Power
{
	private const string APP_SFX = "BullRaceAppear_SFX";

	private const string PEDE_SFX = "BullRaceStampede_SFX";

	private const string KNOCKED_ID = "BullRaceKnockUp";

	private const float SOUND_TIMING = 0.8f;

	private const float STUN_TIME = 2.0f;

	private const float CAST_DURATION = 4;

	private const float HIT_FX_DUR = 1.5f;

	private WaitForSeconds mStampedeDelay;

	private HitData mHitData;

	private PlayingFX mCurrentStampede;

	private CollisionSampler mSampler;

	private TweenPosition mTweener;

	private int mNumOfStampedes;

	private bool mIsStampedeHeadedRight;

	private BullRaceData mData; 

	public override void Cast()
	{
		mData = mPowerData.SpecificData as BullRaceData;
		mCaster.CastPower(mPowerData.PowerID, UnleashPower, null);
	}

	public override void UnleashPower()
	{
		base.UnleashPower();

		// Built once and reused for every wait between passes.
		mStampedeDelay = new WaitForSeconds(mData.m_StampedeDelay);

		mHitData = new HitData(mData.m_FlatDamage,
							  mCaster,
							  mPowerData.m_PowerElement)
						{
			AttackPowerPercent = mData.m_DamageAP,
			PowerColor = mPowerData.PowerColor
		};

		mNumOfStampedes = mData.m_NumOfPasses;
		mIsStampedeHeadedRight = true;

		// The duration covers every pass: 3 passes with a 2 s crossing and a 1 s delay give (2 +
		// 1) * 3 = 9 s.
		mData.Duration = (mData.m_CrossingTime + mData.m_StampedeDelay) * mNumOfStampedes;

		StartCoroutine("StartThePede");
	}

	private IEnumerator StartThePede()
	{
		MonoSingleton<GameAudioManager>.Instance.Play2DSound(APP_SFX);
		PlayingFX cast = PlayPowerFX(mData.m_ActivateFX, mCaster.Position, Vector3.zero, CAST_DURATION, -1, false);
		cast.SetFxColor(mData.m_CastingColours);

		yield return new WaitForSeconds(SOUND_TIMING);

		SendTheBulls(mIsStampedeHeadedRight);
	}

	private IEnumerator SendNextWave()
	{
		yield return mStampedeDelay;
		SendTheBulls(mIsStampedeHeadedRight);
	}

	private void SendTheBulls(bool isGoingRight)
	{
		RData currentStampede = isGoingRight ? mData.m_LeftToRightStampedeFX
											 : mData.m_RightToLeftStampedeFX;

		if (mCurrentStampede != null)
		{
			mCurrentStampede.AddToPool();
			mCurrentStampede = null;
		}

		mCurrentStampede = PlayPowerFX(currentStampede, mCaster.Position, Vector3.zero, GetDuration(), -1, false);

		FXReference comp = mCurrentStampede.GetComponentInChildren<FXReference>();

		// Relies on the stampede prefab's FXReference holding the sampler in slot 0 and the tween
		// in slot 1.
		mSampler = comp.GetSpecificScript(0) as CollisionSampler;
		mTweener = comp.GetSpecificScript(1) as TweenPosition;

		mSampler.OnCollisionStart += OnRammedInto;

		mTweener.duration = mData.m_CrossingTime;

		mTweener.SetOnFinished(delegate {
			// The subscription is removed here so the finished pass stops dealing hits. The count
			// check ends the power after the last pass.
			mNumOfStampedes--;
			mIsStampedeHeadedRight = !mIsStampedeHeadedRight;
			mSampler.OnCollisionStart -= OnRammedInto;

			if (mNumOfStampedes <= 0)
			{
				MonoSingleton<PowerActivationManager>.Instance.ForcePowerDone(mPowerData.PowerID);
			}
			else
			{
				StartCoroutine("SendNextWave");
			}

		});

		MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(PEDE_SFX, mCurrentStampede.transform);
	}

	private void OnRammedInto(GameObject aRammedObject)
	{
		// The layer is compared exactly with the enemy layer, not tested through a mask.
		if(aRammedObject.layer == LayerConstants.ENEMY){
			CharacterController enemyComp = aRammedObject.GetComponent<CharacterController>();

			if(enemyComp)
			{
				PlayingFX impactFX = PlayPowerFX(mData.m_GenImpactFX, enemyComp.Position, Vector3.zero, HIT_FX_DUR, -1, false);
		     	impactFX.SetFxColor(mData.m_ImpactColours);

		     	enemyComp.ReceiveHit(mHitData);
		     	enemyComp.KnockBack(Vector3.up, mData.m_KnockUpStrength);
		    	enemyComp.GetCrowdControlled(new CrowdControlledInfo(KNOCKED_ID, typeof(KnockedInAirBehavior), ECrowdControlPriority.KNOCKED_IN_AIR, mPowerData.PowerColor));
			}
		}
	}

	protected override void ManagePowerDone(bool a_IsPowerCanceled)
	{

		StopAllCoroutines();

		// Clearing the tween's callbacks stops a running pass from decrementing the count or
		// starting another wave after the power ends.
		if(mTweener)
			mTweener.onFinished.Clear();

		if(mSampler)
			mSampler.OnCollisionStart -= OnRammedInto;


		if (mCurrentStampede)
		{
			mCurrentStampede.AddToPool();
			mCurrentStampede = null;
		}
	}
}
