/*
 * Runs a timed power effect cast by a knight or an enemy and tears it down when the power ends. A
 * caller sets the caster and power data, then calls the subclass's Cast, which leads to
 * UnleashPower. UnleashPower fixes the duration, hands it to PowerActivationManager and subscribes
 * to its duration-done event. TerminatePower runs on cancel or when the duration ends: it stops
 * tracked looping sounds and FX, calls the subclass's ManagePowerDone, resets the caster and
 * destroys the component. Helpers pick arena-clamped spawn positions, roll a drop amount by
 * difficulty, and play aura and zone FX whose fades are timed against the manager's remaining
 * time.
 */
using UnityEngine;
using BelmeZa;

using System.Collections.Generic;

public abstract class Power : UnityBehaviour
{
	/// <summary>
	/// Seconds waited after the zone's scale tween before its floor material is read.
	/// </summary>
	private const float FLOOR_APPARITION_DELAY = 0.2f;
	
	protected KnightController mCaster;
	protected EnemyController mEnemyCaster;
	protected GenericPowerData mPowerData;
	private float m_Duration;
	/// <summary>
	/// Euler angles given to the aura's shield child in SetForbiddenShieldTexture.
	/// </summary>
	private Vector3 m_ForbiddenIconRotation = new Vector3(280f, 5f, 175f);
	/// <summary>
	/// A single floor material and base alpha shared by every zone this power plays; each
	/// WaitAndFadeZone run overwrites them, and OnZonePooled restores from them.
	/// </summary>
	private Material m_ZoneFloorMat;
	private TweenScale m_TweenScale;
	private float m_ZoneAlphaBaseValue;
	
	/// <summary>
	/// FX started through PlayPowerFX; an entry removes itself through OnFXPooled when pooled, and
	/// ClearFXList pools or fades whatever is left.
	/// </summary>
	protected List<PlayingFX> m_PowerFXList = new List<PlayingFX>();
	protected List<AudioObject> m_PowerLoopSFXList = new List<AudioObject>();
	
	#region Unity Callbacks
	
	/// <summary>
	/// Only cancel and pause/resume are subscribed here; duration-done is subscribed later, in
	/// UnleashPower.
	/// </summary>
	protected virtual void Start()
	{
		MonoSingleton<PowerActivationManager>.Instance.PowerCanceled += OnPowerCanceled;
		MonoSingleton<CombatManager>.Instance.GamePaused += OnPaused;
		MonoSingleton<CombatManager>.Instance.GameResumed += OnResumed;
	}
	
	/// <summary>
	/// The IsInstantiated checks keep teardown from reaching managers that no longer exist.
	/// </summary>
	protected void OnDestroy()
	{
		if (MonoSingleton<PowerActivationManager>.IsInstantiated)
		{
			MonoSingleton<PowerActivationManager>.Instance.PowerDurationDone -= OnPowerDurationDone;
			MonoSingleton<PowerActivationManager>.Instance.PowerCanceled -= OnPowerCanceled;
		}
		
		if (MonoSingleton<CombatManager>.IsInstantiated)
		{
			MonoSingleton<CombatManager>.Instance.GamePaused -= OnPaused;
			MonoSingleton<CombatManager>.Instance.GameResumed -= OnResumed;
		}
		
		base.OnDestroy();
	}
	
	#endregion
	
	#region Events Callbacks
	
	/// <summary>
	/// Expandable durations are scaled by PowerUtil according to power color, others are used as
	/// is; GetDuration returns 0 until this runs.
	/// </summary>
	public virtual void UnleashPower()
	{
		m_Duration = mPowerData.SpecificData.m_IsDurationExpandable ? PowerUtil.GetDuration(mPowerData.SpecificData.Duration, mPowerData.PowerColor) : mPowerData.SpecificData.Duration;
        
		MonoSingleton<PowerActivationManager>.Instance.SetTimeDuration(GetDuration());
		MonoSingleton<PowerActivationManager>.Instance.PowerDurationDone += OnPowerDurationDone;
	}
	
