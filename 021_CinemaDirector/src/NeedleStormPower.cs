/*
 * Runs a needle storm that chases the nearest enemy. UnleashPower places the storm and
 * ground-circle FX on the target, then two flows run side by side. PlayNeedles waits
 * m_DelayForRain, spawns the needle rain whose EffectZone slows and damages enemies, and later
 * triggers the exit animation. LookForEnemy, MoveStormTo and OnDeathReached keep m_Target current,
 * gliding the storm to each new enemy and then following it. With no enemy, the caster is the
 * target, the rain is hidden and WaitForEnemy polls every frame.
 */
using System.Collections.Generic;
using System.Collections;
using BelmeZa;
using UnityEngine;

public class NeedleStormPower : Power
{
    private NeedleStormData m_TypedPowerData;
    private PlayingFX m_NeedleStormFX;
    private PlayingFX m_NeedlesFX;
    private PlayingFX m_CirclesGroundFX;
    private EffectZone m_EffectZone;
    private Animator m_Animator;
    private AudioObject m_LoopSFX;
    private CharacterController m_Target;
    private SimpleFollow m_SimpleFollowScript;
    private Coroutine m_WaitForEnemyCoroutine;
    private Coroutine m_MoveToTargetCoroutine;
    private const float SLOW_FX_ANGLE = 270.0f;
    private const float SLOW_FX_Y_OFFSET = 3.0f;
    private const float FADE_OUT = 2.0f;

    public override void Cast()
    {
        m_TypedPowerData = mPowerData.SpecificData as NeedleStormData;
        mCaster.CastPower(mPowerData.PowerID, UnleashPower);
    }

    public override void UnleashPower()
    {
        base.UnleashPower();

        m_LoopSFX = MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(m_TypedPowerData.m_LoopSFX, mCaster.transform, 1, 0);
        if (m_LoopSFX != null)
        {
            // Clearing the field when the loop sound completes keeps ManagePowerDone from fading
            // out an AudioObject that has already finished.
            m_LoopSFX.SetPlayingCompleteCallback((aAudioObject) =>
            {
                m_LoopSFX = null;
            });
        }
        MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(m_TypedPowerData.m_AppearSFX, mCaster.transform, 1, 0);

        UpdateTarget();
        // m_Target was just set by UpdateTarget and is not null here, because it falls back to the
        // caster.
        m_NeedleStormFX = PlayPowerFX(m_TypedPowerData.m_NeedleStormFX, m_Target.Position, Vector3.zero, RemainingTime + m_TypedPowerData.m_WaitingTimeFadeParticules, RemainingTime);
        m_CirclesGroundFX = PlayPowerFX(m_TypedPowerData.m_CirclesGroundFX, m_Target.Position, Vector3.zero, RemainingTime + m_TypedPowerData.m_WaitingTimeFadeParticules, RemainingTime);
        m_SimpleFollowScript = m_NeedleStormFX.GetComponent<SimpleFollow>();
        // The storm follows its target through SimpleFollow; MoveStormTo turns this off while
        // gliding, and EnableSimpleFollow points it at m_Target again afterwards.
        m_SimpleFollowScript.m_Target = m_Target.transform;
        // The ground circles become children of the storm so they move with it.
        m_CirclesGroundFX.SetParent(m_NeedleStormFX.transform);
        m_Animator = m_NeedleStormFX.GetComponent<FXReference>().GetSpecificChild(0).GetComponent<Animator>();
        // Clears any pending to_out trigger so the storm does not play its exit at once;
        // PlayNeedles sets it at the end.
        m_Animator.ResetTrigger("to_out");
        StartCoroutine(PlayNeedles());
        LookForEnemy();
    }

    private void LookForEnemy()
    {
        // Only one WaitForEnemy may run, so any previous one is stopped before deciding again.
        if (m_WaitForEnemyCoroutine != null)
        {
            StopCoroutine(m_WaitForEnemyCoroutine);
        }

        // When the target is an enemy nothing is started, and the storm keeps following it until
        // OnDeathReached fires.
        if (m_Target == mCaster)
        {
            m_WaitForEnemyCoroutine = StartCoroutine(WaitForEnemy());
        }
    }

