/*
 * A weapon power that, on activation, plays a coloured FX at the caster, plays a 3D sound at each
 * target it hits, and picks each new target at random among the enemies in range of the caster.
 */
using UnityEngine;

public class BroomOfDoomPower : AbstractWeaponPower
{
    private BroomOfDoomData mTypedPowerData;

    public override void Cast()
    {
        // The typed data is cached before base.Cast, so it is ready for UnleashPower, OnWeaponHit
        // and GetNewTarget.
        mTypedPowerData = mPowerData.SpecificData as BroomOfDoomData;

        base.Cast();
    }

    public override void UnleashPower()
    {
        base.UnleashPower();

        PlayPowerFX(mTypedPowerData.m_ActivationFX, mCaster.transform.position, Vector3.forward, mTypedPowerData.m_ActivationFXDuration, mTypedPowerData.m_ActivationFXFadeTime, false)
        .GetComponent<FXStartColor>().SetColor(mTypedPowerData.m_ActivationColor);
    }

    protected override void OnWeaponHit(CharacterController aHitTarget)
    {
        base.OnWeaponHit(aHitTarget);

        BelmeZa.MonoSingleton<GameAudioManager>.Instance.Play3DSound(
            mTypedPowerData.m_SfxHitLinkage,
            aHitTarget.transform.position,
            0,
            500
        );
    }

    protected override CharacterController GetNewTarget()
    {
        return CombatEnemyUtil.GetRandomEnemyInRange(mCaster.transform.position, mTypedPowerData.m_AttackRange, null);
    }
}