	private void OnPaused()
	{
		MonoSingleton<GameAudioManager>.Instance.PausePowerSounds();
	}
	
	private void OnResumed()
	{
		MonoSingleton<GameAudioManager>.Instance.ResumePowerSounds();
	}

	public virtual void UpdateLastPower(EPower aPower)
	{
		// Hook
		MonoSingleton<PowerActivationManager>.Instance.UpdateLastPower(aPower);
	}
	
	/// <summary>
	/// Any power's cancellation terminates this power, but only a matching ID is recorded as the
	/// last power; a power with no data yet ignores the event.
	/// </summary>
	void OnPowerCanceled(EPower a_Power)
	{
		if (mPowerData == null)
		{
			return;
		}
		
		if (mPowerData.PowerID == a_Power)
		{
			UpdateLastPower(a_Power);
		}
		
		TerminatePower(true);
	}
	
	/// <summary>
	/// Unlike cancellation, only the matching power ID ends this power.
	/// </summary>
	void OnPowerDurationDone(EPower a_Power)
	{
		if (mPowerData.PowerID == a_Power)
		{
			UpdateLastPower(a_Power);
			TerminatePower(false);
		}
	}
	
	#endregion
	
	public abstract void Cast();
	
	/// <summary>
	/// Stop gets 0 on cancel and 1 otherwise; null entries are skipped.
	/// </summary>
	private void ClearSFXList(bool aIsPowerCanceled)
	{
		for (int i = 0; i < m_PowerLoopSFXList.Count; i++)
		{
			AudioObject loopSfx = m_PowerLoopSFXList[i];
			if (loopSfx != null)
			{
				loopSfx.Stop(aIsPowerCanceled ? 0 : 1f);
			}
		}

		m_PowerLoopSFXList.Clear();
	}

	/// <summary>
	/// Iterates backwards so an entry removed by OnFXPooled during pooling does not shift the
	/// unvisited ones; on cancel the handler is detached first, and the list is cleared at the end
	/// either way.
	/// </summary>
	private void ClearFXList(bool aIsPowerCanceled)
	{
		for (int i = m_PowerFXList.Count - 1; i >= 0; i--)
		{
			if(m_PowerFXList[i] == null)
				continue;

			if (aIsPowerCanceled)
			{
				m_PowerFXList[i].OnAddedToPool -= OnFXPooled;
				m_PowerFXList[i].AddToPool();
			}
			else
			{
				m_PowerFXList[i].FadeAndAddToPool(GetPowerData().SpecificData.m_WaitingTimeFadeParticules);
			}
		}
		m_PowerFXList.Clear();
	}
	
	/// <summary>
	/// Duration-done is unsubscribed first so it cannot fire again; on cancel the whole power sound
	/// category stops as well. ManagePowerDone runs after sounds and FX are cleared but before the
	/// caster is reset.
	/// </summary>
	public void TerminatePower(bool a_IsPowerCanceled)
	{
		MonoSingleton<PowerActivationManager>.Instance.PowerDurationDone -= OnPowerDurationDone;
		if (a_IsPowerCanceled)
		{
			MonoSingleton<BelmeZa.AudioManager>.Instance.StopCategory(SoundCategory.POWER_SFX.ToString());
			MonoSingleton<PowerActivationManager>.Instance.PowerCanceled -= OnPowerCanceled;
		}
		
		ClearSFXList(a_IsPowerCanceled);
		ClearFXList(a_IsPowerCanceled);
		
		ManagePowerDone(a_IsPowerCanceled);

		MonoSingleton<CombatManager>.Instance.GamePaused -= OnPaused;
		MonoSingleton<CombatManager>.Instance.GameResumed -= OnResumed;
		
		if(mCaster)
		{
			mCaster.VisualController.ChangeShieldTextureBackToDefault();
			mCaster.HitColor = EPowerColor.NONE;
			mCaster.CurrentPower = null;
		}
		
		// Destroy is deferred to the end of the frame; OnDestroy then drops the cancel
		// subscription that a natural end leaves in place.
		GameObject.Destroy(this);
	}

