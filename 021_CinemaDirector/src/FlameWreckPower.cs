/*
 * Sets the caster's weapon on fire for the power's duration. Cast reads the typed data, registers
 * UnleashPower, picks the weapon effect for the knight type and subscribes OnAttack to the
 * caster's hits. UnleashPower then attaches an aura, a hammer and a weapon effect, and adds a
 * damage bonus status. SetCurrentKnightFX has to run before AddWeaponFX, which plays
 * m_CurrentWeapFX. Each hit plays a sound at the enemy and the hammer's animation. ManagePowerDone
 * unsubscribes, turns the trails off and restores Aaron's projectiles.
 */
using BelmeZa;
using UnityEngine;

/// <summary>
/// FlameWreck power
/// 
/// -----How to use-----
/// Add the power to the KnightController PowerList
/// </summary>
public class FlameWreckPower : Power
{
    private const string POWER_SOUND = "Power_FlameWreck";
    private const string HIT_SOUND = "FlameWreck_Hit";
    private const string POOL_NAME = "Power";

    private FlameWreckData m_TypedPowerData;
    /// <summary>
    /// Weapon effect chosen by knight type in SetCurrentKnightFX.
    /// </summary>
    private RData m_CurrentWeapFX;
    private PlayingFX m_AuraFX;
    private PlayingFX m_WeaponFX;
    private PlayingFX m_HammerFX;
    /// <summary>
    /// Status effect that shows the impact effect on melee hits while the power lasts.
    /// </summary>
    private MeleeHitVisualModifier m_FXModifier;

    public FlameWreckPower()
    {
    }

    public override void Cast()
    {
        m_TypedPowerData = mPowerData.SpecificData as FlameWreckData;
        mCaster.CastPower(mPowerData.PowerID, UnleashPower);
        SetCurrentKnightFX();
        // OnAttack is subscribed here at cast time, and ManagePowerDone removes it.
        mCaster.OnHitEnemy += OnAttack;
    }

    public override void UnleashPower()
    {
        base.UnleashPower();

        MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(POWER_SOUND, mCaster.transform);

        AddAuraFX();
        AddHammerFX();
        AddWeaponFX();
        SetFireDamageStatus();
    }

    private void SetCurrentKnightFX()
    {
        // Knight types not listed leave m_CurrentWeapFX as it was.
        switch (mCaster.GetKnightType())
        {
            case EKnightType.Clay:
                m_CurrentWeapFX = m_TypedPowerData.m_ClayWeapFX;
                break;
            case EKnightType.Macy:
                m_CurrentWeapFX = m_TypedPowerData.m_MacyWeapFX; 
                break;
            case EKnightType.Aaron:
                m_CurrentWeapFX = m_TypedPowerData.m_AaronWeapFX; 

                // Aaron's shots also switch to the fireball effect from the Power pool, and
                // ManagePowerDone undoes this.
                AaronCharacterController controller = mCaster as AaronCharacterController;
                controller.ChangeAaronProjectileFX(m_TypedPowerData.m_FireBallFX, POOL_NAME);
                break;
            case EKnightType.Lance:
                m_CurrentWeapFX = m_TypedPowerData.m_LanceWeapFX; 
                break;
            case EKnightType.Axl:
                m_CurrentWeapFX = m_TypedPowerData.m_AxelWeapFX; 
                break;
        }
    }

    private void SetFireDamageStatus()
    {
        // AddStatusEffect can return null, and the bonus is set up only when it doesn't.
        DamageDealtModifier damageModifier = mCaster.AddStatusEffect<DamageDealtModifier>(mPowerData.PowerColor);
        if (damageModifier != null)
        {
            DamageDealtModifierEffectData data = new DamageDealtModifierEffectData();
            data.m_Duration = GetDuration();
            data.m_StatusEffectFX = m_TypedPowerData.m_ImpactFX;
            data.m_PoolName = POOL_NAME;
            // The attack-power fraction goes through GetEffect, while the flat damage is copied as
            // is.
            data.DamageMultiplier = GetEffect(m_TypedPowerData.m_AttackPowerPercent);
            data.m_FlatDamage = m_TypedPowerData.m_FlatDamage;
            data.m_StatusClass = typeof(DamageDealtModifier);
            data.m_PowerColor = mPowerData.PowerColor;
            data.m_PowerElement = mPowerData.m_PowerElement;

            damageModifier.Init(data);
        }
    }

