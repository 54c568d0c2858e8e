/*
 * Defines memory bit drop settings and the pooled pickup that uses them. Init copies the data's
 * loot timings into the LootableObject fields, sets the particle size and colour, then spawns the
 * pickup. Looting credits m_Value to the wallet on the world map and to earned bits elsewhere.
 * Returning to the pool restores the base particle colour.
 */
using UnityEngine;

[System.Serializable]
public class MemoryBitData
{
    public string name;

    public Color m_Color;

    public float m_Scale;
    public float m_WorldMapScale;
    public int m_Value;

    /// <summary>
    /// Drop chance, from 0 to 1.
    /// </summary>
    [Range(0.0f, 1.0f)]
    public float m_PercentageOfDrop;

    public float m_LootDistance = 3.0f;
    public float m_TimeBeforeLootable = 1.0f;
    public float m_LifeTime = 10.0f;
    public float m_BlinkTime = 2.0f;
    public float m_ExplosionForce = 25.0f;

    /// <summary>
    /// Orders data by m_Value; null sorts first and any object of another type throws.
    /// </summary>
    public int CompareTo(object obj)
    {
        if (obj == null) { return 1; }

        MemoryBitData otherMemoryBitData = obj as MemoryBitData;
        if (otherMemoryBitData != null)
        {
            return m_Value.CompareTo(otherMemoryBitData.m_Value);
        }

        throw new System.ArgumentException("Object is not a MemoryBitData");
    }
}

public class MemoryBit: LootableObject
{

    public ParticleSystem m_MemoryBitToScale;
    public ParticleSystem[] m_ParticleSystems;

    /// <summary>
    /// Colour restored when the pickup returns to the pool, so a reused bit does not keep the
    /// previous data's colour.
    /// </summary>
    [SerializeField]
	private Color m_BaseColor;

    private MemoryBitData m_MemoryBitData;

	protected override void OnLooted(CharacterController aLootedFXPosition, ESFX aLootSound)
    {
        if (BelmeZa.MonoSingleton<UnityScreenManagerGame>.Instance.CurrentLevel == EScene.WorldMap)
        {
            LootManager.Instance.AddMemoryBitsToWallet(m_MemoryBitData.m_Value, EEconomyEventLocation.LootOnWorldMap);
        }
        else
        {
            LootManager.Instance.AddEarnedMemoryBits(m_MemoryBitData.m_Value);
        }

        base.OnLooted(aLootedFXPosition, aLootSound);
    }

    public void Init(MemoryBitData aMemoryBitData, Vector3 aPos, bool aExplode = false)
    {
        // The data must be stored first, because the next three calls all read it.
        m_MemoryBitData = aMemoryBitData;
        SetLootableObject();
        SetMemoryBitVisual();
		SpawnAt(aPos, aExplode, m_MemoryBitData.m_ExplosionForce);
    }

    void SetMemoryBitVisual()
    {
        var main = m_MemoryBitToScale.main;
        // The world map scale is used whenever a WorldMapManager instance exists.
        main.startSize = BelmeZa.MonoSingleton<WorldMapManager>.IsInstantiated ? m_MemoryBitData.m_WorldMapScale : m_MemoryBitData.m_Scale;
        SetFxColors(m_MemoryBitData.m_Color);
    }

	void SetFxColors(Color aColor)
	{
        for (int i = 0; i < m_ParticleSystems.Length; i++)
        {
            var main = m_ParticleSystems[i].main;
            main.startColor = aColor;
        }
	}

    void SetLootableObject()
    {
        m_LootDistance = m_MemoryBitData.m_LootDistance;
        m_BlinkTime = m_MemoryBitData.m_BlinkTime;
        m_LifeTime = m_MemoryBitData.m_LifeTime;
        m_TimeBeforeLootable = m_MemoryBitData.m_TimeBeforeLootable;
    }

    public override void OnEnterPool()
    {
        // Reset the particles to the default color
		SetFxColors(m_BaseColor);
        base.OnEnterPool();
    }
}
