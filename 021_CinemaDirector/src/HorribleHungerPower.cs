/*
 * Opens a snake den at a random spot and, once per cooldown, sends a snake toward a random
 * opposing character inside the aura range. HorribleHungerData holds the tuning values and effect
 * references. HorribleHungerPower builds the hit data and effects in UnleashPower, then runs the
 * SpawnSnakes coroutine until little time remains. Each snake moves and hits on its own through
 * HorribleHungerSnake.Init. The power works for both a knight caster and an enemy caster, with
 * damage scaled down when an enemy casts it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using BelmeZa;

public class HorribleHungerData : PowerData
{
	public RData m_HealPArticleFX;
	public RData m_AuraFX;
	public RData m_ZoneFX;
	public RData m_SnakeIconFX;
	public RData m_SnakSpawnFX;
	public RData m_SnakeFX;
	public RData m_HitFX;
	[Header("Boss Damage Ratio")]
	public float m_BossDmgRatio = 0.5f;
	[Header("")]
	public int m_FlatDamage = 50;
	public float m_AttackPower = 1.5f;
	public float m_HealPercent = 0.2f;
	public float m_AuraRange = 4.46f;
	public float m_SnakeCD = 1.0f;
	public float m_ParticleArrivalDistance = 1.0f;
	public float m_SnakeSpeed = 50.0f;
	public float m_SnakeFailSafeTime = 2.0f;
	/// <summary>
	/// Colours shared by the aura effect and the zone effect.
	/// </summary>
	public List<FXColor> m_AuraColors = new List<FXColor>();
}

public class HorribleHungerPower : Power 
{
	private const string APPEAR_SFX       = "HorribleHunger_Appear";
	private const string SNAKE_APPEAR_SFX = "HorribleHunger_SnakeAppear";
	private const string LOOP_SFX         = "HorribleHunger_Loop";
	private const string HIT_SFX          = "HorribleHunger_SnakeHit";

	private const float  SPAWN_FX_LIFETIME = 3.0f;
	private const float  SNAKE_FX_LIFETIME = 4.0f;
	private const float  RANDOM_RANGE      = 10.0f;

	private HorribleHungerData   m_PowerData;

	private HitData              m_HitData;
	private CharacterController  m_PowerCaster;
	private Vector3              m_AuraSpawnPos;
	private WaitForSeconds       m_SnakeCD;
	private float                m_DmgRatio;

	private TweenPosition        m_TWeenIn;
	private TweenPosition        m_TweenOut;
	private AudioObject          m_LoopSFX;

	public HorribleHungerPower(){}

	public override void Cast()
	{
		m_PowerData = mPowerData.SpecificData as HorribleHungerData;

		// A knight caster goes through its cast callback at full damage. Otherwise the enemy
		// caster is used, the power is activated directly for its duration, and damage is scaled
		// by m_BossDmgRatio.
		if(mCaster != null)
		{
			m_PowerCaster = mCaster;
			m_DmgRatio    = 1.0f;
			mCaster.CastPower(mPowerData.PowerID, UnleashPower, null);
		}
		else
		{
			m_PowerCaster = mEnemyCaster;
			PowerActivationManager.Instance.ActivatePower(mPowerData.PowerID, GetDuration(), false);
			m_DmgRatio    = m_PowerData.m_BossDmgRatio;
		}
	}

	public override void UnleashPower()
	{
		base.UnleashPower();

		// Worked example: for a boss cast with the default data, AttackPowerPercent is 1.5 * 0.5 =
		// 0.75, while a knight cast keeps 1.5.
		m_HitData = new HitData(m_PowerData.m_FlatDamage, m_PowerCaster, mPowerData.m_PowerElement)
		{
			AttackPowerPercent = m_PowerData.m_AttackPower * m_DmgRatio,
			PowerColor         = mPowerData.PowerColor,
			HitFX              = m_PowerData.m_HitFX,
			FxPoolName         = "Power",
			HitSoundName       = HIT_SFX
		};

		// A single WaitForSeconds is cached and reused on every pass of the spawn loop.
		m_SnakeCD      = new WaitForSeconds(m_PowerData.m_SnakeCD);
		m_AuraSpawnPos = GetRandomPositionAroundCenter(0, 0, null, 0.2f);

		GameAudioManager.Instance.Play2DSound(APPEAR_SFX, 1, 0);
		PlayAuraFX(m_PowerData.m_AuraFX, m_PowerData.m_AuraColors);
		PlayPowerFX(m_PowerData.m_SnakSpawnFX, m_AuraSpawnPos, Vector3.zero, SPAWN_FX_LIFETIME, -1, false);
		PlayingFX l_IconFX = PlayPowerFX(m_PowerData.m_SnakeIconFX, m_AuraSpawnPos, Vector3.zero,
										 GetDuration() + m_PowerData.m_WaitingTimeFadeParticules,
										 GetDuration(), false);

		FXReference l_IconReference = l_IconFX.GetComponentInChildren<FXReference>();

		// The icon's FXReference holds the in tween at index 0 and the out tween at index 1;
		// TweenIcon switches between them.
		m_TWeenIn                 = l_IconReference.GetSpecificScript(0) as TweenPosition;
		m_TweenOut                = l_IconReference.GetSpecificScript(1) as TweenPosition;
		
		TweenIcon(false);

		StartCoroutine("SpawnSnakes");
	}

	IEnumerator SpawnSnakes()
	{
		// The loop sound, the zone effect and the first snake begin one second after unleashing.
		yield return new WaitForSeconds(1);

		m_LoopSFX = GameAudioManager.Instance.Play3DSound(LOOP_SFX, m_AuraSpawnPos, 0, 500);
		if(m_LoopSFX != null)
		{
			// Clearing the field when playback completes keeps ManagePowerDone from stopping audio
			// that has already finished.
			m_LoopSFX.SetPlayingCompleteCallback(aAudioObject => { m_LoopSFX = null; });
		}

		PlayZoneFX(m_PowerData.m_ZoneFX, m_PowerData.m_AuraColors, m_AuraSpawnPos, null);

		// Snakes spawn only while more than one cooldown remains. For example, with 5 s left and a
		// 1 s cooldown, snakes launch at about 5, 4, 3 and 2 s, and the loop then ends.
		while (RemainingTime > m_PowerData.m_SnakeCD)
		{
			// A knight caster picks from the enemy layer and an enemy caster picks from the knight
			// layer.
			CharacterController target = CombatEnemyUtil.GetRandomCharacterInRange(m_AuraSpawnPos, m_PowerData.m_AuraRange, IsCasterKnight ? (int)LayerMaskConstants.ENEMY : (int)LayerMaskConstants.KNIGHT, null);

			PlayingFX snakeFX      = PlayPowerFX(m_PowerData.m_SnakeFX, m_AuraSpawnPos, Vector3.zero, SNAKE_FX_LIFETIME, -1, false);
			HorribleHungerSnake snake = snakeFX.GetComponent<HorribleHungerSnake>();
			// With nobody in range, the snake heads to a random spot up to 10 units around the den
			// instead.
			Vector3 spawnPos = target != null ? target.Position : CombatEnemyUtil.GetRandomPositionAroundPosition(m_AuraSpawnPos, RANDOM_RANGE, RANDOM_RANGE, 0);
			spawnPos.y = 0;

			GameAudioManager.Instance.Play3DSound(SNAKE_APPEAR_SFX, spawnPos, 0, 500);
			snake.Init(m_HitData, spawnPos, m_PowerData);
			yield return m_SnakeCD;
		}

		TweenIcon(true);

		PlayPowerFX(m_PowerData.m_SnakSpawnFX, m_AuraSpawnPos, Vector3.zero, SPAWN_FX_LIFETIME, -1, false);
	}

    private void TweenIcon(bool aIsSpawnOut)
    {
        m_TWeenIn.enabled = !aIsSpawnOut;
        m_TweenOut.enabled = aIsSpawnOut;
    }

    protected override void ManagePowerDone(bool a_IsPowerCanceled)
    {
        StopAllCoroutines();
        if (m_LoopSFX != null)
        {
            // A cancelled power passes 0 to Stop; a normal finish passes 1.
            m_LoopSFX.Stop(a_IsPowerCanceled ? 0.0f : 1.0f);
        }
    }
}
