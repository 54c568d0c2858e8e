/*
 * Cast stores the Howblitzer data and passes UnleashPower to the caster's cast. Unleashing plays a
 * spawn FX attached to the caster, then after half a second places the bot FX ahead of the caster,
 * pulls it into the arena and runs its HowblitzerBot.Init. A normal end plays an explosion sound
 * and FX at the bot.
 */
using BelmeZa;
using System.Collections;
using UnityEngine;

/// <summary>
/// Represents the power Howblitzer.
/// </summary>
public class HowblitzerPower : Power
{
    private const string APPEAR_SFX = "Howblitzer_Appear_SFX";
    private const string EXPLOSION_SFX = "Explosion_SFX";

    private HowblitzerData m_PowerData;
    private PlayingFX m_Bot;

    public override void Cast()
    {
        m_PowerData = mPowerData.SpecificData as HowblitzerData;
        mCaster.CastPower(mPowerData.PowerID, UnleashPower);
    }

    public override void UnleashPower()
    {
        base.UnleashPower();
        m_PowerData.m_Caster = mCaster;

        var spawn = PlayPowerFX(m_PowerData.m_SpawnFX, mCaster.transform.position, mCaster.transform.forward, 3.0f);
        // Parenting makes the spawn FX follow the caster.
        spawn.transform.parent = mCaster.transform;

        StartCoroutine(WaitAndSpawnBot());
    }

    private IEnumerator WaitAndSpawnBot()
    {
        yield return new WaitForSeconds(0.5f);

        // With m_SpawnDistance 4 the bot appears 4 units in front of the caster.
        Vector3 spawnPos = mCaster.transform.position + (mCaster.transform.forward * m_PowerData.m_SpawnDistance);
        // The bot lasts the power's remaining time plus the particle fade time.
        m_Bot = PlayPowerFX(m_PowerData.m_JournalistBotFX, spawnPos, Vector3.zero,
            MonoSingleton<PowerActivationManager>.Instance.RemainingTime + m_PowerData.m_WaitingTimeFadeParticules,
            MonoSingleton<PowerActivationManager>.Instance.RemainingTime);

        m_Bot.transform.position = MonoSingleton<CombatManager>.Instance.GetClosestPositionInArenaForObject(m_Bot.Collider, m_Bot.transform.position);
        m_Bot.GetComponent<HowblitzerBot>().Init(m_PowerData, mCaster.transform.position);
        MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(APPEAR_SFX, m_Bot.transform, 1.0f);
    }

    protected override void ManagePowerDone(bool a_IsPowerCanceled)
    {
        // On cancel nothing plays here; HowblitzerBot.OnPowerCanceled returns the bot FX to the
        // pool.
        if (!a_IsPowerCanceled)
        {
            if (m_Bot != null)
            {
                MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(EXPLOSION_SFX, m_Bot.transform, 1.0f);
            }

            // A power that ends inside the 0.5 s spawn delay reaches this line with m_Bot still
            // unset.
            if (m_PowerData != null && m_Bot != null)
            {
                PlayPowerFX(m_PowerData.m_ExplosionFX, m_Bot.transform.position, Vector3.zero, 2.0f);
            }
        }
    }

};
