/*
 * Grants the caster a timed damage boost with matching visuals and sound. Cast stores the typed
 * settings and hands UnleashPower to the caster as the callback to run when casting completes.
 * UnleashPower picks the knight's weapon glow, starts a looping 2D sound and adds a damage-dealt
 * status effect. It then attaches a weapon glow to the weapon bone and an aura to the caster's
 * visual transform, both living for the duration plus the particle fade time. ManagePowerDone
 * stops the sound, ends the status effect early only on cancel, and turns off the weapon trail, so
 * it relies on m_WeaponFXGO having been set by UnleashPower.
 */
using UnityEngine;

public class MightinessPower : Power
{
    /// <summary>
    /// Particle systems found under the weapon glow; filled by SetWeaponFXColor.
    /// </summary>
    ParticleSystem[] m_ParticleSystems;

    MightinessData                  m_TypedPowerData;
    GameObject                      m_Aura;
    GameObject                      m_WeaponFXGO;
    /// <summary>
    /// Chosen by SetCurrentKnightFX; for a knight type outside its switch it keeps its previous
    /// value, which on first use is the enum's default.
    /// </summary>
    EFX                             m_CurrentWeapFX;
    DamageDealtModifier 			m_DamageDealtModifier;

    AudioObject                     m_LoopSFX;

    public override void Cast()
    {
        m_TypedPowerData = mPowerData.SpecificData as MightinessData;
        mCaster.CastPower(mPowerData.PowerID, UnleashPower);
    }

    public override void UnleashPower() 
    {
        base.UnleashPower();

        SetCurrentKnightFX();

        m_LoopSFX = BelmeZa.MonoSingleton<GameAudioManager>.Instance.Play2DSound("Power_Mightiness", 1f, 0f);
        // The modifier is only initialised when AddStatusEffect returns an instance; it then
        // carries the flat damage and the attack-power-scaled multiplier for GetDuration().
        m_DamageDealtModifier = mCaster.AddStatusEffect<DamageDealtModifier>(mPowerData.PowerColor, true); 


        if (m_DamageDealtModifier != null) {
            DamageDealtModifierEffectData damageDealtData = new DamageDealtModifierEffectData();
            damageDealtData.m_Duration = GetDuration();
            damageDealtData.m_FlatDamage = m_TypedPowerData.m_ImproveDamageFlatBaseDamage;
            damageDealtData.DamageMultiplier = GetEffect(m_TypedPowerData.m_ImproveDamageAttackPowerPercent);
            damageDealtData.m_PowerColor = mPowerData.PowerColor;
            damageDealtData.m_PowerElement = mPowerData.m_PowerElement;
            m_DamageDealtModifier.Init(damageDealtData);
        }   

        // Spawn out the weaponFX
        m_WeaponFXGO = PlayPowerFX(m_CurrentWeapFX, mCaster.GetWeaponBone().position, 
                                 Vector3.zero, GetDuration() + m_TypedPowerData.m_WaitingTimeFadeParticules, GetDuration(), m_TypedPowerData.m_WantDissolveSpawnIn).gameObject;
        // Parenting to the weapon bone and zeroing local position and rotation makes the glow
        // follow the weapon instead of staying where it spawned.
        m_WeaponFXGO.transform.SetParent(mCaster.GetWeaponBone().transform);
        m_WeaponFXGO.transform.localPosition = Vector3.zero;
        m_WeaponFXGO.transform.localEulerAngles = Vector3.zero;

        // Every MeleeWeaponTrail access here, in SetWeaponFXColor and in ManagePowerDone is
        // skipped for Aaron.
        if (mCaster.GetKnightType() != EKnightType.Aaron) {
            m_WeaponFXGO.GetComponent<MeleeWeaponTrail>().enabled = true;
        }

        SetWeaponFXColor();
        
        // Spawn out the Aura
        m_Aura = PlayPowerFX(m_TypedPowerData.m_FXAura, mCaster.VisualTransform.position, 
                                 Vector3.zero, GetDuration() + m_TypedPowerData.m_WaitingTimeFadeParticules, GetDuration(), false).gameObject;
        m_Aura.transform.SetParent(mCaster.VisualTransform);
    }

    void SetCurrentKnightFX()
    {
        switch (mCaster.GetKnightType()) {
            case EKnightType.Clay:
            {
                m_CurrentWeapFX = EFX.CLAY_YELLOW_WEAPON_GLOW;
                break;
            }
            case EKnightType.Macy:
            {
                m_CurrentWeapFX = EFX.MACY_YELLOW_WEAPON_GLOW;
                break;
            }
            case EKnightType.Aaron:
            {
                m_CurrentWeapFX = EFX.AARON_YELLOW_WEAPON_GLOW;
                break;
            }
            case EKnightType.Lance:
            {
                m_CurrentWeapFX = EFX.LANCE_YELLOW_WEAPON_GLOW;
                break;
            }
            case EKnightType.Axl:
            {
                m_CurrentWeapFX = EFX.AXL_YELLOW_WEAPON_GLOW;
                break;
            }
            default:
            {
                break;
            }
        }
    }

    void SetWeaponFXColor()
    {
         // Every trail color and every child particle start color is overwritten with the single
         // m_WeaponFXColor from the settings.
         m_ParticleSystems = m_WeaponFXGO.GetComponentsInChildren<ParticleSystem>();

        if (mCaster.GetKnightType() != EKnightType.Aaron) {
            MeleeWeaponTrail mwt = m_WeaponFXGO.GetComponent<MeleeWeaponTrail>();
            Color[] colors = mwt._colors;
            for (int i = 0; i < colors.Length; i++) {
                colors[i] = m_TypedPowerData.m_WeaponFXColor;
            }
            mwt._colors = colors;
        }

        for (int i = 0; i < m_ParticleSystems.Length; i++)
        {
            // MainModule is a struct, but setting its properties writes through to the particle
            // system, so it needs no reassignment.
            ParticleSystem.MainModule psMain = m_ParticleSystems[i].main;
            psMain.startColor = m_TypedPowerData.m_WeaponFXColor;
        }
    }
        

	protected override void ManagePowerDone(bool a_IsPowerCanceled)
    {
        if (m_LoopSFX != null) {
                m_LoopSFX.Stop();
        }

        if (mCaster != null) 
        {
            // On a normal end the modifier is left to expire by its own duration; on cancel it is
            // ended at once and the reference dropped. The bool test uses Unity's object check,
            // which is false for a destroyed modifier.
            if(a_IsPowerCanceled && m_DamageDealtModifier)
            {
                m_DamageDealtModifier.EndEffect();  
                m_DamageDealtModifier = null;        
            }

            if (mCaster.GetKnightType() != EKnightType.Aaron)
            {
                m_WeaponFXGO.GetComponent<MeleeWeaponTrail>().enabled = false;
            }

        }
    }
}
