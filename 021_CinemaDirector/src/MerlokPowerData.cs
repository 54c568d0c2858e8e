/*
 * Data for Merlok powers: pacing, intro and camera durations, and aura sound. LinkedMerlokPowers
 * pairs a power with stat and power card bonuses, extra effects, and a preview texture.
 */
using UnityEngine;
using System.Collections.Generic;
using BelmeZa;


public class MerlokPowerData : PowerData
{
    public float m_PauseBetweenPowers;
    public float m_PowerIntroDuration;
    public float m_MerlokCameraDuration;
    public RData m_MerlokCombatCam;
    public string m_AuraSfx = "MerlokGoldenVFX_Loop";
}

[System.Serializable]
public class LinkedMerlokPowers
{
    public EPower LinkedPower;

    public float HP_Bonus;
    public float XP_Bonus;
    public float Attack_Bonus;
    public float Defense_Bonus;
    public float MemoryBitsEarned_Bonus;
    public float Crit_Bonus;
    public float Movement_Bonus;
    public int PowerCardAttackBonus;
    public int PowerCardDefenseBonus;
    public int PowerCardHealBonus;
    public List<EffectAttribute> m_AddedEffectList;
    public RData  m_LinkedPowerTexture_HD;
    public RData  m_LinkedPowerTexture_SD;
    
    /// <summary>
    /// Returns the HD texture when the configured resolution is HD; any other resolution uses the
    /// SD texture.
    /// </summary>
    public RData MerlokTexturePreview
    {  get
        {
            if(ResolutionIglooConfig.Instance.m_CurrentResolution==ResolutionIglooConfig.Resolution.HD)
                return m_LinkedPowerTexture_HD;
            return m_LinkedPowerTexture_SD;
        }
    }
}
