/*
 * Rot variant of a forbidden GPI. It adds a slowing puddle status built from Data to its effect
 * zone. It also overrides the idle FX so that the FX attaches to a knight standing in the zone.
 */
using UnityEngine;
using BelmeZa;

public class ForbiddenGPIRot : ForbiddenGPI
{
    public override void InitForbiddenGPI()
    {
        m_HitSound = "Pool_BattleSuitDamage_SFX";

        base.InitForbiddenGPI();

        AddStatusEffect();
    }

    private void AddStatusEffect()
    {
        RotPuddleEffectData lRotPuddleEffectData = new RotPuddleEffectData();
        lRotPuddleEffectData.m_Frequency = TypedData.m_Frequency;
        lRotPuddleEffectData.m_SlowAdded = TypedData.m_SlowAdded;
        // The data class's m_MaxSlow feeds the effect's m_MaxSlowAdded field.
        lRotPuddleEffectData.m_MaxSlowAdded = TypedData.m_MaxSlow;
        lRotPuddleEffectData.m_StatusClass = typeof(RotPuddleEffect);
        lRotPuddleEffectData.m_PowerColor = EPowerColor.NONE;
        lRotPuddleEffectData.m_Duration = -1.0f;
        lRotPuddleEffectData.m_IsForbiddenGPI = true;

        m_EffectZone.AddStatus(lRotPuddleEffectData);
    }

    //override to show custom idle fx
    protected override void AddIdleFX(CharacterController aChar)
    {
        KnightController lKnight = aChar.GetComponent<KnightController>();

        // Plays only for characters carrying a KnightController, and only while no idle FX is
        // held. A second knight entering does not spawn another one.
        if (m_IdleFX == null && lKnight && !RData.IsNullOrEmpty(Data.m_InGPIIdleFX))
        {
            m_IdleFX = FXManager.Instance.PlayFX(Data.m_InGPIIdleFX);
            m_IdleFX.SetParent(lKnight.transform);

            // Placed at the knight's origin after parenting, so it follows the knight.
            m_IdleFX.gameObject.transform.localPosition = Vector3.zero;
        }
    }
    

    /// <summary>
    /// An "as" cast: null when Data is not ForbiddenGPIRotData, which makes AddStatusEffect throw.
    /// </summary>
    private ForbiddenGPIRotData TypedData
    {
        get
        {
            return Data as ForbiddenGPIRotData;
        }
    }
}
