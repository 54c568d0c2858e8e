/*
 * Runs the chicken's behaviour phase entirely from InitialisePhase, so ActivateEffects has nothing
 * to do. It places an impact-zone effect just above the caster, attaches the looping aura sound to
 * it and starts SpawnEggs. SpawnEggs drops an egg at a random point in the zone every
 * m_EggSpawnFrequency seconds until ManagePhaseDone stops all coroutines.
 */
using UnityEngine;
using System.Collections;
using BelmeZa;

public class ChickenBehavior : ComboPowerBehavior
{
    private ChickenBehaviorData m_Data;
    private PlayingFX m_AOEFX;
    private PlayingFX m_Egg;

    private const float VERTICAL_FX_OFFSET = .6f;
    private const float SFX_FADEOUT = 1;

    private AudioObject mLoopSFX;

    public override void InitialisePhase(ComboPowerPhaseData aPhaseData, GenericPowerData aPowerData)
    {
        base.InitialisePhase(aPhaseData, aPowerData);
        m_Data = aPhaseData as ChickenBehaviorData;

        Vector3 l_Position = new Vector3(m_Caster.Position.x, m_Caster.Position.y + VERTICAL_FX_OFFSET, m_Caster.Position.z);
        // The zone is raised 0.6 units on Y; the effect lasts the phase duration, with the fifth
        // argument set one second earlier.
        m_AOEFX = PlayComboFX(m_Data.m_ImpactZoneFX, l_Position, Vector3.zero, m_Duration, m_Duration - SFX_FADEOUT);
        mLoopSFX = MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(m_Data.m_AuraSFX, m_AOEFX.transform, 1, m_Duration - SFX_FADEOUT);
        if (mLoopSFX != null)
        {
            mLoopSFX.SetPlayingCompleteCallback((aAudioObject) =>
            {
                mLoopSFX = null;
                return;
            });
        }

        StartCoroutine("SpawnEggs");
    }

    IEnumerator SpawnEggs()
    {
        while (true)
        {
            // With the defaults (1.5 s spacing, 5 s phase), eggs fall at about 1.5, 3 and 4.5 s.
            float l_TimeLeft = m_Data.m_EggSpawnFrequency;

            while (l_TimeLeft > 0)
            {
                l_TimeLeft -= Time.deltaTime;
                yield return null;
            }

            Vector3 l_Position = CombatEnemyUtil.GetRandomPositionAroundPosition(m_AOEFX.transform.position, m_Data.m_ImpactZoneRadius, 0, 0.7f);
            m_Egg = MonoSingleton<FXManager>.Instance.PlayFX(m_Data.m_EggFallFX, l_Position, Vector3.zero, m_Data.m_EggPersistanceDuration, "Power", m_Data.m_EggPersistanceDuration - SFX_FADEOUT, false, false);
            // Each egg gets the phase data, colour and element through its
            // ChickenBehaviorFallingEgg, and m_Egg only holds the latest egg.
            m_Egg.GetComponentInChildren<ChickenBehaviorFallingEgg>().Init(m_Data, m_PowerData.PowerColor, m_PowerData.m_PowerElement);
            MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(m_Data.m_FallSFX, m_Egg.transform);
        }
    }

    public override void ActivateEffects()
    {
    }

	public override void ManagePhaseDone( bool aIsPhaseCanceled )
	{
		if ( mLoopSFX != null )
		{
			mLoopSFX.Stop();
		}

		// This also ends SpawnEggs, whose loop never exits by itself.
		StopAllCoroutines();
	}
}
