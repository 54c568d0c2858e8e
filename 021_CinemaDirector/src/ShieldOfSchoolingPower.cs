/*
 * Grants the caster a damage-reduction effect for the rest of the power's duration. The shield FX
 * appears first and the effect follows a fixed delay later. Cast writes the caster into the shared
 * data so the shield FX can follow them.
 */
using UnityEngine;
using System.Collections;
using BelmeZa;

public class ShieldOfSchoolingPower : Power
{
    private const string POWER_SOUND = "Power_ShieldOfSchooling";
    /// <summary>
    /// Seconds between spawning the shield FX and applying the damage-reduction effect.
    /// </summary>
    private const float WAIT_ACTIVATION_TIME = 2f;

    private ShieldOfSchoolingData m_TypedPowerData;
    private PlayingFX m_Shield;

    public override void Cast()
    {
        m_TypedPowerData = mPowerData.SpecificData as ShieldOfSchoolingData;
        mCaster.CastPower(mPowerData.PowerID, UnleashPower);

        // ShieldOfSchoolingShieldFX reads this field every frame to follow the caster.
        m_TypedPowerData.m_Caster = mCaster;
    }

    public override void UnleashPower()
    {
        base.UnleashPower();

        GameAudioManager.Instance.Play3DSoundWithParent(POWER_SOUND, mCaster.transform, 1f, GetDuration());
        StartCoroutine(WaitAndActivate());
    }

    private void AugmentDef()
    {
        // A null result skips the whole setup. The modifier is negated before use: if GetEffect
        // returns 0.3, DamageReduction is set to -0.3.
        ReceivedDamageModifierEffect shieldOfSchoolingEffect = mCaster.AddStatusEffect<ReceivedDamageModifierEffect>(mPowerData.PowerColor, false);
        if (shieldOfSchoolingEffect != null)
        {
            float defenseModifier = -GetEffect(m_TypedPowerData.m_DefenseModifier);

            ReceivedDamageModifierEffectData data = new ReceivedDamageModifierEffectData();
            data.DamageReduction = defenseModifier;
            // Using the power's remaining time makes the effect expire with the power, however
            // late it was applied.
            data.m_Duration = PowerActivationManager.Instance.RemainingTime;
            data.m_StatusClass = typeof(ReceivedDamageModifierEffect);
            data.m_PowerColor = mPowerData.PowerColor;
            data.m_PowerElement = mPowerData.m_PowerElement;

            shieldOfSchoolingEffect.Init(data);
        }
    }

    /// <summary>
    /// Because ManagePowerDone stops this coroutine, a power that ends within the first 2 seconds
    /// shows the shield FX but never applies the effect.
    /// </summary>
    private IEnumerator WaitAndActivate()
    {
        m_Shield = PlayPowerFX(m_TypedPowerData.m_ShieldFX, mCaster.transform.position, Vector3.zero, GetDuration() + m_TypedPowerData.m_WaitingTimeFadeParticules, GetDuration());
        m_Shield.GetComponent<ShieldOfSchoolingShieldFX>().Init(m_TypedPowerData);

        yield return new WaitForSeconds(WAIT_ACTIVATION_TIME);

        AugmentDef();
    }

    protected override void ManagePowerDone(bool a_IsPowerCanceled)
    {
        StopAllCoroutines();
    }
}
