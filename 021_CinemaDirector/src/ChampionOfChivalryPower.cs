/*
 * Implements a power that buffs the caster's damage and critical hits for the power's duration,
 * with matching visual and sound effects. Cast must run first: it reads the typed data and picks
 * the weapon glow for the knight type, and it hands UnleashPower to the caster's cast animation as
 * its callback. UnleashPower starts a looping sound, adds a damage buff and a critical buff to the
 * caster, and spawns two crossing-sword effects on the caster and a glow on the weapon bone.
 * Update holds the caster effects level each frame. ManagePowerDone ends the two buffs, detaches
 * the caster effects and stops the sound.
 */
using UnityEngine;
using BelmeZa;

/// <summary>
/// Gives the player bonus damage and critical buffs.
/// </summary>

public class ChampionOfChivalryPower : Power
{
    private const string POWER_SOUND = "Power_ChampionOfChivalry";
    private const string SWORDS_CROSSING_SOUND = "ChampionOfChivalry_SwordsCrossing";

    #region Member variables

    // VFX

    private ParticleSystem[] m_ParticleSystems;

    /// <summary>
    /// Spawned in ActivateSwords and parented to the caster. Update resets its rotation each frame,
    /// and ManagePowerDone unparents it.
    /// </summary>
    private PlayingFX m_ActivateFXGO = null;

    /// <summary>
    /// Set in ActivateSwords together with m_ActivateFXGO, so Update can use it whenever
    /// m_ActivateFXGO is set.
    /// </summary>
    private PlayingFX m_SwordsCrossedFXGO = null;

    /// <summary>
    /// Glow parented to the weapon bone, with a zeroed local offset and rotation.
    /// </summary>
    private PlayingFX m_WeaponFXGO;

    /// <summary>
    /// Chosen in Cast by InitWeapon. A knight type with no case keeps the enum's default value.
    /// </summary>
    private EFX m_WeaponFX;

    /// <summary>
    /// The completion callback clears this, so ManagePowerDone only stops a sound that is still
    /// playing.
    /// </summary>
    private AudioObject m_LoopingSFX = null;

    /// <summary>
    /// Null when SpecificData is not a ChampionOfChivalryData, because of the "as" cast. Every
    /// unleash helper dereferences it.
    /// </summary>
    private ChampionOfChivalryData mTypedPowerData;

    // Buffs & Debuffs
    private DamageDealtModifier m_DamageDealtModifier = null;
    /// <summary>
    /// Both buffs are kept so ManagePowerDone can end the ones this power added.
    /// </summary>
    private CriticalModifierEffect m_CriticalModifierEffect = null;

    #endregion

    #region Cast Method

    /// <summary>
    /// Prepare for unleash the power
    /// </summary>
    public override void Cast()
    {
        // This must run before UnleashPower, because every helper it calls reads this field.
        mTypedPowerData = this.mPowerData.SpecificData as ChampionOfChivalryData;

        // Prepare to casting animation
        this.mCaster.CastPower(this.mPowerData.PowerID, UnleashPower);

        // init right FX for weapon
        InitWeapon();
    }

    #endregion

    #region Unleash Method

    public override void UnleashPower()
    {
        base.UnleashPower();
        // Playing FX and animation
        m_LoopingSFX = MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(POWER_SOUND, this.mCaster.transform, 1.0f);
        // Play3DSoundWithParent can return null. In that case no callback is set and m_LoopingSFX
        // stays null.
        if (m_LoopingSFX != null)
        {
            m_LoopingSFX.SetPlayingCompleteCallback((IAudioObject aAudioObject) =>
            {
                m_LoopingSFX = null;
            });
        }

        // The damage buff is set up first, then the sword effects and the weapon glow, and the
        // critical buff last. SetWeaponFX depends on m_WeaponFX, which was chosen earlier in Cast.
        AddDamageModifier();
        ActivateSwords();
        SetWeaponFX();
        SetBuffs();
    }


    #endregion

    #region Update

    void Update()
    {
        //Prevent the FX from being tilted along with the player
        if (m_ActivateFXGO)
        {
            // Assigning a world rotation of zero cancels the caster's tilt even though the effect
            // is parented to the caster.
            m_ActivateFXGO.transform.rotation = Quaternion.Euler(0, 0, 0);
            m_SwordsCrossedFXGO.transform.rotation = Quaternion.Euler(0, 0, 0);
        }
    }

