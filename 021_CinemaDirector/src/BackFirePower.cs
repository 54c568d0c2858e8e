/*
 * Turns hits on the caster into retaliation. After casting, orbs spawn one at a time at a fixed
 * rate. Once all exist, each qualifying hit the caster takes gives the oldest orb the hitter and
 * the damage dealt, and that orb leaves the list. UnleashPower subscribes to the caster's
 * OnReceiveHit and starts the spawn coroutine, and ManagePowerDone undoes both and kills the orbs
 * still held. When the last orb is thrown, the power asks PowerActivationManager to end it.
 */
using UnityEngine;
using System.Collections.Generic;
using BelmeZa;
using System.Collections;

public class BackFirePower : Power 
{

	const string ORB_APPEAR_SFX = "Orb_Appear";
	
	
	//*******************************************************************************
	// Members
	//******************************************************************************* 
	
	BackFireData m_TypedPowerData;
	
	/// <summary>
	/// Orbs spawned and not yet thrown, oldest first, since Add appends and TrowStone always takes
	/// index 0.
	/// </summary>
	List<BackFireOrb> m_Orbs;
	/// <summary>
	/// Counts up while orbs spawn and down on each throw, so it tracks the orbs still held;
	/// reaching zero ends the power.
	/// </summary>
	int m_NbOrbs;
	
	/// <summary>
	/// Stays false until every orb has spawned, so hits taken during spawning are not redirected.
	/// </summary>
	bool m_IsActive;
	
	Coroutine m_SpawnRoutine;
	
	/// <summary>
	/// Cleared by SoundPlayingComplete when the loop ends on its own, so ManagePowerDone only stops
	/// a sound that is still tracked.
	/// </summary>
	AudioObject m_MagicLoopSfx;
	
	// Constructor ***************************************************************** 
	
	public BackFirePower() {}
	
	// LifeCycle *******************************************************************
	
	public override void Cast() {
		
		m_TypedPowerData = mPowerData.SpecificData as BackFireData;
		
		// Cast only stores the typed data; the real work starts when the caster calls back
		// UnleashPower.
		mCaster.CastPower( mPowerData.PowerID, UnleashPower );   
	}
	
	public override void UnleashPower()
	{
		base.UnleashPower();
		
		m_IsActive = false;
		m_Orbs = new List<BackFireOrb>();
			
		mCaster.OnReceiveHit += OnReceiveHit;
		
		m_SpawnRoutine = StartCoroutine(CreateAllOrbs());

	}
	
	IEnumerator CreateAllOrbs() {
		
		m_NbOrbs = 0;
		
		PlayPowerFX( m_TypedPowerData.m_FX_Activate, 
		                          mCaster.transform.position + mCaster.transform.up + Vector3.forward,
		                          Vector3.zero,
		                          4f,
		                          -1,
		                          false);
		
		m_MagicLoopSfx = MonoSingleton<GameAudioManager>.Instance.Play2DSound(m_TypedPowerData.m_MagicLoopSfxLinkage, m_TypedPowerData.m_MagicLoopSfxVolume);

		if (m_MagicLoopSfx != null)
		{
			m_MagicLoopSfx.SetPlayingCompleteCallback(SoundPlayingComplete);
		}
		// Example: with m_NbOrbs 3 and m_SpawnRate 0.5, orbs appear at 0, 0.5 and 1 second, and
		// the power turns active after the last wait, at 1.5 seconds.
		while(m_NbOrbs < m_TypedPowerData.m_NbOrbs ) {
			CreateSphere();
			m_NbOrbs++;
			yield return new WaitForSeconds(m_TypedPowerData.m_SpawnRate);
		}
		
		m_IsActive = true;
		
	}
	private void SoundPlayingComplete(IAudioObject aObj)
	{
		m_MagicLoopSfx = null;
	}

	void CreateSphere() {
		
		// The spawn point is one unit left of and one unit below this power object's transform,
		// not the caster's.
		Vector3 pos = transform.position - transform.right - transform.up;
		
		AudioManager.Instance.PlaySound(ORB_APPEAR_SFX, pos, null, 1f, 0f);

		GameObject origin = PlayPowerFX( m_TypedPowerData.m_FX_Orb, pos, 
		                         Vector3.zero,
		                         0f,
		                         -1,
		                         false).gameObject;
		
		BackFireOrb typedOrigin = origin.GetComponent<BackFireOrb>();
		// Init hands the orb the caster and the tuning data before the orb is tracked.
		typedOrigin.Init(mCaster, m_TypedPowerData);		
		
		
		m_Orbs.Add( typedOrigin );
	}
	
	void OnReceiveHit (HitData aHitData) {

		// All four checks must pass: spawning has finished, a hitter exists, the hitter can be
		// targeted, and an orb remains.
		if( m_IsActive && 
		     	aHitData.Hitter!= null && aHitData.Hitter.IsTargetable() && m_Orbs.Count > 0) {
			
			// The incoming hit data is changed in place, so the hit takes the power's element.
			aHitData.DamageElement = mPowerData.m_PowerElement;
			TrowStone(aHitData);
		}
		
	}
	
	void TrowStone(HitData aHitData) {
		
		// The thrown orb gets the hitter as its target and the damage received; once removed from
		// the list, ManagePowerDone no longer kills it.
		m_Orbs[0].m_Target = aHitData.Hitter;
		m_Orbs[0].m_DamageReceived = aHitData.Damage;
		m_Orbs[0].StopRotation();
		m_Orbs.RemoveAt(0);
		m_NbOrbs--;
		
		// Example: with three orbs held, three hits take the count from 3 to 0, and the third hit
		// ends the power.
		if(m_NbOrbs==0) {
			MonoSingleton<PowerActivationManager>.Instance.ForcePowerDone(mPowerData.PowerID);
		}
		
	}
	
	protected override void ManagePowerDone(bool a_IsPowerCanceled)
	{

		
		if(mCaster != null) {
			// Unsubscribing keeps later hits on the caster from reaching a finished power.
			mCaster.OnReceiveHit -= OnReceiveHit;
		}

		if (m_SpawnRoutine != null)
		{
			// Stops spawning if the power ends before all orbs have appeared.
			StopCoroutine(m_SpawnRoutine);
			m_SpawnRoutine = null;
		}
		m_IsActive = false;

		if (m_MagicLoopSfx != null)
		{
			m_MagicLoopSfx.Stop();
			m_MagicLoopSfx = null;
		}

		if( m_Orbs!= null) {
			// Only orbs still in the list are killed; thrown orbs are already removed and are left
			// to finish their flight. A cancel has already put them back in their pool.
			for(int i=0;i<m_Orbs.Count; i++ ) {
				BackFireOrb j_Orb = m_Orbs[i];
				if( j_Orb != null && j_Orb.gameObject.activeInHierarchy ) {
					j_Orb.Kill();
				}
			}
			
			m_Orbs = null;
		}
	}
	
}
