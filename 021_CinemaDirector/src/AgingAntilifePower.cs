/*
 * After a delay, places a zone at the combat zone centre, or at the screen centre when there is no
 * zone, and gives a percent-based damage-over-time effect to each character a TargetHelper finds
 * in its radius. Cast goes through the knight's cast call or the activation manager, depending on
 * who casts. UnleashPower picks the caster, plays the appear sound and aura, and starts the delay
 * coroutine, which runs AddAOE to spawn the zone FX, the loop sound and the helper. Update polls
 * the helper each frame, and its add and remove callbacks keep m_EnemyList in step with the
 * effects. With a knight caster, each hit also sends a healing particle back to the caster.
 */
using BelmeZa;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AgingAntilifePower : Power
{
    /// <summary>
    /// Coroutines are started and stopped by this string, so it must match the WaitZoneFxDelay
    /// method name exactly.
    /// </summary>
    const string WAIT_ZONE_FX_DELAY_COROUTINE = "WaitZoneFxDelay";

    AgingAntilifeData m_TypedPowerData;
    CharacterController m_PowerCaster;
    TargetHelper m_TargetHelper;
    Vector3 m_CentralPoint;
    AudioObject m_LoopSfx;
    /// <summary>
    /// Created in Cast and set to null in ManagePowerDone; holds every character the helper has
    /// added.
    /// </summary>
    List<CharacterController> m_EnemyList;
    /// <summary>
    /// Built only for an enemy caster. RefreshTargetRule only checks that it is non-null and
    /// non-empty.
    /// </summary>
    List<CharacterController> m_KnightList;
    /// <summary>
    /// The area FX's scale tween is kept disabled until the power ends normally, when it runs over
    /// the fade time.
    /// </summary>
    TweenScale m_TweenScale;

    public override void Cast()
    {
        // Stays null if the power's specific data is of another type.
        m_TypedPowerData = mPowerData.SpecificData as AgingAntilifeData;
        m_EnemyList = new List<CharacterController>();

        // A knight caster plays its cast and calls UnleashPower through the callback; any other
        // caster is handed to the activation manager with the power's duration.
        if (IsCasterKnight)
            mCaster.CastPower(mPowerData.PowerID, UnleashPower);
        else
            MonoSingleton<PowerActivationManager>.Instance.ActivatePower(mPowerData.PowerID, GetDuration());
    }

    public override void UnleashPower()
    {
        base.UnleashPower();

        if (IsCasterKnight)
            m_PowerCaster = mCaster;
        else
        {
            // For an enemy caster, this list holds the knight currently under control.
            m_KnightList = new List<CharacterController>();
            m_KnightList.Add(MonoSingleton<CombatManager>.Instance.GetControlledKnight());
            m_PowerCaster = mEnemyCaster;
        }
        
        MonoSingleton<GameAudioManager>.Instance.Play2DSound(m_TypedPowerData.m_AppearSfx);

        if (IsCasterKnight)
            PlayAuraFX(m_TypedPowerData.m_AuraFx, m_TypedPowerData.m_AuraFxColorList);

        // Stopping before starting means a repeated unleash restarts the delay instead of running
        // two countdowns.
        StopCoroutine(WAIT_ZONE_FX_DELAY_COROUTINE);
        StartCoroutine(WAIT_ZONE_FX_DELAY_COROUTINE);
    }

    public void Update()
    {
        if (m_TargetHelper != null)
            m_TargetHelper.UpdateTargets();
    }

    IEnumerator WaitZoneFxDelay()
    {
        // Counts down by frame delta, so a 0.5 delay at 60 fps takes about 30 frames. A delay of
        // zero or less skips the loop and places the zone in the same frame.
        float time = m_TypedPowerData.m_ZoneFxDelay;

        while (time > 0f)
        {
            time -= Time.deltaTime;
            yield return null;
        }

        AddAOE();
    }

    void AddAOE()
    {
        CombatZone combatZone = MonoSingleton<EnemySpawnManager>.Instance.GetCurrentCombatZone();
        // The fallback is the world point at the screen centre, ratio (0.5, 0.5), with 100 as the
        // last argument.
        m_CentralPoint = combatZone != null ? combatZone.m_Center.position : CombatEnemyUtil.GetWorldPositionByRatio(MonoSingleton<CombatManager>.Instance.GetCamera, new Vector2(0.5f, 0.5f), 100);

        PlayZoneFX(m_TypedPowerData.m_ZoneFx, m_TypedPowerData.m_ZoneFxColorList, m_CentralPoint, null);

        // The FX lives for the remaining time plus the fade time. For example, 6 s remaining and a
        // 1 s fade gives 7 s.
        PlayingFX areaOfEffect = MonoSingleton<FXManager>.Instance.PlayFX(m_TypedPowerData.m_AreaEffectFx, m_CentralPoint, Vector3.zero, RemainingTime + m_TypedPowerData.m_WaitingTimeFadeParticules, "Power", RemainingTime);
        // Expects the first specific script on the FX reference to be a TweenScale. It is disabled
        // so the shrink waits for ManagePowerDone.
        m_TweenScale = areaOfEffect.gameObject.GetComponent<FXReference>().GetSpecificScript(0) as TweenScale;
        m_TweenScale.enabled = false;

        m_LoopSfx = MonoSingleton<GameAudioManager>.Instance.Play2DSound(m_TypedPowerData.m_LoopSfx);
        // Clearing the field on completion stops ManagePowerDone from stopping a sound that has
        // already finished.
        if (m_LoopSfx != null)
            m_LoopSfx.SetPlayingCompleteCallback((IAudioObject aAudioObject) => m_LoopSfx = null);

        // The helper is created last, so targeting starts only once m_CentralPoint is set.
        CreateTargetHelper();
    }

    void OnHitCallback(CharacterController a_Enemy, HitData a_HitData)
    {
        float healPercent = m_TypedPowerData.m_KnightHealRatio;

        // Heal equals hit damage times the ratio, rounded. For example, 37 × 0.3 = 11.1, which
        // gives 11.
        HealEffectData healData = new HealEffectData(Mathf.RoundToInt(a_HitData.Damage * healPercent));
        healData.m_WantSFX = true;
        healData.m_SFX = m_TypedPowerData.m_IconSfx;
        healData.m_PowerColor = mPowerData.PowerColor;
        healData.m_PowerElement = mPowerData.m_PowerElement;

        // Both particle durations are capped at half the remaining time. For example, with 2 s
        // remaining, a configured 1.5 s becomes 1 s.
        FollowParticle.Param followParticleParam = new FollowParticle.Param
        {
            m_StartingPoint = a_Enemy.VisualTransform.position,
            m_TargetToHeal = m_PowerCaster,
            m_Target = m_PowerCaster.VisualTransform,
            m_HealData = healData,
            m_RotationDuration = Mathf.Min(RemainingTime * .5f, m_TypedPowerData.m_ParticleRotationDuration),
            m_PositionDuration = Mathf.Min(RemainingTime * .5f, m_TypedPowerData.m_ParticlePositionDuration)
        };

        // Only a knight caster spawns the heal particle. For an enemy caster the parameters are
        // built but not used.
        if (IsCasterKnight)
        {
            PlayingFX fx = PlayPowerFX(m_TypedPowerData.m_HealParticle, a_Enemy.VisualTransform.position, Vector3.zero, RemainingTime + 1f, RemainingTime);
            FollowParticle followParticle = fx.gameObject.GetComponent<FollowParticle>();
            followParticle.Init(followParticleParam, fx);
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
            m_TargetHelper.OnCharacterAdded = null;
            m_TargetHelper.OnCharacterRemoved = null;
            m_TargetHelper.RefreshTargetRule = null;

            m_TargetHelper.ClearTargets();
            m_TargetHelper = null;
        }
    }

    void OnCharacterAdded(CharacterController a_Character)
    {
        // The character is tracked before the duplicate check, so one that already has the effect
        // is still listed and ended later.
        m_EnemyList.Add(a_Character);

        AgingAntiLifeDamageOverTimeEffect result = a_Character.GetComponent<AgingAntiLifeDamageOverTimeEffect>();
        // A character keeps a single effect of this type. An existing one is not re-initialised.
        if (result != null)
            return;

        result = a_Character.AddStatusEffect<AgingAntiLifeDamageOverTimeEffect>(mPowerData.PowerColor);
        if (result != null)
        {
            // The duration is the power's remaining time when the character enters, so later
            // entrants get shorter effects. The tick and damage ratio depend on who casts.
            result.Init(new DamageOverTimeData
            {
                m_KnightEffectFX = m_TypedPowerData.m_EffectFx,
                m_CustomParent = a_Character.VisualReference.OverheadTransform,
                m_EffectFXPoolName = "Power",
                m_DamageIsPercent = true,
                m_PowerElement = mPowerData.m_PowerElement,
                m_OnHitCallback = OnHitCallback,
                m_Duration = RemainingTime,
                HitFrequency = IsCasterKnight ? m_TypedPowerData.m_KnightDamageTick : m_TypedPowerData.m_EnemyDamageTick,
                m_DamagePercent = IsCasterKnight ? m_TypedPowerData.m_KnightDamageRatio : m_TypedPowerData.m_EnemyDamageRatio,
                m_PowerColor = IsCasterKnight ? mPowerData.PowerColor : EPowerColor.NONE,
            });
        }
    }

    void OnCharacterRemoved(CharacterController a_Character)
    {
        AgingAntiLifeDamageOverTimeEffect result = a_Character.GetComponent<AgingAntiLifeDamageOverTimeEffect>();
        // Leaving the zone ends the effect at once.
        if (result != null)
            result.EndEffect();
        m_EnemyList.Remove(a_Character);
    }

    List<CharacterController> RefreshTargetRule()
    {
        if (IsCasterKnight)
            return CombatEnemyUtil.FindEnemiesInRange(m_CentralPoint, m_TypedPowerData.m_ZoneRadius);
        else
        {
            // With an enemy caster, knights and allies in range are targeted. Without a knight in
            // the list, the rule returns an empty list.
            if (m_KnightList != null && m_KnightList.Count > 0)
                return CombatEnemyUtil.FindKnightAndAlliesInRange(m_CentralPoint, m_TypedPowerData.m_ZoneRadius);
            else
                return new List<CharacterController>();  
        }
    }

    protected override void ManagePowerDone(bool a_IsPowerCanceled)
    {
        // Stopping the coroutine first keeps AddAOE from running after the power is over if the
        // delay is still pending.
        StopCoroutine(WAIT_ZONE_FX_DELAY_COROUTINE);
        DeleteTargetHelper();

        // A cancel stops the loop at once. A normal end fades it out and starts the shrink tween.
        if (a_IsPowerCanceled)
        {
            if (m_LoopSfx != null) 
                m_LoopSfx.Stop();
        }
        else
        {
            if (m_LoopSfx != null)
                m_LoopSfx.Stop(m_TypedPowerData.m_LoopSfxFadeOut);

            if (m_TweenScale != null && m_TypedPowerData != null)
            {
                m_TweenScale.duration = m_TypedPowerData.m_WaitingTimeFadeParticules;
                m_TweenScale.enabled = true;
                // Cleared so the tween is only started once.
                m_TweenScale = null;
            }        
        }

        // The helper's callbacks were nulled before ClearTargets, so characters still in the zone
        // have their effects ended here instead.
        if (m_EnemyList != null)
        {
            int countEnemyList = m_EnemyList.Count;
            AgingAntiLifeDamageOverTimeEffect result;
            for (int i = 0; i < countEnemyList; i++)
            {
                result = m_EnemyList[i].GetComponent<AgingAntiLifeDamageOverTimeEffect>();
                if (result != null)
                    result.EndEffect();
            }
            m_EnemyList.Clear();
            m_EnemyList = null;
        }
    }
}
