/*
 * Cast stores the typed data and asks the caster to cast, with UnleashPower as the callback.
 * UnleashPower plays a short activation FX, a staff FX at the caster and an AOE FX at the staff's
 * position. It initializes the AOE's SerpentAOE, which does the healing, and plays the appear and
 * loop sounds. ManagePowerDone only stops the looping sound.
 */
using UnityEngine;

public class SerpentOfAntivirusPower : Power
{
    private SerpentOfAntivirusData mTypedPowerData;
    private PlayingFX m_Activate;
    private PlayingFX m_AOE;
    private PlayingFX m_SerpentStaff;
    private AudioObject m_LoopSFX;

    public SerpentOfAntivirusPower()
    { }

    public override void Cast()
    {
        mTypedPowerData = mPowerData.SpecificData as SerpentOfAntivirusData;
        mCaster.CastPower(mPowerData.PowerID, UnleashPower);
    }

    public override void UnleashPower()
    {
        base.UnleashPower();

        m_Activate = PlayPowerFX(mTypedPowerData.m_ActivateFX, mCaster.transform.position, Vector3.zero, mTypedPowerData.m_ActivateDuration);
        // The activation prefab must carry an FXStartColor, which is tinted from
        // m_ActivateFXColor.
        m_Activate.GetComponent<FXStartColor>().SetColor(mTypedPowerData.m_ActivateFXColor);
        m_SerpentStaff = PlayPowerFX(mTypedPowerData.m_SerpentStaffFX, mCaster.transform.position, Vector3.zero, GetDuration() + mTypedPowerData.m_WaitingTimeFadeParticules, GetDuration(), mTypedPowerData.m_WantDissolveSpawnIn);
        // The AOE is spawned where the staff FX ended up and shares its lifetime, GetDuration()
        // plus the particle fade wait.
        m_AOE = PlayPowerFX(mTypedPowerData.m_AOE_FX, m_SerpentStaff.transform.position, Vector3.zero, GetDuration() + mTypedPowerData.m_WaitingTimeFadeParticules, GetDuration(), false);
        // The AOE prefab must carry a SerpentAOE, which takes over healing from here.
        m_AOE.GetComponent<SerpentAOE>().Init(mCaster, mTypedPowerData);

        GameAudioManager.Instance.Play2DSound("SerpentOfAntivirus_Appear");
        // The handle is kept so ManagePowerDone can stop the loop.
        m_LoopSFX = GameAudioManager.Instance.Play2DSound("SerpentOfAntivirus_Loop");
    }

    protected override void ManagePowerDone(bool a_IsPowerCanceled)
    {
        if (m_LoopSFX != null)
        {
            m_LoopSFX.Stop(2.0f);
        }
    }
}
