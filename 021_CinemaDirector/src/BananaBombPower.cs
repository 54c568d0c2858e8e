/*
 * Shows a sky glow above the caster, drops a giant banana at a point that CombatEnemyUtil picks
 * near the caster, and passes the banana the data it reads on impact. When the power ends, the
 * bomb releases its explosion FX.
 */
using BelmeZa;
using UnityEngine;

public class BananaBombPower : Power
{
    const string BANANA_DROP_SOUND = "Falling_SFX";
    const int ENEMY_LAYER_MASK = 1 << 16;

    BananaBombData mTypedPowerData;
    BananaBomb m_BananaBomb;

    public override void Cast()
    {
        mTypedPowerData = mPowerData.SpecificData as BananaBombData;
        mCaster.CastPower(mPowerData.PowerID, UnleashPower);
    }

    public override void UnleashPower()
    {
        base.UnleashPower();

        PlayingFX skyGlow = PlayPowerFX(mTypedPowerData.m_SkyGlow, mCaster.transform.position + Vector3.up * 10, Vector3.forward, mTypedPowerData.m_SkyGlowDuration+mTypedPowerData.m_WaitingTimeFadeParticules, mTypedPowerData.m_SkyGlowDuration);
        // Parenting keeps the glow, spawned 10 units up, over the caster as it moves.
        skyGlow.transform.SetParent(mCaster.transform);

        PlayingFX giantBanana = PlayPowerFX(mTypedPowerData.m_GiantBanana, CombatEnemyUtil.GetRandomZoneTarget(mCaster, 5f, ENEMY_LAYER_MASK, 10), Vector3.zero, 0f);
        
        m_BananaBomb = giantBanana.GetComponent<BananaBomb>();
        m_BananaBomb.Init(mTypedPowerData, mCaster, GetDuration(), giantBanana);

        MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(BANANA_DROP_SOUND, mCaster.transform);
    }

    protected override void ManagePowerDone(bool a_IsPowerCanceled)
    {
        // Skipped when no bomb was created.
        if (m_BananaBomb)
        {
            m_BananaBomb.OnPowerDone();
        }
    }
}
