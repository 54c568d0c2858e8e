/*
 * Runs a repeating sound pulse. At the start and then after every cooldown, it plays the appear
 * sound and activation effect, and after a short wait it hits every targetable enemy. Cooldown
 * calls AddActivateFx, which restarts both coroutines, so the cycle repeats until ManagePhaseDone
 * stops them and restores the music volume.
 */
using System.Collections;
using BelmeZa;
using UnityEngine;

public class SoundBehavior : ComboPowerBehavior
{
	private const float 			FADE_MUSIC_DURATION 			= 0.3f;

    private SoundBehaviorData       m_TypedData;
    private HitData                 m_HitData;
	private float m_MusicVolume;
	
    public override void InitialisePhase(ComboPowerPhaseData aPhaseData, GenericPowerData aPowerData)
    {
        base.InitialisePhase(aPhaseData, aPowerData);
        m_TypedData = aPhaseData as SoundBehaviorData;
        // The hit data is built once per phase and reused for every pulse.
        m_HitData = CreateComboHitData(m_TypedData.m_FlatDamage, m_TypedData.m_AttackPowerPercent, m_TypedData.m_HitColor, m_PowerData.PowerColor);
        m_HitData.HitFX = m_TypedData.m_ImpactFx;
        m_HitData.HitFXColors = m_TypedData.m_ImpactFxColorList;
		m_HitData.FxPoolName = "Power";
        AddActivateFx();
    }

    private void AddActivateFx()
    {
        MonoSingleton<GameAudioManager>.Instance.Play2DSound(m_TypedData.m_AppearSfx);
        PlayComboFX(m_TypedData.m_ActivateFx, transform.position, Vector3.zero, m_TypedData.m_ActivateFxDuration);
        // Both coroutines are stopped by name before they restart, so each cycle has one wait and
        // one cooldown running. With the defaults, the attack lands at 0.6 s and the next cycle
        // starts at 1.5 s.
        StopCoroutine("WaitAttack");
        StopCoroutine("Cooldown");
        StartCoroutine("WaitAttack");
        StartCoroutine("Cooldown");
        // The music volume is re-read on each cycle, and ManagePhaseDone uses the latest value.
        m_MusicVolume = MonoSingleton<OptionsManager>.Instance.Options.MusicVolume;
    }

    private System.Collections.IEnumerator WaitAttack()
    {
        float time = m_TypedData.m_WaitForAttack;
        // Counts down using the scaled frame time.
        while (time > 0)
        {
            time -= Time.deltaTime;
            yield return null;
        }

        Attack();
    }

    private System.Collections.IEnumerator Cooldown()
    {
        float time = m_TypedData.m_ActivateFxCooldown;
        while (time > 0)
        {
            time -= Time.deltaTime;
            yield return null;
        }

        AddActivateFx();
    }

    private void Attack()
    {
        CharacterController[] targets = CombatEnemyUtil.GetTargetableEnemyList().ToArray();

        for (int i = 0; i < targets.Length; i++)
        {
            targets[i].ReceiveHit(m_HitData);
        }

        MonoSingleton<GameAudioManager>.Instance.Play2DSound(m_TypedData.m_ImpactSfx);
        MonoSingleton<CombatManager>.Instance.MediumCameraShake();
    }

    public override void ActivateEffects()
    {
    }

    public override void ManagePhaseDone(bool aIsPhaseCanceled)
    {
        StopCoroutine("WaitAttack");
        StopCoroutine("Cooldown");
		// A cancel sets the music category volume directly. A normal end updates it through the
		// options only when this power is not in the outcome combo category.
		if(aIsPhaseCanceled)
		{
			MonoSingleton<AudioManager>.Instance.SetCategoryVolume(SoundCategory.MUSIC.ToString(), m_MusicVolume);
		}
		else
		{
			if(m_PowerData.m_Category != MonoSingleton<ComboPowerManager>.Instance.GetOutcomeComboCategory)	    	
	            MonoSingleton<OptionsManager>.Instance.UpdateMusicVolume(m_MusicVolume, true);
		}
	
        m_HitData = null;
    }
}
