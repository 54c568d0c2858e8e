/*
 * Fears, damages and drains enemies found within a circle around the caster for the power's
 * duration. Cast fetches the typed data and passes UnleashPower to the caster as the callback.
 * UnleashPower builds the flee parameters, hit data and a TargetHelper, starts sounds and effects,
 * then starts two coroutines: one polls the zone every frame, and one fades the loop sound when
 * the duration ends. Each enemy the helper adds goes through FallIntoTheNightmare and is removed
 * from the helper when its fear behaviour finishes. ManagePowerDone stops the coroutines and
 * installs WakeupFromTheNightmare as the removal callback before clearing the targets.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using BelmeZa;

public class NightmareLullabyPower : Power 
{
    /*================================================================================================*/
    private const string CROWD_CONTROL_FEAR_ID = "NightmareLullabyFeared";

    private NightmareLullabyData m_TypedPowerData;

    private FleeParams  m_FleeParams;
    private HitData     m_HitData;
    private TargetHelper m_NightmareZone;
    private AudioObject m_LoopSFX;

    /*================================================================================================*/
    public override void Cast() {
        // The specific data must be a NightmareLullabyData; otherwise the as cast yields null.
        m_TypedPowerData = mPowerData.SpecificData as NightmareLullabyData;

        mCaster.CastPower(mPowerData.PowerID, UnleashPower);
    }

    /*================================================================================================*/
    public override void UnleashPower() {
        base.UnleashPower();

        // This is built once per unleash and shared by every fear applied, so all feared enemies
        // get the same duration and flee range.
        m_FleeParams = new FleeParams() {
            m_Duration      = m_TypedPowerData.m_FearDuration,
            m_Icon          = EFX.FEAR_ICON,
            m_PoolName      = "Power",
            m_CasterGO 		= mCaster.gameObject,
            m_FleeRange	    = m_TypedPowerData.m_FearFleeDistance
        };

        // A single HitData is reused for every enemy. Its Damage is read again after each hit to
        // size the heal.
        m_HitData = new HitData(m_TypedPowerData.m_FlatDamage, mCaster, mPowerData.m_PowerElement) {
            AttackPowerPercent  = m_TypedPowerData.m_AttackPower,
            HitFX               = m_TypedPowerData.m_ImpactFX,
            HitFXColors         = m_TypedPowerData.m_ImpactFXColors,
            FxPoolName          = "Power",
            PowerColor          = mPowerData.PowerColor
        };

        // OnCharacterRemoved stays null while the power runs, so enemies that drop out of the zone
        // get no release call until ManagePowerDone swaps in the removal callback.
        m_NightmareZone = new TargetHelper() {
            OnCharacterAdded     = FallIntoTheNightmare,
            OnCharacterRemoved   = null,
            RefreshTargetRule    = UpdateTheNightmareTargets
        };

        GameAudioManager.Instance.Play2DSound(m_TypedPowerData.m_Appear_SFX);
        // Only the loop sound's handle is kept, so that Fadeout and ManagePowerDone can stop it.
        // The appear sound plays out on its own.
        m_LoopSFX = GameAudioManager.Instance.Play2DSound(m_TypedPowerData.m_Loop_SFX);
        PlayPowerFX(m_TypedPowerData.m_ActivateFX, mCaster.Position, Vector3.zero, GetDuration() + m_TypedPowerData.m_WaitingTimeFadeParticules, GetDuration());

        // Both coroutines are started by name and run until StopAllCoroutines in ManagePowerDone
        // ends them.
        StartCoroutine("LoopingNightmare");
        StartCoroutine("Fadeout");
    }

    /*================================================================================================*/
    public IEnumerator LoopingNightmare() {
        PlayingFX fx = PlayPowerFX(m_TypedPowerData.m_LoopFX, mCaster.Position, Vector3.zero, GetDuration() + m_TypedPowerData.m_WaitingTimeFadeParticules, GetDuration());
        // The loop effect must carry a SimpleFollow. Pointing it at the caster keeps the effect on
        // them as they move.
        fx.GetComponent<SimpleFollow>().m_Target = mCaster.transform;

        // The zone is refreshed once per frame with no exit condition, so only StopAllCoroutines
        // ends this loop.
        while (true) { m_NightmareZone.UpdateTargets(); yield return null; }
    }

    /*================================================================================================*/
    private void FallIntoTheNightmare(CharacterController aCharacter) {
        CrowdControlledInfo fear_cc = new CrowdControlledInfo(CROWD_CONTROL_FEAR_ID, typeof(FleeBehaviour), ECrowdControlPriority.FEARED, m_TypedPowerData.GenericData.PowerColor, m_FleeParams);
        // The completion handler is subscribed only when the fear takes hold. An enemy that
        // rejects it is still hit and still feeds the heal below.
        if (aCharacter.GetCrowdControlled(fear_cc)) {
            aCharacter.CrowdControlledBehaviorDone += OnCrowdControlledBehaviorDone;
        }

        aCharacter.ReceiveHit(m_HitData);

        PlayingFX pfx = PlayPowerFX(m_TypedPowerData.m_HealParticleFX, aCharacter.VisualTransform.position, Vector3.zero, m_TypedPowerData.m_FollowParticleDuration + 1, m_TypedPowerData.m_FollowParticleDuration);
        FollowParticle.Param followParam = new FollowParticle.Param(m_TypedPowerData.m_FollowParticleParams) {
            m_StartingPoint  = aCharacter.Position,
            m_TargetToHeal   = mCaster,
            m_Target	     = mCaster.transform,
            m_HealData = new HealEffectData(Mathf.RoundToInt(m_TypedPowerData.m_DamageConvertedIntoHealth*m_HitData.Damage)) {
                m_PowerColor   = mPowerData.PowerColor,
                m_PowerElement = mPowerData.m_PowerElement
            }
        };

        // The heal particle effect must carry a FollowParticle component, which receives its own
        // PlayingFX so it can manage it.
        pfx.gameObject.GetComponent<FollowParticle>().Init(followParam, pfx);
    }

    /*================================================================================================*/
    private void WakeupFromTheNightmare(CharacterController aCharacter) {
        aCharacter.ReleaseCrowdControl(CROWD_CONTROL_FEAR_ID);
    }

    /*================================================================================================*/
    private List<CharacterController> UpdateTheNightmareTargets() {
        // The query is rerun on every poll, so enemies walking into the radius (4 by default) are
        // picked up while the power lasts.
        return CombatEnemyUtil.FindEnemiesInRange(mCaster.Position, m_TypedPowerData.m_NightmareRadius);
    }

    /*================================================================================================*/
    private void OnCrowdControlledBehaviorDone(CharacterController aCharacter, string aCCID) {
        // The same event fires for other crowd controls on the character, so only this power's
        // fear id is handled.
        if (aCCID == CROWD_CONTROL_FEAR_ID) {
            aCharacter.CrowdControlledBehaviorDone -= OnCrowdControlledBehaviorDone;
            // Unsubscribing first means a second completion of the same fear will not try to
            // remove the enemy twice.
            m_NightmareZone.RemoveTarget(aCharacter);
        }
    }

    /*================================================================================================*/
    private IEnumerator Fadeout() {
        // After the duration, the loop sound fades over m_WaitingTimeFadeParticules seconds, the
        // same extra time added to the effects' lifetime.
        yield return new WaitForSeconds(GetDuration());

        if (m_LoopSFX != null) 
            m_LoopSFX.FadeOut(m_TypedPowerData.m_WaitingTimeFadeParticules);
    }

    /*================================================================================================*/
    protected override void ManagePowerDone(bool a_IsPowerCanceled) {
        StopAllCoroutines();

        if (m_NightmareZone != null) {
            // The removal callback is swapped in only here, just before clearing, so the fears
            // still held are released through WakeupFromTheNightmare.
            m_NightmareZone.OnCharacterRemoved  = WakeupFromTheNightmare;
            m_NightmareZone.ClearTargets();
        }

        if (m_LoopSFX != null) {
            // The sound stops at once even if the fade has started. Nulling the handle keeps a
            // later call from stopping it again.
            m_LoopSFX.Stop();
            m_LoopSFX = null;
        }
    }
}