    #endregion

    #region Private Methods

    /// <summary>
    /// Prepare power to play particles of the right character
    /// </summary>
    private void InitWeapon()
    {
        // The switch has no default case, so any other knight type leaves m_WeaponFX unchanged.
        switch (this.mCaster.GetKnightType())
        {
            case EKnightType.Clay: m_WeaponFX = EFX.CLAY_YELLOW_WEAPON_GLOW; break;
            case EKnightType.Macy: m_WeaponFX = EFX.MACY_YELLOW_WEAPON_GLOW; break;
            case EKnightType.Aaron: m_WeaponFX = EFX.AARON_YELLOW_WEAPON_GLOW; break;
            case EKnightType.Lance: m_WeaponFX = EFX.LANCE_YELLOW_WEAPON_GLOW; break;
            case EKnightType.Axl: m_WeaponFX = EFX.AXL_YELLOW_WEAPON_GLOW; break;
        }
    }


    /// <summary>
    /// Activate the crossing swords FX
    /// </summary>
    private void ActivateSwords()
    {
        // The effect's maximum time is the duration plus the fade wait. For example, a duration of
        // 10 and a fade of 2 pass 12 here, while 10 is passed separately as the duration.
        float vMaxTime = GetDuration() + mTypedPowerData.m_WaitingTimeFadeParticules;

        m_ActivateFXGO = PlayPowerFX(mTypedPowerData.m_ActivateFX, this.mCaster.transform.position, Vector3.zero, vMaxTime, GetDuration());
        m_SwordsCrossedFXGO = PlayPowerFX(mTypedPowerData.m_SwordsCrossedFX, this.mCaster.transform.position, Vector3.zero, vMaxTime, GetDuration());

        // The effects spawn at the caster's position and are then parented so they follow the
        // caster.
        m_ActivateFXGO.transform.parent = this.mCaster.transform;
        m_SwordsCrossedFXGO.transform.parent = this.mCaster.transform;

        MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(SWORDS_CROSSING_SOUND, this.mCaster.transform, 1.0f);
    }

    /// <summary>
    /// Init weapon FX
    /// </summary>
    private void SetWeaponFX()
    {
        // The glow spawns at the bone, is parented to it, and then has its local position and
        // angles zeroed so it sits exactly on the bone.
        Vector3 weaponPosition = this.mCaster.GetWeaponBone().position;

        float vMaxTime = GetDuration() + mTypedPowerData.m_WaitingTimeFadeParticules;

        m_WeaponFXGO = PlayPowerFX(m_WeaponFX, weaponPosition, Vector3.zero, vMaxTime, GetDuration());
        m_WeaponFXGO.transform.parent = this.mCaster.GetWeaponBone().transform;
        m_WeaponFXGO.transform.localPosition = Vector3.zero;
        m_WeaponFXGO.transform.localEulerAngles = Vector3.zero;

        // Aaron's weapon trail is never enabled. SetWeaponFXColor also skips the trail for Aaron.
        if (mCaster.GetKnightType() != EKnightType.Aaron)
            m_WeaponFXGO.GetComponent<MeleeWeaponTrail>().enabled = true;
        // This must come after m_WeaponFXGO is assigned, because it reads that object's
        // components.
        SetWeaponFXColor();
    }

    /// <summary>
    /// Add bonus damage
    /// </summary>
    private void AddDamageModifier()
    {
        // we first remove the previous buff
        m_DamageDealtModifier = mCaster.GetComponent<DamageDealtModifier>();
        // GetComponent returns only the first DamageDealtModifier. It is ended only when it came
        // from this same caster, so buffs from another caster are kept.
        if (m_DamageDealtModifier != null && m_DamageDealtModifier.Caster == mCaster.gameObject)
        {
            m_DamageDealtModifier.EndEffect();
        }

        //Put a damage buff effect on the caster
        m_DamageDealtModifier = this.mCaster.AddStatusEffect<DamageDealtModifier>(mPowerData.PowerColor, true);
        // AddStatusEffect can return null. Then no damage buff is set up and the field stays null,
        // so ManagePowerDone skips it.
        if (m_DamageDealtModifier != null)
        {
            DamageDealtModifierEffectData powerDamageEffectData = new DamageDealtModifierEffectData()
            {
                m_Caster = mCaster,
                m_Duration = GetDuration(),
                m_FlatDamage = mTypedPowerData.m_FlatDamage,
                m_PowerElement = mPowerData.m_PowerElement,
                m_StatusClass = typeof(DamageDealtModifier)
            };

            m_DamageDealtModifier.Init(powerDamageEffectData);
        }

    }