    private IEnumerator WaitForEnemy()
    {
        // Stopping any glide first keeps two MoveStormTo coroutines from moving the storm at once.
        if (m_MoveToTargetCoroutine != null)
        {
            StopCoroutine(m_MoveToTargetCoroutine);
        }

        while (true)
        {
            UpdateTarget();

            // Polls once per frame while no enemy exists.
            if (m_Target == mCaster)
            {
                yield return null;
                continue;
            }

            m_MoveToTargetCoroutine = StartCoroutine(MoveStormTo(m_Target));
            break;
        }
    }

    private void UpdateTarget()
    {
        // Finds the enemy closest to the caster, not to the storm. OnDeathReached is subscribed to
        // each enemy picked, and with no enemy the caster itself becomes the target.
        CharacterController aClosestEnemy = CombatEnemyUtil.GetClosestEnemy(mCaster.Position, null, true);

        if (aClosestEnemy != null)
        {
            m_Target = aClosestEnemy;
            m_Target.DeathReached += OnDeathReached;
        }
        else
        {
            m_Target = mCaster;
        }
    }

    private void OnDeathReached(CharacterController aEnemy)
    {
        // Unsubscribing first keeps this handler off a dead enemy. UpdateTarget then picks the
        // next closest enemy, or the caster, and the storm glides there.
        aEnemy.DeathReached -= OnDeathReached;
        MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(m_TypedPowerData.m_HitSFX, aEnemy.transform, 1, 0);
        UpdateTarget();

        if (m_MoveToTargetCoroutine != null)
        {
            StopCoroutine(m_MoveToTargetCoroutine);
        }

        m_MoveToTargetCoroutine = StartCoroutine(MoveStormTo(m_Target));
    }

    private void EnableSimpleFollow(bool aEnable)
    {
        if (m_SimpleFollowScript != null)
        {
            m_SimpleFollowScript.enabled = aEnable;
            // Uses m_Target rather than the character MoveStormTo was given, so after a glide the
            // storm follows whatever target is current.
            m_SimpleFollowScript.m_Target = m_Target.transform;
        }
    }

    private void EnableNeedlesRain(bool aEnable)
    {
        if (m_NeedlesFX == null)
        {
            // Needles spawn only after m_DelayForRain, so before that this check makes the call a
            // no-op.
            return;
        }
        m_NeedlesFX.GetComponent<FXReference>().ChildFx.SetActive(aEnable);
    }

    private IEnumerator MoveStormTo(CharacterController aCharacter)
    {
        float aCurrentTime = 0.0f;
        Vector3 aNewPos;
        EnableSimpleFollow(false);
        // Rain shows only while moving to an enemy; gliding back to the caster hides it.
        EnableNeedlesRain(aCharacter != mCaster);

        while (aCharacter.IsTargetable() && aCurrentTime < m_TypedPowerData.m_MoveDuration)
        {
            aCurrentTime += Time.deltaTime;
            // Lerp starts from the storm's current position each frame, so it closes a share of
            // the remaining gap. With m_MoveDuration = 1, a frame at 0.5 s covers half of what is
            // left, and t reaches 1 at the end. The loop also ends early if the target stops being
            // targetable.
            aNewPos = Vector3.Lerp(m_NeedleStormFX.transform.position, aCharacter.transform.position, aCurrentTime / m_TypedPowerData.m_MoveDuration);
            m_NeedleStormFX.transform.position = aNewPos;
            yield return null;
        }

        EnableSimpleFollow(true);
        // After the glide, LookForEnemy starts polling again if the target is the caster.
        LookForEnemy();
    }

    private IEnumerator PlayNeedles()
    {
        yield return new WaitForSeconds(m_TypedPowerData.m_DelayForRain);
        // m_NeedlesFX exists only after m_DelayForRain. EnableNeedlesRain does nothing before
        // this, and ApplySlowToEnemies sets m_EffectZone here, which ApplyOverTimeDamages then
        // needs.
        m_NeedlesFX = PlayPowerFX(m_TypedPowerData.m_NeedlesFX, m_NeedleStormFX.transform.position + Vector3.up * m_TypedPowerData.m_NeedlesFXOffset, Vector3.zero, RemainingTime + m_TypedPowerData.m_WaitingTimeFadeParticules, RemainingTime);
        m_NeedlesFX.SetParent(m_NeedleStormFX.transform);
        ApplySlowToEnemies();
        ApplyOverTimeDamages();
        EnableNeedlesRain(m_Target != mCaster);
        
        // After this wait the to_out trigger plays the storm's exit; if ManagePowerDone runs
        // first, StopAllCoroutines means the trigger is never set.
        yield return new WaitForSeconds(RemainingTime);
        m_Animator.SetTrigger("to_out");
    }

