/*
 * Rains ice shards around the caster until the power is done. UnleashPower builds one shared hit
 * and paralysis setup, then starts SpawnRain. SpawnRain spawns a falling shard FX above a random
 * zone target every m_Frequency seconds and starts an Explode coroutine for each shard. Each
 * Explode waits the shard's life, then damages enemies at the ground point and paralyzes the
 * survivors. ManagePowerDone stops every coroutine at once.
 */
using BelmeZa;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class IceRainPower : Power
{
    private IceRainData mTypedPowerData;
    PlayingFX m_Activate;
    PlayingFX m_Ice;
    HitData m_HitData;
    ParalyzedEffectData m_EffectData;


    #region Public Functions

    public IceRainPower() : base() { }


    public override void Cast()
    {
        mTypedPowerData = mPowerData.SpecificData as IceRainData;
        mCaster.CastPower(mPowerData.PowerID, UnleashPower, null);
    }
    public override void UnleashPower()
    {
        base.UnleashPower();
        // The activate FX lasts the duration plus the fade time and is parented to the caster so
        // it follows them.
        m_Activate = PlayPowerFX(mTypedPowerData.m_ActivateFX, mCaster.transform.position, Vector3.zero, GetDuration() + mTypedPowerData.m_WaitingTimeFadeParticules, GetDuration(), false);
        m_Activate.transform.SetParent(mCaster.transform);

        m_HitData = new HitData(mTypedPowerData.m_BaseDamage, mCaster, mPowerData.m_PowerElement);
        m_HitData.PowerColor = mPowerData.PowerColor;
        m_HitData.AttackPowerPercent = mTypedPowerData.m_DamageAttackPercent;

        // Built once and reused for every paralysis this cast applies.
        m_EffectData = new ParalyzedEffectData();
        m_EffectData.m_Color = Color.white;
        m_EffectData.m_Duration = GetEffect(mTypedPowerData.m_FreezeDuration);
        m_EffectData.m_StatusEffectFX = FXToRDataMapper.GetValue(EFX.GENERIC_ICE);
        m_EffectData.m_PoolName = "Power";
        m_EffectData.m_FadeTime = mTypedPowerData.m_WaitingTimeFadeParticules;
        m_EffectData.m_StatusClass = typeof(ParalyzedEffect);
        m_EffectData.m_PowerColor = mPowerData.PowerColor;
        m_EffectData.m_PowerElement = mPowerData.m_PowerElement;

        StartCoroutine(SpawnRain());
    }
    IEnumerator SpawnRain()
    {
        while (true)
        {

            float timeLeft = mTypedPowerData.m_Frequency;

            // Counts down per frame with Time.deltaTime. With m_Frequency 1 a shard spawns about
            // every second, and with m_IceLifeDuration 1 each impact lands a second after its
            // spawn.
            while (timeLeft > 0)
            {
                timeLeft -= Time.deltaTime;
                yield return null;
            }

            m_Ice = PlayPowerFX(mTypedPowerData.m_FallingFX, CombatEnemyUtil.GetRandomZoneTarget(mCaster, mTypedPowerData.m_RainRadius, (int)LayerMaskConstants.ENEMY, mTypedPowerData.m_IceShardHeight), Vector3.forward, mTypedPowerData.m_IceLifeDuration); //we need to plop forward to turn off pfx rotation
            MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(mTypedPowerData.m_FallingSFX, m_Ice.transform); 
            // The impact point is the shard's horizontal position on the y = 0 plane, read at
            // spawn.
            StartCoroutine(Explode(new Vector3(m_Ice.transform.position.x, 0, m_Ice.transform.position.z)));
        }
    }

    IEnumerator Explode(Vector3 aPos)
    {
        yield return new WaitForSeconds(mTypedPowerData.m_IceLifeDuration);
        MonoSingleton<GameAudioManager>.Instance.Play3DSound(mTypedPowerData.m_HitSFX, aPos);

        PlayPowerFX(mTypedPowerData.m_ImpactFX, aPos, Vector3.forward, 1); //we need to plop forward to turn off pfx rotation

        KillEnemies(aPos);
    }

    void KillEnemies(Vector3 aPos)
    {
        List<CharacterController> enemiesHit = CombatEnemyUtil.GetEnemiesInRange(aPos, mTypedPowerData.m_IceStrikeRange);
        for (int i = 0; i < enemiesHit.Count; i++)
        {
            enemiesHit[i].ReceiveHit(m_HitData);
            // Only characters still alive after the hit are paralyzed, and only when
            // AddStatusEffect returns an effect.
            if(!enemiesHit[i].IsDead())
            {
                var effect = enemiesHit[i].AddStatusEffect<ParalyzedEffect>(mPowerData.PowerColor);
                if (effect != null)
                {
                    effect.Init(m_EffectData);
                }
            }
        }
    }

    protected override void ManagePowerDone(bool a_IsPowerCanceled)
    {
        // Stopping all coroutines also drops pending Explode calls, so shards still falling deal
        // no damage; only the latest shard, held in m_Ice, is pooled.
        StopAllCoroutines();
        if (m_Ice != null)
        {
            m_Ice.AddToPool();
        }
        if (a_IsPowerCanceled)
        {
            if (m_Activate != null)
            {
                m_Activate.AddToPool();
            }
        }
    }
    #endregion
}
