/*
 * Runs a charge-and-slam power. The caster pushes nearby enemies away, slows time for a while,
 * charges, then dashes at the closest enemy, or at a random nearby point if there is none. If the
 * target is not immune to crowd control, it is knocked up and then driven down with its collisions
 * off. When its knocked-in-air behaviour ends, the code hits it, splashes the enemies around it
 * and lets the power finish. UnleashPower starts the StartDashSequence coroutine, and
 * ManagePowerDone undoes the shared state: the time scale, the pause handlers, the collision
 * toggles, the event subscriptions and the trail effects.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using BelmeZa;

public class BoneShakerPower : Power {
	#region Constants
	
	const string APP_SFX = "Appear_SFX";
	const string DAS_SFX = "Dash_SFX";
	const string HIT_SFX = "Hit_SFX";
	
	/// <summary>
	/// Crowd-control id used both when applying the knock-up and, in OnBackOnGround, to pick out
	/// the matching end-of-behaviour event.
	/// </summary>
	const string KNOCKED_ID = "BonerKnocked";
	
	const float MAX_POWER_DURATION = 8f;
	const float DISTANCE_EPSILON = 1f;
	/// <summary>
	/// Extra seconds added to the travel and charge time when sizing the power and effect
	/// durations.
	/// </summary>
	const float BUFFER_TIME = 1f;
	
	#endregion
	
	#region Members

	private BoneShakerData mData;
	
	private HitData mFirstImpact;
	private HitData mSecondaryImpact;
	
	private CharacterController mFirstTarget;
	private Vector3 mDestination;
	
	private List<PlayingFX> mTrailTrackList;
	private List<CharacterController> mHitEnemyList;
	
	private CollisionSampler mSampler;
	
	private CombatCamera mCam;
	
	private bool mEnemyHasHitGround;
	
	/// <summary>
	/// Lifetime given to the charge, hero, vortex and flash effects, sized from the
	/// caster-to-destination distance measured in UnleashPower.
	/// </summary>
	private float mFXDuration;
	
	/// <summary>
	/// Scale the pause and resume handlers restore: bullet time during the slow-down window, then
	/// 1.
	/// </summary>
	private float mTimeScale;
	
	#endregion
	
	public BoneShakerPower() {
		
	}
	
	#region Override Methods
	
	public override void Cast() {
		mData = mPowerData.SpecificData as BoneShakerData;
        // Animation
        mCaster.CastPower(mPowerData.PowerID, UnleashPower);
	}
	
	private void OnGamePaused() {
		Time.timeScale = 0;
	}
	
	private void OnGameResumed() {
		// Restores whichever scale the sequence is in, so resuming during the slow-down window
		// goes back to bullet time rather than to 1.
		Time.timeScale = mTimeScale;
	}
	
	public override void UnleashPower() {
		base.UnleashPower();
		
		// Pause handlers are removed again in ManagePowerDone, which must run to avoid leaving
		// stale subscriptions on the manager.
		MonoSingleton<CombatManager>.Instance.GamePaused += OnGamePaused;
		MonoSingleton<CombatManager>.Instance.GameResumed += OnGameResumed;
		
		InitData();
		
		mEnemyHasHitGround = false;
		
		// Check for targets
		mFirstTarget = CombatEnemyUtil.GetClosestEnemy(mCaster.Position, null, true);		
		
		// Check for random position if no enemy targeted
		mDestination = mFirstTarget ? mFirstTarget.Position : CombatEnemyUtil.GetRandomPositionAroundPosition(
				mCaster.Position,
				mData.m_MaxEmptyCharge,
				mData.m_MinEmptyCharge,
				0.7f);

		// Lock the input
		mCaster.IsListeningInput = false;
		// Calculate duration
		if(mFirstTarget) {
			mData.Duration = MAX_POWER_DURATION;
		}
		else {
			mData.Duration = Vector3.Distance(mCaster.Position, mDestination) / mData.m_DashSpeed + mData.m_ChargingTime + BUFFER_TIME;
		}
		
		
		// Always the distance-based figure, even with a target, because the effects cover the
		// charge and dash rather than the whole power.
		mFXDuration = Vector3.Distance(mCaster.Position, mDestination) / mData.m_DashSpeed + mData.m_ChargingTime + BUFFER_TIME;
		// Start Sequence
		StartCoroutine("StartDashSequence");
	}
	
	private IEnumerator StartDashSequence() {
        // Pushback enemies
		PushbackEnemies();
		
		// Time scale
		mTimeScale = mData.m_BulletTime;
		
		float duration = GetDuration();
		
		MonoSingleton<GameAudioManager>.Instance.Play3DSound(APP_SFX, mCaster.Position);
		
		SetupKnight(mFXDuration);
		
		// Starts bullet time, which scales Time.deltaTime and WaitForSeconds but not unscaled
		// time.
		Time.timeScale = mTimeScale;
		
		float time = 0;
		// Counts real seconds only while time runs, so a pause does not use up the slow-down
		// window. For example, m_SlowDownDuration 2 at m_BulletTime 0.3 gives 2 real seconds of
		// 0.3x motion.
		while(time < mData.m_SlowDownDuration) {
			if(MonoSingleton<CombatManager>.Instance.IsGamePaused()) {
				Time.timeScale = 0;
			}
			if(Time.timeScale > 0) {
				time += Time.unscaledDeltaTime;
			}
			yield return null;
		}
		
		Time.timeScale = 1f;
		// Keeps the stored scale in step so a later resume returns to normal speed.
		mTimeScale = Time.timeScale;
		
		// wait for charging animation
		yield return new WaitForSeconds(mData.m_ChargingTime);
		
		// Check for targets
		mFirstTarget = CombatEnemyUtil.GetClosestEnemy(mCaster.Position, null, true);
		mDestination = mFirstTarget ? mFirstTarget.Position : CombatEnemyUtil.GetRandomPositionAroundPosition(
			mCaster.Position,
			mData.m_MaxEmptyCharge,
			mData.m_MinEmptyCharge,
			0.7f);
		
		PlayOtherFXs(mFXDuration);
		
		float distance = Vector3.Distance(mCaster.Position, mDestination);
		
		MonoSingleton<GameAudioManager>.Instance.Play3DSound(DAS_SFX, mCaster.Position);
		
		if(mFirstTarget)
		{
			bool isEnemyGrounded = mFirstTarget.IsGrounded(false);
			while(isEnemyGrounded)
			{
				if(isEnemyGrounded)
				{
					break;
				}
				yield return null;
			}
		}
		
		// Move Towards destination
		while(distance > DISTANCE_EPSILON) {
			distance = Vector3.Distance(mCaster.Position, mDestination);
			// Move towards destination
			mCaster.transform.position = Vector3.MoveTowards(
				mCaster.Position, 
				mDestination, 
				mData.m_DashSpeed * Time.deltaTime);
			yield return null;
		}

		if(mFirstTarget) {
			// Get Camera
			mCam = MonoSingleton<CombatManager>.Instance.GetCombatCamera;
			mHitEnemyList = new List<CharacterController>();
			mTrailTrackList = new List<PlayingFX>();
			
			PlayingFX trailsFX = PlayPowerFX(mData.m_TrailFX, mFirstTarget.Position, Vector3.zero, duration);
			trailsFX.SetParent(mFirstTarget.transform);
			trailsFX.SetFxColor(mData.m_FXColors);
			mTrailTrackList.Add(trailsFX);
			
			if(!mFirstTarget.IsImmuneToCrowdControl && !mFirstTarget.IsDead()) {
				// Do knockback
				mCaster.IsListeningInput = true;
				mHitEnemyList.Add(mFirstTarget);
				mFirstTarget.KnockBack(Vector3.up, mData.m_FirstKnockBackStrength);
				mFirstTarget.GetCrowdControlled(new CrowdControlledInfo(
						KNOCKED_ID,
						typeof(KnockedInAirBehavior),
						ECrowdControlPriority.KNOCKED_IN_AIR,
						mPowerData.PowerColor));
				// OnBackOnGround finishes the slam and sets mEnemyHasHitGround through
				// HitSurroundingEnemies, which releases the wait loop below.
				mFirstTarget.CrowdControlledBehaviorDone += OnBackOnGround;
				
				yield return new WaitForSeconds(mData.m_PushEnemyDownDelay);

				// turn off colision
				ChangeCollisionWithOthers(mFirstTarget.Collider, true);
				mFirstTarget.KnockBack(Vector3.down, mData.m_FirstKnockBackStrength);
			}
			
			while(!mEnemyHasHitGround) {
				yield return null;
			}
			
			// Done with power
			MonoSingleton<PowerActivationManager>.Instance.ForcePowerDone(mPowerData.PowerID);
		}
		
		yield return new WaitForSeconds(0.5f);
	}
	
	private void PushbackEnemies() {		
		// Push enemies in the surrounding area
		List<CharacterController> enemyList = CombatEnemyUtil.GetEnemiesInRange(mCaster.Position, mData.m_EnemyPushbackRange, null, (int)LayerMaskConstants.ENEMY);
		for(int i = 0; i < enemyList.Count; i++) {
			DoKnockBack(enemyList[i], mCaster.Position);
		}
	}
	
	private void ChangeCollisionWithOthers(Collider aCollider, bool aIgnore) {
		// Toggles collision between the given collider and the caster and every targetable enemy.
		// A call with true must be paired with a call with false to restore the collisions.
		List<CharacterController> enemyList = CombatEnemyUtil.GetTargetableEnemyList();
		Physics.IgnoreCollision(aCollider, mCaster.Collider, aIgnore);
		for(int i = 0; i < enemyList.Count; i++) {
			Physics.IgnoreCollision(aCollider, enemyList[i].Collider, aIgnore);
		}
	}
	
	private void HitSurroundingEnemies(Vector3 enemyPos) {
		
		// Push enemies in the surrounding area
		List<CharacterController> enemyList = CombatEnemyUtil.GetEnemiesInRange(enemyPos, mData.m_SecondaryImpactRange, mHitEnemyList, (int)LayerMaskConstants.ENEMY);
		for(int i = 0; i < enemyList.Count; i++) {
			CharacterController enemy = enemyList[i];
			
			PlayingFX trailsFX = PlayPowerFX(mData.m_TrailFX, enemy.Position, Vector3.zero, GetDuration());
			trailsFX.SetParent(enemy.transform);
			trailsFX.SetFxColor(mData.m_FXColors);
			mTrailTrackList.Add(trailsFX);
			
			enemy.ReceiveHit(mSecondaryImpact);
			
			mHitEnemyList.Add(enemy);
			
			DoKnockBack(enemy, enemyPos);
		}
		
		// Releases the coroutine's wait for the slam to land.
		mEnemyHasHitGround = true;
	}
	
	private void DoKnockBack(CharacterController aEnemy, Vector3 aPushOrigin) {
		
		// The vertical offset is replaced by 1 before normalising, so every knock lifts. An enemy
		// 3 units along x gives (3,1,0) normalised, about (0.95,0.32,0), and an enemy exactly at
		// the origin goes straight up.
		Vector3 pushDirection = aEnemy.Position - aPushOrigin;
		Vector3 enemyPush = new Vector3(pushDirection.x, 1, pushDirection.z);
		enemyPush.Normalize();
		
		// Only does this if they are valid
		if(!aEnemy.IsImmuneToCrowdControl && !aEnemy.IsDead()) {		
			aEnemy.KnockBack(
				enemyPush,
				mData.m_SecondKnockBackStrength);
			aEnemy.GetCrowdControlled(new CrowdControlledInfo(
					KNOCKED_ID,
					typeof(KnockedInAirBehavior),
					ECrowdControlPriority.KNOCKED_IN_AIR,
					mPowerData.PowerColor));
		}
	}

	/// <summary>
	/// Handles the end of a crowd-control behaviour. Ends with other ids are ignored, and the
	/// handler removes itself on the first knocked-in-air end.
	/// </summary>
	private void OnBackOnGround(CharacterController aInitialEnemy, string aCCID) {
		
		if(aCCID == KNOCKED_ID) {
			aInitialEnemy.CrowdControlledBehaviorDone -= OnBackOnGround;
			
			PlayPowerFX(mData.m_CrackFX, aInitialEnemy.Position, Vector3.zero, 3f);
			
			if(mCam) {
				mCam.AddCameraShake(mData.m_CameraShake);
			}
			
			ChangeCollisionWithOthers(mFirstTarget.Collider, false);
			
			// Release hit on initial enemy and the enemies around them
			mFirstTarget.ReceiveHit(mFirstImpact);
	
			Vector3 enemyPos = aInitialEnemy.Position;
			HitSurroundingEnemies(enemyPos);
		}		
	}
	
	private void SetupKnight(float aDuration) {
		// Animation
		PlayingFX chargingFX = PlayPowerFX(mData.m_CastFX, mCaster.Position, Vector3.zero, aDuration);
		chargingFX.SetFxColor(mData.m_FXColors);
		chargingFX.SetParent(mCaster.transform);
		
		mCaster.AddGlowEffect(true, aDuration, Color.white);
		
		// Knight Fx
		PlayingFX knightFX = PlayPowerFX(mData.m_HeroFX, mCaster.Position, Vector3.zero, aDuration);
		knightFX.SetParent(mCaster.transform);
		
		// The hit test comes from the CollisionSampler on the hero effect, so the hero effect
		// needs that component.
		mSampler = knightFX.GetComponent<CollisionSampler>();
		mSampler.OnCollisionStart += OnEnemyHit;
	}
	
	private void OnEnemyHit(GameObject aHitObject) {
		// Acts only on the first target when it is immune to crowd control, which is the case the
		// knock-up branch skips. Contact then deals the first impact and ends the power.
		if(mFirstTarget != null && aHitObject.layer == LayerConstants.ENEMY) {
			CharacterController character = aHitObject.GetComponent<CharacterController>();
			if(character == mFirstTarget && character.IsImmuneToCrowdControl == true) {
				mSampler.OnCollisionStart -= OnEnemyHit;
				character.ReceiveHit(mFirstImpact);
				
				MonoSingleton<PowerActivationManager>.Instance.ForcePowerDone(mPowerData.PowerID);
			}
		}
	}
	
	private void PlayOtherFXs(float aDuration) {
		// Vortex FX
		PlayingFX vortexFx = PlayPowerFX(mData.m_VortexFX, mCaster.Position, Vector3.zero, aDuration);
		vortexFx.transform.LookAt(mDestination);
		// Flash FX
		PlayingFX flashFx = PlayPowerFX(mData.m_FlashFX, mCaster.Position, Vector3.zero, aDuration);
		// Flip it
		flashFx.transform.LookAt(-mDestination);
		
		mCaster.transform.LookAt(mDestination);
	}
	
	private void InitData() {
		// Both hits share the element, colour, impact effect, sound and pool name, and differ only
		// in flat damage and attack-power percent.
		mFirstImpact = new HitData(mData.m_FirstFlatDamage, mCaster, mPowerData.m_PowerElement);
		mFirstImpact.AttackPowerPercent = mData.m_FirstAPPercent;
		mFirstImpact.PowerColor = mPowerData.PowerColor;
		mFirstImpact.HitFX = mData.m_ImpactFX;
		mFirstImpact.HitSoundName = HIT_SFX;
		mFirstImpact.FxPoolName = "Power";
		
		mSecondaryImpact = new HitData(mData.m_ScndFlatDamage, mCaster, mPowerData.m_PowerElement);
		mSecondaryImpact.AttackPowerPercent = mData.m_ScndAPPercent;
		mSecondaryImpact.PowerColor = mPowerData.PowerColor;
		mSecondaryImpact.HitFX = mData.m_ImpactFX;
		mSecondaryImpact.HitSoundName = HIT_SFX;
		mSecondaryImpact.FxPoolName = "Power";
	}
	
	protected override void ManagePowerDone(
		bool a_IsPowerCanceled)
	{		
		// Always resets to normal speed, since the power may end during bullet time.
		Time.timeScale = 1f;
		
		// The string must match the one passed to StartCoroutine in UnleashPower.
		StopCoroutine("StartDashSequence");
		
		if(mSampler != null) {
			mSampler.OnCollisionStart -= OnEnemyHit;
		}
		
		// Only a cancel needs to restore collisions and stop camera shake, because the normal
		// ending already restored collisions in OnBackOnGround.
		if(a_IsPowerCanceled == true) {
			if(mFirstTarget != null) {
				ChangeCollisionWithOthers(mFirstTarget.Collider, false);
			}
			if(mCam) {
				mCam.StopCamShake();
			}
		}
		
		if(mCaster) {
			mCaster.IsListeningInput = true;
		}
		
		MonoSingleton<CombatManager>.Instance.GamePaused -= OnGamePaused;
		MonoSingleton<CombatManager>.Instance.GameResumed -= OnGameResumed;
		
		if(mFirstTarget) {
			mFirstTarget.CrowdControlledBehaviorDone -= OnBackOnGround;
			mFirstTarget = null;
		}
		
		// Trail effects are returned to their pool, and the list is set to null so a later run
		// creates a new one.
		if(mTrailTrackList != null)
		{
			for(int i = 0; i < mTrailTrackList.Count; i++)
			{
				if(mTrailTrackList[i] != null)
				{
					mTrailTrackList[i].AddToPool();
				}
			}
			
			mTrailTrackList.Clear();
			mTrailTrackList = null;
		}
	}
	#endregion
}
