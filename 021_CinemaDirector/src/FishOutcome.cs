/*
 * Spawns three little fish that follow the caster in a chain. Every healing interval it kills the
 * first living fish. When that fish starts to dissolve, a heal orb flies from its body to the
 * caster and then applies a heal. The chain is rebuilt after each fish fully dissolves. A loop
 * sound and a footstep override run alongside; both are undone by a timer or when the phase ends,
 * which also stops every coroutine and detaches the fish.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using BelmeZa;

public class FishOutcome : ComboPowerOutcome
{
    private const int LITTLE_FISH_COUNT = 3;
    
    private FishOutcomeData m_TypedData;

    private AudioObject m_Loop_SFX;
    private HealEffectData m_HealData = null;

    private class FishEntity
    {
        public PlayingFX m_FX;
        public FishFollower m_Behavior;
    }
    
    /// <summary>
    /// The list holds each fish's FX handle and follower in spawn order; that order decides the
    /// chain and which fish dies next.
    /// </summary>
    private List<FishEntity> m_Fishes = new List<FishEntity>(LITTLE_FISH_COUNT);
    
    public FishOutcome() { }
    
    public override void InitialisePhase(ComboPowerPhaseData aPhaseData, GenericPowerData aPowerData)
    {
        base.InitialisePhase(aPhaseData, aPowerData);
        m_TypedData = aPhaseData as FishOutcomeData;

		// The heal is a single tick: duration 1 and tick 1, with the recovered amount passed to
		// the constructor.
		m_HealData = new HealEffectData(m_TypedData.m_HealthRecovered)
        {
			m_Caster = m_Caster,
            m_StatusClass = typeof(HealEffect),
			m_PowerColor = m_PowerData.PowerColor,
			m_PowerElement = m_PowerData.m_PowerElement,
			m_Duration = 1.0f,
			m_Tick = 1.0f,
			m_StatusEffectFX = m_TypedData.m_HealingFX, 
			m_FadeTime = 2.0f
        };
    }
    
    public override void ActivateEffects()
    {
        // Fadeout only ends the loop sound after the trail duration; the fish keep running until
        // the phase is done.
        StartCoroutine("Fadeout");
		
        m_Loop_SFX = BelmeZa.MonoSingleton<GameAudioManager>.Instance.Play2DSound(m_TypedData.m_OutcomeLoop_SFX);
        if (m_Caster != null)
        {
            m_Caster.SetFootstepSFXOverride(m_TypedData.m_OutcomeFootsteps_SFX);
        }

        for (int i = 0; i < LITTLE_FISH_COUNT; i++)
        {
            // Only the last index uses the last-fish FX; with a count of 3, that is i = 2.
            RData fxToPick = i == LITTLE_FISH_COUNT - 1 ? m_TypedData.m_LastFishFX : m_TypedData.m_FishFX;
            // Each fish spawns at a random offset of up to 5 units on X and Z around the outcome.
            // Its FX lives for the phase duration.
            PlayingFX playingFx = PlayComboFX(fxToPick, transform.position + new Vector3(Random.Range(-5.0f, 5.0f), 0.0f, Random.Range(-5f, 5.0f)), Vector3.zero,
				m_Duration, -1.0f);
            FXReference fxRef = playingFx.GetComponent<FXReference>();
            
            // The follower sits on the FX's child object, and the data's little-fish parameters
            // are copied onto it.
            FishFollower fishFollower = fxRef.ChildFx.GetComponent<FishFollower>();
            fishFollower.m_BaseSpeed = m_TypedData.m_LittleFishParams.m_BaseSpeed;
            fishFollower.m_MinDistance = m_TypedData.m_LittleFishParams.m_MinDistance;
            fishFollower.m_MaxDistance = m_TypedData.m_LittleFishParams.m_MaxDistance;
            fishFollower.m_DissolveDuration = m_TypedData.m_LittleFishParams.m_DissolveDuration;

            m_Fishes.Add(new FishEntity
            {
                m_FX = playingFx,
                m_Behavior = fishFollower
            });
        }

        // SortFollowingFish runs after all three are spawned, because it links each fish to the
        // one before it.
        SortFollowingFish();
        StartCoroutine("KillLittleFish");
    }

    private void SortFollowingFish()
    {
        // Dissolving fish are skipped. The first living fish follows the caster and each later
        // living fish follows the previous living one. For example, if fish 0 is dissolving, fish
        // 1 follows the caster and fish 2 follows fish 1.
        int previousFishIdx = -1;
        for (int i = 0; i < m_Fishes.Count; i++)
        {
            if (!m_Fishes[i].m_Behavior.m_IsFishDissolving)
            {
                if (previousFishIdx == -1)
                {
                    m_Fishes[i].m_Behavior.m_TargetToFollow = m_Caster.transform;
                }

                else
                {
                    m_Fishes[i].m_Behavior.m_TargetToFollow = m_Fishes[previousFishIdx].m_Behavior.transform;
                }

                previousFishIdx = i;
            }
        }
    }
    
    IEnumerator KillLittleFish()
    {
        while (true)
        {
            yield return new WaitForSeconds(m_TypedData.m_HealingFrequency);
            // Find returns the first fish in list order that is not dissolving. When none remain,
            // the loop keeps waiting with nothing to do until ManagePhaseDone stops it.
            FishEntity fishToKill = m_Fishes.Find(a => !a.m_Behavior.m_IsFishDissolving);

            if (fishToKill != null)
            {
                // The handler is attached before the death animation starts so the dissolve start
                // is caught.
                fishToKill.m_Behavior.OnDissolveStart += OnLittleFishStartsToDecay;
                fishToKill.m_Behavior.DieLittleFish();
            }
        }
    }
    
    private void OnLittleFishStartsToDecay(FishFollower aDyingFish)
    {
        // Handlers are swapped so each stage is handled once. OnDissolveEnd fires every frame once
        // the duration has passed, which is why OnLittleFishFullyDecayed removes itself as well.
        aDyingFish.OnDissolveStart -= OnLittleFishStartsToDecay;
        aDyingFish.OnDissolveEnd += OnLittleFishFullyDecayed;
        
        // The orb spawns at the fish's position raised to a height of 1.5 and lives for 2 seconds.
        PlayingFX fxSpirit = PlayComboFX(m_TypedData.m_HealOrbFX, aDyingFish.transform.position.uSetY(1.5f), Vector3.zero, 2f, -1f);
        FishEntity dyingFish = m_Fishes.Find(a => a.m_Behavior == aDyingFish);
        // The fish's own FX fades over the puddle fadeout time and returns to its pool.
        dyingFish.m_FX.FadeAndAddToPool(m_TypedData.m_LittleFishPuddleFadeoutDuration);

        StartCoroutine(LittleFishSpiritFliesToHeal(fxSpirit.transform));
    }

    private void OnLittleFishFullyDecayed(FishFollower aDyingFish)
    {
        aDyingFish.OnDissolveEnd -= OnLittleFishFullyDecayed;
        // Re-sorting once the fish is fully gone lets the fish behind it follow the next link in
        // the chain or the caster.
        SortFollowingFish();
    }

    IEnumerator LittleFishSpiritFliesToHeal(Transform aLittleFishSpirit)
    {
        Vector3 littleFishBodyPosition = aLittleFishSpirit.position;
        float elapsedTime = 0.0f;
        float flyDuration = 1.0f;

        // The flight lasts one second. The spine position is read again each frame, so the orb
        // tracks a moving caster and reaches it when the ratio hits 1.
        while (elapsedTime < flyDuration)
        {
            elapsedTime = elapsedTime + Time.deltaTime;
            aLittleFishSpirit.position = Vector3.Lerp(littleFishBodyPosition, m_Caster.GetSpineBone().position, elapsedTime / flyDuration);
            yield return null;
        }

        // The heal is only applied after the flight, so a flight stopped by ManagePhaseDone never
        // heals.
        HealEffect effect = m_Caster.AddStatusEffect<HealEffect>(m_PowerData.PowerColor, true);
		if (effect != null)
			effect.Init(m_HealData);
    }

    IEnumerator Fadeout()
    {
        // After the trail duration the loop sound fades. The reference is nulled so
        // ManagePhaseDone does not fade it a second time.
        yield return new WaitForSeconds(m_TypedData.m_TrailDuration);

        if (m_Loop_SFX != null)
        {
            m_Loop_SFX.FadeOut(m_TypedData.m_TrailFadeoutDuration);
            m_Loop_SFX = null;
        }
    }
    
    public override void ManagePhaseDone(bool aIsPhaseCanceled)
    {
        // This stops the kill loop, the fade timer and any orb flights in progress, so no heal
        // lands after the phase ends.
        StopAllCoroutines();

        if (m_Loop_SFX != null)
        {
            m_Loop_SFX.FadeOut(m_TypedData.m_TrailFadeoutDuration);
            m_Loop_SFX = null;
        }

		if(m_Caster != null)
			m_Caster.ResetFootstepSFXOverride();

        // Targets and dissolve handlers are cleared so fish returned to a pool stop following the caster.
        FunctionUtil.uForEach(m_Fishes, aFish =>
        {
            aFish.m_Behavior.m_TargetToFollow = null;
            aFish.m_Behavior.OnDissolveStart -= OnLittleFishStartsToDecay;
            aFish.m_Behavior.OnDissolveEnd -= OnLittleFishFullyDecayed;
        });
        // Clearing the list drops the references to the now-detached fish.
        m_Fishes.Clear();
    }
}
