/*
 * Spawns the spirit fox once the caster's cast calls UnleashPower. It plays the appear sound, an
 * aura parented to the caster for the full duration, and the fox effect for the remaining time,
 * then initialises the fox and attaches a loop sound to it. When the power ends, the loop stops at
 * once if the power was cancelled or fades over one second otherwise, and the fox plays its poof
 * effect.
 */
using UnityEngine;
using BelmeZa;
using ObreVik;

public class SpiritFoxPower : Power
{
    #region Consts
    private const string APP = "SpiritFox_Appear_SFX";
    private const string LOOP = "SpiritFox_Loop_SFX";
    #endregion
    #region private variables
    
    private SpiritFoxData m_Data = null;
    private SpiritFoxKitsune m_FoxWolf;
    private AudioObject m_LoopSFX = null;
    private float m_PowerDuration = 0f;



    #endregion
    #region Power management

    public override void Cast()
    {
        m_Data = mPowerData.SpecificData as SpiritFoxData;
        mCaster.CastPower(mPowerData.PowerID, UnleashPower);
    }

    public override void UnleashPower()
    {
        base.UnleashPower();
        m_PowerDuration = GetDuration();
        MonoSingleton<GameAudioManager>.Instance.Play3DSound(APP, mCaster.Position, 0f);
        PlayPowerFX(m_Data.m_AuraFX, mCaster.Position, Vector3.zero, m_PowerDuration).SetParent(mCaster.transform);
        var fox = PlayPowerFX(m_Data.m_FoxFX, mCaster.Position, Vector3.zero, RemainingTime);
        m_FoxWolf = fox.GetComponentInChildren<SpiritFoxKitsune>();
        m_FoxWolf.Init(m_Data, mCaster);
        
        m_LoopSFX = MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(LOOP, m_FoxWolf.transform);
        if (m_LoopSFX)
            m_LoopSFX.SetPlayingCompleteCallback(aAudioObject => { m_LoopSFX = null;});
    }

    protected override void ManagePowerDone(bool a_IsPowerCanceled)
    {
        if (m_LoopSFX)
            m_LoopSFX.Stop(a_IsPowerCanceled ? 0 : 1f);
        
        if(m_FoxWolf)
            m_FoxWolf.OnEnterPool();

    }
    #endregion
}
