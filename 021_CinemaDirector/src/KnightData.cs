/*
 * Knight and mech character data: visuals, voice bank, preload list, combo and charge tuning, hit
 * and switch effects, and per-slot equipment textures. The header groups fields shared by knights
 * and mechs apart from fields used only by knights. The two properties turn the stored first and
 * last names into localized text through the I2 LocalizationManager.
 */
using UnityEngine;
using System.Collections.Generic;
using BelmeZa;
using I2.Loc;


public class KnightData : CharacterData
{
    [Header("KNIGHT/MECH")]
    public RData m_VisualReference ;
	public string m_KnightSpriteName;
	
    public string m_KnightFirstName;
	
    public string m_KnightLastName;
    public LocalizationID m_KnightDescriptionID;
	
    public float CriticalMultiplier;

    public SoundBankVO m_SoundBankVO;
    
    /// <summary>
    /// Each entry pairs an asset reference with a quantity to preload.
    /// </summary>
    public List<PreloadingData> ToPreload;
	
    public RData m_SpecificHitFX;
    public float NormalAttackPowerGain = 1.0f;
    public int ComboCount = 4;
    public float ComboLastHitAttackMultiplier = 2f;

    public float ChargeDelayTime = 0.2f;
	
    public RData m_ArenaHitFX;
    public Color m_Color;

    public RData m_SwitchKnightFX;
    public RData m_SwitchKnightImpactFX;
    public float m_ChargeReadyDelay = 1.5f;

    /// <summary>
    /// Initialized here so the list is never null on a newly created instance.
    /// </summary>
    public List<FXColor> m_FXColor = new List<FXColor>();
    
    [Header("KNIGHT ONLY")]
    public int ChargeAttackMultiplier = 15;
    public float ChargedAttackPowerGain = 1.5f;
    public float m_ChargeAttackHitDelay = 0.05f;
    public bool m_IsUsingChargeAttackCoroutine=true;
    public EquipmentTextureInfo[] m_BaseTextures;
    public EquipmentTextureInfo[] m_ChestTextures;
    public EquipmentTextureInfo[] m_HelmetTextures;
    public EquipmentTextureInfo[] m_WeaponTextures;
    public RData m_BaseMaterialLvl6RData;
    public RData m_HelmetMaterialLvl6RData;
    public RData m_ChestMaterialLvl6RData;

    public string LocalizedFirstName
    {
        // The term key is "Cutscene/Character/" followed by the stored first name; a name "X" is
        // looked up as "Cutscene/Character/X", so the names must match the localization terms.
        get { return LocalizationManager.GetTermTranslation("Cutscene/Character/" + m_KnightFirstName); }
    }
    public string LocalizedLastName
    {
        // Same key scheme as LocalizedFirstName, using the stored last name.
        get { return LocalizationManager.GetTermTranslation("Cutscene/Character/" + m_KnightLastName); }
    }
}
