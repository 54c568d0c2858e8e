/*
 * Init applies the speed change, the optional icon and the optional FX from a
 * ChangeGlobalSpeedEffectData. EffectDone removes each of them before the base ends the effect.
 * The values kept at Init are what let EffectDone undo exactly what was applied.
 */
using UnityEngine;
using BelmeZa;

/// <summary>
/// Adds m_SpeedMultiplier to the holder's global speed (movement and animation) for the effect's
/// duration, with its slow FX and icon, and takes it back when it ends.
/// </summary>
public class ChangeGlobalSpeedEffect : StatusEffect
{
    private float m_SpeedToAdd;
    private EFX m_Icon;
    private string m_IconPoolName;
    private PlayingFX m_SlowFX;

    public override void Init(StatusEffectData aData)
    {
        base.Init(aData);
        // aData must be a ChangeGlobalSpeedEffectData, because 'as' gives null for any other type.
        ChangeGlobalSpeedEffectData lData = aData as ChangeGlobalSpeedEffectData;
        m_SpeedToAdd = lData.m_SpeedMultiplier;
        m_Icon = lData.m_Icon;
        m_IconPoolName = lData.m_PoolName;
        m_Controller.ChangeGlobalSpeed(m_SpeedToAdd);

        if (m_Icon != EFX.NONE)
        {
            m_Controller.AddIcon(m_Icon, m_IconPoolName);
        }
        if (!RData.IsNullOrEmpty(lData.m_SlowFX))
        {
            m_SlowFX = MonoSingleton<FXManager>.Instance.PlayFX(lData.m_SlowFX, transform.position, Vector3.up, 0, lData.m_PoolName);
            // Parented without keeping the world position, so the local position and angles set
            // next place the FX relative to the holder.
            m_SlowFX.transform.SetParent(transform, false);
            m_SlowFX.transform.localPosition = lData.m_SlowFXLocalPosition;
            m_SlowFX.transform.localEulerAngles = lData.m_SlowFXLocalEulerAngle;
        }
    }

    protected override void EffectDone()
    {
        if (m_SlowFX != null)
        {
            m_SlowFX.AddToPool();
            m_SlowFX = null;
        }
        if (m_Icon != EFX.NONE)
        {
            m_Controller.RemoveIcon(m_Icon, m_IconPoolName);
        }
        // Passes the stored amount negated, which is the same value that was given at Init.
        m_Controller.ChangeGlobalSpeed(-m_SpeedToAdd);
        base.EffectDone();
    }
}
