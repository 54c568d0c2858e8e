/*
 * Defines the glue power's tuning data and behavior. Cast caches the typed data and has the caster
 * play its casting, with UnleashPower as the callback. UnleashPower builds a paralysis status,
 * plays the casting FX on the caster, and drops glue FX on the closest enemy or ahead of the
 * knight. After SPLAT_DELAY, the splat FX lands under the glue and carries the paralysis into its
 * effect zone. ManagePowerDone stops a pending splat, ends paralysis on every living enemy and
 * fades the loop sound.
 */
using UnityEngine;
using System.Collections.Generic;

using BelmeZa;

public class PowerGlueData : PowerData
{
	public RData m_GenericCastingFX;
	public RData m_PowerGlueFX;
	public RData m_PowerGlueSplatFX;
	
	public List<FXColor> m_GenericCasting_Color;
	
	public float m_DistanceFromKnight;
	public float m_Range;
	public float m_ParalyseDuration;
	
	public string m_AppearSFX;
	public string m_GlueSFX;
	public string m_SplatSFX;
	public string m_LoopSFX;
}

public class PowerGluePower : Power
{
	PowerGlueData m_TypedPowerData;

	#region Members
	
	private PlayingFX m_GenericCastingFX;
	private PlayingFX m_PowerGlueFX;
	private PlayingFX m_GlueSplatFX;
	private ParalyzedEffectData m_ParalyzedEffectData;
	
	private AudioObject m_LoopSFX;
	
	/// <summary>
	/// Seconds between the glue FX and its splat.
	/// </summary>
	private const float SPLAT_DELAY = 2.2f;
	
	#endregion
	
	#region Public Methods
	
	public override void Cast()
	{
		// Null if the specific data is not PowerGlueData.
		m_TypedPowerData = mPowerData.SpecificData as PowerGlueData;

		mCaster.CastPower(mPowerData.PowerID, UnleashPower);
	}
	
	public override void UnleashPower()
	{
		base.UnleashPower();

		// Preparing info
		Vector3 pos;
		CharacterController enemy = CombatEnemyUtil.GetClosestEnemy(mCaster.Position);
		
		m_ParalyzedEffectData = new ParalyzedEffectData();

		// Paralysis duration is scaled by power color, like the power's own duration.
		m_ParalyzedEffectData.m_Duration = PowerUtil.GetDuration(m_TypedPowerData.m_ParalyseDuration, mPowerData.PowerColor);
		m_ParalyzedEffectData.m_StatusClass = typeof(ParalyzedEffect);
		m_ParalyzedEffectData.m_Color = Color.red;
		m_ParalyzedEffectData.m_CCBehaviorVisual = EFX.STUNNED_FX;
		m_ParalyzedEffectData.m_PowerColor = mPowerData.PowerColor;
		m_ParalyzedEffectData.m_PowerElement = mPowerData.m_PowerElement;

		// Playing generic FX
		m_GenericCastingFX = PlayPowerFX(m_TypedPowerData.m_GenericCastingFX, mCaster.Position, Vector3.zero, GetDuration());
		m_GenericCastingFX.GetComponent<FXReference>().ChildFx.GetComponent<FXStartColor>().SetColor(m_TypedPowerData.m_GenericCasting_Color);
		m_GenericCastingFX.SetParent(mCaster.transform);
		MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(m_TypedPowerData.m_AppearSFX, mCaster.transform);

		// Playing specific FX
		pos = enemy == null ? (mCaster.Position + mCaster.transform.forward * m_TypedPowerData.m_DistanceFromKnight) : enemy.Position;
		pos.y = -3.5f;

		m_PowerGlueFX = PlayPowerFX(m_TypedPowerData.m_PowerGlueFX, pos, Vector3.zero, 3.0f);

		// Started by name so ManagePowerDone can stop it by name before the splat appears.
		StartCoroutine("PlayGlueSplat");
		
		// Playing generic SFX
		m_LoopSFX = MonoSingleton<GameAudioManager>.Instance.Play2DSound(m_TypedPowerData.m_LoopSFX);
		if (m_LoopSFX != null)
		{
			m_LoopSFX.SetPlayingCompleteCallback(delegate(IAudioObject aAudioObject) { m_LoopSFX = null; });
		}
		MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(m_TypedPowerData.m_GlueSFX, m_PowerGlueFX.transform);
	}
	
	#endregion
	
	#region Private Methods
	
	private System.Collections.IEnumerator PlayGlueSplat()
	{
		yield return new WaitForSeconds(SPLAT_DELAY);
		
		// The splat uses the glue's x and z at y 0, lives for the duration plus the fade wait and
		// fades at the duration.
		m_GlueSplatFX = PlayPowerFX(m_TypedPowerData.m_PowerGlueSplatFX, new Vector3(m_PowerGlueFX.transform.position.x, 0.0f, m_PowerGlueFX.transform.position.z), Vector3.zero, GetDuration() + m_TypedPowerData.m_WaitingTimeFadeParticules, GetDuration());
		m_GlueSplatFX.GetComponent<EffectZone>().AddStatus(m_ParalyzedEffectData);
		
		MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(m_TypedPowerData.m_SplatSFX, m_GlueSplatFX.transform);
	}
	
	protected override void ManagePowerDone(bool a_IsPowerCanceled)
	{
		StopCoroutine("PlayGlueSplat");
		// Ends any ParalyzedEffect found on a living enemy, not only those applied by this splat.
		List<CharacterController> enemies = CombatEnemyUtil.GetAliveEnemyList();
		for (int i = 0; i < enemies.Count; i++)
		{
			ParalyzedEffect paralysing = enemies[i].GetComponent<ParalyzedEffect>();
			if (paralysing != null)
			{
				paralysing.EndEffect();
			}
		}

		if(m_LoopSFX != null)
		{
			// The reference is cleared so the completion callback and later calls do not touch it
			// again.
			m_LoopSFX.FadeOut(2f);
			m_LoopSFX = null;
		}
	}
	
	#endregion
}