	/// <summary>
	/// Starts aSpawnDistance ahead of the caster, switches to the closest targetable enemy if there
	/// is one, clamps into the arena, then adds aYOffSet; e.g. a caster at the origin facing +z
	/// with distance 3 and no enemy gives (0,0,3) before clamping.
	/// </summary>
	protected Vector3 GetSpawnPositionForClosestEnemy(float aSpawnDistance = 0.0f, float aPadding = 0.0f, Collider aCollider = null, float aYOffSet = 0.0f)
	{
		Vector3 pos = mCaster.transform.position;
		Vector3 spawnPos = pos + (mCaster.transform.forward * aSpawnDistance);

		CharacterController enemy = CombatEnemyUtil.GetClosestEnemy(mCaster.transform.position, null, true);
		if (enemy != null && enemy.IsTargetable())
		{
			spawnPos = enemy.transform.position;
		}

		spawnPos = MonoSingleton<CombatManager>.Instance.GetClosestPositionInArenaForObject(aCollider, spawnPos, aPadding);
		spawnPos.y += aYOffSet;

		return spawnPos;
	}

	protected Vector3 GetRandomPositionAroundCaster(float aRadius, float aPadding = 0.0f, Collider aCollider = null, float aYOffset = 0.2f)
	{
		Vector3 pos = CombatEnemyUtil.GetRandomPositionAround(mCaster.transform, aRadius, 0f, aYOffset);
		pos = MonoSingleton<CombatManager>.Instance.GetClosestPositionInArenaForObject(aCollider, pos, aPadding);

		return pos;
	}

	/// <summary>
	/// Uses the combat zone center if a zone exists, else the caster; y is then set to aYOffset
	/// rather than added, after the arena clamp.
	/// </summary>
	protected Vector3 GetRandomPositionAroundCenter(float aRadius = 0.0f, float aPadding = 0.0f, Collider aCollider = null, float aYOffset = 0.2f)
	{
		Vector3 pos = Vector3.zero;
		CombatZone currentCombatZone = MonoSingleton<EnemySpawnManager>.Instance.GetCurrentCombatZone();
		if (currentCombatZone != null)
		{
			pos = CombatEnemyUtil.GetRandomPositionAround(currentCombatZone.m_Center, aRadius, aYOffset, 0.7f);
		}
		else
		{
			pos = GetRandomPositionAroundCaster(aRadius, aPadding, aCollider, aYOffset);
		}

		pos = MonoSingleton<CombatManager>.Instance.GetClosestPositionInArenaForObject(aCollider, pos, aPadding);
		pos.y = aYOffset;
		
		return pos;
	}
	
	/// <summary>
	/// Ranges scale with team level: at TeamLevel 4, NORMAL rolls Random.Range(20, 40); any other
	/// difficulty returns 0.
	/// </summary>
	protected float GetMemoryBitsToDrop()
	{
		float dropQuantity = 0.0f;
		
		EMissionDifficulty missionDifficulty = MonoSingleton<CombatManager>.Instance.MissionData.MissionDifficulty;
		
		ProgressionManager progressionManager = MonoSingleton<ProgressionManager>.Instance;

		switch (missionDifficulty)
		{
			case EMissionDifficulty.VERY_EASY:
			case EMissionDifficulty.EASY:
				dropQuantity = UnityEngine.Random.Range(progressionManager.TeamLevel * 2.0f, progressionManager.TeamLevel * 5.0f);
				break;
			case EMissionDifficulty.NORMAL:
				dropQuantity = UnityEngine.Random.Range(progressionManager.TeamLevel * 5.0f, progressionManager.TeamLevel * 10.0f);
				break;
			case EMissionDifficulty.HARD:
			case EMissionDifficulty.VERY_HARD:
				dropQuantity = UnityEngine.Random.Range(progressionManager.TeamLevel * 10.0f, progressionManager.TeamLevel * 15.0f);
				break;
			default:
				break;
		}
		
		return dropQuantity;
	}

