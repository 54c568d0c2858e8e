/*
 * Spawns the bot four units in front of the caster, together with its trail and aura effects. The
 * power then ends a short delay after the bot reports its last landing. KillEverything is shared
 * by that path and by ManagePowerDone.
 */
using System.Collections;
using System.Collections.Generic;
using BelmeZa;
using UnityEngine;

public class LoadMasterPower : Power
{
	private const float AURA_DURATION = 2f;

	private const float SPAWN_DIST_BOT = 4f;

	private const float APPORX_JUMP_DURATION = 2f;

	private LoadMasterData m_Data;

	private PlayingFX m_SquireBotFX;

	private PlayingFX m_TrailFX;

	private LoadMasterBot m_Bot;

	private WaitForSeconds m_KillPowerDelay = new WaitForSeconds(1.5f);

	public override void Cast()
	{
		m_Data = (mPowerData.SpecificData as LoadMasterData);
		mCaster.CastPower(mPowerData.PowerID, UnleashPower);
	}

	public override void UnleashPower()
	{
		base.UnleashPower();
		// Estimates the duration as the jump count times the interval plus about 2 s of flight per
		// jump. For example, 3 jumps with a 1 s interval give 9 s. The value is written into the
		// data object itself.
		m_Data.Duration = m_Data.m_MinNumberOfJumps * (m_Data.m_JumpInterval + 2f);
		Vector3 botPosition = mCaster.Position + mCaster.transform.forward * 4f;
		m_SquireBotFX = PlayPowerFX(m_Data.m_SquireBotFX, botPosition, Vector3.zero, m_Data.Duration);
		m_Bot = m_SquireBotFX.GetComponentInChildren<LoadMasterBot>();
		m_Bot.Init(m_Data, mCaster, botPosition);
		m_Bot.m_OnBotSequenceDone += OnBotDoneJumping;
		PlayPowerFX(m_Data.m_AuraFX, mCaster.Position, Vector3.zero, 2f).SetParent(m_SquireBotFX.transform);
		m_TrailFX = PlayPowerFX(m_Data.m_TrailFX, mCaster.Position, Vector3.zero, m_Data.Duration);
		m_TrailFX.SetParent(m_SquireBotFX.transform);
	}

	private void OnBotDoneJumping()
	{
		// Fades the bot out over 1 s, then forces the power done 1.5 s later.
		KillEverything(false);
		StartCoroutine("DelayToStopPower");
	}

	private IEnumerator DelayToStopPower()
	{
		yield return m_KillPowerDelay;
		BelmeZa.MonoSingleton<PowerActivationManager>.Instance.ForcePowerDone(mPowerData.PowerID);
	}

	private void KillEverything(bool aIsCancelled)
	{
		if ((bool)m_Bot)
		{
			m_Bot.m_OnBotSequenceDone -= OnBotDoneJumping;
		}
		if ((bool)m_SquireBotFX)
		{
			if (m_TrailFX != null)
			{
				m_TrailFX.AddToPool();
			}
			if ((bool)m_Bot)
			{
				m_Bot.Kill();
			}
			if (aIsCancelled)
			{
				m_SquireBotFX.AddToPool();
			}
			else
			{
				m_SquireBotFX.FadeAndAddToPool(1f);
			}
			// Clearing these references makes any later call skip the effect cleanup and only
			// unhook the bot callback again.
			m_SquireBotFX = null;
			m_TrailFX = null;
		}
	}

	protected override void ManagePowerDone(bool a_IsPowerCanceled)
	{
		StopAllCoroutines();
		KillEverything(a_IsPowerCanceled);
	}
}
