/*
 * Init applies the move speed change, the optional icon and the optional FX from a
 * ChangeMoveSpeedEffectData. EffectDone removes each of them before the base ends the effect,
 * using the values kept at Init.
 */
using UnityEngine;
using BelmeZa;

/// <summary>
/// Adds SpeedMultiplier to the holder's move speed for the effect's duration, with its icon and FX,
/// and takes it back when it ends.
/// </summary>
public class ChangeMoveSpeedEffect : StatusEffect
{
    private float m_SpeedToAdd;
    private EFX m_Icon;
    private string m_IconPoolName;
    private PlayingFX m_FX;

    public override void Init(StatusEffectData aData)
    {
        base.Init(aData);
        ChangeMoveSpeedEffectData lData = aData as ChangeMoveSpeedEffectData;
        m_SpeedToAdd = lData.SpeedMultiplier;
        m_Icon = lData.m_Icon;
        m_IconPoolName = lData.m_PoolName;
        m_Controller.ChangeMoveSpeed(m_SpeedToAdd);

        if (m_Icon != EFX.NONE)
        {
            m_Controller.AddIcon(m_Icon, m_IconPoolName);
        }
        if (!RData.IsNullOrEmpty(lData.m_StatusEffectFX))
        {
            m_FX = MonoSingleton<FXManager>.Instance.PlayFX(lData.m_StatusEffectFX, transform.position, Vector3.up, 0, lData.m_PoolName);
            // Parented keeping its world position, so it stays where it was spawned, at the
            // holder's position, and then follows the holder.
            m_FX.transform.SetParent(transform, true);
        }
    }

    protected override void EffectDone()
    {
        if (m_FX != null)
        {
            m_FX.AddToPool();
            m_FX = null;
        }
        if (m_Icon != EFX.NONE)
        {
            m_Controller.RemoveIcon(m_Icon, m_IconPoolName);
        }
        // The stored amount is negated, undoing the exact change made at Init.
        m_Controller.ChangeMoveSpeed(-m_SpeedToAdd);
        base.EffectDone();
    }
}
