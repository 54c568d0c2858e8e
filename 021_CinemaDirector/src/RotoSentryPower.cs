/*
 * Drops a sentry turret near the caster. UnleashPower picks a random spot, spawns the sentry FX
 * 100 units above the origin and plays a falling sound. WaitAndInitTurret then moves the sentry to
 * that spot on the next frame, waits half a second, plays the landing sound and starts the turret.
 * ManagePowerDone stops that coroutine.
 */
using UnityEngine;
using System.Collections;
using BelmeZa;

public class RotoSentryPower : Power
{
    const float DELAY_BEFORE_INIT = 0.5f;
    const string LANDING_SFX = "RotoSentry_Landing_SFX";
    const string FALLING_SFX = "RotoSentry_Falling_SFX";

    RotoSentryData m_PowerData;
    Vector3 m_SpawnPos;
    PlayingFX m_Sentry;

    public RotoSentryPower()
    {
    }

    public override void Cast()
    {
        m_PowerData = mPowerData.SpecificData as RotoSentryData;

        mCaster.CastPower(mPowerData.PowerID, UnleashPower);
    }

    public override void UnleashPower()
    {
        base.UnleashPower();

        // Passes m_SpawnRadius for both radius arguments.
        m_SpawnPos = GetRandomPositionAroundCaster(m_PowerData.m_SpawnRadius, m_PowerData.m_SpawnRadius, null, 0.2f);
        // The FX lives for the power's duration, and its pooling triggers the turret's explosion.
        m_Sentry = PlayPowerFX(m_PowerData.m_SentryFX, new Vector3(0.0f, 100.0f, 0.0f), Vector3.zero, GetDuration());
        MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(FALLING_SFX, m_Sentry.transform);

        StartCoroutine(WaitAndInitTurret());
    }

    IEnumerator WaitAndInitTurret()
    {
        // Waits one frame before moving the sentry to the spawn point.
        yield return null;
        m_Sentry.transform.position = m_SpawnPos;

        yield return new WaitForSeconds(DELAY_BEFORE_INIT);
        MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(LANDING_SFX, m_Sentry.transform);

        // If the power ends before this line, StopAllCoroutines keeps the turret from ever being
        // initialized.
        m_Sentry.GetComponent<RotoSentryTurret>().Init(m_PowerData);
    }

    protected override void ManagePowerDone(bool a_IsPowerCanceled)
    {
        StopAllCoroutines();
    }
}
