/*
 * Holds the ToxicSting power's tunable data and the Power that starts it. UnleashPower spawns the
 * ToxicSting effect at the caster and passes itself to the effect's ToxicSting component. That
 * component then reads the typed data and caster through the two read-only properties. On power
 * end, poison is cleared on alive enemies and the effect is told to release its spawn effect.
 */
using UnityEngine;

public class ToxicStingData : PowerData
{
    public BelmeZa.RData ToxicSting;
    public BelmeZa.RData ActivateFX;
    public BelmeZa.RData ActivateOutFX;
    public BelmeZa.RData SpawnFX;
    public BelmeZa.RData GlowFX;

    public Vector3 SpawnLocalPos;
    /// <summary>
    /// Timers are in seconds and feed the ToxicSting state machine.
    /// </summary>
    public float ActivateTimer = 2;
    public float ScorpionAppearTimer;
    public float WaitGoAttackTimer;
    public float DisappearTimer;
    public int HitFlatDamage = 75;
    public int PoisonFlatDamage = 50;
    public float HitPercentDamage = 1.5f;
    public float PoisonRatioDamage = 0.5f;
    public float PoisonFrequency = 1f;
    public float PoisonDuration = 10f;

    public float MoveSpeed;
    public float SpeedModifierAttackPowerPercent = -0.1f;
    public float AttackDistance = 3f;
}

public class ToxicStingPower : Power
{
    private ToxicStingData mTypedPowerData;
    private PlayingFX mToxicStingFX;
    private PlayingFX mActivateFX;

    public CharacterController Caster
    {
        get { return this.mCaster; }
    }

    public ToxicStingData TypedPowerData
    {
        get { return this.mTypedPowerData; }
    }

    public override void Cast()
    {
        // Must run before UnleashPower, because ToxicSting.Init reads this through TypedPowerData.
        mTypedPowerData = mPowerData.SpecificData as ToxicStingData;
        mCaster.CastPower(mPowerData.PowerID, UnleashPower);
    }

    public override void UnleashPower()
    {
        base.UnleashPower();
        BelmeZa.MonoSingleton<BelmeZa.AudioManager>.Instance.PlaySound("MagicLoop07");
        mToxicStingFX = PlayPowerFX(mTypedPowerData.ToxicSting, mCaster.transform.position, Vector3.forward, GetDuration() + mTypedPowerData.m_WaitingTimeFadeParticules, GetDuration());
        // The ToxicSting prefab must carry a ToxicSting component, or this call fails.
        mToxicStingFX.GetComponent<ToxicSting>().Init(this);

        mActivateFX = PlayPowerFX(mTypedPowerData.ActivateFX, mCaster.transform.position, Vector3.forward, GetDuration() + mTypedPowerData.m_WaitingTimeFadeParticules, GetDuration());
        // Parented to the caster so the activate effect follows them for the power's duration.
        mActivateFX.SetParent(mCaster.transform);
    }

    protected override void ManagePowerDone(bool a_IsPowerCanceled)
    {
        // Ends every PoisonEffect found on alive enemies, whichever source applied it.
        var aliveEnemies = CombatEnemyUtil.GetAliveEnemyList();

        for (int i = 0; i < aliveEnemies.Count; ++i)
        {
            var enemy = aliveEnemies[i];
            PoisonEffect poisonEffect = enemy.GetComponent<PoisonEffect>();
            if (poisonEffect != null)
            {
                poisonEffect.EndEffect();
            }
        }

        BelmeZa.MonoSingleton<BelmeZa.AudioManager>.Instance.StopSound("MagicLoop07");

        // Skipped if UnleashPower never ran and no effect was spawned.
        if (mToxicStingFX != null)
        {
            mToxicStingFX.gameObject.GetComponent<ToxicSting>().OnPowerDeactivated();
        }
    }
}