	/// <summary>
	/// Uses the particle renderer on the FX's first specific child; the texture is chosen by power
	/// ID.
	/// </summary>
	protected void SetForbiddenShieldTexture(PlayingFX aAuraFX)
	{
		ParticleSystemRenderer shield = aAuraFX.GetComponent<FXReference>().GetSpecificChild(0).GetComponent<ParticleSystemRenderer>();
		shield.transform.localRotation = Quaternion.Euler(m_ForbiddenIconRotation);
		shield.material.SetTexture("_MainTex", PowerUtil.GetPowerShieldTexture(mPowerData.PowerID));
	}	
	
	#region FX & SFX Management
	
	#region Aura

	/// <summary>
	/// Enemy casters get no aura. The caster's selection FX is hidden and comes back in
	/// OnAuraPooled; the aura lives for the remaining time plus the fade wait and starts fading at
	/// the remaining time.
	/// </summary>
	protected PlayingFX PlayAuraFX(RData aAuraRData, List<FXColor> aFXColors)
	{
		if (!IsCasterKnight)
		{
			return null;
		}

		mCaster.SelectedFX.SetActive(false);
		PlayingFX aAura = PlayPowerFX(aAuraRData, mCaster.Position, Vector3.zero, RemainingTime + mPowerData.SpecificData.m_WaitingTimeFadeParticules, RemainingTime);
		aAura.transform.SetParent(mCaster.transform);
		aAura.OnAddedToPool += OnAuraPooled;
		aAura.SetFxColor(aFXColors);

		SetForbiddenShieldTexture(aAura);

		StartCoroutine("WaitAndFadeAura", aAura);
		return aAura;
	}	
	
	/// <summary>
	/// Re-enables scripts 1 and 2 and disables 3, undoing the swap in WaitAndFadeAura so a reused
	/// aura starts in its initial state.
	/// </summary>
	private void OnAuraPooled(PlayingFX aAuraFX)
	{
		aAuraFX.OnAddedToPool -= OnAuraPooled;
		mCaster.SpawnSelectedFX();

		FXReference fxRef  = aAuraFX.GetComponent<FXReference>();
		(fxRef.GetSpecificScript(1)).enabled = true;
		(fxRef.GetSpecificScript(2)).enabled = true;
		(fxRef.GetSpecificScript(3)).enabled = false;
	}

	private System.Collections.IEnumerator WaitAndFadeAura(PlayingFX aFX)
	{
		// Fires the fade-wait before the end: 10 seconds remaining and a 2-second fade wait gives
		// 8 seconds.
		yield return new WaitForSeconds(RemainingTime -  mPowerData.SpecificData.m_WaitingTimeFadeParticules);
		
		FXReference fxRef  = aFX.GetComponent<FXReference>();
		(fxRef.GetSpecificScript(1)).enabled = false;
		(fxRef.GetSpecificScript(2)).enabled = false;
		(fxRef.GetSpecificScript(3)).enabled = true;
	}

	#endregion

	#region Zone

	protected PlayingFX PlayZoneFX(RData aZoneRData, List<FXColor> aFXColors, Vector3 a_Pos, float aDuration, float aFading, Transform aParent = null)
	{
		// Lifetime is aDuration plus aFading, with the fade starting at aDuration.
		PlayingFX aZone = PlayPowerFX(aZoneRData, a_Pos, Vector3.zero, aDuration + aFading, aDuration);
		if (aParent != null)
		{
			aZone.transform.SetParent(aParent);
		}

		FXReference fxRef  = aZone.GetComponent<FXReference>();
		// Must be assigned before StartCoroutine, because the coroutine reads the tween duration
		// on its first step.
		m_TweenScale = fxRef.GetSpecificScript(3) as TweenScale;

		aZone.SetFxColor(aFXColors);
		aZone.OnAddedToPool += OnZonePooled;

		StartCoroutine(WaitAndFadeZone(aZone, aDuration, aFading));

		return aZone;
	}
	