    /// <summary>
    /// Add a buff to the character
    /// </summary>
    private void SetBuffs()
    {
        //Check if there are already existing Modifer from the same power, if so remove the previous modifier.
        m_CriticalModifierEffect = mCaster.GetComponent<CriticalModifierEffect>();

        // This follows the same rule as the damage buff: only a modifier whose Caster is this
        // caster's object is ended before a new one is added.
        if (m_CriticalModifierEffect != null && m_CriticalModifierEffect.Caster == mCaster.gameObject)
        {
            m_CriticalModifierEffect.EndEffect();
        }

        // The critical damage multiplier and critical chance bonus come from the typed data and
        // last for GetDuration().
        m_CriticalModifierEffect = mCaster.AddStatusEffect<CriticalModifierEffect>(mPowerData.PowerColor, true);
        if (m_CriticalModifierEffect != null)
        {
            CriticalModifierEffectData powerCriticalEffectData = new CriticalModifierEffectData()
            {
                m_Caster = mCaster,
                m_Duration = GetDuration(),
                m_CriticalDamageBonus = mTypedPowerData.m_CritDamageMultiplier,
                CriticalChanceBonus = mTypedPowerData.m_CritChanceModifier,
                m_StatusClass = typeof(CriticalModifierEffect)
            };
            m_CriticalModifierEffect.Init(powerCriticalEffectData);
        }
    }

    /// <summary>
    /// Set the color of the weapon FX
    /// </summary>
    private void SetWeaponFXColor()
    {
        // GetComponentsInChildren also includes a particle system on the root object itself.
        m_ParticleSystems = m_WeaponFXGO.GetComponentsInChildren<ParticleSystem>();
        if (mCaster.GetKnightType() != EKnightType.Aaron)
        {
            MeleeWeaponTrail pMeleeWeaponTrail = m_WeaponFXGO.GetComponent<MeleeWeaponTrail>();
            // Every trail color is overwritten with the same colour, and the array is then
            // assigned back to _colors.
            Color[] pcolors = pMeleeWeaponTrail._colors;
            for (int i = 0; i < pcolors.Length; ++i)
            {
                pcolors[i] = mTypedPowerData.m_WeaponFXColor;
            }
            pMeleeWeaponTrail._colors = pcolors;
        }

        for (int i = 0; i < m_ParticleSystems.Length; i++)
        {
            // MainModule is a struct, but setting startColor on it changes the particle system
            // itself.
            ParticleSystem.MainModule pMain = m_ParticleSystems[i].main;
            pMain.startColor = mTypedPowerData.m_WeaponFXColor;
        }
    }

    /// <summary>
    /// Remove buff and FX
    /// </summary>
    protected override void ManagePowerDone(bool a_IsPowerCanceled)
    {
        // remove owned effects
        if (m_DamageDealtModifier != null)
        {
            // The buff is ended whether or not the power was cancelled, and the field is cleared
            // so it is not ended twice.
            m_DamageDealtModifier.EndEffect();
            m_DamageDealtModifier = null;
        }

        // remove owned effects
        if (m_CriticalModifierEffect != null)
        {
            m_CriticalModifierEffect.EndEffect();
            m_CriticalModifierEffect = null;
        }

        // remove parenting
        if (m_ActivateFXGO != null)
        {
            // Unparenting leaves the effect where it is when the power ends, so it no longer moves
            // with the caster.
            m_ActivateFXGO.transform.parent = null;
        }

        if (m_SwordsCrossedFXGO)
        {
            m_SwordsCrossedFXGO.transform.parent = null;
        }

        if (m_LoopingSFX != null)
            m_LoopingSFX.Stop();
        // This stops any coroutines this component has started.
        StopAllCoroutines();
    }
    #endregion
}
