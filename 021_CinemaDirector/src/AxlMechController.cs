/*
 * Fixes the knight type as AxlMech and supplies its sounds: each of the four sound overrides asks
 * the AudioManager singleton to play one fixed clip name at this object's transform, passing
 * identical trailing arguments for every clip; none keeps state.
 */
using UnityEngine;
using BelmeZa;

public class AxlMechController : MechController
{
    public override EKnightType GetKnightType()
    {
        return EKnightType.AxlMech;
    }

    public override void PlayFlourishSound()
    {
        MonoSingleton<BelmeZa.AudioManager>.Instance.PlaySound("AxlBattleSuit_SwordSpin_SFX", transform, 1.0f, 0, 0);
    }

    protected override void PlayEntrySound()
    {
        MonoSingleton<BelmeZa.AudioManager>.Instance.PlaySound("AxlBattleSuit_Enter_SFX", transform, 1.0f, 0, 0);
    }

    protected override void PlayExitSound()
    {
        MonoSingleton<BelmeZa.AudioManager>.Instance.PlaySound("AxlBattleSuit_Exit_SFX", transform, 1.0f, 0, 0);
    }

    protected override void PlayAttackSound()
    {
        MonoSingleton<BelmeZa.AudioManager>.Instance.PlaySound("AxlMech_Attack_SFX", transform, 1.0f, 0, 0);
    }
}