	protected PlayingFX PlayZoneFX(RData aZoneRData, List<FXColor> aFXColors, Vector3 a_Pos, Transform aParent = null)
	{
		// Uses the manager's remaining time and the data's fade wait.
		return PlayZoneFX(aZoneRData, aFXColors, a_Pos, RemainingTime, mPowerData.SpecificData.m_WaitingTimeFadeParticules, aParent);
	}

	/// <summary>
	/// Resets the floor alpha saved when the floor appeared, once WaitAndFadeZone has stored
	/// m_ZoneFloorMat (a zone pooled before its floor appeared has none to reset).
	/// </summary>
	private void OnZonePooled(PlayingFX aZoneFX)
	{
		aZoneFX.OnAddedToPool -= OnZonePooled;
		if (m_ZoneFloorMat != null)
		{
			Color tempColor = m_ZoneFloorMat.GetColor("_TintColor");
			tempColor.a = m_ZoneAlphaBaseValue;
			m_ZoneFloorMat.SetColor("_TintColor", tempColor);
		}

		FXReference fxRef  = aZoneFX.GetComponent<FXReference>();
		(fxRef.GetSpecificScript(0)).enabled = true;
		(fxRef.GetSpecificScript(1)).enabled = true;
		(fxRef.GetSpecificScript(2)).enabled = false;
	}
	
	/// <summary>
	/// Waits for the scale tween plus the apparition delay, records the floor alpha, waits
	/// aDuration minus aFadingTime, swaps scripts 0–2, then lowers alpha by 0.5 per second.
	/// </summary>
	private System.Collections.IEnumerator WaitAndFadeZone(PlayingFX aFX, float aDuration, float aFadingTime)
	{
		yield return new WaitForSeconds(m_TweenScale.duration + FLOOR_APPARITION_DELAY);
		
		// Uses the second material of the first child MeshRenderer as the zone floor; its alpha is
		// kept so a zone pooled before the fade gets it back.
		m_ZoneFloorMat = aFX.GetComponentInChildren<MeshRenderer>().materials[1];
		m_ZoneAlphaBaseValue = m_ZoneFloorMat.GetColor("_TintColor").a;
		
		yield return new WaitForSeconds(aDuration - aFadingTime);
		
		FXReference fxRef  = aFX.GetComponent<FXReference>();
		(fxRef.GetSpecificScript(0)).enabled = false;
		(fxRef.GetSpecificScript(1)).enabled = false;
		(fxRef.GetSpecificScript(2)).enabled = true;

		Color temp = m_ZoneFloorMat.GetColor("_TintColor");
		m_ZoneAlphaBaseValue = temp.a;

		float value = m_ZoneAlphaBaseValue;
		while (value > 0.0f)
		{
            // At 0.5 per second, an alpha of 1 reaches zero in about 2 seconds.
            value -= Time.deltaTime * 0.5f;
			temp.a = value;
			m_ZoneFloorMat.SetColor("_TintColor", temp);
			yield return null;	
		}
	}

	#endregion

	/// <summary>
	/// Each FX is tracked in m_PowerFXList until it is pooled or the power terminates.
	/// </summary>
	protected PlayingFX PlayPowerFX(RData aRData, Vector3 aPos, Vector3 aOrientation = default(Vector3), float aDuration = 0f, float aStartFadeTime = -1, bool aSlowSpawnIn = false)
	{
		PlayingFX fx = MonoSingleton<FXManager>.Instance.PlayFX(aRData, aPos, aOrientation, aDuration, "Power", aStartFadeTime, aSlowSpawnIn);
		m_PowerFXList.Add(fx);
		fx.OnAddedToPool += OnFXPooled;
		
		return fx;
	}

