/*
 * Places the sound conjuration at the current combat zone's centre, or at the screen centre when
 * there is no zone. It then plays its activation effect and puts every targetable enemy to sleep.
 * The sleep data is built once before enemies are processed, because each new SleepEffect is
 * initialised from it. The music volume recorded at the start is restored when the phase ends,
 * depending on cancellation and combo category.
 */
using BelmeZa;
using UnityEngine;

public class SoundConjuration : ComboPowerConjuration
{
	private const float 			FADE_MUSIC_DURATION 			= 0.3f;

    private SoundConjurationData    m_TypedData;
    private StatusEffectData        m_SleepEffectData;
	private float m_MusicVolume;
	
    public override void InitialisePhase(ComboPowerPhaseData aPhaseData, GenericPowerData aPowerData)
    {
        base.InitialisePhase(aPhaseData, aPowerData);

        m_TypedData = aPhaseData as SoundConjurationData;

        CombatZone combatZone = MonoSingleton<EnemySpawnManager>.Instance.GetCurrentCombatZone();
        // Without a combat zone, the position comes from the camera at viewport ratio (0.5, 0.5),
        // with 100 passed as the last argument.
        transform.position = (combatZone != null) ? combatZone.m_Center.position :
            CombatEnemyUtil.GetWorldPositionByRatio(
                MonoSingleton<CombatManager>.Instance.GetCamera,
                new Vector2(0.5f, 0.5f),
                100
            );
        CreateSleepEffectData();

		m_MusicVolume = MonoSingleton<OptionsManager>.Instance.Options.MusicVolume;
        AddActivateFx();
        AddSleepEffectToEnemies();
    }

    private void CreateSleepEffectData()
    {
        m_SleepEffectData = new StatusEffectData()
		{
            m_Caster = m_Caster,
			m_StatusClass = typeof(SleepEffect),
            m_Duration = m_TypedData.m_EffectDuration,
            m_PowerColor = m_PowerData.PowerColor,
            m_PowerElement = m_PowerData.m_PowerElement,
            m_StatusEffectFX = m_TypedData.m_EffectFx,
			m_FXColorList = m_TypedData.m_EffectFxColorList,
			m_PoolName = "Power"
        };
    }

    private void AddActivateFx()
    {
        MonoSingleton<GameAudioManager>.Instance.Play2DSound(m_TypedData.m_AppearSfx);
        // The effect's lifetime is the remaining phase time plus 3 seconds, and the remaining time
        // is also passed as the final argument.
        GameObject activateFx = PlayComboFX(m_TypedData.m_ActivateFx, transform.position, Vector3.zero, m_RemainingTime + 3, m_RemainingTime).gameObject;
        activateFx.GetComponent<FXReference>().ChildFx.SetActive(true);
    }

    private void AddSleepEffectToEnemies()
    {
        CharacterController[] targets = CombatEnemyUtil.GetTargetableEnemyList().ToArray();
        for (int i = 0; i < targets.Length; i++)
        {
            AddSleepEffect(targets[i]);
        }
    }

    private void AddSleepEffect(CharacterController a_Enemy)
    {
        // Enemies that already carry a SleepEffect are skipped, and their current one is left as
        // it is.
        if (a_Enemy.GetComponent<SleepEffect>()) return;

        SleepEffect effect = a_Enemy.AddStatusEffect<SleepEffect>(m_PowerData.PowerColor, false);
        // A null result from AddStatusEffect is ignored.
        if (effect != null)
        {
            effect.Init(m_SleepEffectData);
        }
    }

    protected override void CallConjurationDoneEvent()
    {
        ConjurationDone(transform, this);
    }

    public override void ManagePhaseDone(bool aIsPhaseCanceled)
    {
		// A cancel always restores the recorded volume. A normal end restores it only when the
		// power belongs to neither the behavior nor the outcome combo category.
		if(aIsPhaseCanceled)
		{
			MonoSingleton<OptionsManager>.Instance.UpdateMusicVolume(m_MusicVolume, true);
		}
		else if(m_PowerData.m_Category != MonoSingleton<ComboPowerManager>.Instance.GetBehaviorComboCategory &&
			m_PowerData.m_Category != MonoSingleton<ComboPowerManager>.Instance.GetOutcomeComboCategory) 
			MonoSingleton<OptionsManager>.Instance.UpdateMusicVolume(m_MusicVolume, true);
    }
}
