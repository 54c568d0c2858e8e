/*
 * Drives a summoned horseman through a set number of leaps: after an initial wait it picks a
 * target, turns toward it, dashes there, then damages and knocks back enemies around the landing
 * point and cools down. Init must run first, because it caches the data, the two child Animators
 * and the reusable waits, and then starts ManageJumpingSequence. That coroutine starts
 * DoJumpSequence only while m_HasFinishedJumpSquence is true. DoJumpSequence sets the flag back
 * and decrements m_JumpsRemaining after its cooldown, so leaps never overlap. When no jumps
 * remain, m_OnSequenceFinished is invoked once, and KillHorseman resets the camera and animators.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using BelmeZa;
using UnityEngine;

public class CentaurChargeHorseman : BelmeZa.UnityBehaviour {

    /// <summary>
    /// Invoked from ManageJumpingSequence after the last leap's cooldown; Init's initial wait
    /// leaves time to subscribe after Init returns.
    /// </summary>
    [HideInInspector] public Action m_OnSequenceFinished;

    private const string CHAR = "Charge_SFX";
    private const string DASH = "Dash_SFX";
    private const string HIT = "Hit_SFX";

    private const string CHAR_RISE_TRIGGER = "to_charge_in";
    private const string CHAR_OUT_TRIGGER = "to_charge_out";
    private const string FX_OUT_TRIGGER = "to_out";

    /// <summary>
    /// Compared against a squared distance, so a dash ends within about 1.22 units (the square root
    /// of 1.5) of its target.
    /// </summary>
    private const float MAX_DIST_EPSILON = 1.5f;
    private const float DUST_LIFETIME = 2.0f;
    private const float ANGLE_EPSILON = 1f;

    private CombatCamera m_Cam;

    private Animator m_FXAnimator;
    private Animator m_CharAnimator;

    private CentaurChargeData m_Data;
    private HitData m_HitData;
    private KnightController m_KnightRef;
    private bool m_HasFinishedJumpSquence;
    private int m_JumpsRemaining;

    /// <summary>
    /// Built once in Init and reused by every leap, rather than creating a new wait per jump.
    /// </summary>
    private WaitForSeconds m_HorseCDDelay;
    private WaitForSeconds m_HorseStartDelay;

    public void Init(CentaurChargeData aData, KnightController aCaster) {
        this.m_Data = aData;
        this.m_KnightRef = aCaster;

        // Starting the flag as true lets the first leap begin as soon as the initial wait ends;
        // with m_MaxJumps of 0, the finished callback fires right after that wait.
        this.m_JumpsRemaining = this.m_Data.m_MaxJumps;
        this.m_HasFinishedJumpSquence = true;
        this.m_Cam = MonoSingleton<CombatManager>.Instance.GetCombatCamera;
        this.m_HorseCDDelay = new WaitForSeconds(this.m_Data.m_CentaurLeapCooldown);
        this.m_HorseStartDelay = new WaitForSeconds(this.m_Data.m_CentaurStartLeapTiming);

        this.m_HitData = new HitData(m_Data.m_FlatDamage, m_KnightRef, m_Data.GenericData.m_PowerElement) {
            AttackPowerPercent = this.m_Data.m_APPercent,
            PowerColor = this.m_Data.GenericData.PowerColor,
            HitFX = this.m_Data.m_HitFX,
            FxPoolName = "Power"
        };

        // Requires at least two Animators under this object: the first one found drives the FX and
        // the second drives the character.
        Animator[] lAnims = GetComponentsInChildren<Animator>();
        this.m_FXAnimator = lAnims[0];
        this.m_CharAnimator = lAnims[1];

        this.StartCoroutine("ManageJumpingSequence");
    }

    private IEnumerator ManageJumpingSequence() {
        yield return new WaitForSeconds(this.m_Data.m_CentaurLeapTiming);
        // Polls every frame; the flag keeps a second DoJumpSequence from starting while one is
        // still running.
        while (this.m_JumpsRemaining > 0) {
            if (this.m_HasFinishedJumpSquence) {
                this.m_HasFinishedJumpSquence = false;
                this.StartCoroutine("DoJumpSequence");
            }
            yield return null;
        }

        if (this.m_OnSequenceFinished != null) {
            this.m_OnSequenceFinished.Invoke();
        }       
    }

    private IEnumerator DoJumpSequence() {
        this.m_CharAnimator.SetTrigger(CHAR_RISE_TRIGGER);
        GameAudioManager.Instance.Play3DSound(CHAR, transform.position, 0, 500);
        yield return this.m_HorseStartDelay;

        // The target is chosen once per leap, so the dash goes to where the enemy stood at this
        // moment, not where it moves later.
        Vector3 lTargetVec = GetNextTargetVector();
        // Turns at m_RotateSpeed degrees per second until within ANGLE_EPSILON (1 degree) of
        // facing the target.
        while (Quaternion.Angle(transform.rotation, Quaternion.LookRotation(lTargetVec - transform.position)) > ANGLE_EPSILON) {
            transform.rotation = Quaternion.RotateTowards(transform.rotation, Quaternion.LookRotation(lTargetVec - transform.position), this.m_Data.m_RotateSpeed * Time.deltaTime);
            yield return null;
        }

        float lDistance = (transform.position - lTargetVec).sqrMagnitude;
        
        GameAudioManager.Instance.Play3DSound(DASH, transform.position, 0, 500);

        // The distance is measured before each step, so the loop ends one frame after the horseman
        // comes within range.
        while (lDistance > MAX_DIST_EPSILON) {
            lDistance = (transform.position - lTargetVec).sqrMagnitude;
            transform.position = Vector3.MoveTowards(transform.position, lTargetVec, this.m_Data.m_CentaurJumpSpeed * Time.deltaTime);
            yield return null;
        }

        FXManager.Instance.PlayFX(this.m_Data.m_ImpactFX, transform.position, Vector3.zero, DUST_LIFETIME, "Power");

        HitAndKnockEnemiesInRange();
        GameAudioManager.Instance.Play3DSound(HIT, transform.position, 0, 500);

        if ((bool)m_Cam) {
            this.m_Cam.AddCameraShake(this.m_Data.m_CamShake);
        }

        this.m_CharAnimator.SetTrigger(CHAR_OUT_TRIGGER);

        // Triggers are reset only after the cooldown; then the counter drops and the flag reopens,
        // which lets ManageJumpingSequence start the next leap or finish.
        yield return this.m_HorseCDDelay;
        this.m_CharAnimator.ResetTrigger(CHAR_RISE_TRIGGER);
        this.m_CharAnimator.ResetTrigger(CHAR_OUT_TRIGGER);

        --this.m_JumpsRemaining;
        this.m_HasFinishedJumpSquence = true;
    }

    private Vector3 GetNextTargetVector() {
        // Searches from the caster's position, not the horseman's; if no enemy is found, it leaps
        // to a random point around the caster between m_MinLeapRange and m_MaxLeapRange.
        CharacterController lClosestEnemy = CombatEnemyUtil.GetClosestEnemy(this.m_KnightRef.Position, null, true);
        return lClosestEnemy ? lClosestEnemy.Position : CombatEnemyUtil.GetRandomPositionAround(this.m_KnightRef.transform, this.m_Data.m_MaxLeapRange, this.m_Data.m_MinLeapRange, 0.7f);
    }

    private void HitAndKnockEnemiesInRange() {
        List<CharacterController> lCharacters = CombatEnemyUtil.GetEnemiesInRange(transform.position, m_Data.m_ImpactRange);
        CharacterController lCharacter = null;

        // Every enemy within m_ImpactRange of the landing point takes the same HitData; only those
        // still alive are knocked back, away from the landing point.
        for (int i = 0; i < lCharacters.Count; ++i) {
            lCharacter = lCharacters[i];
            lCharacter.ReceiveHit(m_HitData);

            if (!lCharacter.IsDead()) {
                lCharacter.KnockBack(lCharacter.Position - transform.position, this.m_Data.m_KnockbackStr);   
            }       
        }      
    }

    /// <summary>
    /// Stops camera shake, plays the FX out trigger and clears both character triggers; the Unity
    /// null checks skip objects already destroyed.
    /// </summary>
    public void KillHorseman() {
        if ((bool)m_Cam) {
            this.m_Cam.StopCamShake();
        }
        if ((bool)m_FXAnimator) {
            this.m_FXAnimator.SetTrigger(FX_OUT_TRIGGER);
        }
        if ((bool)m_CharAnimator) {
            this.m_CharAnimator.ResetTrigger(CHAR_RISE_TRIGGER);
            this.m_CharAnimator.ResetTrigger(CHAR_OUT_TRIGGER);
        }
    }
}