    private void AddWeaponFX()
    {
        // The effect's timing is the power duration plus the particle fade wait, so particles can
        // fade after the power ends.
        m_WeaponFX = PlayPowerFX(m_CurrentWeapFX, mCaster.GetWeaponBone().position, Vector3.zero, GetDuration()+m_TypedPowerData.m_WaitingTimeFadeParticules, GetDuration(), m_TypedPowerData.m_WantDissolveSpawnIn);
        // Parenting to the weapon bone with zeroed local position and rotation keeps the effect on
        // the weapon as it swings.
        m_WeaponFX.SetParent(mCaster.GetWeaponBone().transform);
        m_WeaponFX.transform.localPosition = Vector3.zero;
        m_WeaponFX.transform.localEulerAngles = Vector3.zero;
        m_WeaponFX.GetComponent<MeleeWeaponTrail>().enabled = true;

        // A second status, lasting as long as the damage bonus, adds the impact effect to melee
        // hits.
        m_FXModifier = mCaster.AddStatusEffect<MeleeHitVisualModifier>(mPowerData.PowerColor);
        if(m_FXModifier != null)
        {
          MeleeHitVisualModifierEffectData data = new MeleeHitVisualModifierEffectData();
          data.m_Caster = mCaster;
          data.m_Duration = GetDuration();
          data.VisualFX = m_TypedPowerData.m_ImpactFX;
          data.PoolName = POOL_NAME;
          data.m_StatusClass = typeof(MeleeHitVisualModifier);
          data.m_PowerColor = mPowerData.PowerColor;
          data.m_PowerElement = mPowerData.m_PowerElement;

          m_FXModifier.Init(data);
        }
    }

    private void AddHammerFX()
    {
        m_HammerFX = PlayPowerFX(m_TypedPowerData.m_HammerFX, mCaster.transform.position, Vector3.zero, GetDuration() + m_TypedPowerData.m_WaitingTimeFadeParticules, GetDuration(), m_TypedPowerData.m_WantDissolveSpawnIn);
      
        // The trail is looked up among children because it sits below the hammer effect's root.
        m_HammerFX.GetComponentInChildren<MeleeWeaponTrail>().enabled = true;
        m_HammerFX.transform.rotation = mCaster.transform.rotation;
        // The rotation is copied before parenting, so the hammer starts out facing the caster's
        // way.
        m_HammerFX.SetParent(mCaster.transform);
    }

    private void AddAuraFX()
    {
        // The aura is passed false for the dissolve flag, unlike the hammer and weapon effects.
        m_AuraFX = PlayPowerFX(m_TypedPowerData.m_AuraFX, mCaster.transform.position, Vector3.zero, GetDuration() + m_TypedPowerData.m_WaitingTimeFadeParticules, GetDuration(), false);
        m_AuraFX.SetParent(mCaster.transform);
    }

    private void OnAttack(GameObject a_Obj, HitData a_Damage)
    {
		MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(HIT_SOUND, a_Obj.transform);
        // Uses the hammer effect created in AddHammerFX and replays its animation on each hit.
        m_HammerFX.GetComponentInChildren<Animation>().Play();
    }
    
    protected override void ManagePowerDone(bool a_IsPowerCanceled)
    {
        // Unity's bool check is false for a destroyed caster as well as a null one.
        if(mCaster)
        {
            mCaster.OnHitEnemy -= OnAttack;
        }    

        if(m_WeaponFX)
        {
            m_WeaponFX.GetComponent<MeleeWeaponTrail>().enabled = false;
            // Passing true finds the hammer trail even if its object is inactive.
            m_HammerFX.GetComponentInChildren<MeleeWeaponTrail>(true).enabled = false;
        }

        // Reverses the projectile swap done for Aaron in SetCurrentKnightFX.
        if(mCaster && mCaster.GetKnightType() == EKnightType.Aaron)
        {
            AaronCharacterController controller = mCaster as AaronCharacterController;
            controller.ResetAaronProjectileFX();
        }
    }
}
