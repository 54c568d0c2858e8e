/*
 * Runs the centipede power. While it lasts, each enemy-layer object the caster hits gets a
 * damage-over-time and a slow, and each tick that reaches a new, targetable, non-immune enemy adds
 * it to a line following the caster. m_AffectedEnemies holds that line in insertion order with the
 * caster first; each new member is hidden, given a trail FX and taunted to follow the last living
 * member. When a member dies, OnDeathReached hands its follower to a living member ahead. Just
 * before the end, StartCountdown explodes the line with hit-scaled damage and knockback, and
 * ManagePowerDone undoes every effect.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using BelmeZa;
using System;
using UnityEngine;

public class CentipedePower : Power {

    /// <summary>
    /// Crowd-control ID shared by taunting, releasing and looking up the follow behaviour.
    /// </summary>
    private const string TAUNT_ID = "Centipeded";

    private const string EXPLOSION = "Explosion_SFX";
    private const string MUSIC = "Loop_SFX";
    private const string APP = "Appear_SFX";

    /// <summary>
    /// The explosion fires this many seconds before the power's duration ends.
    /// </summary>
    private const float END_OF_DURATION = 0.2f;

    private CentipedeData m_Data;
    private HitData m_DoTHitData;
    private DamageOverTimeData m_DoTData;  
    private ChangeMoveSpeedEffectData m_SpeedBuff;

    /// <summary>
    /// Key order is the chain order; the caster is added first with a null FX, and each enemy maps
    /// to the trail FX attached to it.
    /// </summary>
    private Dictionary<CharacterController, PlayingFX> m_AffectedEnemies;
    private List<PlayingFX> m_ChainFXList;
    private List<CentipedeChain> m_ChainList;

    private AudioObject m_LoopSFX;

    /// <summary>
    /// Counts enemies newly reached by DoT ticks; it scales explosion damage, attack-power percent
    /// and knockback.
    /// </summary>
    private int m_NumOfHits;
    private float m_PowerDuration;

    /// <summary>
    /// Local Euler angles given to the weapon glow when the caster is an AaronCharacterController.
    /// </summary>
    private readonly Vector3 m_AaronRotation = new Vector3(359.6889f, 180.44f, 4.696445f);

    public override void Cast() {
        this.m_Data = this.mPowerData.SpecificData as CentipedeData;
        this.mCaster.CastPower(this.mPowerData.PowerID, this.UnleashPower);
    }

    public override void UnleashPower() {
        base.UnleashPower();
        this.m_AffectedEnemies = new Dictionary<CharacterController, PlayingFX>();
        this.m_ChainFXList = new List<PlayingFX>();
        this.m_ChainList = new List<CentipedeChain>();
        this.m_NumOfHits = 0;
        // From here on, each hit the caster lands goes through OnHitEnemy until StartCountdown or
        // ManagePowerDone unsubscribes.
        this.mCaster.OnHitEnemy += OnHitEnemy;
        this.m_PowerDuration = GetDuration();
        InitialiseDoTData();

        this.PlayPowerFX(this.m_Data.m_TrailFX, this.mCaster.Position, Vector3.zero, this.m_PowerDuration + this.m_Data.m_WaitingTimeFadeParticules, this.m_PowerDuration).SetParent(this.mCaster.transform);
        GameAudioManager.Instance.Play3DSound(APP, this.mCaster.Position, 0, 500);

        this.m_LoopSFX = GameAudioManager.Instance.Play2DSound(MUSIC);
        if ((bool)m_LoopSFX) {
            // The completion callback clears the reference, so ManagePowerDone only stops a sound
            // that is still playing.
            this.m_LoopSFX.SetPlayingCompleteCallback(delegate (IAudioObject aAudioObject) {
                m_LoopSFX = null;
            });
        }

        AddWeaponGlowFX();

        // The caster is the head of the chain: the first taunted enemy follows it, and death
        // handling falls back to it.
        this.m_AffectedEnemies.Add(this.mCaster, null);
        this.StartCoroutine("StartCountdown");
    }


    private void AddWeaponGlowFX() {
        Transform lWeaponBone = this.mCaster.GetWeaponBone();
        PlayingFX lWeaponFX = PlayPowerFX(GetSpecificWeaponFX(), lWeaponBone.position, Vector3.zero, this.m_PowerDuration + this.m_Data.m_WaitingTimeFadeParticules, -1);
        // Parented keeping world position, then the local rotation is reset so the glow lines up
        // with the bone; Aaron controllers get a fixed local rotation instead.
        lWeaponFX.transform.SetParent(lWeaponBone, true);
        lWeaponFX.SetFxColor(this.m_Data.m_WeaponColors);
        lWeaponFX.transform.localEulerAngles = Vector3.zero;

        if (this.mCaster is AaronCharacterController) {
            lWeaponFX.transform.localEulerAngles = m_AaronRotation;
        }
    }

    private RData GetSpecificWeaponFX() {
        RData lWeaponFX = null;

        // Knight types other than the five listed return null.
        switch (this.mCaster.GetKnightType()) {
            case EKnightType.Axl: { lWeaponFX = this.m_Data.m_WeaponGlow[0]; break; }
            case EKnightType.Aaron: { lWeaponFX = this.m_Data.m_WeaponGlow[1]; break; }
            case EKnightType.Clay: { lWeaponFX = this.m_Data.m_WeaponGlow[2]; break; }
            case EKnightType.Lance: { lWeaponFX = this.m_Data.m_WeaponGlow[3]; break; }
            case EKnightType.Macy: { lWeaponFX = this.m_Data.m_WeaponGlow[4]; break; }
            default: break;
        }

        return lWeaponFX;
    }

    private void InitialiseDoTData() {
        this.m_DoTHitData = new HitData(this.m_Data.m_DoTFlatDamage, this.mCaster, this.mPowerData.m_PowerElement) {
            AttackPowerPercent = this.m_Data.m_DoTAPPercent,
            PowerColor = this.mPowerData.PowerColor
        };

        this.m_SpeedBuff = new ChangeMoveSpeedEffectData {
            m_Caster = this.mCaster,
            m_Duration = this.m_PowerDuration,
            m_StatusClass = typeof(ChangeMoveSpeedEffect),
            SpeedMultiplier = this.m_Data.m_EnemyMoveSpeed
        };

        m_DoTData = new DamageOverTimeData {
            m_Caster = mCaster,
            m_PowerElement = mPowerData.m_PowerElement,
            m_PowerColor = mPowerData.PowerColor,
            m_Duration = this.m_PowerDuration,
            HitFrequency = this.m_Data.m_DotHitFrequency,
            m_StatusClass = typeof(DamageOverTimeEffect),
            m_HitData = this.m_DoTHitData,
            m_OnHitCallback = delegate (CharacterController aChar, HitData aHit) {

                // Only characters not yet chained, not immune to crowd control and targetable are
                // counted; a character killed by the tick still counts but is not taunted.
                if (aChar && !this.m_AffectedEnemies.Keys.Contains(aChar) && !aChar.IsImmuneToCrowdControl && aChar.IsTargetable()) {
                    ++this.m_NumOfHits;

                    if (!aChar.IsDead()) {
                        // Subscribed before taunting, so a later death retargets this enemy's
                        // follower.
                        aChar.DeathReached += OnDeathReached;
                        SetTauntTarget(aChar);
                    }
                }
            }
        };
    }

    private void ApplyFX(CharacterController aEnemy) {
        this.PlayPowerFX(this.m_Data.m_PouffFX, aEnemy.Position, Vector3.zero, 1);
        // The trail FX lasts the full power duration and follows the enemy once parented; the
        // enemy's renderers are hidden, so only the trail shows.
        PlayingFX FXInstance = this.PlayPowerFX(this.m_Data.m_TrailFX, aEnemy.Position, Vector3.zero, this.m_PowerDuration);

        List<Renderer> renderers = aEnemy.VisualReference.RendererList;
        for (int i = 0; i < renderers.Count; i++) {
            renderers[i].enabled = false;
        }

        FXInstance.SetParent(aEnemy.transform);

        // An enemy already in the chain keeps the FX entry it got first.
        if (!this.m_AffectedEnemies.ContainsKey(aEnemy)) {
            this.m_AffectedEnemies.Add(aEnemy, FXInstance);
        }
    }

    #region Enumerators
    private IEnumerator StartCountdown() {
        // Waits until END_OF_DURATION (0.2 s) before the end; for example, a 6 s duration explodes
        // at 5.8 s.
        yield return new WaitForSeconds(this.m_PowerDuration - END_OF_DURATION);

        // Unsubscribed first, so no new DoT is applied during or after the explosion.
        this.mCaster.OnHitEnemy -= OnHitEnemy;

        if (this.m_AffectedEnemies != null && this.m_AffectedEnemies.Count > 0) {
            CombatCamera lCam = MonoSingleton<CombatManager>.Instance.GetCombatCamera;
            if ((bool)lCam) {
                lCam.AddCameraShake(this.m_Data.m_CamShake);
            }

            // Damage and attack-power percent grow linearly with hits: for example, a base of 40
            // damage and 3 hits give 120 flat damage.
            HitData lExplosionHitData = new HitData(this.m_Data.m_ExplosionBaseDamage * this.m_NumOfHits, this.mCaster, this.mPowerData.m_PowerElement) {
                AttackPowerPercent = this.m_Data.m_ExplosionBaseAP * this.m_NumOfHits,
                PowerColor = this.mPowerData.PowerColor,
                HitFX = this.m_Data.m_GenericExplosion,
                FxPoolName = "Power",
                HitSoundName = EXPLOSION
            };            
            GameAudioManager.Instance.Play3DSound(EXPLOSION, this.mCaster.Position, 0, 500);

            // Copied to a list so keys can be addressed by index.
            List<CharacterController> lChars = new List<CharacterController>(this.m_AffectedEnemies.Keys);
            CharacterController lCurrChar;
            for (int i = 0, len = lChars.Count; i < len; ++i) {
                lCurrChar = lChars[i];
                // Knights, including the caster at the head, are skipped and take no explosion or
                // knockback.
                if (lCurrChar.IsKnight()) {
                    continue;
                }
                // Unsubscribed before the hit, so a death from the explosion does not retarget
                // followers.
                lCurrChar.DeathReached -= OnDeathReached;

                lCurrChar.ReceiveHit(lExplosionHitData);

                Vector3 lKnockDir;
                // The first key is pushed away from the last key, and every other key away from
                // the first; with 3 hits, knockback strength is m_BaseKnockbackStr + 3 ×
                // m_KnockbackIncrement.
                if (i == 0) {
                    lKnockDir = lCurrChar.Position - lChars.LastOrDefault().Position;
                } else {
                    lKnockDir = lCurrChar.Position - lChars.FirstOrDefault().Position;
                }

                lCurrChar.KnockBack(lKnockDir, this.m_Data.m_BaseKnockbackStr + (this.m_Data.m_KnockbackIncrement * this.m_NumOfHits));
            }
            lCurrChar = null;
            lChars.Clear();
            lChars = null;
        }
    }

    #endregion

    #region Events
    /// <summary>
    /// Clears the dead enemy's effects, then retargets the one chain member whose taunt points at
    /// it, before dropping the dead key.
    /// </summary>
    private void OnDeathReached(CharacterController aDeadEnemy) {

        RemoveEffects(aDeadEnemy);

        if (this.m_AffectedEnemies != null) {            
            List<CharacterController> lChars = new List<CharacterController>(this.m_AffectedEnemies.Keys);

            for (int i = 0; i < lChars.Count; ++i) {

                if (HasEnemyAsTarget(lChars[i], aDeadEnemy)) {
                    SetTauntTarget(lChars[i], true);
                    break;
                }
            }
            this.m_AffectedEnemies.Remove(aDeadEnemy);
            // Rebuilt so the freed slot is not reused and later followers stay at the end.
            this.m_AffectedEnemies = new Dictionary<CharacterController, PlayingFX>(this.m_AffectedEnemies);
        }
    }

    /// <summary>
    /// Undoes everything the power did to one character: death subscription, confused icon, taunt,
    /// hidden renderers, trail FX, DoT and slow.
    /// </summary>
    private void RemoveEffects(CharacterController aEnemy) {
        aEnemy.DeathReached -= OnDeathReached;
        aEnemy.RemoveIcon(EFX.CONFUSED_ICON);
        aEnemy.ReleaseCrowdControl(TAUNT_ID);

        List<Renderer> renderers = aEnemy.VisualReference.RendererList;
        for (int i = 0; i < renderers.Count; i++) {
            renderers[i].enabled = true;
        }

        PlayingFX lPlayingFX = null;
        // TryGetValue leaves null for a missing key or for the caster's entry, so the pool call is
        // skipped.
        this.m_AffectedEnemies.TryGetValue(aEnemy, out lPlayingFX);
        if ((bool)lPlayingFX) {
            lPlayingFX.AddToPool();
        }

        DamageOverTimeEffect lDoT = aEnemy.GetComponent<DamageOverTimeEffect>();
        if ((bool)lDoT) {
            lDoT.EndEffect();
        }

        ChangeMoveSpeedEffect lMoveSpeed = aEnemy.GetComponent<ChangeMoveSpeedEffect>();
        if ((bool)lMoveSpeed) {
            lMoveSpeed.EndEffect();
        }
    }

    private bool HasEnemyAsTarget(CharacterController aParsedChar, CharacterController aDeadChar) {

        // A character is never treated as its own follower, and one without a taunt entry follows
        // nobody.
        if (aParsedChar != aDeadChar) {
            CrowdControlledInfo lCurrCci = aParsedChar.CrowdControlledList.Values.FirstOrDefault(x => x.ID == TAUNT_ID);

            if (lCurrCci != null) {
                TauntBehaviour lTauntBehaviour = lCurrCci.Behavior as TauntBehaviour;
                return lTauntBehaviour.GetTarget() == aDeadChar.transform;
            }
        }

        return false;
    }

    private void OnHitEnemy(GameObject aHitObject, HitData ignored) {

        // Only objects on the enemy layer that carry a CharacterController are affected.
        if (aHitObject.layer == LayerConstants.ENEMY) {
            CharacterController lCurrChar = aHitObject.GetComponent<CharacterController>();

            if ((bool)lCurrChar) {

                this.PlayPowerFX(this.m_Data.m_PouffFX, lCurrChar.Position, Vector3.zero, 1);

                DamageOverTimeEffect lNewDoT = lCurrChar.GetComponent<DamageOverTimeEffect>();

                // An enemy that already has a DoT is not refreshed; the slow is added only
                // together with a new DoT, and only if no move-speed effect exists.
                if (!lNewDoT) {
                    lNewDoT = lCurrChar.AddStatusEffect<DamageOverTimeEffect>(this.mPowerData.PowerColor);
                    if ((bool)lNewDoT) {
                        lNewDoT.Init(this.m_DoTData);

                        ChangeMoveSpeedEffect lMoveSpeed = lCurrChar.GetComponent<ChangeMoveSpeedEffect>();
                        if (!lMoveSpeed) {
                            lMoveSpeed = lCurrChar.AddStatusEffect<ChangeMoveSpeedEffect>(this.mPowerData.PowerColor);
                            if ((bool)lMoveSpeed) {
                                lMoveSpeed.Init(this.m_SpeedBuff);
                            }
                        }
                    }
                }

            }
        }
    }
    #endregion

    private void SetTauntTarget(CharacterController aTauntedChar, bool isChangeOnDeath = false) {

        // Knights are never taunted or moved.
        if (aTauntedChar.IsKnight()) {
            return;
        }

        aTauntedChar.ReleaseCrowdControl(TAUNT_ID);

        Transform lTauntTransform = null;
        // On a death, the follower looks back from its own index toward the head for the first
        // living member, stopping before index 0, where the caster serves as the fallback.
        if (isChangeOnDeath) {
            List<CharacterController> lChars = new List<CharacterController>(this.m_AffectedEnemies.Keys);

            int lNextTarget = lChars.IndexOf(aTauntedChar);
            for (int i = lNextTarget - 1; i > 0; --i) {
                if (!lChars[i].IsDead()) {
                    lTauntTransform = lChars[i].transform;
                    break;
                }
            }
            if (!lTauntTransform) {
                lTauntTransform = this.mCaster.transform;
            }
        } else {
            // For a new member, the target is the last living key, which is the chain's tail
            // because ApplyFX has not yet added this enemy.
            lTauntTransform = this.m_AffectedEnemies.Last(x => !x.Key.IsDead()).Key.transform;
        }

        // Only new members are teleported FollowDistance behind the target, opposite its forward;
        // retargeted followers keep their place.
        if (!isChangeOnDeath) {
            aTauntedChar.transform.position = lTauntTransform.position + (lTauntTransform.forward * -1).normalized * this.m_Data.m_FollowDistance;
        }
        ApplyFX(aTauntedChar);

        // The taunt receives the follow distance, the full power duration and the target
        // transform.
        aTauntedChar.GetCrowdControlled(new CrowdControlledInfo(TAUNT_ID, typeof(TauntBehaviour), ECrowdControlPriority.BLIND, this.m_Data.GenericData.PowerColor, new object[] {this.m_Data.m_FollowDistance, m_PowerDuration, lTauntTransform}));
        aTauntedChar.AddIcon(EFX.CONFUSED_ICON);
    }

    protected override void ManagePowerDone(bool a_IsPowerCanceled) {
        // Also stops StartCountdown, so ending early cancels the explosion.
        base.StopAllCoroutines();

        if ((bool)m_LoopSFX) {
            // Passes 0 when canceled and 1 otherwise.
            m_LoopSFX.Stop(a_IsPowerCanceled ? 0 : 1);
        }

        if (this.mCaster != null) {
            this.mCaster.OnHitEnemy -= OnHitEnemy;
        }

        if (this.m_AffectedEnemies != null) {
            // Every key, caster included, has its effects removed through a copied key list before
            // the dictionary is cleared and dropped.
            List<CharacterController> lChars = new List<CharacterController>(this.m_AffectedEnemies.Keys);
            for (int i = 0; i < lChars.Count; ++i) {

                if (lChars[i] != null) {
                    RemoveEffects(lChars[i]);
                }
            }
            lChars.Clear();
            lChars = null;

            this.m_AffectedEnemies.Clear();
            this.m_AffectedEnemies = null;
        }

        // Each chain's start and end followers and each chain FX go back to their pools, then the
        // lists are dropped.
        if (this.m_ChainList != null) {
            for (int i = 0; i < this.m_ChainList.Count; i++) {
                if (this.m_ChainList[i] != null) {
                    this.m_ChainList[i].m_Start.OnEnterPool();
                    this.m_ChainList[i].m_End.OnEnterPool();
                }
            }
            this.m_ChainList.Clear();
            this.m_ChainList = null;
        }

        if (m_ChainFXList != null) {
            for (int i = 0; i < this.m_ChainFXList.Count; i++) {
                if (this.m_ChainFXList[i] != null) {
                    this.m_ChainFXList[i].AddToPool();
                }
            }
            m_ChainFXList.Clear();
            m_ChainFXList = null;
        }
    }
}
