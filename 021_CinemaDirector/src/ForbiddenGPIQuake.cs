/*
 * Quake variant of a forbidden GPI. It sets its hit sound, runs the base setup, then attaches a
 * permanent quake status to its effect zone. The status is built from the quake tuning in Data.
 */
using UnityEngine;
using BelmeZa;

public class ForbiddenGPIQuake : ForbiddenGPI
{
    public override void InitForbiddenGPI()
    {
        // Assigned before base.InitForbiddenGPI so the value is already in place while the base
        // setup runs.
        m_HitSound = "Pool_BattleSuitDamage_SFX";

        base.InitForbiddenGPI();

        AddStatusEffect();
    }

    private void AddStatusEffect()
    {
        QuakeGPIEffectData lQuakeGPIEffectData = new QuakeGPIEffectData();
        lQuakeGPIEffectData.m_QuakeSound = "QuakeCameraShake_SFX";
        lQuakeGPIEffectData.m_IncreaseSpeed = TypedData.m_IncreaseSpeed;
        lQuakeGPIEffectData.m_StunDuration = TypedData.m_StunDuration;
        lQuakeGPIEffectData.m_QuakeFallChanceInterval = TypedData.m_QuakeFallChanceInterval;
        lQuakeGPIEffectData.m_Geyser = TypedData.m_Geyser;
        // The status class is given as a type on the data, so the effect zone chooses what to
        // build from this field.
        lQuakeGPIEffectData.m_StatusClass = typeof(QuakeGPIEffect);
        lQuakeGPIEffectData.m_PowerColor = EPowerColor.NONE;
        lQuakeGPIEffectData.m_Duration = -1.0f;
        lQuakeGPIEffectData.m_IsForbiddenGPI = true;

        m_EffectZone.AddStatus(lQuakeGPIEffectData);
    }

    /// <summary>
    /// An "as" cast: it yields null when Data is not a ForbiddenGPIQuakeData, and AddStatusEffect
    /// would then throw on the first field read.
    /// </summary>
    private ForbiddenGPIQuakeData TypedData
    {
        get
        {
            return Data as ForbiddenGPIQuakeData;
        }
    }
}
