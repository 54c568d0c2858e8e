/*
 * Static hub for power data. It registers each GenericPowerData passed to AddPower in a flat list
 * and a shield-border lookup, records which powers are linked under each Merlok power, and keeps
 * per-color mastered counts. Those counts, plus equipped gem boosts, are scaled into a family
 * level. UpdateBonusLevel turns that level into damage, duration, recharge and effect multipliers
 * before each stat getter reads them. Release filters compare each power's release date with
 * UnbiasedTime unless the bypass flag is set. The rest builds asset paths, bundle keys, sprite
 * names and localized color names from a power's name ID and the current VO language code.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using I2.Loc;
using BelmeZa;
using BelmeZa.Logging;
using BelmeZa.Extension;

/// <summary>
/// Class with functions for power uses
/// </summary>
public class PowerUtil
{
	public static bool m_CanScanLife = false;
    /// <summary>
    /// When true, IsPowerReleased reports every power as released without reading any release date.
    /// </summary>
    public static bool ByPassReleaseDate
    {
        get { return m_ByPassReleasDate; }
        set { m_ByPassReleasDate = value; }
    }

    public static float CONJURATION_DURATION = 3f;
    public static float PHASE_ACTIVATION_DELAY = 0.5f;

    #region PowerLink
    /// <summary>
    /// Maps each Merlok power ID to the powers linked under it. SetLinkedMerlokPower fills it; the
    /// link lookups and GetMasteredPowerCountByColor read it.
    /// </summary>
    private static Dictionary<EPower, List<EPower>> m_MerlokPowerLinks = new Dictionary<EPower, List<EPower>>();
    /// <summary>
    /// Reverse lookup: scans each Merlok entry and returns the first key whose list contains
    /// aPower, in dictionary enumeration order. Returns NONE when no list holds it, including when
    /// no links are registered.
    /// </summary>
    public static EPower GetLinkedMerlokPower(EPower aPower)
    {
        if (m_MerlokPowerLinks.Count == 0)
        {
        }
        foreach (KeyValuePair<EPower, List<EPower>> linkPair in m_MerlokPowerLinks)
        {
            if (linkPair.Value != null)
            {
                for (int linkLoop = 0; linkLoop < linkPair.Value.Count; linkLoop++)
                {
                    if (aPower == linkPair.Value[linkLoop])
                    {
                        return linkPair.Key;
                    }
                }
            }
        }

        return EPower.NONE;
    }

    /// <summary>
    /// Returns the stored list itself, so a caller that edits it changes the registered links; an
    /// unregistered power gets a fresh empty list.
    /// </summary>
    public static List<EPower> GetLinkedPowers(EPower aMerlokPower)
    {
        if (m_MerlokPowerLinks.ContainsKey(aMerlokPower))
        {
            return m_MerlokPowerLinks[aMerlokPower];
        }
        return new List<EPower>();
    }

    /// <summary>
    /// Counts the linked powers the progression manager reports unlocked, or 0 when aMerlokPower
    /// has no links. Example: links [A, B, C] with A and C unlocked gives 2.
    /// </summary>
    public static int GetNumberOfUnlockedLinkedPowers(EPower aMerlokPower)
    {
        List<EPower> linkedPowers = new List<EPower>();
        int numberOfUnlockedLinkedPowers = 0;
        if (m_MerlokPowerLinks.ContainsKey(aMerlokPower))
        {
            linkedPowers = m_MerlokPowerLinks[aMerlokPower];
            for (int linkLoop = 0; linkLoop < linkedPowers.Count; linkLoop++)
            {
                if (MonoSingleton<ProgressionManager>.Instance.PowerProgression.IsPowerUnlocked(linkedPowers[linkLoop]))
                {
                    numberOfUnlockedLinkedPowers++;
                }
            }
        }

        return numberOfUnlockedLinkedPowers;
    }

	/// <summary>
	/// Replaces any earlier link list for this power ID with one built from m_LinkedPowers in
	/// order; duplicate entries are kept.
	/// </summary>
	public static void SetLinkedMerlokPower(GenericPowerData aMerlokPowerData)
	{
        m_MerlokPowerLinks[aMerlokPowerData.PowerID] = new List<EPower>();
		foreach (LinkedMerlokPowers linkedPower in aMerlokPowerData.m_LinkedPowers) 
		{
            m_MerlokPowerLinks[aMerlokPowerData.PowerID].Add(linkedPower.LinkedPower);
		}
	}
	#endregion
	#region PowerLoading

    /// <summary>
    /// Lookup from shield border ID to power data; when two powers share an ID, the later
    /// registration wins.
    /// </summary>
    private static Dictionary<string, GenericPowerData> mPowerDataByShieldBorderID = new Dictionary<string, GenericPowerData>();
    /// <summary>
    /// Holds powers in registration order with no duplicate check, so a power added twice appears
    /// twice in every query that walks this list.
    /// </summary>
    private static List<GenericPowerData> mAllPower = new List<GenericPowerData>();

    /// <summary>
    /// Per-color count of mastered powers, raised only by AddMasteredPower and emptied by
    /// ResetMasteredPowers.
    /// </summary>
    private static Dictionary<EPowerColor, int> mMasteredPowerCount = new Dictionary<EPowerColor, int>();

    /// <summary>
    /// A power with a non-empty ShieldBorderID is registered under it and under its additional IDs.
    /// ALL_UNRELEASED_POWER without one registers only its additional IDs. Any other power without
    /// one is only appended to mAllPower.
    /// </summary>
    public static void AddPower(EPower aPower, GenericPowerData aPowerData)
    {
        mAllPower.Add(aPowerData);

        if (aPowerData.ShieldBorderID != string.Empty)
        {
            mPowerDataByShieldBorderID[aPowerData.ShieldBorderID] = aPowerData;

			AddAdditionalBorderId(aPowerData);
        }
        else if (aPower == EPower.ALL_UNRELEASED_POWER)
        {
            AddAdditionalBorderId(aPowerData);
        }
    }

    /// <summary>
    /// Each additional border ID maps to the same data and overwrites any earlier entry; a null
    /// list adds nothing.
    /// </summary>
    public static void AddAdditionalBorderId(GenericPowerData aPowerData)
    {
        if (aPowerData.AdditionnalShieldBorderID != null)
        {
            foreach (string border in aPowerData.AdditionnalShieldBorderID)
            {
                mPowerDataByShieldBorderID[border] = aPowerData;
            }
        }
    }

    /// <summary>
    /// Path and key come from PowerNameID and the current VO language code: for name ID Bolt and
    /// code en, the path is Powers/Bolt/VO and the key BoltVO_en.
    /// </summary>
    public static RData GetPowerVOSoundBank(GenericPowerData aPowerData)
	{
        string vo_path = "Powers/" + aPowerData.PowerNameID + "/VO";
		string vo_key = aPowerData.PowerNameID + "VO_" + LocalizationManager.CurrentLanguageCodeVO;
		RData SoundBank = new RData(vo_path,vo_key, typeof (GameObject));
		if(RData.IsNullOrEmpty(SoundBank))
		{
		}
		return SoundBank; 
	}

    /// <summary>
    /// Bundle keys use the singular Power/ prefix, unlike the Powers/ resource paths.
    /// ClosePowerBundles builds this same string with string.Format, so both must change together.
    /// </summary>
    public static string GetPowerBundleVOKey(GenericPowerData aPowerData)
	{
		return "Power/" + aPowerData.PowerNameID + "/VO/" + LocalizationManager.CurrentLanguageCodeVO;
	}

	/// <summary>
	/// The path separates category and phase with a slash, while the key joins them directly, so
	/// Fire and Start give the key FireStartVO_ followed by the language code.
	/// </summary>
	public static RData GetComboCategoryVOSoundBank(string aCategoryName, string aPhaseName)
	{
		string vo_path = "ComboCategory/" + aCategoryName + "/" + aPhaseName + "/VO";
		string vo_key = aCategoryName + aPhaseName + "VO_" + LocalizationManager.CurrentLanguageCodeVO;
		RData SoundBank = new RData(vo_path, vo_key, typeof(GameObject));
		if(RData.IsNullOrEmpty(SoundBank))
		{
		}
		return SoundBank; 
	}

    /// <summary>
    /// Same key as the GenericPowerData overload, read through GenericData.
    /// </summary>
    public static string GetPowerBundleVOKey(PowerData aPowerData)
	{
        return "Power/" + aPowerData.GenericData.PowerNameID + "/VO/" + LocalizationManager.CurrentLanguageCodeVO;
	}

    /// <summary>
    /// Key of the power's own design data bundle, for example Power/Design/BoltData.
    /// </summary>
    public static string GetPowerSpecificBundleKey(GenericPowerData aPowerData)
    {
        return "Power/Design/" + aPowerData.PowerNameID + "Data";
    }

    /// <summary>
    /// Locked powers use EPowerColor.NONE instead of their own color. The color's integer value
    /// indexes m_Colors directly, so an entry of Red yields UiStarRed_Ui.
    /// </summary>
    public static string GetStarIconLinkageByColor(GenericPowerData aPowerData)
    {
        bool power_unlocked = ProgressionManager.PowerProgressionManager.IsPowerUnlocked(aPowerData.PowerID);

        EPowerColor power_color = power_unlocked ?
                                    aPowerData.PowerColor
                                    :  EPowerColor.NONE;

        string colorString = m_Colors[(int)power_color];

        return string.Format(STAR_IMAGE_NAME, colorString);
    }

    /// <summary>
    /// NONE gives an empty string. Other names keep only the first letter upper case, so an enum
    /// name FIRE yields UI_ICO_Element_Fire.
    /// </summary>
    public static string GetPowerElementLinkage(EElement aPowerElement)
    {
        if(aPowerElement == EElement.NONE)
        {
            return string.Empty;
        }
        string elementSmallLetter = aPowerElement.ToString();
        elementSmallLetter = Char.ToUpper(elementSmallLetter[0]) + elementSmallLetter.Substring(1).ToLower();
        return ELEMENT_SPRITE_ICON.Replace("{0}", elementSmallLetter);
    }

	/// <summary>
	/// Builds the SD icon path from the power's name ID, so aMerlokPower needs registered data;
	/// GetPowerData returns null for NONE.
	/// </summary>
	public static string GetMerlokPowerIconLinkage(EPower aMerlokPower)
	{
		string powerNameID = GetPowerData(aMerlokPower).PowerNameID;
		string path = "Powers/" + powerNameID + "/UI/SD/" + powerNameID + "Icon";
		return path;
	}

	/// <summary>
	/// Unlike the path in GetComboCategoryVOSoundBank, category and phase are joined here with no
	/// slash.
	/// </summary>
	public static string GetComboCategoryBundleVOKey(string aCategoryName, string aPhaseName)
	{
		return "ComboCategory/" + aCategoryName + aPhaseName + "/VO/" + LocalizationManager.CurrentLanguageCodeVO;
	}

	/// <summary>
	/// Returns the full enemy VO path including the file name, under the Powers/ prefix.
	/// </summary>
	public static string GetForbiddenPowerEnemyBundleVOKey(string aForbiddenPowerName)
	{
        return "Powers/" + aForbiddenPowerName + "/EnemyVO/" + aForbiddenPowerName + "EnemyVO_" + LocalizationManager.CurrentLanguageCodeVO;
	}

	/// <summary>
	/// Enemy voice bank for a forbidden power, built like GetPowerVOSoundBank but under EnemyVO.
	/// </summary>
	public static RData GetForbiddenPowerEnemyVOSoundBank(GenericPowerData aForbiddenPower)
	{
		string vo_path = "Powers/" + aForbiddenPower.PowerNameID + "/EnemyVO";
		string vo_key = aForbiddenPower.PowerNameID + "EnemyVO_" + LocalizationManager.CurrentLanguageCodeVO;
		RData SoundBank = new RData(vo_path, vo_key, typeof(GameObject));
		if(RData.IsNullOrEmpty(SoundBank))
		{
		}
		return SoundBank; 
	}

	public static GenericPowerData GetPowerDataByCollectionID(int CollectionID)
	{
        return null;
	}

	/// <summary>
	/// The VO bundle is closed only while asset bundles are active. Specific data is unloaded for
	/// any non-Merlok power whatever the bundle state, so Merlok powers keep theirs. A null
	/// argument does nothing.
	/// </summary>
	public static void ClosePowerBundles(GenericPowerData aPowerData)
	{
		if (aPowerData != null && MonoSingleton<AssetBundleManager>.Instance.AssetBundleActive)
		{
            var powerVOKey = string.Format(
                "{0}/VO/{1}", "Power/" + aPowerData.PowerNameID, LocalizationManager.CurrentLanguageCodeVO);
            MonoSingleton<AssetBundleManager>.Instance.CloseBundle(powerVOKey);
		}
		if(aPowerData != null && !aPowerData.m_IsMerlokPower)
		{
			aPowerData.UnloadSpecificPowerData();
		}
	}
	
	/// <summary>
	/// Filters mAllPower in registration order, so it sees only powers passed to AddPower.
	/// </summary>
	public static List<GenericPowerData> GetAllMerlokPowerGenericData()
	{
		List<GenericPowerData> merlokPowerList = new List<GenericPowerData>();
		foreach(GenericPowerData powerData in mAllPower)
		{
			if(powerData.m_IsMerlokPower)
			{
				merlokPowerList.Add(powerData);
			}
		}
		return merlokPowerList;
	}
	#endregion

	#region PowerDataSearch
	/// <summary>
	/// NONE short-circuits to null; other IDs go to EPowerMap and may also come back null.
	/// </summary>
	public static GenericPowerData GetPowerData(EPower aPower)
    {
        if (EPower.NONE == aPower)
			return null;

        var powerData = EPowerMap.GetPowerData(aPower);
        if (powerData == null)
        {
        } 

		return powerData;
	}

    /// <summary>
    /// Resolves the category through GetPowerData, so aPower must be neither NONE nor a power
    /// without data.
    /// </summary>
    public static ComboCategoryData GetComboCategoryData(EPower aPower)
    {

        var comboCategoryData = EComboCategoryMap.GetComboCategoryData(GetPowerData(aPower).m_Category);
        if (comboCategoryData == null)
        {
        }

        return comboCategoryData;
	}

    public static Texture2D GetPowerShieldTexture(EPower aPower)
    {
        GenericPowerData l_PowerData = GetPowerData(aPower);

        // Reads the already loaded target of the texture RData; the as-cast gives null when that
        // target is not a Texture2D.
        RData target = l_PowerData.PowerShieldTexture;

        return target.target as Texture2D;
    }


    /// <summary>
    /// Returns null for an ID registered by neither AddPower nor AddAdditionalBorderId.
    /// </summary>
    public static GenericPowerData GetByShieldBorderID(string aID)
    {
        if (mPowerDataByShieldBorderID.ContainsKey(aID))
        {
            return mPowerDataByShieldBorderID[aID];
        }
        return null;
    }
    #endregion

    #region ListRelease
    public static List<GenericPowerData> GetAllUnlockedReleasedPower()
    {
        // Keeps mAllPower order without sorting, unlike GetAllReleasedPower and
        // GetUnlockedReleasedPowerByColor.
        List<GenericPowerData> retValue = new List<GenericPowerData>();
       
        PowerProgressionManager progression = ProgressionManager.PowerProgressionManager;
        for (int powerLoop = 0; powerLoop < mAllPower.Count; ++powerLoop)
        {
            EPower tmpPower = mAllPower[powerLoop].PowerID;
            if (progression.IsPowerUnlocked(tmpPower) && IsPowerReleased(tmpPower))
            {
                retValue.Add(mAllPower[powerLoop]);
            }
        }

        return retValue;
    }

    public static List<GenericPowerData> GetAllPower()
    {
        // Hands out the live registration list, not a copy.
        return mAllPower;
    }

    /// <summary>
    /// Returns a list of all power, unlocked or not, released or not.
    /// </summary>
    public static List<GenericPowerData> GetAllPowersRegardlessOfRelease()
    {
        // Walks every EPower value through EPowerMap rather than mAllPower, so it also finds
        // powers never passed to AddPower. NONE and values without data are skipped.
        List<GenericPowerData> retValue = new List<GenericPowerData>();

        EPower[] powerArray = (EPower[])Enum.GetValues(typeof(EPower));
        foreach (var power in powerArray)
        {
            var powerData = GetPowerData(power);
            if (powerData != null)
            {
                retValue.Add(powerData);
            }
        }

        return retValue;
    }

    public static List<GenericPowerData> GetAllReleasedPower()
    {
        // Released powers of any unlock state, sorted by GenericPowerData.CompareTo.
        List<GenericPowerData> retValue = new List<GenericPowerData>();

        for (int powerLoop = 0; powerLoop < mAllPower.Count; ++powerLoop)
        {
            EPower tmpPower = mAllPower[powerLoop].PowerID;
            if (IsPowerReleased(tmpPower))
            {
                retValue.Add(mAllPower[powerLoop]);
            }
        }

		retValue.Sort((GenericPowerData i1, GenericPowerData i2) => {
			return i1.CompareTo(i2);
		});

        return retValue;
    }

    public static List<GenericPowerData> GetUnlockedReleasedPowerByColor(EPowerColor aColor)
    {
        // Same filter as GetAllUnlockedReleasedPower plus a color match, then sorted by CompareTo.
        List<GenericPowerData> retValue = new List<GenericPowerData>();

        PowerProgressionManager progression = ProgressionManager.PowerProgressionManager;
        for (int powerLoop = 0; powerLoop < mAllPower.Count; ++powerLoop)
        {
            EPower tmpPower = mAllPower[powerLoop].PowerID;
            if (mAllPower[powerLoop].PowerColor == aColor &&
                progression.IsPowerUnlocked(tmpPower) &&
                IsPowerReleased(tmpPower))
            {
                retValue.Add(mAllPower[powerLoop]);
            }
        }

		retValue.Sort((GenericPowerData i1, GenericPowerData i2) => {
			return i1.CompareTo(i2);
		});

        return retValue;
    }

    public static int GetForbiddenPowerCount()
    {
        // Counts unlocked forbidden powers, whether mastered or not.
        int forbiddenCount = 0;

        PowerProgressionManager progression = ProgressionManager.PowerProgressionManager;
        for (int powerLoop = 0; powerLoop < mAllPower.Count; ++powerLoop)
        {
            if (mAllPower[powerLoop].m_IsForbiddenPower && progression.IsPowerUnlocked(mAllPower[powerLoop].PowerID))
            {
                forbiddenCount+=1;
            }
        }

        return forbiddenCount;
    }

    public static int GetMasteredForbiddenPowerCount()
    {
        int masteredForbiddenCount = 0;

        PowerProgressionManager progression = ProgressionManager.PowerProgressionManager;

        for (int powerLoop = 0; powerLoop < mAllPower.Count; ++powerLoop)
        {
            EPower tmpPower = mAllPower[powerLoop].PowerID;
            if (mAllPower[powerLoop].m_IsForbiddenPower)
            {
                PowerProgression powerProgression = progression.GetProgression(tmpPower);
                // A forbidden power with no progression record counts as not mastered.
                if (powerProgression == null)
                {
                    continue;
                }
                if (powerProgression.IsPowerMastered)
                {
                    ++masteredForbiddenCount;
                }
            }
        }

        return masteredForbiddenCount;
    }
    #endregion

    #region Bonus
    /// <summary>
    /// Per-color multipliers cached by UpdateBonusLevel. Each reader below refreshes its color
    /// first, so a lookup never hits a missing key or a stale value.
    /// </summary>
    private static Dictionary<EPowerColor, float> mDamageBonus = new Dictionary<EPowerColor, float>();
    private static Dictionary<EPowerColor, float> mDurationBonus = new Dictionary<EPowerColor, float>();
    private static Dictionary<EPowerColor, float> mRechargeRateBonus = new Dictionary<EPowerColor, float>();
    private static Dictionary<EPowerColor, float> mEffectBonus = new Dictionary<EPowerColor, float>();

    /// <summary>
    /// Example: attack power 200, aAttackPowerPercent 0.5, base 100 and a damage bonus of 1.1 give
    /// (100 + 100) * 1.1 = 220, which is then scaled by the power quest bonus. Each int cast
    /// truncates. When a forbidden boss casts, its Damage replaces the knight's attack power, but
    /// the controlled knight is still read first.
    /// </summary>
    public static int GetDamage(int aPowerBaseDommage, float aAttackPowerPercent, EPowerColor aPowerColor, ForbiddenBoss forbiddenBossCaster = null)
    {
        KnightController l_Knight = MonoSingleton<CombatManager>.Instance.GetControlledKnight();

        int l_attack = l_Knight.Stats.AttackPower;       

        if (forbiddenBossCaster != null)
        {
            l_attack = forbiddenBossCaster.Damage;
        }

        LogDamage("Knight Attack Power: " + l_attack);

        // Refreshes this color's cached bonus so the mDamageBonus lookup below is current.
        UpdateBonusLevel(aPowerColor);

        float base_Gear_Damage = l_attack * aAttackPowerPercent;
        LogDamage("base_Gear_Damage = (attackPower * aAttackPowerPercent): " + base_Gear_Damage);
        int finalDamage = (int)((aPowerBaseDommage + base_Gear_Damage) * mDamageBonus[aPowerColor]);
        LogDamage("finalDamage = (int)((aPowerBaseDommage + base_Gear_Damage) * mDamageBonus[aPowerColor]): " + finalDamage);
        finalDamage = (int)(finalDamage * MonoSingleton<ProgressionManager>.Instance.PowerQuestProgression.m_PowerQuestPowerDamageBonus);
        LogDamage("True Final Damage = (finalDamage * ProgressionManager.Instance.PowerQuestProgression.m_PowerQuestPowerDamageBonus): " + finalDamage);

        return finalDamage;
    }

    /// <summary>
    /// Uses no caster attack power: base times percent times bonus, so 50 * 2 * 1.2 = 120,
    /// truncated. The result is scaled by the power quest bonus and truncated again.
    /// </summary>
    public static int GetCounterAttackDamage(int aPowerBaseDommage, float aAttackPowerPercent, EPowerColor aPowerColor)
    {
        UpdateBonusLevel(aPowerColor);
        int finalDamage = (int)(aPowerBaseDommage * aAttackPowerPercent * mDamageBonus[aPowerColor]);
        finalDamage = (int)(finalDamage * MonoSingleton<ProgressionManager>.Instance.PowerQuestProgression.m_PowerQuestPowerDamageBonus);

        return finalDamage;
    }
    /// <summary>
    /// Get the duration with the Bonus of equiped witch are in the players inventory
    /// </summary>
    /// <param name="aPreviousDuration"></param>
    /// <param name="aPowerColor"></param>
    /// <returns></returns>
    public static float GetDuration(float aPreviousDuration, EPowerColor aPowerColor)
    {
        // Scales by the cached duration multiplier, so 4 seconds with a 1.25 bonus becomes 5.
        UpdateBonusLevel(aPowerColor);
        return aPreviousDuration * mDurationBonus[aPowerColor];
    }

    /// <summary>
    /// Get the recharge rate with the Bonus of equiped witch are in the players inventory
    /// </summary>
    /// <param name="aRechargeRate"></param>
    /// <param name="aPowerColor"></param>
    /// <returns></returns>
    public static float GetRechargeRate(float aRechargeRate, EPowerColor aPowerColor)
    {
        // Scales the rate by the bonus; a bonus of 1 leaves it unchanged.
        UpdateBonusLevel(aPowerColor);
        return aRechargeRate * mRechargeRateBonus[aPowerColor];
    }


    public static float GetEffect(float aPreviousEffect, EPowerColor aPowerColor)
    {
        // Grows the value with the effect bonus; values meant to shrink go through
        // GetNegatifEffect.
        UpdateBonusLevel(aPowerColor);
        return aPreviousEffect * mEffectBonus[aPowerColor];
    }

    /// <summary>
    /// Use this formula for power where the value can go down to 0
    /// </summary>
    /// <param name="aPreviousEffect"></param>
    /// <param name="aPowerColor"></param>
    /// <returns></returns>
    public static float GetNegatifEffect(float aPreviousEffect, EPowerColor aPowerColor)
    {
        UpdateBonusLevel(aPowerColor);
        // Removes the part of the bonus above 1: with a bonus of 1.2, 10 becomes 10 - 0.2 * 10 =
        // 8, and a bonus of 2 brings it to 0.
        return aPreviousEffect - (mEffectBonus[aPowerColor] - 1) * aPreviousEffect;
    }

    /// <summary>
    /// These color overloads use only the mastered count, Merlok links included, times
    /// m_MasterToStarRatio. Unlike UpdateBonusLevel they leave out equipped gem boosts, so they can
    /// show less than combat applies.
    /// </summary>
    public static float GetPowerDamageBonus(EPowerColor aPowerColor)
    {
        return GetPowerDamageBonus(GetMasteredPowerCountByColor(aPowerColor) * MonoSingleton<ProgressionManager>.Instance.m_DesignData.m_MasterToStarRatio);
    }

    public static float GetPowerDamageBonus(int aFamilyLevel)
    {
        PowerProgressionManager progression = ProgressionManager.PowerProgressionManager;
        // Damage grows linearly with family level and is not divided by a star count: level 4 with
        // Percent 0.05 gives 1.2.
        return aFamilyLevel * progression.DamageStatsEnhances.Percent + 1;
    }

    public static float GetPowerDurationBonus(EPowerColor aPowerColor)
    {
        return GetPowerDurationBonus(GetMasteredPowerCountByColor(aPowerColor) * MonoSingleton<ProgressionManager>.Instance.m_DesignData.m_MasterToStarRatio);
    }

    public static float GetPowerDurationBonus(int aFamilyLevel)
    {
        PowerProgressionManager progression = ProgressionManager.PowerProgressionManager;
        // Percent is granted per StarCount levels: level 6 with StarCount 3 and Percent 0.1 gives
        // 6 / 3 * 0.1 + 1 = 1.2. The float cast keeps partial steps, so level 5 gives about 1.167.
        return (aFamilyLevel / (float)progression.DurationStatsEnhances.StarCount) * progression.DurationStatsEnhances.Percent + 1;
    }

    public static float GetPowerRechargeRateBonus(EPowerColor aPowerColor)
    {
        return GetPowerRechargeRateBonus(GetMasteredPowerCountByColor(aPowerColor) * MonoSingleton<ProgressionManager>.Instance.m_DesignData.m_MasterToStarRatio);
    }

    public static float GetPowerRechargeRateBonus(int aFamilyLevel)
    {
        PowerProgressionManager progression = ProgressionManager.PowerProgressionManager;
        // Same per-StarCount scaling as duration, using the recharge rate settings.
        return (aFamilyLevel / (float)progression.RechargeRateEnhances.StarCount) * progression.RechargeRateEnhances.Percent + 1;
    }

    public static float GetPowerEffectBonus(EPowerColor aPowerColor)
    {
        return GetPowerEffectBonus(GetMasteredPowerCountByColor(aPowerColor) * MonoSingleton<ProgressionManager>.Instance.m_DesignData.m_MasterToStarRatio);
    }

    public static float GetPowerEffectBonus(int aFamilyLevel)
    {
        PowerProgressionManager progression = ProgressionManager.PowerProgressionManager;
        // Same per-StarCount scaling, using the effect settings.
        return (aFamilyLevel / (float)progression.EffectEnhances.StarCount) * progression.EffectEnhances.Percent + 1;
    }

    private static void UpdateBonusLevel(EPowerColor aPowerColor)
    {
        // Family level adds equipped gem boosts to the mastered count before scaling by
        // m_MasterToStarRatio, so 3 mastered plus 1 gem at ratio 2 gives level 8. All four caches
        // are rewritten on every call, so changes to mastery, gems or design data apply at the
        // next stat request.
        int familyLevel = (GetMasteredPowerCountByColor(aPowerColor) + MonoSingleton<CraftingManager>.Instance.GetEquippedGemPowerBoost(aPowerColor)) * MonoSingleton<ProgressionManager>.Instance.m_DesignData.m_MasterToStarRatio;
        if (!mDamageBonus.ContainsKey(aPowerColor))
        {
            mDamageBonus.Add(aPowerColor, 0);
        }
        mDamageBonus[aPowerColor] = GetPowerDamageBonus(familyLevel);

        if (!mDurationBonus.ContainsKey(aPowerColor))
        {
            mDurationBonus.Add(aPowerColor, 0);
        }
        mDurationBonus[aPowerColor] = GetPowerDurationBonus(familyLevel);

        if (!mRechargeRateBonus.ContainsKey(aPowerColor))
        {
            mRechargeRateBonus.Add(aPowerColor, 0);
        }
        mRechargeRateBonus[aPowerColor] = GetPowerRechargeRateBonus(familyLevel);

        if (!mEffectBonus.ContainsKey(aPowerColor))
        {
            mEffectBonus.Add(aPowerColor, 0);
        }
        mEffectBonus[aPowerColor] = GetPowerEffectBonus(familyLevel);
    }

	/// <summary>
	/// Backing field of ByPassReleaseDate.
	/// </summary>
	private static bool m_ByPassReleasDate = false;
	/// <summary>
	/// The {0} placeholder takes an entry of m_Colors.
	/// </summary>
	private static string STAR_IMAGE_NAME = "UiStar{0}_Ui";
	private static string ELEMENT_SPRITE_ICON = "UI_ICO_Element_{0}";

    /// <summary>
    /// Indexed by the integer value of EPowerColor, so its order must follow the enum's.
    /// </summary>
    private static string[] m_Colors =
    {
        /*0*/"Empty",
        /*1*/"Red",
        /*2*/"Green",
        /*3*/"Blue",
        /*4*/"White",
        /*5*/"Yellow",
    };

    public static bool IsPowerReleased(EPower aPower)
    {
        if (m_ByPassReleasDate)
        {
            return true;
        }

		// m_ReleaseDate is read as a UTC Windows file time. The power counts as released from that
		// instant on by UnbiasedTime, and it must have registered data.
		DateTime releaseDate = DateTime.FromFileTimeUtc(GetPowerData(aPower).m_ReleaseDate);
		UnbiasedTime utime = UnbiasedTime.Instance;
		return utime.UtcNow().CompareTo(releaseDate) >= 0;
    }

    public static bool IsMerlokPower(GenericPowerData aData, bool aIncludeGreatestHits = false)
    {
        // Because && binds tighter than ||, this is true for any Merlok power. With
        // aIncludeGreatestHits it is also true for GREATEST_HITS when the last used power is a
        // Merlok power. Null data gives false.
        return aData != null && aData.m_IsMerlokPower
            || aData != null && aIncludeGreatestHits && aData.PowerID == EPower.GREATEST_HITS &&
            PowerActivationManager.Instance.LastUsedPower != EPower.NONE &&
            GetPowerData(PowerActivationManager.Instance.LastUsedPower).m_IsMerlokPower;
    }

    public static List<EPower> GetMerlokPowers()
    {
        // Builds a new list on each call, so callers can edit it freely.
        List<EPower> retValue = new List<EPower>(7);

        retValue.Add(EPower.THE_AXE_OF_MERLOK);
        retValue.Add(EPower.THE_CROSSBOW_OF_MERLOK);
        retValue.Add(EPower.THE_HAMMER_OF_MERLOK);
        retValue.Add(EPower.THE_LANCE_OF_MERLOK);
        retValue.Add(EPower.THE_MACE_OF_MERLOK);
        retValue.Add(EPower.THE_STAFF_OF_MERLOK);
        retValue.Add(EPower.THE_SWORD_OF_MERLOK);

        return retValue;
    }

    public static List<EPower> GetMerlokPowersExcept(EPower aPower)
    {
        // Removes the match from the fixed list of seven; NONE or a non-Merlok power leaves all
        // seven.
        List<EPower> retValue = GetMerlokPowers();
        for (int powerLoop = 0; powerLoop < retValue.Count; ++powerLoop)
        {
            if (retValue[powerLoop] == aPower)
            {
                retValue.RemoveAt(powerLoop);
            }
        }
        return retValue;
    }

    #endregion

    #region Log

    static void LogDamage(string aMessage)
    {
        // Gated on the design data's m_ActivateDamageLogs; callers build the message string either
        // way.
        if (MonoSingleton<ProgressionManager>.Instance.m_DesignData.m_ActivateDamageLogs)
        {
        }
    }
	#endregion

	#region Power Shield Color

    public static string GetPowerColorSpriteName(EPowerColor aPowerColor)
    {
        // Colors without a case, such as NONE, get an empty string.
        string retValue = string.Empty;
        switch (aPowerColor)
        {
            case EPowerColor.GREEN:
                retValue = "UI_ICO_GreenStarStat_Ui";
                break;
            case EPowerColor.YELLOW:
                retValue = "UI_ICO_YellowStarStat_Ui";
                break;
            case EPowerColor.RED:
                retValue = "UI_ICO_RedStarStat_Ui";
                break;
            case EPowerColor.WHITE:
                retValue = "UI_ICO_WhiteStarStat_Ui";
                break;
            case EPowerColor.BLUE:
                retValue = "UI_ICO_BlueStarStat_Ui";
                break;
        }
        return retValue;
    }
	#endregion

	/// <summary>
	/// Returns a raw layer mask: the enemy mask for a knight caster, the knight mask otherwise.
	/// </summary>
	public static int GetTargetLayer(CharacterController aCaster)
	{
        return (int)(aCaster.IsKnight() ? LayerMaskConstants.ENEMY : LayerMaskConstants.KNIGHT);
	}

    public static string GetColorStringFromTranslation(EPowerColor aColor)
    {
        string retValue;

        // Any color not listed, NONE included, falls through to the Yellow term.
        switch (aColor)
        {
            case EPowerColor.BLUE:
                retValue = LocalizationManager.GetTermTranslation("PowerColor/Blue");
                break;
            case EPowerColor.GREEN:
                retValue = LocalizationManager.GetTermTranslation("PowerColor/Green");
                break;
            case EPowerColor.RED:
                retValue = LocalizationManager.GetTermTranslation("PowerColor/Red");
                break;
            case EPowerColor.WHITE:
                retValue = LocalizationManager.GetTermTranslation("PowerColor/White");
                break;
            case EPowerColor.YELLOW:
            default:
                retValue = LocalizationManager.GetTermTranslation("PowerColor/Yellow");
                break;

        }

        return retValue;
    }

    public static string GetColorPluralStringFromTranslation(EPowerColor aColor)
    {
        string retValue;

        // Same mapping with plural terms; unlisted colors also fall back to Yellow.
        switch (aColor)
        {
            case EPowerColor.BLUE:
                retValue = LocalizationManager.GetTermTranslation("PowerColor/Blueplural");
                break;
            case EPowerColor.GREEN:
                retValue = LocalizationManager.GetTermTranslation("PowerColor/Greenplural");
                break;
            case EPowerColor.RED:
                retValue = LocalizationManager.GetTermTranslation("PowerColor/Redplural");
                break;
            case EPowerColor.WHITE:
                retValue = LocalizationManager.GetTermTranslation("PowerColor/Whiteplural");
                break;
            case EPowerColor.YELLOW:
            default:
                retValue = LocalizationManager.GetTermTranslation("PowerColor/Yellowplural");
                break;

        }

        return retValue;
    }

	/// <summary>
	/// Number of power icons packed into one atlas.
	/// </summary>
	private static int POWER_ICON_PER_ATLAS = 64;
	
	public static int GetPowerIconAtlasIndex(EPower aPowerId)
	{
		// The name list is built once, on first use: it holds the enum names minus NONE,
		// EPOWER_COUNT and ALL_UNRELEASED_POWER. Underscores are stripped before sorting, so the
		// order is that of the joined names.
		if (m_PowerIdSortedList == null)
		{
			m_PowerIdSortedList = new List<string>(Enum.GetNames(typeof(EPower)));
			m_PowerIdSortedList.Remove(EPower.NONE.ToString());
			m_PowerIdSortedList.Remove(EPower.EPOWER_COUNT.ToString());
            m_PowerIdSortedList.Remove(EPower.ALL_UNRELEASED_POWER.ToString());
			
			for (int i = 0; i < m_PowerIdSortedList.Count; i++)
			{
				m_PowerIdSortedList[i] = m_PowerIdSortedList[i].Replace("_", string.Empty);
			}
			
			m_PowerIdSortedList.Sort();
		}
		
		string s = aPowerId.ToString().Replace("_", string.Empty);
		// A name at position 130 lands in atlas 130 / 64 = 2. The division is integer, so a name
		// missing from the list (IndexOf -1) gives atlas 0.
		return Mathf.FloorToInt(m_PowerIdSortedList.IndexOf(s) / POWER_ICON_PER_ATLAS);
	}
	
	/// <summary>
	/// Cache for GetPowerIconAtlasIndex; null until the first call.
	/// </summary>
	private static List<string> m_PowerIdSortedList = null;

    #region MasteredCountAccess

    public static int GetMasteredPowerCountByColor(EPowerColor aColor, bool aIncludeMerlokPowerLinks = true)
    {
        // A color with no mastered entry returns 0 even when Merlok links would add to it.
        if (!mMasteredPowerCount.ContainsKey(aColor))
        {
            return 0;
        }

        // Each unlocked Merlok power of this color adds one per unlocked linked power. Example: 2
        // mastered plus one such power with 3 links, 2 of them unlocked, gives 4. Every registered
        // Merlok key must have power data.
        if (aIncludeMerlokPowerLinks)
        {
            int count = mMasteredPowerCount[aColor];

            foreach (KeyValuePair<EPower, List<EPower>> pair in m_MerlokPowerLinks)
            {
                if (PowerUtil.GetPowerData(pair.Key).PowerColor == aColor)
                {
                    if (MonoSingleton<ProgressionManager>.Instance.PowerProgression.IsPowerUnlocked(pair.Key))
                    {
                        for (int listLoop = 0; listLoop < pair.Value.Count; ++listLoop)
                        {
                            if (MonoSingleton<ProgressionManager>.Instance.PowerProgression.IsPowerUnlocked(pair.Value[listLoop]))
                            {
                                ++count;
                            }
                        }
                    }
                }
            }

            return count;
        }
        else
        {
            return mMasteredPowerCount[aColor];
        }
    }

    public static int GetMasteredMerlokPowerCount()
    {
        // Counts Merlok powers in mAllPower whose progression reports mastered; a missing
        // progression counts as not mastered.
        int retCount = 0;

        foreach (GenericPowerData data in mAllPower)
        {
            PowerProgression progression = MonoSingleton<ProgressionManager>.Instance.PowerProgression.GetProgression(data.PowerID);
            if (data.m_IsMerlokPower && progression != null && progression.IsPowerMastered)
            {
                ++retCount;
            }
        }

        return retCount;
    }

    public static void AddMasteredPower(EPower aPower)
    {
        // Credits the color of the first registered power with this ID. Unknown IDs change
        // nothing, and a second call for the same power counts it again.
        for (int powerLoop = 0; powerLoop < mAllPower.Count; powerLoop++)
        {
            if (mAllPower[powerLoop].PowerID == aPower)
            {
                AddMasteredPower(mAllPower[powerLoop].PowerColor);
                return;
            }
        }
    }

    public static void ResetMasteredPowers()
    {
        // Empties every per-color count; Merlok link contributions are computed on demand and are
        // not affected.
        mMasteredPowerCount.Clear();
    }

    private static void AddMasteredPower(EPowerColor aColor)
    {
        if (!mMasteredPowerCount.ContainsKey(aColor))
        {
            mMasteredPowerCount.Add(aColor, 0);
        }

        ++mMasteredPowerCount[aColor];
    }
    #endregion
}