    private void ApplySlowToEnemies()
    {
        // The EffectZone on the needle FX receives both statuses; ApplyOverTimeDamages and
        // ManagePowerDone rely on it being stored here.
        m_EffectZone = m_NeedlesFX.GetComponent<EffectZone>();
        ChangeGlobalSpeedEffectData aChangeSpeedEffectData = new ChangeGlobalSpeedEffectData();
        // Both statuses last RemainingTime minus m_DelayForRain, with RemainingTime read at this
        // call.
        aChangeSpeedEffectData.m_Duration = RemainingTime - m_TypedPowerData.m_DelayForRain;
        aChangeSpeedEffectData.m_SpeedMultiplier = GetNegatifEffect(m_TypedPowerData.m_RatioSlow);
        aChangeSpeedEffectData.m_SlowFX = m_TypedPowerData.m_SlowFX;
        aChangeSpeedEffectData.m_PoolName = "Power";
        aChangeSpeedEffectData.m_SlowFXLocalEulerAngle = new Vector3(SLOW_FX_ANGLE, 0.0f, 0.0f);
        aChangeSpeedEffectData.m_SlowFXLocalPosition = new Vector3(0.0f, SLOW_FX_Y_OFFSET, 0.0f);
        aChangeSpeedEffectData.m_Color = Color.green;
        aChangeSpeedEffectData.m_PowerColor = mPowerData.PowerColor;
        aChangeSpeedEffectData.m_StatusClass = typeof(ChangeGlobalSpeedEffect);
        m_EffectZone.AddStatus(aChangeSpeedEffectData);
    }

    private void ApplyOverTimeDamages()
    {
        DamageOverTimeData aDamageOverTimeData = new DamageOverTimeData();
        HitData aHitData = new HitData(m_TypedPowerData.m_FlatBaseDamage, mCaster, mPowerData.m_PowerElement)
        {
            AttackPowerPercent = m_TypedPowerData.m_AP,
            PowerColor = mPowerData.PowerColor, 
            HitStrength = EHitStrength.WEAK
        };

        aDamageOverTimeData.HitFrequency = m_TypedPowerData.m_HitFrequency;
        aDamageOverTimeData.m_HitData = aHitData;
        aDamageOverTimeData.m_Duration = RemainingTime - m_TypedPowerData.m_DelayForRain;
        aDamageOverTimeData.m_Color = Color.green;
        aDamageOverTimeData.m_PowerColor = mPowerData.PowerColor;
        aDamageOverTimeData.m_StatusClass = typeof(DamageOverTimeEffect);
        // The callback plays the hit sound on each enemy damaged.
        aDamageOverTimeData.m_OnHitCallback = OnHitEnemy;
        m_EffectZone.AddStatus(aDamageOverTimeData);
    }

    private void OnHitEnemy(CharacterController aEnemy, HitData aHitData)
    {
        MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(m_TypedPowerData.m_HitSFX, aEnemy.transform, 1, 0);
    }

    protected override void ManagePowerDone(bool a_IsPowerCanceled)
    {
        // Stops the glide, the enemy polling and PlayNeedles in one call.
        StopAllCoroutines();

        if (m_NeedlesFX != null)
        {
            // Detaches the needle and circle FX so they are no longer moved with the storm.
            m_NeedlesFX.SetParent(null);
        }

        if (m_CirclesGroundFX != null)
        {
            m_CirclesGroundFX.SetParent(null);
        }

        if (m_Target != null)
        {
            // Removing a handler that is not subscribed, as when the caster is the target, does
            // nothing.
            m_Target.DeathReached -= OnDeathReached;
        }

        if (m_EffectZone != null)
        {
            // Clears the slow and damage statuses that were added to the zone.
            m_EffectZone.ClearAllStatuses();
        }

        if (m_LoopSFX != null)
        {
            // Fades over FADE_OUT = 2 seconds; m_LoopSFX is null here when the sound has already
            // ended.
            m_LoopSFX.FadeOut(FADE_OUT);
        }
    }
}
