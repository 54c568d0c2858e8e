/*
 * Casts a snake that rides on the caster. UnleashPower builds the strike HitData, attaches the
 * snake and casting FX to the caster, starts a loop sound, and subscribes to the caster's hits and
 * the snake's animation events. When an enemy within m_SnakeHitRange hits the caster, the snake
 * turns to it and plays its attack, and the attack animation event damages enemies in a cone. That
 * attacker becomes the sap target, and the next hit it receives spawns a heal ball that flies back
 * to the caster. ManagePowerDone removes the three subscriptions.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using BelmeZa;

public class SnakeskinPower : Power {
    const float kMAX_ANGLE_HIT = 20;
    const float kFX_PUFF_DURATION = 1.5f;
    const float kY_OFFSET = 0.5f;

    const string kLOOP_SFX = "Snakeskin_Loop_SFX";
    const string kSTRIKE_SFX = "Snakeskin_Strike_SFX";
    const string kHIT_SFX = "Snakeskin_Hit_SFX";
    const string kAPPEAR_SFX = "Snakeskin_Appear_SFX";

    const string kSNAKE_ATTACK_ID = "SnakeAttack";
    const string kEND_SNAKE_ID = "KillSnake";

    /// <summary>
    /// The trigger names are hashed once and reused for every SetTrigger call.
    /// </summary>
    static int TRIGGER_SNAKE_ATTACK = Animator.StringToHash("to_attack");
    static int TRIGGER_SNAKE_OUT = Animator.StringToHash("to_out");

    SnakeskinData m_Data;
    Animator m_SnakeAnimator;
    PlayingFX m_SnakeBodyRef;
    EventProxy m_SnakeEventProxy;

    HitData m_HitData;
    CharacterController m_SapTarget;
    Animator m_SnakeAnimatorOut;

    AudioObject m_LoopSfx;
	float m_MaxDistanceToCounterAttack;

    public override void Cast() {
        m_Data = mPowerData.SpecificData as SnakeskinData;

        mCaster.CastPower(mPowerData.PowerID, UnleashPower);
    }

    public override void UnleashPower() {
        base.UnleashPower();

        // The HitData is built once per unleash and reused for every strike, so all strikes share
        // the same damage, sound and FX.
        m_HitData = new HitData(m_Data.m_FlatDamage, mCaster, mPowerData.m_PowerElement) {
            AttackPowerPercent = m_Data.m_AttackPowerPercent,
            PowerColor = mPowerData.PowerColor,
            HitSoundName = kHIT_SFX,
            FxPoolName = "Power",
            HitFX = m_Data.m_HitFX,
            HitFXColors = m_Data.m_CastingFXColors
        };

        m_SnakeBodyRef = PlayPowerFX(m_Data.m_SnakeFX, mCaster.Position, mCaster.transform.forward, GetDuration() + m_Data.m_WaitingTimeFadeParticules, GetDuration());
        // The snake is parented to the caster so it follows it, and the strike cone is later
        // measured from this transform.
        m_SnakeBodyRef.SetParent(mCaster.transform);

        FXReference FXRef = m_SnakeBodyRef.GetComponent<FXReference>();
        // The snake prefab's FXReference exposes child 0 with the attack animator and its event
        // proxy, and child 1 with the exit animator.
        m_SnakeAnimator = FXRef.GetSpecificChild(0).GetComponent<Animator>();
        m_SnakeEventProxy = FXRef.GetSpecificScript(0) as EventProxy;
        m_SnakeAnimatorOut = FXRef.GetSpecificChild(1).GetComponent<Animator>();

        PlayingFX castingFX = PlayPowerFX(m_Data.m_CastingFX, mCaster.Position, mCaster.transform.forward, GetDuration() + m_Data.m_WaitingTimeFadeParticules, GetDuration());
        castingFX.SetFxColor(m_Data.m_CastingFXColors);
        castingFX.SetParent(mCaster.transform);

        BelmeZa.MonoSingleton<GameAudioManager>.Instance.Play3DSound(kAPPEAR_SFX, mCaster.Position, 0, 500);

        m_LoopSfx = MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(kLOOP_SFX, mCaster.transform, 1, 0);
        if(m_LoopSfx) {
            m_LoopSfx.SetPlayingCompleteCallback((fx) => { m_LoopSfx = null; });
        }

		// The range is stored squared so it can be compared with sqrMagnitude; a hit range of 4
		// gives 16.
		m_MaxDistanceToCounterAttack = m_Data.m_SnakeHitRange * m_Data.m_SnakeHitRange;

        PlayPowerFX(m_Data.m_CastingPuffFX, mCaster.Position, mCaster.transform.forward, kFX_PUFF_DURATION);
		mCaster.OnReceiveHit += OnCasterReceiveHit;

        m_SnakeEventProxy.OnAnimationEvent += OnSnakeAnimationEvent;
        m_SnakeAnimator.speed = m_Data.m_SnakeAnimSpeed;
        // The coroutine is started by the name string that kEND_SNAKE_ID holds.
        StartCoroutine(kEND_SNAKE_ID);
    }

    IEnumerator KillSnake() {
        // The exit starts one second before RemainingTime runs out; with 8 s remaining it waits 7
        // s.
        yield return new WaitForSeconds(RemainingTime - 1f);
        if(m_SnakeAnimatorOut) {
            m_SnakeAnimatorOut.SetTrigger(TRIGGER_SNAKE_OUT);
            PlayPowerFX(m_Data.m_CastingPuffFX, m_SnakeBodyRef.transform.position, Vector3.zero, kFX_PUFF_DURATION);
        }
    }

    void OnSnakeAnimationEvent(string aEvent) {
        // Only the attack event deals damage, so the strike lands on that animation frame rather
        // than when the trigger is set.
        if(aEvent == kSNAKE_ATTACK_ID) {
            MonoSingleton<GameAudioManager>.Instance.Play3DSound(kSTRIKE_SFX, mCaster.Position, 0, 500);
            HitEnemiesInCone();
        }
    }

    void HitEnemiesInCone() {
        // The cone is aimed by the snake body's facing, with kMAX_ANGLE_HIT as the angle and the
        // snake hit range as its length.
        List<CharacterController> enemyList = CombatEnemyUtil.GetEnemiesInCone(m_SnakeBodyRef.transform, kMAX_ANGLE_HIT, m_Data.m_SnakeHitRange);
        for(int i = 0; i < enemyList.Count; i++) {
            enemyList[i].ReceiveHit(m_HitData);
        }

        enemyList.Clear();
        enemyList = null;
    }

    void OnCasterReceiveHit(HitData aHitData) {
        // A counterattack needs the snake animator, a living hitter, and a squared distance within
        // the hit range; hits without a hitter are ignored.
        if(m_SnakeAnimator != null && aHitData.Hitter && !aHitData.Hitter.IsDead() && (aHitData.Hitter.Position - mCaster.Position).sqrMagnitude <= m_MaxDistanceToCounterAttack) {
			// Only one sap target is tracked; a new attacker replaces the old one, whose listener
			// is removed first.
			if(m_SapTarget!=null)
				m_SapTarget.HitReceived-=OnTargetHitReceived;
            m_SapTarget = aHitData.Hitter;
            m_SapTarget.HitReceived += OnTargetHitReceived;

            // Turning the snake body also aims the cone used by HitEnemiesInCone.
            m_SnakeBodyRef.transform.LookAt(m_SapTarget.Position.uSetY(0));
            m_SnakeAnimator.SetTrigger(TRIGGER_SNAKE_ATTACK);
        }
    }

    void OnTargetHitReceived(CharacterController aTarget, float ignored) {
        // Unsubscribing first means only the first hit on the sap target spawns a heal ball.
        m_SapTarget.HitReceived -= OnTargetHitReceived;
        PlayingFX healBall = PlayPowerFX(m_Data.m_HealBallFX, m_SapTarget.Position.uSetY(kY_OFFSET), Vector3.zero, RemainingTime);
        SnakeskinHealParticle healParticle = healBall.GetComponent<SnakeskinHealParticle>();
        // The ball's body starts at the sap target and is sent to the caster with the data's speed
        // and heal percent.
        healParticle.Init(mCaster, m_SapTarget.Position, m_Data.m_HealMoveSpeed, m_Data.m_MaxHealPercent);
        // Clearing the target lets a later hit on the caster start a fresh counterattack cycle.
        m_SapTarget = null;
    }

    protected override void ManagePowerDone(bool a_IsPowerCanceled) {
        if(mCaster != null) {
            mCaster.OnReceiveHit -= OnCasterReceiveHit;
        }

        if(m_LoopSfx) {
			// A cancel stops the loop at once; a normal end fades it over 1 second.
			m_LoopSfx.Stop(a_IsPowerCanceled ? 0 : 1f);
		}

		if(m_SapTarget) {
            m_SapTarget.HitReceived -= OnTargetHitReceived;
            m_SapTarget = null;
        }

        if(m_SnakeEventProxy != null) {
            m_SnakeEventProxy.OnAnimationEvent -= OnSnakeAnimationEvent;
        }
    }
}
