/*
 * Gives the controller a stone armor shell. Init makes it invincible and immune to status effects
 * and hooks GetHitSFX into its hit-audio event. It also plays a dome FX and a ground lightning FX
 * under the overhead transform, and an electric arc FX follows three seconds later. FixedUpdate
 * keeps every armor FX at identity rotation. EffectDone breaks and fades the FX, spawns an
 * explosion, lifts invincibility and immunity, and unhooks the audio. When the data marks the
 * armor as regenerating, it also adds a 15 s StoneArmorRebuildTimer, whose own EffectDone adds a
 * new regenerating armor unless the controller is dead.
 */
using System.Collections;
using BelmeZa;
using UnityEngine;

/// <summary>
/// Creates an armor effect that can absorb attacks, some level of invincibility is given too.
/// </summary>
public class StoneArmorEffect : StatusEffect {
    private const float TIMER_RESET_DURATION = 15.0f;
    /// <summary>
    /// Trigger set on the dome's animator when the armor breaks.
    /// </summary>
    private static string BREAK_TRIGGER = "StoneArmor_Break";

    private PlayingFX m_ArmorFX;                // A protective dome that appears around the character. It blocks projectile attacks
    private PlayingFX m_ArmorElectricArcFX;     // Random electric arc activation, just to make the effect looks animated even during hold frame
    private PlayingFX m_ArmorLightningFX;       // The ground lightning

    /// <summary>
    /// Init reads this with a direct cast, so passing data that isn't StoneArmorEffectData throws
    /// InvalidCastException.
    /// </summary>
    private bool m_IsRegenerating;



    public StoneArmorEffect() {
    }

    // Use this for initialization
    public override void Init(StatusEffectData aData) {
        base.Init(aData);
        m_IsRegenerating = ((StoneArmorEffectData)aData).m_IsRegenerating;

        // Both flags stay set until EffectDone clears them.
        m_Controller.IsInvincible = true;
        m_Controller.IsImmuneToStatusEffect = true;

        // Hook to hit audio callback
        m_Controller.PlayHitAudioObject += GetHitSFX;

        m_ArmorFX = MonoSingleton<FXManager>.Instance.PlayFX(FXToRDataMapper.Value[EFX.FX_STONE_ARMOR],
            m_Controller.VisualReference.OverheadTransform.position, Vector3.zero, 0f, "CombatGeneric", -1f);
        // Each armor FX is parented to the overhead transform with unit local scale so it follows
        // the character. It returns to the pool only in EffectDone.
        m_ArmorFX.transform.parent = m_Controller.VisualReference.OverheadTransform;
        m_ArmorFX.transform.localScale = Vector3.one;

        m_ArmorLightningFX = MonoSingleton<FXManager>.Instance.PlayFX(FXToRDataMapper.Value[EFX.FX_STONE_ARMOR_LIGHTNING],
            m_Controller.VisualReference.OverheadTransform.position, Vector3.zero, 0f, "CombatGeneric", -1f);
        m_ArmorLightningFX.transform.parent = m_Controller.VisualReference.OverheadTransform;
        m_ArmorLightningFX.transform.localScale = Vector3.one;

        StartCoroutine(DisplayElectricArc());

        MonoSingleton<AudioManager>.Instance.PlaySound("StoneArmor_Appear_SFX", transform);
    }

    /// <summary>
    /// Resetting each physics step keeps the FX from turning with their parent. The arc FX is
    /// checked because it exists only after the three-second delay.
    /// </summary>
    void FixedUpdate()
    {
        m_ArmorFX.transform.rotation = Quaternion.identity;

        m_ArmorLightningFX.transform.rotation = Quaternion.identity;

        if (m_ArmorElectricArcFX != null)
            m_ArmorElectricArcFX.transform.rotation = Quaternion.identity;

    }

    IEnumerator DisplayElectricArc() {
        yield return new WaitForSeconds(3.0f);

        // Not applying a breaking FX because we're gonna do that everytime the armor gets destroyed
        m_ArmorElectricArcFX = MonoSingleton<FXManager>.Instance.PlayFX(FXToRDataMapper.Value[EFX.FX_STONE_ARMOR_ELECTRIC_ARC],
            m_Controller.VisualReference.OverheadTransform.position, Vector3.zero, 0f, "CombatGeneric", -1f);
        m_ArmorElectricArcFX.transform.parent = m_Controller.VisualReference.OverheadTransform;
        m_ArmorElectricArcFX.transform.localScale = Vector3.one;
    }


    protected override void EffectDone() {
        // Once the FX are released this returns early, so a repeated call does nothing, including
        // skipping base.EffectDone.
        if (m_ArmorFX == null || m_ArmorLightningFX == null)
            return;

        MonoSingleton<AudioManager>.Instance.PlaySound("StoneArmor_Destroyed_SFX", transform);

        Animator armorAnimator = m_ArmorFX.transform.GetComponentInChildren<Animator>();

        if (armorAnimator)
        { 
            armorAnimator.SetTrigger(BREAK_TRIGGER);
        }

        m_ArmorFX.FadeAndAddToPool();
        m_ArmorFX = null;
        
        m_ArmorLightningFX.FadeAndAddToPool();
        m_ArmorLightningFX = null;

        // The explosion is fire-and-forget: it is parented, faded with 2.5, and not tracked
        // afterwards.
        PlayingFX lExplosionFX = MonoSingleton<FXManager>.Instance.PlayFX(FXToRDataMapper.Value[EFX.FX_STONE_ARMOR_EXPLODE], 
            m_Controller.VisualReference.OverheadTransform.position, Vector3.zero, 0f, "CombatGeneric", -1f);
        lExplosionFX.transform.parent = m_Controller.VisualReference.OverheadTransform;
        lExplosionFX.transform.rotation = Quaternion.identity;
        lExplosionFX.transform.localScale = Vector3.one;

        lExplosionFX.FadeAndAddToPool(2.5f);

        StopCoroutine(DisplayElectricArc());
        // Set only if the three-second wait ran out before the armor ended.
        if (m_ArmorElectricArcFX != null) {
            m_ArmorElectricArcFX.AddToPool();
            m_ArmorElectricArcFX = null;
        }



        // Cleared before the rebuild timer is added, so the controller is no longer flagged immune
        // when AddStatusEffect runs.
        m_Controller.IsInvincible = false;
        m_Controller.IsImmuneToStatusEffect = false;

        if (m_IsRegenerating) {
            // AddStatusEffect can return null, which the check below handles.
            StoneArmorRebuildTimer rebuildTimer = m_Controller.AddStatusEffect<StoneArmorRebuildTimer>(EPowerColor.NONE);

            StatusEffectData lData = new StatusEffectData();
            lData.m_Duration = TIMER_RESET_DURATION;

            if (rebuildTimer != null) {
                rebuildTimer.Init(lData);
            }
        }

        // Unhook from hit audio callback
        m_Controller.PlayHitAudioObject -= GetHitSFX;

        // The onboarding step is completed each time an armor ends.
        MonoSingleton<OnboardingManager>.Instance.CompleteSingleOnboardingStep(ESingleOnboardingStep.GPIStoneArmor, false);
        base.EffectDone();
    }

    public AudioObject GetHitSFX() {
        // Plays only while invincible, that is, between Init and EffectDone. Otherwise null is
        // returned to the hit-audio event.
        if (m_Controller.IsInvincible) {
            return MonoSingleton<GameAudioManager>.Instance.Play3DSound("StoneArmor_Hit_SFX", transform.position, 0f, 500f);
        }
        return null;
    }

}