	protected PlayingFX PlayPowerFX(EFX aFX, Vector3 aPos, Vector3 aOrientation = default(Vector3), float aDuration = 0f, float aStartFadeTime = -1, bool aSlowSpawnIn = false)
	{
		PlayingFX fx = MonoSingleton<FXManager>.Instance.PlayFX(aFX, aPos, aOrientation, aDuration, "Power", aStartFadeTime, aSlowSpawnIn);
		m_PowerFXList.Add(fx);
		fx.OnAddedToPool += OnFXPooled;
		
		return fx;
	}
	
	protected void OnFXPooled(PlayingFX aFx)
	{
		aFx.OnAddedToPool -= OnFXPooled;
		m_PowerFXList.Remove(aFx);
	}

	protected void PlayLoopSFX(string aSfxID)
	{
		AudioObject aLoopSFX = MonoSingleton<GameAudioManager>.Instance.Play2DSound(aSfxID);
		// The callback clears only the captured local; the list entry stays until ClearSFXList.
		aLoopSFX.SetPlayingCompleteCallback(delegate(IAudioObject aAudioObject) { aLoopSFX = null; });
		m_PowerLoopSFXList.Add(aLoopSFX);
	}
	
	protected void PlayLoopSFX(string aSfxID, Vector3 aPosition)
	{
		AudioObject aLoopSFX = MonoSingleton<GameAudioManager>.Instance.Play3DSound(aSfxID, aPosition);
		aLoopSFX.SetPlayingCompleteCallback(delegate(IAudioObject aAudioObject) { aLoopSFX = null; });
		m_PowerLoopSFXList.Add(aLoopSFX);
	}
	
	protected void PlayLoopSFX(string aSfxID, Transform aParent)
	{
		AudioObject aLoopSFX = MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(aSfxID, aParent);
		aLoopSFX.SetPlayingCompleteCallback(delegate(IAudioObject aAudioObject) { aLoopSFX = null; });
		m_PowerLoopSFXList.Add(aLoopSFX);
	}
	
	#endregion

	#region Getter | Setter
	
	public void SetCaster(KnightController aCaster)
	{
		mCaster = aCaster;
	}
	
	public void SetPowerData(GenericPowerData aPowerData)
	{
		mPowerData = aPowerData;
	}
	
	public void SetEnemyCaster(EnemyController aEnemy)
	{
		mEnemyCaster = aEnemy;
	}
	
	public void SetPowerData(PowerData aPowerData)
	{
		mPowerData = aPowerData.GenericData;
	}
	
	public float GetDuration()
	{
		return m_Duration;
	}
	
	public float GetRechargeRate()
	{
		return PowerUtil.GetRechargeRate(mPowerData.SpecificData.RechargeRate, mPowerData.PowerColor);
	}
	
	public float GetEffect(float aPreviousEffect)
	{
		return PowerUtil.GetEffect(aPreviousEffect, mPowerData.PowerColor);
	}
	
	public float GetNegatifEffect(float aPreviousEffect)
	{
		return PowerUtil.GetNegatifEffect(aPreviousEffect, mPowerData.PowerColor);
	}

	#endregion

	/// <summary>
	/// Subclass cleanup, called from TerminatePower with the cancel flag.
	/// </summary>
	protected abstract void ManagePowerDone(bool aIsPowerCanceled);
	
	public GenericPowerData GetPowerData()
	{
		return mPowerData;
	}

	/// <summary>
	/// Read live from the manager each time.
	/// </summary>
	public float RemainingTime
	{
		get { return MonoSingleton<PowerActivationManager>.Instance.RemainingTime; }
	}

	/// <summary>
	/// False for enemy-cast powers, which set no knight caster.
	/// </summary>
	public bool IsCasterKnight
	{
		get
		{
			return (mCaster != null);
		}
	}
}
