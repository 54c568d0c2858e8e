/*
 * Taunts every targetable enemy toward the caster and slows them while the power lasts.
 * UnleashPower plays sounds and caster effects, builds the shared taunt and slow data, then starts
 * GetEnemiesToConfuse, which after half a second rescans the targetable enemies every 0.2 seconds.
 * Each enemy that accepts the crowd control gets pulse effects and a slow; the effects are kept
 * per enemy so OnEnemyDeath can return them to the pool. ManagePowerDone stops scanning, releases
 * the taunt and slow on the last scanned enemies, and stops or fades the loop sound.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class MindBenderPower : Power
{
    const string    APPEAR_SFX = "MindBender_Appear";
    const string    LOOP_SFX = "MindBender_Loop";
    const string    CC_ID = "MindBenderTaunt";
    const float     CASTING_FX_LIFETIME = 2f;
    /// <summary>
    /// 200 milliseconds expressed in seconds, 0.2.
    /// </summary>
    const float     UPDATE_DELAY = 200f/1000f;

    MindBenderData                  m_PowerData;
    ChangeGlobalSpeedEffectData       m_SlowData;
    List<CharacterController>       m_Enemies;
    AudioObject                     m_LoopSFX;
    TauntParams                     mTauntParameters;
    Dictionary<CharacterController, List<PlayingFX>>   m_EnemyWithFXList;

    public override void Cast()
    {
        m_PowerData = mPowerData.SpecificData as MindBenderData;

        mCaster.CastPower(m_PowerData.GenericData.PowerID, UnleashPower);
    }

    public override void UnleashPower()
    {
        base.UnleashPower();

        BelmeZa.MonoSingleton<GameAudioManager>.Instance.Play3DSound(APPEAR_SFX, mCaster.transform.position, 0f, 500f);
        m_LoopSFX = BelmeZa.MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(LOOP_SFX,mCaster.transform, 1f, 0f);
        if (m_LoopSFX != null) {
            // Clearing the field once playback completes keeps ManagePowerDone from stopping a
            // finished sound.
            m_LoopSFX.SetPlayingCompleteCallback((aAudioObject) => m_LoopSFX = null);
        }
        
        // The taunt and the slow are shared by every enemy and last m_TauntDuration, not
        // GetDuration().
        mTauntParameters = new TauntParams()
        {
            m_Duration = m_PowerData.m_TauntDuration,
            m_TauntTransform = mCaster.transform
        };

        m_SlowData = new ChangeGlobalSpeedEffectData() {
            m_Duration = m_PowerData.m_TauntDuration,
            m_Caster = mCaster,
            m_PowerColor = mPowerData.PowerColor,
            m_PowerElement = mPowerData.m_PowerElement,
            m_SpeedMultiplier = m_PowerData.m_SlowAmount
        };

        PlayingFX FXCasting = PlayPowerFX(m_PowerData.m_CastingFX, mCaster.transform.position, Vector3.zero, CASTING_FX_LIFETIME);
        FXCasting.transform.SetParent(mCaster.transform);

        PlayingFX FXAura = PlayPowerFX(m_PowerData.m_AuraFX, mCaster.transform.position, 
                                        Vector3.zero, GetDuration() + m_PowerData.m_WaitingTimeFadeParticules, GetDuration());
        FXAura.transform.SetParent(mCaster.transform);

        m_Enemies = new List<CharacterController>();
        m_EnemyWithFXList = new Dictionary<CharacterController, List<PlayingFX>> ();
        // Started by name, matching the GetEnemiesToConfuse method; StopAllCoroutines in
        // ManagePowerDone ends it.
        StartCoroutine("GetEnemiesToConfuse");
    }

    void PlayPulseFX(CharacterController aEnemy)
    {
        List<PlayingFX> listOfFX = new List<PlayingFX>();

        Vector3 Direction = aEnemy.transform.position - mCaster.transform.position;
        Direction.Normalize();
        // The trail and confusion effects last only RemainingTime, so an enemy caught late shows
        // them only until the power ends.
        PlayingFX Trail = PlayPowerFX (m_PowerData.m_TrailFX, mCaster.transform.position, Direction, RemainingTime + m_PowerData.m_WaitingTimeFadeParticules, RemainingTime);
        Trail.transform.SetParent(mCaster.transform);
        // The trail's first specific child is moved onto the enemy and parented to it, so that end
        // tracks the enemy while the rest stays on the caster.
        GameObject end = Trail.GetComponent<FXReference>().GetSpecificChild(0);
        end.transform.position = aEnemy.transform.position;
        end.transform.SetParent(aEnemy.transform);

        PlayingFX EnemyAura = PlayPowerFX(m_PowerData.m_EnemyAuraFX, aEnemy.transform.position, Vector3.zero, CASTING_FX_LIFETIME + m_PowerData.m_WaitingTimeFadeParticules, CASTING_FX_LIFETIME);
        EnemyAura.SetParent(aEnemy.transform);

        PlayingFX ConfusionFX = PlayPowerFX(m_PowerData.m_ConfuseFX, aEnemy.VisualReference.OverheadTransform.position, Vector3.zero, RemainingTime + m_PowerData.m_WaitingTimeFadeParticules, RemainingTime);
        ConfusionFX.SetFollowParent(aEnemy.VisualReference.OverheadTransform, Vector3.zero);

        listOfFX.Add(EnemyAura);
        listOfFX.Add(Trail);
        listOfFX.Add(ConfusionFX);

        // Dictionary.Add needs the enemy to have no entry yet; entries are only removed in
        // OnEnemyDeath or cleared in ManagePowerDone.
        m_EnemyWithFXList.Add(aEnemy, listOfFX);
    }

    IEnumerator GetEnemiesToConfuse()
    {
        yield return new WaitForSeconds(0.5f);
        while (true) { 
            
            m_Enemies = CombatEnemyUtil.GetTargetableEnemyList();
            ConfuseEnemies();

            yield return new WaitForSeconds(UPDATE_DELAY);
        }
    }

    void ConfuseEnemies()
    {
        for (int i = 0; i < m_Enemies.Count; i++) {
            if (m_Enemies[i] != null) {
                CharacterController enemy = m_Enemies[i];
                // Removing first keeps a single registration per enemy across scans.
                enemy.DeathReached -= OnEnemyDeath;
                enemy.DeathReached += OnEnemyDeath;

                // Get CC
                if (enemy.GetCrowdControlled(new CrowdControlledInfo(CC_ID, typeof(TauntBehaviour),ECrowdControlPriority.STUNNED, 
                                                                m_PowerData.GenericData.PowerColor, mTauntParameters)))
                {
                    PlayPulseFX(enemy);
                    // Go SLOW
                    IStatusEffect SlowEffect = enemy.AddStatusEffect<ChangeGlobalSpeedEffect>(mPowerData.PowerColor);
                    ChangeGlobalSpeedEffect SlowE = SlowEffect  as ChangeGlobalSpeedEffect;
                    if (SlowE != null) { SlowE.Init(m_SlowData); }
                }
            }
        }
    }   

    void OnEnemyDeath(CharacterController aEnemy)
    {
        aEnemy.DeathReached -= OnEnemyDeath;
        // Remove on a missing key does nothing, so the dictionary and list are cleaned whether or
        // not effects were tracked.
        if(m_EnemyWithFXList.ContainsKey(aEnemy))
        {
            for (int i = 0; i < m_EnemyWithFXList[aEnemy].Count; i++)
            {
                m_EnemyWithFXList[aEnemy][i].AddToPool();
            } 
        }
        m_EnemyWithFXList.Remove(aEnemy);
        m_Enemies.Remove(aEnemy);
    }

    protected override void ManagePowerDone(bool a_IsPowerCanceled)
    {
        StopAllCoroutines();

        // m_Enemies holds only the most recent scan, so the release covers the enemies found
        // there.
        if (m_Enemies != null) {
            for (int i = 0; i < m_Enemies.Count; i++) {
                CharacterController enemy = m_Enemies[i];
                if (enemy != null) {
                    enemy.DeathReached -= OnEnemyDeath;
                    if (enemy.IsCrowdControlled(CC_ID)) {
                        enemy.ReleaseCrowdControl(CC_ID);
                        // The slow is ended only for enemies still under this taunt's id.
                        ChangeGlobalSpeedEffect remove_slow_status = enemy.GetComponent<ChangeGlobalSpeedEffect>();
                        if (remove_slow_status != null) { remove_slow_status.EndEffect(); }
                    }
                }
            }
            m_Enemies.Clear();
        }
        if (m_EnemyWithFXList != null) { m_EnemyWithFXList.Clear(); }

        if (m_LoopSFX != null) {

            // A cancel cuts the loop sound at once; a normal end fades it over one second.
            if (a_IsPowerCanceled) {
                m_LoopSFX.Stop();
            }
            else {
                m_LoopSFX.FadeOut(1f);
            }

        }
    }
}
