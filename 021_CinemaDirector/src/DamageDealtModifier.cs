/*
 * Changes the damage a controller deals. Init plays an optional FX parented to the
 * CharacterController. Then, unless the power color is in the ChallengeManager immunity list, it
 * adds the damage multiplier, and for knights it also sets the power element and adds flat damage.
 * EffectDone returns the FX to the pool and subtracts exactly what Init added.
 */
using BelmeZa;
using UnityEngine;

/// <summary>
/// Modifies the chance for the character to deal damage.
/// </summary>
public class DamageDealtModifier : StatusEffect
{
    float mDmgModifier;
    int mFlatDamage;
    BelmeZa.RData m_Fx;
    PlayingFX m_PlayingFX;
    KnightController m_KnightController;
    /// <summary>
    /// True only when Init applied the modifiers. EffectDone reverts only while it is true and then
    /// clears it, so the amounts are never subtracted without having been added.
    /// </summary>
    bool m_BuffAdded;

    public DamageDealtModifier()
    {
    }

    /// <summary>
    /// Initializes the character's damage dealt
    /// based on the chance to do double damage
    /// </summary>
    /// <param name="aData">The data detailing the damage multiplier and flat damage to add.</param>
    public override void Init(StatusEffectData aData)
    {
        base.Init(aData);
        m_BuffAdded = false;

        DamageDealtModifierEffectData lTypedData = aData as DamageDealtModifierEffectData;
        mDmgModifier = lTypedData.DamageMultiplier;
        mFlatDamage = lTypedData.m_FlatDamage;
        m_Fx = lTypedData.m_StatusEffectFX;

        // Playing the visual FX
        if (m_Fx != null)
        { 
            // The FX lives for Duration, and Duration minus FadeTime is passed too; for example,
            // 10 and 2 give 8.
            m_PlayingFX = MonoSingleton<FXManager>.Instance.PlayFX(m_Fx, lTypedData.m_Duration, lTypedData.m_PoolName, lTypedData.m_Duration - lTypedData.m_FadeTime, false);
            m_PlayingFX.transform.parent = GetComponent<CharacterController>().transform;
            m_PlayingFX.transform.localPosition = Vector3.zero;

            if (aData.m_FXColorList != null)
            {
                m_PlayingFX.GetComponentInChildren<FXStartColor>().SetColor(aData.m_FXColorList);
            }
        }
        
        // Immunity is checked against the ChallengeManager's list, not against the controller.
        if (m_Controller != null && !MonoSingleton<ChallengeManager>.Instance.IsColorInImmunityList(lTypedData.m_PowerColor))
        {
            m_BuffAdded = true;
            if(m_Controller.IsKnight())
            {
                m_KnightController = m_Controller as KnightController;
                m_KnightController.m_PowerElement = lTypedData.m_PowerElement;
                m_KnightController.AddFlatDamage(mFlatDamage);
            }

            // EffectDone passes the negated value, so this change is undone by adding its
            // opposite.
            m_Controller.AddDealtDamageMultiplier(mDmgModifier); 
        }
        
    }

    /// <summary>
    /// Called right before before the effect is destroyed.
    /// </summary>
    protected override void EffectDone()
    {
        if (m_PlayingFX != null)
        {
            m_PlayingFX.AddToPool();
            m_PlayingFX = null;
        }
        
        if (m_Controller != null && m_BuffAdded)
        {
            // This is set only when Init took the knight branch, and it clears the power element
            // Init assigned.
            if (m_KnightController != null)
            {
                m_KnightController.m_PowerElement = null;
            }

            m_Controller.AddDealtDamageMultiplier(-mDmgModifier);
            // Mirrors Init's knight branch to remove the same flat damage.
            if (m_Controller.IsKnight())
            {
                m_KnightController = m_Controller as KnightController;
                m_KnightController.AddFlatDamage(-mFlatDamage);
            }
            m_BuffAdded = false;
        }
        base.EffectDone();
    }
}
