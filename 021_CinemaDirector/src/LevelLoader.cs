/*
 * Scene component that registers its GameObject with the CombatManager singleton for as long as it
 * exists. It also maps each MatCap type to an assigned texture resource.
 */
using System;
using UnityEngine;

public class LevelLoader : MonoBehaviour
{
	/// <summary>
	/// Serializable so that Unity shows and saves these structs as inspector fields.
	/// </summary>
	[Serializable]
	public struct ColorOverLifetime
	{
		public bool m_Enabled;
		public Gradient m_Gradient;
	}

	[Serializable]
	public struct MagicFluff
	{
		public ColorOverLifetime m_Leaves;
		public ColorOverLifetime m_SparkFast;
		public ColorOverLifetime m_SparkSlow;
	}

	[Header("MatCap:")]
	public BelmeZa.RData m_MatCap_Gloss;
	public BelmeZa.RData m_MatCap_SemiGloss;
	public BelmeZa.RData m_MatCap_Matte;
	public BelmeZa.RData m_MatCap_Lava;

	[Header("MagicFluff:")]
	[Header("Note: MagicFluff only work in forbidden mission.")]
	public MagicFluff m_MagicFluff;

	/// <summary>
	/// Returns null for any value outside the four cases, and MatCapApplicator stops when it gets
	/// null.
	/// </summary>
	public BelmeZa.RData MatCap(MatCapApplicator.MatCApType aMatCapType)
	{
		switch(aMatCapType)
		{
			case MatCapApplicator.MatCApType.Gloss:
				return m_MatCap_Gloss;
			case MatCapApplicator.MatCApType.SemiGloss:
				return m_MatCap_SemiGloss;
			case MatCapApplicator.MatCApType.Matte:
				return m_MatCap_Matte;
			case MatCapApplicator.MatCApType.Lava:
				return m_MatCap_Lava;
		}

		return null;
	}

	void Awake()
	{
		BelmeZa.MonoSingleton<CombatManager>.Instance.levelLoaderGo = this.gameObject;
	}

	void OnDestroy()
	{
		// Checks IsInstantiated before clearing the field, instead of reading Instance
		// unconditionally as Awake does.
		if (BelmeZa.MonoSingleton<CombatManager>.IsInstantiated) {
			BelmeZa.MonoSingleton<CombatManager>.Instance.levelLoaderGo = null;
		}
	}
}
