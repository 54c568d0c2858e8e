/*
 * Runs a charged area attack that slows enemies near a moving target point and then damages them.
 * Cast hands UnleashPower to the caster as a callback. UnleashPower resets the slow list and
 * spawns two effects: an aura that follows the caster, and an element effect whose target starts
 * at the closest enemy. The TargetHelperDelay coroutine waits, starts the charge sound, creates a
 * TargetHelper whose add and remove callbacks apply and end slows, and then turns on Update.
 * Update fades the element until the charging time is reached, then explodes at the element's
 * target. ManagePowerDone stops the coroutine, the helper, the sound and every slow still tracked.
 */
using BelmeZa;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class DemonEyePower : Power
{
    /// <summary>
    /// Local height of the slow FX above each slowed enemy.
    /// </summary>
    private const float SLOW_FX_Y = 3f;

    private DemonEyeData m_TypedPowerData;
    private DemonEyeElement m_Element; 
    /// <summary>
    /// Holds the slows this power has started, so ManagePowerDone can end any that are still
    /// running.
    /// </summary>
    private List<ChangeGlobalSpeedEffect> m_ChangeGlobalSpeedEffectList;
    private TargetHelper m_TargetHelper;
    private AudioObject m_ChargeSfx;
    private float m_ElapsedTime;
    /// <summary>
    /// Stays false until TargetHelperDelay finishes, so Update does no charging work before the
    /// element delay ends.
    /// </summary>
    private bool m_IsUpdating;

    private void Awake()
    {
        m_IsUpdating = false;
    }

    public override void Cast()
    {
        m_TypedPowerData = mPowerData.SpecificData as DemonEyeData;
        mCaster.CastPower(mPowerData.PowerID, UnleashPower);
    }

    public override void UnleashPower()
    {
        base.UnleashPower();

        m_ChangeGlobalSpeedEffectList = new List<ChangeGlobalSpeedEffect>();
        m_ElapsedTime = 0f;
		m_Element = null;
        AddAuraFx();
        AddElementFx();
    }

    private void Update()
    {
        if (m_IsUpdating)
        {
            // After the explosion m_IsUpdating becomes false, so this branch runs only during
            // charging.
            if (m_ElapsedTime <= m_TypedPowerData.m_AttackChargingTime)
            {
                m_ElapsedTime += Time.deltaTime;

                // The ratio can go slightly past 1 on the last frame. For example, with a 2 s
                // charge and 1.016 s elapsed, 2.032 / 2 gives 1.016.
                m_Element.UpdateFade(m_ElapsedTime / m_TypedPowerData.m_AttackChargingTime);
                if (m_TargetHelper != null)
                {
                    m_TargetHelper.UpdateTargets();
                }
				
                // This branch runs once, on the first frame that elapsed time reaches the charging
                // time. The helper is dropped before the hit, so no slow callbacks fire during the
                // explosion.
                if (m_ElapsedTime >= m_TypedPowerData.m_AttackChargingTime)
                {
                    m_IsUpdating = false;
                    if (m_ChargeSfx != null)
                    {
                        m_ChargeSfx.Stop(m_TypedPowerData.m_ChargeSfxFadeOut);
                    }
                    GameAudioManager.Instance.Play2DSound(m_TypedPowerData.m_ExplosionSfx);
                    DeleteTargetHelper();
                    HitEnemies(m_Element.TargetPosition);
                    m_Element.Deactivate();
                }
            }
        }
    }

    private void HitEnemies(Vector3 a_Pos)
    {
        // The FX's first duration is the explosion duration plus the particle fade wait, for
        // example 1.5 + 0.5 = 2.
        PlayPowerFX(m_TypedPowerData.m_ExplosionFx, a_Pos, Vector3.zero, m_TypedPowerData.m_ExplosionFxDuration + m_TypedPowerData.m_WaitingTimeFadeParticules, m_TypedPowerData.m_ExplosionFxDuration);

        HitData hitData = new HitData(m_TypedPowerData.m_FlatDamage, mCaster, mPowerData.m_PowerElement);
        hitData.AttackPowerPercent = m_TypedPowerData.m_AttackPercent;
        hitData.PowerColor = mPowerData.PowerColor;
        List<CharacterController> explosionTargets = CombatEnemyUtil.FindEnemiesInRange(a_Pos, m_TypedPowerData.m_AttackRange);

		// Iterating over an array copy means the loop does not depend on the returned list staying
		// unchanged while hits are received.
		CharacterController[] enemies = explosionTargets.ToArray();
        for (int i = 0; i < enemies.Length; ++i)
        {
			enemies[i].ReceiveHit(hitData);
        }
    }

    public void CreateTargetHelper()
    {
        m_TargetHelper = new TargetHelper();
        m_TargetHelper.OnCharacterAdded = OnCharacterAdded;
        m_TargetHelper.OnCharacterRemoved = OnCharacterRemoved;
        m_TargetHelper.RefreshTargetRule = RefreshTargetRule;
    }

    public void DeleteTargetHelper()
    {
        if (m_TargetHelper != null)
        {
            // The callbacks are cleared before ClearTargets, so clearing can no longer reach this
            // power's handlers. Slows already applied stay in m_ChangeGlobalSpeedEffectList until
            // ManagePowerDone ends them.
            m_TargetHelper.OnCharacterAdded = null;
            m_TargetHelper.OnCharacterRemoved = null;
            m_TargetHelper.RefreshTargetRule = null;
            m_TargetHelper.ClearTargets();
            m_TargetHelper = null;
        }
    }

    private void OnCharacterAdded(CharacterController a_Character)
    {
        AddSlowEffect(a_Character);
    }

    private void OnCharacterRemoved(CharacterController a_Character)
    {
        // Only a slow started by this caster is ended. A slow from another caster on the same
        // enemy is left alone.
        ChangeGlobalSpeedEffect oldEffect = a_Character.gameObject.GetComponent<ChangeGlobalSpeedEffect>();
        if (oldEffect != null && oldEffect.Caster == mCaster)
        {
            m_ChangeGlobalSpeedEffectList.Remove(oldEffect);
            oldEffect.EndEffect();
        }
    }

    private List<CharacterController> RefreshTargetRule()
    {
        // Targets are all enemies within attack range of the element's current target point.
        return CombatEnemyUtil.FindEnemiesInRange(m_Element.TargetPosition, m_TypedPowerData.m_AttackRange); ;
    }

    private void AddSlowEffect(CharacterController a_Enemy)
    {
        // An earlier slow from this caster is ended first, so an enemy that re-enters the area
        // gets one fresh slow instead of two.
        ChangeGlobalSpeedEffect effect = a_Enemy.gameObject.GetComponent<ChangeGlobalSpeedEffect>();
        if (effect != null && effect.Caster == mCaster)
        {
            m_ChangeGlobalSpeedEffectList.Remove(effect);
            effect.EndEffect();
        }

        effect = a_Enemy.AddStatusEffect<ChangeGlobalSpeedEffect>(mPowerData.PowerColor);
        if (effect != null)
        {
            ChangeGlobalSpeedEffectData data = new ChangeGlobalSpeedEffectData();
            data.m_SpeedMultiplier = PowerUtil.GetNegatifEffect(m_TypedPowerData.m_SlowEffect, mPowerData.PowerColor);
            // The slow lasts only for the power's remaining time, so it cannot outlast the power.
            data.m_Duration = RemainingTime;
            data.m_Caster = mCaster;
            data.m_SlowFXLocalEulerAngle = Vector3.zero;
            data.m_SlowFXLocalPosition = new Vector3(0f, SLOW_FX_Y, 0f);
            data.m_SlowFX = m_TypedPowerData.m_SlowFx;
            data.m_PoolName = "Power";
            data.m_StatusClass = typeof(ChangeGlobalSpeedEffect);
            data.m_PowerColor = mPowerData.PowerColor;
            data.m_PowerElement = mPowerData.m_PowerElement;

            effect.Init(data);
            m_ChangeGlobalSpeedEffectList.Add(effect);
        }
    }

    private void UpdateTargetPosition()
    {
        CharacterController[] enemyArray = CombatEnemyUtil.GetAliveEnemyList().ToArray();
        if (enemyArray == null || (enemyArray.Length <= 0))
        {
            return;
        }
        // Picks the enemy with the most enemies within attack range of its position. The strict
        // comparison keeps the earliest enemy on a tie; for example, counts 2, 4, 4 choose index
        // 1. Starting from int.MinValue means the first enemy is always taken at first.
        int bestTarget = 0;
        int maxEnemyAroundTarget = int.MinValue;
        int currentEnemyNumber = int.MinValue;
        for (int i = 0; i < enemyArray.Length; ++i)
        {
            currentEnemyNumber = CombatEnemyUtil.GetEnemiesInRange(enemyArray[i].Position, m_TypedPowerData.m_AttackRange).Count;
            if (maxEnemyAroundTarget < currentEnemyNumber)
            {
                maxEnemyAroundTarget = currentEnemyNumber;
                bestTarget = i;
            }
        }
        
        m_Element.SetTargetPosition(enemyArray[bestTarget].Position);
    }

    private void AddAuraFx()
    {
        GameAudioManager.Instance.Play2DSound(m_TypedPowerData.m_AppearSfx);
        PlayingFX playingFx = PlayPowerFX(m_TypedPowerData.m_CastingFx, mCaster.VisualTransform.position, Vector3.zero, 
                                                                    RemainingTime + m_TypedPowerData.m_WaitingTimeFadeParticules, 
                                                                    RemainingTime);

        playingFx.GetComponent<SimpleFollow>().m_Target = mCaster.VisualTransform;
    }

    private void AddElementFx()
    {
        CombatZone currentZone = EnemySpawnManager.Instance.GetCurrentCombatZone();
        // The element is placed at the combat zone center when there is a zone. Otherwise it goes
        // to the world point at the screen center, 100 units from the camera.
        Vector3 elementPos = currentZone != null ? currentZone.m_Center.position : 
                                                CombatEnemyUtil.GetWorldPositionByRatio(CombatManager.Instance.GetCamera, new Vector2(0.5f, 0.5f), 100f);

        PlayingFX playingFx = PlayPowerFX(m_TypedPowerData.m_ElementFx, elementPos + m_TypedPowerData.m_ElementFxOffset, Vector3.zero, 
                                                                    RemainingTime + m_TypedPowerData.m_WaitingTimeFadeParticules, 
                                                                    RemainingTime, 
                                                                    true);

        m_Element = playingFx.gameObject.GetComponent<DemonEyeElement>();

        m_ElapsedTime = 0f;
        const float minRange = 0.25f;
        // Init receives a minimum range of 0.25 together with the X and Y clamps from the data.
        m_Element.Init(minRange, m_TypedPowerData.m_ElementFxXClamp, m_TypedPowerData.m_ElementFxYClamp);

        CharacterController closestEnemy = CombatEnemyUtil.GetClosestEnemy(mCaster.Position, null, true);
        // With no enemy found, the target falls back to the element's own placement position.
        m_Element.TargetPosition = closestEnemy != null ? closestEnemy.Position : elementPos;

        // Stopping by name before starting keeps only one delay coroutine running if the element
        // is created again.
        StopCoroutine("TargetHelperDelay");
        StartCoroutine("TargetHelperDelay");
    }

    private IEnumerator TargetHelperDelay()
    {
        WaitForEndOfFrame waitFps = new WaitForEndOfFrame();
        float time = m_TypedPowerData.m_ElementFxDelay;
        // Counts down the element delay by frame time, one step per end of frame. For example, 0.5
        // s takes about 30 frames at 60 fps.
        while (time > 0f)
        {
                time -= Time.deltaTime;
                yield return waitFps;
        }
        m_ChargeSfx = GameAudioManager.Instance.Play2DSound(m_TypedPowerData.m_ChargeSfx);
        if (m_ChargeSfx != null)
        {
            // The reference is cleared when the sound finishes, so later Stop calls are skipped
            // for a sound that already ended.
            m_ChargeSfx.SetPlayingCompleteCallback((IAudioObject aAudioObject) =>
            {
                m_ChargeSfx = null;
            });
        }
        // The helper must exist before m_IsUpdating is set, because Update calls UpdateTargets on
        // it.
        CreateTargetHelper();
        m_IsUpdating = true;
    }

    protected override void ManagePowerDone(bool a_IsPowerCanceled)
    {
        StopCoroutine("TargetHelperDelay");
        DeleteTargetHelper();
        if (m_ChargeSfx != null)
        {
            m_ChargeSfx.Stop();
        }

        if (m_ChangeGlobalSpeedEffectList != null)
        {
            // Entries are removed from the front until the list is empty. Null entries are skipped
            // but still removed.
            while (m_ChangeGlobalSpeedEffectList.Count > 0)
            {
                if (m_ChangeGlobalSpeedEffectList[0] != null)
                {
                    m_ChangeGlobalSpeedEffectList[0].EndEffect();
                }
                m_ChangeGlobalSpeedEffectList.RemoveAt(0);
            }
            m_ChangeGlobalSpeedEffectList = null;
        }
    }
}
