/*
 * Places a hive effect near the combat zone and, while a fight runs, keeps sending bee projectiles
 * at enemies. Each arrival deals area damage and applies an area slow. Cast reads the typed data
 * and passes UnleashPower to the caster. UnleashPower builds the shared hit data and starts
 * SpawnBees only when a fight is ongoing. m_SlowedEmemies tracks the enemies this power slowed:
 * ApplyAoeSlowEffect fills it, and death, slow-end callbacks and ManagePowerDone empty it.
 * ManagePowerDone also ends the remaining slows. SpawnBees prefers enemies not yet slowed and
 * forces the power done once no targetable enemy remains.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using BelmeZa;

public class HoneyBeesPower : Power
{
    /// <summary>
    /// One bee per volley, so only index 0 is used: angle step −m_FLY_ANGLE_Z, spawn offset 0 and
    /// aim offset 1.
    /// </summary>
    private const int MAX_BEES = 1;
    private const float APPEAR_DURATION = 2.0f;
    private const float BURST_DURATION = 1.5f;
    private const float IMPACT_DURATION = 1.0f;
    private const float APPEAR_RADIUS = 3.0f;
    private const float SLOW_FX_Y = 0.1f;
    private const float SLOW_FX_ROTATION = 270;
    private const float m_FLY_ANGLE_Z = 5.0f;

    public enum RELATIVE_POS
    {
        LEFT,
        RIGHT
    };

    private HoneyBeesData m_TypedPowerData;
    private PlayingFX m_ActivateFX;
    private HitData m_HitData;

    /// <summary>
    /// Built on the first slow that succeeds and reused for every later slow while this power
    /// instance lives.
    /// </summary>
    ChangeGlobalSpeedEffectData m_ChangeGlobalSpeedEffectData = null;
    List<CharacterController> m_SlowedEmemies;

    public override void Cast()
    {
        m_TypedPowerData = mPowerData.SpecificData as HoneyBeesData;
        mCaster.CastPower(m_TypedPowerData.GenericData.PowerID, UnleashPower);
    }

    public override void UnleashPower()
    {
        base.UnleashPower();
        m_HitData = new HitData(m_TypedPowerData.m_FlatBaseDamage, mCaster, mPowerData.m_PowerElement)
        {
            AttackPowerPercent = m_TypedPowerData.m_AP,
            PowerColor = m_TypedPowerData.GenericData.PowerColor
        };

        // A fresh list for each unleash; ManagePowerDone and the callbacks check it for null
        // because it only exists after an unleash.
        m_SlowedEmemies = new List<CharacterController>();

        // Outside a fight no hive and no bees are created, and m_ActivateFX stays unset.
        if (MonoSingleton<EnemySpawnManager>.Instance.IsFightOngoing)
        {
            m_ActivateFX = PlayPowerFX(m_TypedPowerData.m_ActivateFX, GetSpawnPosition(), Vector3.zero, GetDuration() + m_TypedPowerData.m_WaitingTimeFadeParticules, GetDuration());
            MonoSingleton<GameAudioManager>.Instance.Play3DSound(m_TypedPowerData.m_Appear_SFX, m_ActivateFX.transform.position);
            StartCoroutine(SpawnBees());
        }
    }

    protected override void ManagePowerDone(bool a_IsPowerCanceled)
    {
        // This stops SpawnBees, but bees already flying run their own coroutines on their own
        // objects and still call back on arrival.
        StopAllCoroutines();

        if (m_SlowedEmemies != null)
        {
            for (int i = 0; i < m_SlowedEmemies.Count; ++i)
            {
                ChangeGlobalSpeedEffect _Effect = m_SlowedEmemies[i].GetComponent<ChangeGlobalSpeedEffect>();

                if (_Effect != null)
                {
                    // Unregistered first, so ending the slow does not remove the enemy from the list
                    // this loop walks.
                    _Effect.UnregisterEffectDone(OnSpeedEffectDone);
                    _Effect.EndEffect();
                }

                // Removing the death handler keeps a later death from reaching this power after
                // the list is cleared.
                m_SlowedEmemies[i].DeathReached -= OnDeathReached;
            }

            m_SlowedEmemies.Clear();
        }
    }

    private Vector3 GetSpawnPosition()
    {
        Transform _RoamingCenter = mCaster.transform;

        if (MonoSingleton<EnemySpawnManager>.Instance.IsFightOngoing)
        {
            _RoamingCenter = MonoSingleton<EnemySpawnManager>.Instance.GetCurrentCombatZone().m_Center;
        }

        return CombatEnemyUtil.GetRandomPositionAround(_RoamingCenter, APPEAR_RADIUS, 0.0f, 0.7f);
    }

    private IEnumerator SpawnBees()
    {
        // The first volley waits APPEAR_DURATION (2 s) for the hive to appear.
        yield return new WaitForSeconds(APPEAR_DURATION);

        float[] _Anlges = new float[] { -m_FLY_ANGLE_Z, 0, m_FLY_ANGLE_Z };

        while (true)
        {
            // Already-slowed enemies are excluded, so enemies that are not yet slowed are targeted
            // first.
            CharacterController _Enemy = CombatEnemyUtil.GetClosestEnemy(m_ActivateFX.transform.position, m_SlowedEmemies);

            // When the only enemies left are slowed ones, a random enemy is taken instead. If none
            // is found, the else branch waits and may end the power.
            if (_Enemy == null && m_SlowedEmemies.Count > 0)
            {
                _Enemy = CombatEnemyUtil.GetRandomEnemy();
            }

            if (_Enemy != null)
            {
                // The side is taken in the hive's local space: a positive local x means RIGHT, so
                // the bee is turned 180° about y and shows its right trail.
                RELATIVE_POS _RelativePos = GetReletivePosition(_Enemy);
                List<HoneyBeeProjectile> _Bees = new List<HoneyBeeProjectile>();

                ShakeBeehive();

                MonoSingleton<GameAudioManager>.Instance.Play3DSound(m_TypedPowerData.m_BeesAppear_SFX, m_ActivateFX.transform.position);

                for (int i = 0; i < MAX_BEES; ++i)
                {
                    // Bee i spawns i·m_UpOffset above the hive, so with one bee it spawns at the
                    // hive itself.
                    PlayingFX _BeePlayingFX = PlayPowerFX(m_TypedPowerData.m_BeeFX, m_ActivateFX.transform.position + m_ActivateFX.transform.up * (i * m_TypedPowerData.m_UpOffset), Vector3.zero, m_TypedPowerData.m_FlyDuration);
                    HoneyBeeProjectile _Bee = _BeePlayingFX.GetComponent<HoneyBeeProjectile>();
                    // The aim offset is i·m_UpOffset + 1, so bee 0 aims 1 unit above the enemy,
                    // which is the point its arrival check measures against.
                    _Bee.Init(m_TypedPowerData, _Enemy, _Bees, _Anlges[i], (i * m_TypedPowerData.m_UpOffset) + 1);
                    _Bee.OnReachedTarget += OnReachedTarget;
                    _Bees.Add(_Bee);

                    if (_RelativePos == RELATIVE_POS.RIGHT)
                    {
                        _BeePlayingFX.transform.localEulerAngles = new Vector3(0.0f, 180.0f, 0.0f);
                        _Bee.m_LeftTrail.SetActive(false);
                        _Bee.m_RightTrail.SetActive(true);
                    }
                    else
                    {
                        _BeePlayingFX.transform.localEulerAngles = new Vector3(0.0f, 0.0f, 0.0f);
                        _Bee.m_LeftTrail.SetActive(true);
                        _Bee.m_RightTrail.SetActive(false);
                    }
                }
                // Volleys are m_AttackFrequence apart, plus the extra frame yielded at the end of
                // the loop.
                yield return new WaitForSeconds(m_TypedPowerData.m_AttackFrequence);
            }
            else
            {
                yield return new WaitForSeconds(m_TypedPowerData.m_AttackFrequence);

                // After the wait the targetable list is checked; if it is null or empty the power
                // is forced done through the activation manager.
                List<CharacterController> _Enemies = CombatEnemyUtil.GetTargetableEnemyList();

                if (_Enemies == null || _Enemies.Count == 0)
                {
                    MonoSingleton<PowerActivationManager>.Instance.ForcePowerDone(mPowerData.PowerID);
                }
            }
            yield return null;
        }
    }

    private void ShakeBeehive()
    {
        m_ActivateFX.GetComponentInChildren<Animator>().SetTrigger("Shake");
        PlayPowerFX(m_TypedPowerData.m_BurstFX, m_ActivateFX.transform.position, Vector3.zero, BURST_DURATION);
    }

    private RELATIVE_POS GetReletivePosition(CharacterController aEnemy)
    {
        // The enemy's position is converted into the hive's local space, so left and right follow
        // the hive's rotation and not the world axes.
        Vector3 _LocalPos = m_ActivateFX.transform.InverseTransformPoint(aEnemy.Position);
        if (_LocalPos.x > 0)
        {
            return RELATIVE_POS.RIGHT;
        }

        return RELATIVE_POS.LEFT;
    }

    private void OnReachedTarget(CharacterController aEnemy, List<HoneyBeeProjectile> aBees)
    {
        PlayingFX _Impact = PlayPowerFX(m_TypedPowerData.KnightsImpactFX, aEnemy.transform.position, Vector3.zero, IMPACT_DURATION);
        _Impact.GetComponent<FXStartColor>().SetColor(m_TypedPowerData.m_FXColors);
        MonoSingleton<GameAudioManager>.Instance.Play3DSound(m_TypedPowerData.m_Hit_SFX, aEnemy.transform.position);

        ApplyAoeDamageEffect(aEnemy);
        ApplyAoeSlowEffect(aEnemy);

        // While power time remains, the handler is removed from every bee in that volley after the
        // first arrival, so that volley triggers no further impacts.
        if (MonoSingleton<PowerActivationManager>.Instance.RemainingTime > 0.0f)
        {
            for (int i = 0; i < aBees.Count; ++i)
            {
                aBees[i].OnReachedTarget -= OnReachedTarget;
            }
        }
    }

    private void ApplyAoeDamageEffect(CharacterController aEnemy)
    {
        List<CharacterController> _Radius = CombatEnemyUtil.GetEnemiesInRange(aEnemy.Position, m_TypedPowerData.m_AOE);

        for (int i = 0; i < _Radius.Count; ++i)
        {
            if (_Radius[i].IsTargetable())
            {
                _Radius[i].ReceiveHit(m_HitData);
            }
        }
    }

    private void ApplyAoeSlowEffect(CharacterController aEnemy)
    {
        // Slows are applied only while power time remains, so a bee that arrives after time is up
        // deals damage but adds no slow.
        if (MonoSingleton<PowerActivationManager>.Instance.RemainingTime > 0.0f)
        {
            List<CharacterController> _Radius = CombatEnemyUtil.GetEnemiesInRange(aEnemy.Position, m_TypedPowerData.m_AOE, m_SlowedEmemies);
            for (int i = 0; i < _Radius.Count; ++i)
            {
                if (_Radius[i].IsTargetable())
                {
                    ApplyEffect(_Radius[i]);
                    // The Contains check keeps each enemy in the list only once and subscribes its
                    // death handler only once.
                    if (!m_SlowedEmemies.Contains(_Radius[i]))
                    {
                        m_SlowedEmemies.Add(_Radius[i]);
                        _Radius[i].DeathReached += OnDeathReached;
                    }
                }
            }
        }
    }

    private void OnDeathReached(CharacterController aEnemy)
    {
        // A dead enemy unsubscribes itself and leaves the list, so SpawnBees no longer excludes it
        // and ManagePowerDone skips it.
        aEnemy.DeathReached -= OnDeathReached;

        if (m_SlowedEmemies != null)
        {
            m_SlowedEmemies.Remove(aEnemy);
        }
    }

    private void ApplyEffect(CharacterController aEnemy)
    {
        if (aEnemy != null)
        {
            ChangeGlobalSpeedEffect _Effect = aEnemy.GetComponent<ChangeGlobalSpeedEffect>();
            // An enemy already slowed by this caster gets Reset on its existing effect, and no
            // second effect is added.
            if (_Effect != null && _Effect.Caster == mCaster.gameObject)
            {
                _Effect.Reset();
                return;
            }

            _Effect = aEnemy.AddStatusEffect<ChangeGlobalSpeedEffect>(m_TypedPowerData.GenericData.PowerColor);
            if (_Effect != null)
            {
                if (m_ChangeGlobalSpeedEffectData == null)
                {
                    m_ChangeGlobalSpeedEffectData = new ChangeGlobalSpeedEffectData();
                    // Strength and duration come from PowerUtil based on the power colour; they
                    // are computed once and stay cached in the shared data object.
                    m_ChangeGlobalSpeedEffectData.m_SpeedMultiplier = PowerUtil.GetNegatifEffect(m_TypedPowerData.m_SlowDown, m_TypedPowerData.GenericData.PowerColor);
                    m_ChangeGlobalSpeedEffectData.m_Duration = PowerUtil.GetDuration(m_TypedPowerData.m_SlowDownDuration, m_TypedPowerData.GenericData.PowerColor);
                    m_ChangeGlobalSpeedEffectData.m_Caster = mCaster;
                    m_ChangeGlobalSpeedEffectData.m_Icon = EFX.SLOW_ICON;
                    m_ChangeGlobalSpeedEffectData.m_SlowFXLocalPosition = new Vector3(0.0f, SLOW_FX_Y, 0.0f);
                    m_ChangeGlobalSpeedEffectData.m_SlowFXLocalEulerAngle = new Vector3(SLOW_FX_ROTATION, 0.0f, 0.0f);
                    m_ChangeGlobalSpeedEffectData.m_PoolName = "Power";
                    m_ChangeGlobalSpeedEffectData.m_StatusClass = typeof(ChangeGlobalSpeedEffect);
                    m_ChangeGlobalSpeedEffectData.m_PowerColor = mPowerData.PowerColor;
                    m_ChangeGlobalSpeedEffectData.m_PowerElement = mPowerData.m_PowerElement;
                }
                // Every new slow registers the done callback, so each slowed enemy leaves the list when its
                // slow ends.
                _Effect.RegisterEffectDone(OnSpeedEffectDone);
                _Effect.Init(m_ChangeGlobalSpeedEffectData);
            }
        }
    }

    private void OnSpeedEffectDone(CharacterController aEnemy, StatusEffect aEffect)
    {
        // The callback removes itself from the effect before taking the enemy out of the list, so
        // a reused effect does not call back into this power again.
        aEffect.UnregisterEffectDone(OnSpeedEffectDone);

        if (m_SlowedEmemies != null)
        {
            m_SlowedEmemies.Remove(aEnemy);
        }
    }
}
