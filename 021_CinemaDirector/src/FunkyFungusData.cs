/*
 * Tuning values for the funky fungus power, read by FunkyFungusPower and FunkyFungusFX.
 */
using UnityEngine;
using System.Collections.Generic;
using BelmeZa;

public class FunkyFungusData : PowerData
{
    #region Const

    #endregion

    #region Attributes

	public RData				    m_FungusFX;
	public RData				    m_FungusMushroomFX;
	public RData				    m_ImpactFX;
    public List<FXColor>            m_ImpactColor;
	public RData				    m_SmokeFX;

	#region Values
        public float				m_Radius				= 5.0F;
    #endregion

    #region Spawn

    public float m_SpawnDistance		= 5.0f;

	#endregion

	#region Timings
		/// <summary>
		/// Delay before the effect zone turns on and the confuse is added.
		/// </summary>
		public float				m_WaitBeforeConfuse		= 0.3F;

		public float				m_ConfuseDuration		= 8.0F;

        /// <summary>
        /// The music offset is waited after the shroom offset, so the two add up.
        /// </summary>
        public float				m_ShroomSoundOffset		= 1.0F;
        public float				m_MusicSOundOffset		= 0.5F;
	#endregion

    #endregion
}
