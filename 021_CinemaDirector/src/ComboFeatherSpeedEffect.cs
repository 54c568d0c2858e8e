using UnityEngine;

/// <summary>
/// Applies the Speed/Cooldown increase effect
/// </summary>
public class ComboFeatherSpeedEffect : StatusEffect
{
    /// <summary>
    /// Reference to the outcome data
    /// </summary>
    public FeatherOutcomeData m_PData;

    /// <summary>
    /// Reference to the mech cooldown for actually editing the cooldown value
    /// </summary>
    private MechCooldown m_MechCooldown;

    public ComboFeatherSpeedEffect()
    {
    }

    /// <summary>
    /// Pass initialization info, increasing speed and dash cooldown
    /// </summary>
    /// <param name="aStatusData"></param>
    public override void Init(StatusEffectData aStatusData)
    {
        base.Init(aStatusData);

        // m_PData has to be assigned before Init is called, because this data is not taken from
        // aStatusData.
        m_Controller.ChangeMoveSpeed(m_PData.m_MovementSpeedModifier, true);
        m_MechCooldown = m_Controller.GetComponent<MechCooldown>();
        // This assumes the controller has a MechCooldown. EffectDone checks for null, but this
        // line does not.
        m_MechCooldown.SetOverrideDashCooldown(m_PData.m_DashCooldown);
    }

    /// <summary>
    /// Revert the movespeed back
    /// </summary>
    protected override void EffectDone()
    {
        // Subtracts exactly what Init added, which keeps stacked speed changes consistent.
        m_Controller.ChangeMoveSpeed(-m_PData.m_MovementSpeedModifier, true);

        if (m_MechCooldown != null)
            m_MechCooldown.ResetOverrideDashCooldown();

        base.EffectDone();
    }
}
