/*
 * Casts the bubble gum bubble. UnleashPower starts a looping sound, spawns the bubble and a
 * coloured casting FX at the caster, parents both to the caster so they follow it, and initialises
 * the bubble with the typed data. When the power finishes, only the loop sound is stopped here.
 */
using UnityEngine;

public class BubbleGumMisfirePower : Power 
{
    private BubbleGumMisfireData mTypedPowerData;

    private BubbleGumMisfire m_BubbleGum;

    private PlayingFX m_GenericCasting;

    private AudioObject m_LoopSFX;

    public override void Cast()
    {
        mTypedPowerData = mPowerData.SpecificData as BubbleGumMisfireData;

        // CastPower is given UnleashPower as its callback, so the spawning happens only when the
        // caster triggers it.
        mCaster.CastPower(
            mPowerData.PowerID,
            UnleashPower,
            null
        );
    }

    public override void UnleashPower()
    {
        base.UnleashPower();

        m_LoopSFX = BelmeZa.MonoSingleton<GameAudioManager>.Instance.Play2DSound("Power_BubbleGumMisfire_Loop");

        // FX Shader
        m_BubbleGum = PlayPowerFX(mTypedPowerData.m_BubbleGum_FX, mCaster.transform.position, Vector3.zero, GetDuration()+ mTypedPowerData.m_WaitingTimeFadeParticules, GetDuration(), false).GetComponent<BubbleGumMisfire>();
        m_BubbleGum.transform.SetParent(mCaster.transform);

        m_GenericCasting = PlayPowerFX(mTypedPowerData.m_GenericCasting_FX, mCaster.transform.position, Vector3.zero, GetDuration() + mTypedPowerData.m_WaitingTimeFadeParticules, GetDuration(), false);
        m_GenericCasting.GetComponent<FXStartColor>().SetColor(mTypedPowerData.m_GenericCasting_Color);
        m_GenericCasting.transform.SetParent(mCaster.transform);

        m_BubbleGum.Init(mTypedPowerData);
    }
    protected override void ManagePowerDone(bool a_IsPowerCanceled)
    {
        if (m_LoopSFX != null)
        {
            m_LoopSFX.Stop(2);
        }
    }
}
