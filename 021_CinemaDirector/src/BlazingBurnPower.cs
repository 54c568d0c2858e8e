/*
 * Runs a fire power that, after a wind-up delay, places a damaging blaze zone at the combat zone
 * centre or at the caster, and keeps lobbing fireballs from above it while the power is active.
 * Cast chooses the player or enemy setup. UnleashPower then starts two coroutines that share
 * m_BlazeFX. WaitAndStartBlaze creates and configures the zone, and ShootFireBalls waits half a
 * second longer so the blaze FX already exists when it reads its position. OnPooled resets the
 * blaze visuals when its FX returns to the pool, and ManagePowerDone stops the coroutines, ends
 * burns, fades the loop sound and flips the blaze FX scripts to their other set.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using BelmeZa;

public class BlazingBurnPower : Power {

    private const string APPEAR_SFX = "BlazingBurn_Appear";
    private const string BLAZE_APPEAR_SFX = "BlazingBurn_BlazeAppear";
    private const string LOOP_SFX = "BlazingBurn_Loop";
    private const string FIREBAL_SPAWN_SFX = "BlazingBurn_SpawnFireball";
    private const float SPAWN_FIREBALL_DELAY = 0.5f;
    /// <summary>
    /// Scales only the blaze's attack power percent: 1 for a player caster, the boss ratio for an
    /// enemy caster; fireball hits do not use it.
    /// </summary>
    private float m_DmgRatio;
    private BlazingBurnData m_PowerData;
    /// <summary>
    /// Holds whichever of mCaster or mEnemyCaster was set; it is used as the hitter, for the side
    /// test when aiming fireballs and as the parent of the loop sound.
    /// </summary>
    private CharacterController m_PowerCaster;
    private PlayingFX m_BlazeFX;
    /// <summary>
    /// Cleared by the sound's completion callback, so ManagePowerDone skips a sound that has
    /// already finished.
    /// </summary>
    private AudioObject m_LoopSFX;

    public override void Cast() {
        m_PowerData = mPowerData.SpecificData as BlazingBurnData;
        // A non-null mCaster means a player cast, where the caster's own CastPower is handed
        // UnleashPower as its callback. Otherwise the enemy path registers the power with
        // PowerActivationManager for GetDuration() and uses the boss damage ratio.
        if (mCaster != null)
        {
            m_PowerCaster = mCaster;
            m_DmgRatio = 1.0f;
            mCaster.CastPower(m_PowerData.GenericData.PowerID, UnleashPower);
        }
        else
        {
            m_PowerCaster = mEnemyCaster;
            MonoSingleton<PowerActivationManager>.Instance.ActivatePower(EPower.BLAZING_BURN, GetDuration());
            m_DmgRatio = m_PowerData.m_BossDmgRatio;
        }
    }

    public override void UnleashPower() {
        base.UnleashPower();
        MonoSingleton<GameAudioManager>.Instance.Play2DSound(APPEAR_SFX);
        PlayAuraFX(m_PowerData.m_AuraFX, m_PowerData.m_AuraColors);
        // Both coroutines start in the same frame; ShootFireBalls waits SPAWN_FIREBALL_DELAY
        // longer than the blaze so that m_BlazeFX is set before it is read.
        StartCoroutine("ShootFireBalls");
        StartCoroutine("WaitAndStartBlaze");
    }

    void OnPooled(PlayingFX aFX) {
        // Pooled FX objects get reused, so the handler detaches itself once the blaze returns,
        // keeping later uses of that FX from calling into this power.
        if (aFX == m_BlazeFX) {
            aFX.OnAddedToPool -= OnPooled;
            SwitchBlazeFX(false);
        }
    }

    DamageOverTimeData CreateEffectData() {
        HitData lData = new HitData(m_PowerData.m_BlazeFlatDmg, m_PowerCaster, mPowerData.m_PowerElement){
            AttackPowerPercent = m_PowerData.m_BlazeAttackPower * m_DmgRatio,
            PowerColor = mPowerData.PowerColor
        };
        DamageOverTimeData lDotData = new DamageOverTimeData{
            m_Caster = m_PowerCaster,
            m_Duration = GetDuration() - m_PowerData.m_WaitingTimeFadeParticules,
            m_HitData = lData,
            HitFrequency = m_PowerData.m_TickFrequency,
            m_PowerColor = mPowerData.PowerColor,
            m_PowerElement = mPowerData.m_PowerElement,
            m_StatusClass = typeof(DamageOverTimeEffect)
        };
        return lDotData;
    }

    void InitBlaze() {
        SwitchBlazeFX(false);
        m_BlazeFX.GetComponent<EffectZone>().AddStatus(CreateEffectData());
        m_BlazeFX.GetComponent<SphereCollider>().radius = m_PowerData.m_BlazeEffectRange;
        // With no player caster the zone affects the KNIGHT layer, otherwise the ENEMY layer.
        m_BlazeFX.GetComponent<CollisionSampler>().m_LayerMask = mCaster == null ? (int)LayerMaskConstants.KNIGHT : (int)LayerMaskConstants.ENEMY;
    }

    IEnumerator WaitAndStartBlaze() {
        //wait wind up
        yield return new WaitForSeconds(m_PowerData.m_BlazeSpawnDelay);
        m_BlazeFX = PlayPowerFX(m_PowerData.m_BlazeFX, GetSpawnPosition(), Vector3.zero, GetDuration() + m_PowerData.m_WaitingTimeFadeParticules, GetDuration(), false);
        // Subscribed right after creation so the visual reset in OnPooled runs whenever this FX
        // goes back to the pool.
        m_BlazeFX.OnAddedToPool += OnPooled;
        InitBlaze();
        MonoSingleton<GameAudioManager>.Instance.Play3DSound(BLAZE_APPEAR_SFX, m_BlazeFX.transform.position);
        m_LoopSFX = MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(LOOP_SFX, m_PowerCaster.transform, 1.0f);
        if (m_LoopSFX) {
            m_LoopSFX.SetPlayingCompleteCallback((IAudioObject aAudioObject) => {
                m_LoopSFX = null;
            });
        }
    }

    Vector3 GetSpawnPosition()
    {
        Vector3 lRes = Vector3.zero;
        CombatZone lCurrentZone = MonoSingleton<EnemySpawnManager>.Instance.GetCurrentCombatZone();
        if (lCurrentZone != null)
        {
            lRes = lCurrentZone.m_Center.position;
        }
        else
        {
            // Falls back to the caster's position when no combat zone is active.
            lRes = m_PowerCaster.transform.position;
        }
        return lRes;
    }

    IEnumerator ShootFireBalls() {
        yield return new WaitForSeconds(m_PowerData.m_BlazeSpawnDelay + SPAWN_FIREBALL_DELAY);
        HitData lHitData = new HitData(m_PowerData.m_FireballBaseDmg, m_PowerCaster, mPowerData.m_PowerElement){
            AttackPowerPercent = m_PowerData.m_FireballAttackPower,
            PowerColor = mPowerData.PowerColor
        };
        PlayingFX lFireball = null;
        CharacterController enemy = null;
        // The spawn point is read once, raised above the blaze centre, and reused for every
        // fireball.
        Vector3 lFireballSpawnPos = m_BlazeFX.transform.position;
        Transform lTarget = null;
        lFireballSpawnPos.y += m_PowerData.m_FireballSpawnHeight;
        // Fires until m_BlazeSpawnDelay or less remains; if RemainingTime reads 8.5 at the first
        // shot with a spawn rate of 1 and a delay of 1, shots go at 8.5, 7.5 … 1.5, eight in all.
        while (MonoSingleton<PowerActivationManager>.Instance.RemainingTime > m_PowerData.m_BlazeSpawnDelay) {
            MonoSingleton<GameAudioManager>.Instance.Play3DSound(FIREBAL_SPAWN_SFX, m_BlazeFX.transform.position);
            lTarget = null;
            // A knight caster aims at the enemy closest to the blaze, an enemy caster at the
            // controlled mech. A null result leaves lTarget null, and the projectile then picks a
            // random landing point.
            if (m_PowerCaster.IsKnight()) {
                enemy = CombatEnemyUtil.GetClosestEnemy(m_BlazeFX.transform.position);
            }
            else {
                enemy = MonoSingleton<CombatManager>.Instance.GetControlledMech();
            }
            if (enemy != null) {
                lTarget = enemy.transform;
            }
            // Lifetime tracks the time left plus the fade time, so later fireballs live shorter.
            lFireball = PlayPowerFX(m_PowerData.m_FireBallFX, lFireballSpawnPos, Vector3.zero,  MonoSingleton<PowerActivationManager>.Instance.RemainingTime + m_PowerData.m_WaitingTimeFadeParticules);
            lFireball.GetComponent<BlazingBurnProjectile>().Shoot(m_PowerData, lTarget, lHitData);
            yield return new WaitForSeconds(m_PowerData.m_FireballSpawnRate);
        }
    }

    void SwitchBlazeFX(bool aTrigger) {
        FXReference lFX = m_BlazeFX.GetComponent<FXReference>();
        // Child 0 is collapsed to zero scale in both states; scripts 0–3 and scripts 4–5 are
        // enabled as opposite groups chosen by aTrigger.
        lFX.GetSpecificChild(0).transform.localScale = Vector3.zero;
        lFX.GetSpecificScript(0).enabled = !aTrigger;
        lFX.GetSpecificScript(1).enabled = !aTrigger;
        lFX.GetSpecificScript(2).enabled = !aTrigger;
        lFX.GetSpecificScript(3).enabled = !aTrigger;
        lFX.GetSpecificScript(4).enabled = aTrigger;
        lFX.GetSpecificScript(5).enabled = aTrigger;
    }

    protected override void ManagePowerDone(bool a_IsPowerCanceled) {
        // Halts the fireball loop and, if it is still waiting, the blaze spawn.
        StopAllCoroutines();
        // Ends the BurnEffect on every targetable enemy, not only burns this power applied; null
        // entries are skipped.
        List<CharacterController> lListCharControllers = CombatEnemyUtil.GetTargetableEnemyList();
        if (lListCharControllers != null)
        {
            for (int el = 0; el < lListCharControllers.Count; el++)
            {
                CharacterController cc = lListCharControllers[el];
                if (cc != null)
                {
                    BurnEffect lStatus = cc.GetComponent<BurnEffect>();
                    if (lStatus != null)
                    {
                        lStatus.EndEffect();
                    }
                }
            }
        }
        if (m_LoopSFX != null) {
            // A cancel passes 0 to FadeOut, a normal end passes 1.
            m_LoopSFX.FadeOut(a_IsPowerCanceled ? 0f : 1f);
        }
        // m_BlazeFX is still null if the power ends before the spawn delay, in which case the
        // switch is skipped.
        if (m_BlazeFX != null) SwitchBlazeFX(true);
    }
}
