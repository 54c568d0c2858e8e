/*
 * Tuning values for the foul steam power. FoulSteamPower uses the heal percentage, the trail hit
 * values, the spawn range and the drop height. FoulSteamCheese uses the inherited duration and
 * fade wait.
 */
using UnityEngine;
using BelmeZa;

public class FoulSteamData : PowerData
{
    #region Const

    #endregion

    #region Attributes


	#region Heal and hit values
		/// <summary>
		/// Passed through GetEffect to size the caster's heal when the cheese is eaten.
		/// </summary>
		public float				m_HealPercentage				= 0.2F;
		public float				m_HitFrequency					= 1.0F;
		public float				m_SteamDuration					= 8.0F;
		public int					m_ToxicDotBaseDamage			= 10;
		public float				m_ToxicPerfumeAttackPowerPercent= 15.0F;
	#endregion	// Heal and hit values

    public RData				m_FX_MajesticBenevolence;
    public RData				m_FX_FoulSteamCheese;
    public RData				m_FX_FoulSteamIdle;
    public RData				m_FX_FoulSteamToxicPerfume;
    public RData				m_FX_SmokeTrail;

    #region Fall and spawn values

    public float				m_StopEffectBeforeEnding		= 20.0F;
    /// <summary>
    /// Fixed height the cheese is dropped from.
    /// </summary>
    public float				m_YOffset						= 10.0F;
    /// <summary>
    /// Radius of the random sphere around the caster where the cheese is placed.
    /// </summary>
    public float				m_SpawnRange					= 10.0F;
	#endregion	// Fall and spawn values

    #endregion
}
