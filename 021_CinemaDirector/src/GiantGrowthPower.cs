/*
 * Runs the growth power. Cast hands UnleashPower to the caster as a callback, and UnleashPower
 * raises hit-strength resistance to maximum and starts a coroutine. That coroutine saves the
 * shield and weapon colours, plays a sound and an effect, adds a growth status, waits 0.8 seconds,
 * and then initialises the status and makes the caster's body, weapon and shield materials glow.
 * ManagePowerDone restores resistance from the knight data, turns the shooting offset back on if
 * it was turned off, and resets the materials from the saved colours.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using BelmeZa;

public class GiantGrowthPower : Power
{
    private GiantGrowthData mTypedPowerData = null;
    /// <summary>
    /// The status is initialised this long after unleash, so its duration is shortened by the same
    /// amount. For example, a 10 second power gives a 9.2 second status.
    /// </summary>
    const float WAIT_BEFORE_GROWTH = 0.8f;

    private Color m_InitialShieldMatColor;
    private Color m_InitialWeaponMatColor;
    private AaronCharacterController m_AaronController;

    public GiantGrowthPower()
    { }

    public override void Cast()
    {
        mTypedPowerData = mPowerData.SpecificData as GiantGrowthData;
        mCaster.CastPower(mPowerData.PowerID, UnleashPower);
    }

    public override void UnleashPower()
    {
        base.UnleashPower();

        this.mCaster.HitStrenghtResistance = EHitStrength.MAX;

        StartCoroutine(ActivateGrowth());
    }

    private IEnumerator ActivateGrowth()
    {
        // The colours are captured before any glow is applied so that StopGlow can restore them.
        // Renderer.materials returns this renderer's own material instances.
        m_InitialShieldMatColor = mCaster.KnightVisualRef.m_ShieldPart.GetComponent<SkinnedMeshRenderer>().materials[0].color;
        m_InitialWeaponMatColor = mCaster.KnightVisualRef.WeaponPart.GetComponent<SkinnedMeshRenderer>().materials[0].color;

        AudioManager.Instance.PlaySound("Power_GiantGrowth", 1.0f, 0.0f, 0.0f);
        // The status is added before the wait but only configured after it. If adding it fails, no
        // status data or glow is applied.
        var growthEffect = this.mCaster.AddStatusEffect<GiantGrowthEffect>(this.mPowerData.PowerColor, true);
        PlayingFX fx = base.PlayPowerFX(mTypedPowerData.m_GrowthFX, this.mCaster.transform.position, Vector3.zero, 1.0f, -1f, false);
        fx.SetParent(this.mCaster.transform);

        yield return new WaitForSeconds(WAIT_BEFORE_GROWTH);

        if(growthEffect != null)
        {
            GiantGrowthEffectData data = new GiantGrowthEffectData();

            data.m_Duration = GetDuration() - WAIT_BEFORE_GROWTH;
            data.m_StatusClass = typeof(GiantGrowthEffect);

            data.m_SpeedMultiplier = mTypedPowerData.m_MoveSpeedMultiplier;
            // Only the damage multiplier goes through GetEffect; the other values are copied
            // unchanged.
            data.m_DamageMultiplier = GetEffect(mTypedPowerData.m_DamageMultiplier);
            data.m_ScaleUpDuration = mTypedPowerData.m_ScaleUpDuration;
            data.m_ScaleDownDuration = mTypedPowerData.m_ScaleDownDuration;
            data.m_BaseFlatDamage = this.mTypedPowerData.m_FlatBaseDamage;
            data.m_NewScale = mTypedPowerData.m_NewScale;
            data.m_GiantStepFX = FXToRDataMapper.GetValue(EFX.GENERICPOUND_DUST);
            data.m_Target = this.mCaster;
            data.m_PowerColor = this.mPowerData.PowerColor;
            data.m_PowerElement = this.mPowerData.m_PowerElement;

            growthEffect.Init(data);

            // The glow runs for the full power duration, not the shortened status duration.
            this.mCaster.AddGlowEffect(false, GetDuration(), GetGlowColor());

            AdjustKnightFullGlowColor();

            PowerGlowShield(GetGlowColor());
        }
    }

    /// <summary>
    /// Sets the full-glow amount on the helmet, chest, base and weapon materials; only the weapon
    /// also gets the knight's glow colour.
    /// </summary>
    private void AdjustKnightFullGlowColor()
    {
        Material tMatHelmet = this.mCaster.KnightVisualRef.m_HelmetPart.GetComponent<SkinnedMeshRenderer>().materials[0];
        Material tMatChest = this.mCaster.KnightVisualRef.ChestPart.GetComponent<SkinnedMeshRenderer>().materials[0];
        Material tMatBase = this.mCaster.KnightVisualRef.m_BasePart.GetComponent<SkinnedMeshRenderer>().materials[0];
        Material tMatWeapon = this.mCaster.KnightVisualRef.WeaponPart.GetComponent<SkinnedMeshRenderer>().materials[0];

        tMatHelmet.SetFloat("_FullGlow",mTypedPowerData.m_fullGlow);
        tMatChest.SetFloat("_FullGlow",mTypedPowerData.m_fullGlow);
        tMatBase.SetFloat("_FullGlow",mTypedPowerData.m_fullGlow);
        tMatWeapon.SetColor("_GlowColor",GetGlowColor());
        tMatWeapon.SetFloat("_FullGlow",mTypedPowerData.m_fullGlow);
    }

    private void PowerGlowShield(Color aColor)
    {
        // The shield uses materials 0 and 1, so its renderer needs at least two. The default alpha
        // of 128 / 255 gives about 0.5.
        Material tMatShield = this.mCaster.KnightVisualRef.m_ShieldPart.GetComponent<SkinnedMeshRenderer>().materials[0];
        Material tMatShieldPanel = this.mCaster.KnightVisualRef.m_ShieldPart.GetComponent<SkinnedMeshRenderer>().materials[1];

        Color tCol = aColor;
        tCol.a = mTypedPowerData.m_SheildAlpha/255;
        tMatShield.SetColor("_Color",tCol);
        tMatShieldPanel.SetColor("_Color",tCol);
    }

    /// <summary>
    /// Undoes both glow steps: the shield materials return to the saved shield colour at full
    /// opacity, full glow drops to zero everywhere, and the weapon glow colour takes the saved
    /// weapon colour.
    /// </summary>
    private void StopGlow()
    {
        Material tMatShield = this.mCaster.KnightVisualRef.m_ShieldPart.GetComponent<SkinnedMeshRenderer>().materials[0];
        Material tMatShieldPanel = this.mCaster.KnightVisualRef.m_ShieldPart.GetComponent<SkinnedMeshRenderer>().materials[1];
        Material tMatHelmet = this.mCaster.KnightVisualRef.m_HelmetPart.GetComponent<SkinnedMeshRenderer>().materials[0];
        Material tMatChest = this.mCaster.KnightVisualRef.ChestPart.GetComponent<SkinnedMeshRenderer>().materials[0];
        Material tMatBase = this.mCaster.KnightVisualRef.m_BasePart.GetComponent<SkinnedMeshRenderer>().materials[0];
        Material tMatWeapon = this.mCaster.KnightVisualRef.WeaponPart.GetComponent<SkinnedMeshRenderer>().materials[0];

        Color tNewCol = m_InitialShieldMatColor;
        tNewCol.a = 1.0f;
        tMatShield.SetColor("_Color", tNewCol);
        tMatShieldPanel.SetColor("_Color", tNewCol);
        tMatHelmet.SetFloat("_FullGlow",0);
        tMatChest.SetFloat("_FullGlow",0);
        tMatBase.SetFloat("_FullGlow",0);
        tMatWeapon.SetFloat("_FullGlow",0);
        tMatWeapon.SetColor("_GlowColor",m_InitialWeaponMatColor);
    }

    /// <summary>
    /// Knight types without a case fall back to blue. For one knight type, each call also turns the
    /// shooting offset off and keeps the controller, so that ManagePowerDone can turn it back on.
    /// This runs three times per activation and sets the same flag each time.
    /// </summary>
    private Color GetGlowColor()
    {
        var col = Color.blue;

        switch(mCaster.GetKnightType())
        {
            case EKnightType.Clay:
                col = mTypedPowerData.m_ClayGlow;
                break;
            case EKnightType.Aaron:
                col = mTypedPowerData.m_AaronGlow;
                // disable aaron's shooting offset
                m_AaronController = mCaster as AaronCharacterController;
                m_AaronController.WantShootingOffset = false;
                break;
            case EKnightType.Axl:
                col = mTypedPowerData.m_AxlGlow;
                break;
            case EKnightType.Macy:
                col = mTypedPowerData.m_MacyGlow;
                break;
            case EKnightType.Lance:
                col = mTypedPowerData.m_LanceGlow;
                break;
        }

        return col;
    }

    /// <summary>
    /// The caster test uses Unity's object check, so resistance is only restored while the caster
    /// still exists. The restored value comes from the knight's data.
    /// </summary>
    protected override void ManagePowerDone(bool a_IsPowerCanceled)
    {
        if(mCaster)
        {
            mCaster.HitStrenghtResistance = this.mCaster.GetKnightData().HitStrengthResistance;
        }

        if(m_AaronController != null)
        {
            // enable aaron's shooting offset
            m_AaronController.WantShootingOffset = true;            
        }
        StopGlow();
    }
}
