/*
 * Marks targetable enemies around the caster for a timed damage-modifier effect. Cast stores the
 * typed settings and passes UnleashPower to the caster as the callback that starts the power.
 * UnleashPower builds one effect data object and starts the loop and cast sounds. It then gives
 * each targetable enemy in range a glow and a coroutine that, one second later, adds the on-screen
 * marker and the status effect. ManagePowerDone stops those coroutines and the loop sound, so
 * enemies still in their one-second wait get neither marker nor effect.
 */
using System.Collections;
using System.Collections.Generic;
using BelmeZa;
using UnityEngine;

public class TargetBlasterPower : Power
{
	private TargetBlasterData mTypedPowerData;
	private Camera m_HudCamera;

	private List<PlayingFX> m_Targets;
	private List<PlayingFX> m_Glows;
	private List<CharacterController> m_EnemyList;
	private ReceivedDamageModifierEffectData m_EffectData;

	private AudioObject m_LoopSfx;

	/// <summary>
	/// Starts the Target Blaster
	/// </summary>
	public override void Cast()
	{
		mTypedPowerData = mPowerData.SpecificData as TargetBlasterData;
		mCaster.CastPower(mPowerData.PowerID, UnleashPower);
	}

	/// <summary>
	/// Inits all variables and start the power
	/// </summary>
	public override void UnleashPower()
	{
		base.UnleashPower();

		m_EnemyList = new List<CharacterController>();
		m_Glows = new List<PlayingFX>();
		m_Targets = new List<PlayingFX>();

	    var hud = MonoSingleton<CombatManager>.Instance.CombatHUD;
	    // First screen camera of the combat HUD; each TargetBlaster marker receives it in Init.
	    m_HudCamera = hud.m_ScreenCameras[0];

		// Built once per cast; the same object is passed to the Init of every enemy's
		// ReceivedDamageModifierEffect.
		m_EffectData = new ReceivedDamageModifierEffectData
		{
		    DamageReduction =  GetEffect(mTypedPowerData.m_DamageMultiplierPercentage),
		    m_Duration =  GetDuration(),
		    mFlatDamage =  mTypedPowerData.m_FlatDamage,
            m_StatusClass =  typeof(ReceivedDamageModifierEffect),
            m_PowerColor =  mPowerData.PowerColor,
			m_PowerElement = mPowerData.m_PowerElement
		};

	    m_LoopSfx = MonoSingleton<GameAudioManager>.Instance.Play2DSound("MagicLoop");

        if (m_LoopSfx != null)
            m_LoopSfx.SetPlayingCompleteCallback((aAudioObject) =>
            {
                // Clearing the field when the sound ends keeps ManagePowerDone from stopping an
                // AudioObject that has already finished.
                m_LoopSfx = null;
            });

		MonoSingleton<GameAudioManager>.Instance.Play2DSound("Power_TargetBlaster");

		m_EnemyList = CombatEnemyUtil.GetEnemiesInRange(mCaster.transform.position, mTypedPowerData.m_Range);

		for (int i = 0; i < m_EnemyList.Count; i++)
		{
			var enemy = m_EnemyList[i];
			// Null entries and untargetable enemies are skipped, so they get no glow, marker or
			// damage effect.
			if (enemy && enemy.IsTargetable())
			{
                // Add Glow at enemy Feet
				var glow = PlayPowerFX(mTypedPowerData.m_FX_TargetBlaster_Glow, enemy.transform.position, Vector3.zero, GetDuration() + mTypedPowerData.m_WaitingTimeFadeParticules, GetDuration());
				m_Glows.Add(glow);
				// Parenting makes the glow follow the enemy as it moves.
				glow.transform.SetParent(enemy.transform);

				// Add UI to enemy
				StartCoroutine(PlayTargetBlasterUI(enemy));
			}
		}
	}

    /// <summary>
    /// Add the UI to the enemy
    /// </summary>
    /// <param name="aEnemy">The enemy sele</param>
    private IEnumerator PlayTargetBlasterUI(CharacterController aEnemy)
	{
        // Add a delay between glow vizuals and this UI
        yield return new WaitForSeconds(1.0f);

	    var uiEffect = PlayPowerFX(
            mTypedPowerData.m_FX_TargetBlaster_UI, 
            aEnemy.transform.position, 
            Vector3.back, 
            GetDuration() + mTypedPowerData.m_WaitingTimeFadeParticules, 
            GetDuration()
        );

        uiEffect.GetComponentInChildren<TargetBlaster>()
            .Init(aEnemy, mTypedPowerData, m_HudCamera);
	    m_Targets.Add(uiEffect);

        var receivedDamageEffect = aEnemy.AddStatusEffect<ReceivedDamageModifierEffect>(mPowerData.PowerColor);
		// When AddStatusEffect gives null, the marker stays but no modifier is initialised.
		if (receivedDamageEffect != null)
			receivedDamageEffect.Init(m_EffectData);
	}

    /// <summary>
    /// Stop all specific coroutines of Target Blaster
    /// </summary>
    /// <param name="a_IsPowerCanceled"></param>
    protected override void ManagePowerDone(bool a_IsPowerCanceled)
	{
	    StopAllCoroutines();
	    // Stop gets 0 when the power was cancelled and 1 when it finished normally.
	    if (m_LoopSfx != null)
	        m_LoopSfx.Stop(a_IsPowerCanceled ? 0f : 1f);
	}
}
