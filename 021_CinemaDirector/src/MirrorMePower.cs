/*
 * A power that spawns a clone of the caster matching their knight type, and keeps it in front of
 * the knight for the duration. UnleashPower subscribes to the caster's attacks, tints the weapon
 * trail, starts a glow and looping sound, spawns and initialises the clone, then schedules the
 * clone's despawn. Each caster attack pauses StickToKnight for half a second so the clone stops
 * following during swings. ManagePowerDone stops all timers, detaches from the caster and stops
 * the loop sound.
 */
using BelmeZa;
using System.Collections;
using UnityEngine;

public class MirrorMePower : Power
{
	private const string APPEAR_SFX = "MirrorMe_Appear";
	private const string LOOP_SFX = "MirrorMe_Loop";
	private const string RESTART_FOLLOW_ID = "ReStickToKnight";

	private MirrorMeData m_PowerData;
	private bool m_StickToKnight;
	private bool m_TrailsUnspawnDone;
	private MeleeWeaponTrail m_TrailScript;
	private MirrorMeClone m_Clone;
	private AudioObject m_LoopSFX;
	private Coroutine m_RestartFollowingCo = null;
	/// <summary>
	/// Cached once and reused for every pause, so each attack does not allocate a new wait.
	/// </summary>
	private WaitForSeconds m_RestartFollowDelay = new WaitForSeconds(0.5f);

	public bool StickToKnight
	{
		get
		{
			return m_StickToKnight;
		}
	}

	public bool TrailsUnspawnDone
	{
		get
		{
			return m_TrailsUnspawnDone;
		}
	}

	public override void Cast()
	{
		m_PowerData = mPowerData.SpecificData as MirrorMeData;
		mCaster.CastPower(mPowerData.PowerID, UnleashPower);
	}

	public override void UnleashPower()
	{
		base.UnleashPower();
		mCaster.AttackEvent += OnAttack;
		// The clone reads the caster through the shared data object, so it must be assigned before
		// Init below.
		m_PowerData.m_Caster = mCaster;
		GameObject weaponTrail = mCaster.KnightVisualRef.m_WeaponTrail;
		if (weaponTrail != null)
		{
			m_TrailScript = weaponTrail.GetComponent<MeleeWeaponTrail>();
			ColorTrail();
		}
		mCaster.AddGlowEffect(false, GetDuration() + m_PowerData.m_WaitingTimeFadeParticules, Color.white);
		MonoSingleton<GameAudioManager>.Instance.Play2DSound("MirrorMe_Appear");
		m_LoopSFX = MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent("MirrorMe_Loop", mCaster.transform);
		if (m_LoopSFX != null)
		{
			// Clearing the reference when playback completes stops ManagePowerDone from stopping a
			// finished sound.
			m_LoopSFX.SetPlayingCompleteCallback(delegate
			{
				m_LoopSFX = null;
			});
		}
		PlayingFX playingFx = PlayPowerFX(m_PowerData.m_CastingFX, mCaster.Position, Vector3.zero, GetDuration() + m_PowerData.m_WaitingTimeFadeParticules, GetDuration(), false);
		playingFx.SetFxColor(m_PowerData.m_CastColors);
		playingFx.SetParent(mCaster.transform);
		// The clone faces back toward the knight. Its Update then keeps it at the right spot while
		// StickToKnight is true.
		PlayingFX cloneFx = PlayPowerFX(GetCloneType(), mCaster.transform.forward * m_PowerData.m_DistanceToKnight, -mCaster.transform.forward, GetDuration() + m_PowerData.m_WaitingTimeFadeParticules, GetDuration(), m_PowerData.m_WantDissolveSpawnIn);
		m_Clone = cloneFx.GetComponent<MirrorMeClone>();
		m_Clone.Init(m_PowerData, this);
		m_StickToKnight = true;
		// Started by name, and stopped by StopAllCoroutines in ManagePowerDone.
		StartCoroutine("DespawnClone");
	}

	private void OnAttack(bool aIsFinalAttack)
	{
		m_StickToKnight = false;
		// Only one resume timer runs at a time. Extra attacks during the 0.5 s wait do not extend
		// it, so following resumes 0.5 s after the first attack of a burst.
		if (m_RestartFollowingCo == null)
		{
			m_RestartFollowingCo = StartCoroutine(OnRestartFollowKnight());
		}
	}

	private IEnumerator OnRestartFollowKnight()
	{
		yield return m_RestartFollowDelay;
		m_StickToKnight = true;
		m_RestartFollowingCo = null;
	}

	private IEnumerator DespawnClone()
	{
		// Begins the clone's exit m_WaitingTimeFadeParticules before the duration ends. For
		// example, 12 − 2 gives 10 seconds.
		yield return new WaitForSeconds(GetDuration() - m_PowerData.m_WaitingTimeFadeParticules);
		m_Clone.UnspawnClone();
	}

	private void ColorTrail()
	{
		if (m_TrailScript != null)
		{
			Color[] colors = m_TrailScript._colors;
			for (int i = 0; i < colors.Length; i++)
			{
				colors[i] = Color.red;
			}
			m_TrailScript._colors = colors;
		}
	}

	private RData GetCloneType()
	{
		RData result = null;
		// A knight type not listed here returns null, and no clone prefab is chosen.
		switch (mCaster.GetKnightType())
		{
		case EKnightType.Clay:
			result = m_PowerData.m_ClayClones;
			break;
		case EKnightType.Macy:
			result = m_PowerData.m_MacyClones;
			break;
		case EKnightType.Aaron:
			result = m_PowerData.m_AaronClones;
			break;
		case EKnightType.Lance:
			result = m_PowerData.m_LanceClones;
			break;
		case EKnightType.Axl:
			result = m_PowerData.m_AxlClones;
			break;
		}
		return result;
	}

	protected override void ManagePowerDone(bool a_IsPowerCanceled)
	{
		StopAllCoroutines();
		m_StickToKnight = false;
		if (mCaster != null)
		{
			mCaster.AttackEvent -= OnAttack;
		}
		if (m_LoopSFX != null)
		{
			// A canceled power cuts the loop at once. Normal completion fades it over 1 second.
			m_LoopSFX.Stop(a_IsPowerCanceled ? 0f : 1f);
		}
	}
}
