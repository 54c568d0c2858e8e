/*
 * Spawns the fortrex and its smoke near the camera when the power is unleashed, and ends the power
 * as soon as the fortrex reports its shooting done. Cast stores the caster in the shared data and
 * passes UnleashPower to the caster. UnleashPower computes both spawn points, shakes the camera,
 * plays effects and initializes the fortrex with the power duration. Update polls the fortrex each
 * frame, and ManagePowerDone hands the end to it and drops the references, which stops the
 * polling.
 */
using ObreVik;
using BelmeZa;
using UnityEngine;

public class AllianceOfTheFortrexPower : Power
{
    private const string ACTIVATION_SOUND = "AllianceOfTheFortrex_SFX";
    private const string DECELERATION_SOUND = "AllianceOfTheFortrex_Decelerate_SFX";  
    private const float Z_OFFSET = -15;
    private const float X_FORTREX_SPAWN_OFFSET = 5;
    private const float X_SMOKE_SPAWN_OFFSET = 8;
    private const float SMOKE_DURATION = 2;

    private AllianceOfTheFortrexData m_TypedPowerData;

    private PlayingFX m_FortrexFX;
    private PlayingFX m_SmokeFX;
    private AllianceOfTheFortrexFortrex m_Fortrex;

    private Vector3 m_SpawnPos;
    private Vector3 m_SmokeSpawnPos;

    private void Update()
    {
        if (m_Fortrex == null)
            return;

        // Checked every frame while a fortrex is set; m_Fortrex is cleared in ManagePowerDone.
        if (m_Fortrex.GetShootingDone())
            MonoSingleton<PowerActivationManager>.Instance.ForcePowerDone(mPowerData.PowerID);
    }

    public override void Cast()
    {
        m_TypedPowerData = mPowerData.SpecificData as AllianceOfTheFortrexData;
        mCaster.CastPower(mPowerData.PowerID, UnleashPower);

        // Written into the data object itself, so the fortrex and its bullets, which receive that
        // object, can read the caster.
        m_TypedPowerData.m_Caster = mCaster;
    }

    public override void UnleashPower()
    {
        base.UnleashPower();
        
        // Spawn point: the camera's x, height 0 and the player spawn z, plus the configured
        // offset. With the default (13, 0, -15), that is 13 units along x and 15 units back in z.
        m_SpawnPos = new Vector3(Camera.main.transform.position.x, 0, MonoSingleton<CombatManager>.Instance.GetPlayerSpawnPoint().z) + m_TypedPowerData.m_FortrexSpawnPositionOffset;
        m_SmokeSpawnPos = new Vector3(Camera.main.transform.position.x, 0, MonoSingleton<CombatManager>.Instance.GetPlayerSpawnPoint().z) + m_TypedPowerData.m_SmokeSpawnPositionOffset;

        MonoSingleton<CombatManager>.Instance.AddCameraShake(new CamShake(duration: 3.5f, intensity: 70, decreaseFactor: 0.98f));

        MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(DECELERATION_SOUND, mCaster.transform);

        m_FortrexFX = PlayPowerFX(m_TypedPowerData.m_FX_Fortrex,
                                    m_SpawnPos,
                                    Vector3.zero,
                                    GetDuration());

        m_SmokeFX = PlayPowerFX(m_TypedPowerData.m_FX_Smokes,
                                    m_SmokeSpawnPos,
                                    Vector3.zero,
                                    SMOKE_DURATION + m_TypedPowerData.m_WaitingTimeFadeParticules,
                                    SMOKE_DURATION);

        m_Fortrex = m_FortrexFX.GetComponent<AllianceOfTheFortrexFortrex>();
        // The fortrex subtracts its back-off time from this duration to set its shooting timer.
        m_Fortrex.Init(m_TypedPowerData, GetDuration());
    }

    protected override void ManagePowerDone(bool a_IsPowerCanceled)
    {
        if(m_Fortrex != null)
        {
            m_Fortrex.ManageDone(a_IsPowerCanceled);
            m_Fortrex = null;
            m_FortrexFX = null;
        }

        m_SmokeFX = null;
    }
}
