/*
 * Shared data for powers: recharge and duration, spawn and fade options, an outro, preload lists
 * for effects, enemies and sound banks, and runtime generic data.
 */
using System;
using System.Collections.Generic;
using BelmeZa;

[Serializable]
public class PowerData : ScannableData
{
    public int RechargeRate;
    public float Duration;
    public bool m_WantDissolveSpawnIn;
    public float m_WaitingTimeFadeParticules = -1;
    public bool m_IsDurationExpandable = true;

    public bool m_UseUnscaledDeltaTime = false;
   
    public PowerOutro Outro;

    public List<OptionalPowerPreloadingData> OptionalFXToPreload;

    public List<PreloadingData> ToPreload;
    public List<EnemyPreloadingData> EnemiesToPreload;
	public List<RData> SoundBankToLoad;
	/// <summary>
	/// Private without SerializeField, so Unity does not save this value; it is filled at runtime
	/// through GenericData.
	/// </summary>
	private GenericPowerData m_GenericData;
    public GenericPowerData GenericData
    {
        get { return m_GenericData; }
        set { m_GenericData = value; }
    }
}
