/*
 * Describes one power as an asset: its identity, category, colour, localization keys, shield
 * borders, icon and preview textures, and a resource holding power-specific data. Init resolves
 * the script type from its assembly-qualified name and stores the release date as a UTC file time.
 * LoadSpecificPowerData loads that resource once and links the loaded data back to this object;
 * UnloadSpecificPowerData disposes of it and allows a later reload. Powers order by CollectionID.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using BelmeZa;

[System.Serializable]
public class GenericPowerData : ScriptableObject
{
    [HideInInspector]
    public String PowerScriptClassName;
    [HideInInspector]
    public String m_AssemblyQualifiedName;

    public RData m_SpecificDataResource;
    [HideInInspector]
    private PowerData m_SpecificPowerData;

    public Type m_PowerScriptClass;

    public EPower PowerID;
    public EPowerType m_PowerType;
    public EComboCategory m_Category;

    public String ShieldBorderID;
    public int CollectionID;

    public String PowerNameID;
    public LocalizationID m_PowerNameLocID;
    public LocalizationID m_PowerDescLocID;

    public EPowerColor PowerColor;

    public RData PowerShieldTexture;

    public RData m_TextureIcon_HD;
    public RData m_TextureIcon_SD;
    public RData m_TexturePreview_HD;
    public RData m_TexturePreview_SD;

    public bool m_IsForbiddenPower;

    public bool m_IsMerlokPower;

    public List<EElement> m_PowerElement;

    public String[] AdditionnalShieldBorderID;

    public LinkedMerlokPowers[] m_LinkedPowers;

    [SerializeField]
    public long m_ReleaseDate;

    private bool m_IsPowerSpecificDataLoaded;

    public PowerCardData m_PowerCardData;

    public List<EPowerHunt> m_PowerHuntCategories;

    public GenericPowerData()
    { }

    public void Init(System.DateTime aReleaseDate)
    {
        m_IsPowerSpecificDataLoaded = false;

        if(m_AssemblyQualifiedName != null)
        {
            // Type.GetType returns null when the name cannot be resolved, which leaves the script
            // class null.
            m_PowerScriptClass = Type.GetType(m_AssemblyQualifiedName);
        }

        // Kept as a long UTC file time, so the date is stored as a plain number.
        m_ReleaseDate = aReleaseDate.ToFileTimeUtc();
    }

    public virtual bool PreScanCheck()
    {
        return true;
    }

    /// <summary>
    /// A null argument sorts before this power, and a non-power argument throws. For example,
    /// CollectionID 3 compared with 7 gives a negative result.
    /// </summary>
    public int CompareTo(object obj)
    {
        if (obj == null)
        {
            return 1;
        }
        else
        {
            GenericPowerData tPowerData = obj as GenericPowerData;
            if (tPowerData != null)
            {
                return CollectionID.CompareTo(tPowerData.CollectionID);
            }
            else
            {
                throw new ArgumentException("Object is not a PowerData");
            }
        }
    }

    public IEnumerator LoadSpecificPowerData()
    {
        // Does nothing if the data is already loaded or no resource is set. The load is yielded,
        // so callers run this as a coroutine.
        if(!m_IsPowerSpecificDataLoaded && !RData.IsNullOrEmpty(m_SpecificDataResource))
        {
            yield return m_SpecificDataResource.Load();
            m_SpecificPowerData = m_SpecificDataResource.target as PowerData;
            m_SpecificPowerData.GenericData = this;
            m_IsPowerSpecificDataLoaded = true;
        }
    }

    public void UnloadSpecificPowerData()
    { 
        // Only disposes of data this object loaded, so calling it twice, or before loading, has no
        // effect.
        if(m_IsPowerSpecificDataLoaded)
        {
            if(!RData.IsNullOrEmpty(m_SpecificDataResource))
            {
                m_SpecificDataResource.Dispose();
            }

            m_SpecificPowerData = null;
            m_IsPowerSpecificDataLoaded = false;
        }
    }

    public RData TexturePreview
    {
        get
        {
            // HD textures are used only when the current resolution is HD; any other resolution
            // gets the SD texture.
            return ResolutionIglooConfig.Instance.m_CurrentResolution == ResolutionIglooConfig.Resolution.HD ? m_TexturePreview_HD : m_TexturePreview_SD;
        }
    }

    public RData TextureIcon
    {
        get
        {
            return ResolutionIglooConfig.Instance.m_CurrentResolution == ResolutionIglooConfig.Resolution.HD ? m_TextureIcon_HD : m_TextureIcon_SD;
        }
    }

    public PowerData SpecificData
    {
        get
        {
            return m_SpecificPowerData;
        }
    }
}
