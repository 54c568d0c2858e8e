/*
 * Runs the glue power: a blob bounces from enemy to enemy, and each landing leaves a puddle that
 * stuns and damages enemies standing in it for the rest of the power. UnleashPower spawns the
 * casting effect and the blob and starts JumpLoop, which paces the bounces. Each landing calls
 * OnJumpEnd, which adds a puddle and a TargetHelper at the same list index. Update refreshes each
 * helper against its puddle, and the helper's added and removed callbacks apply or end the
 * effects. ManagePowerDone stops the loop and undoes what the lists track.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using BelmeZa;

public class LivingGluePower : Power {
    private const float CENTER_Y_OFFSET = 0.3f;

    private LivingGlueData m_TypedPowerData = null;
    private LivingGlueElement m_Element = null;
    private List<LivingGlueAOE> m_AOEList = null;
    private List<CharacterController> m_LastEnemies = null;
    private List<CharacterController> m_StunnedEnemyList = null;
    private StunnedEffectData m_StunnedEffectData = null;
    private List<TargetHelper> m_TargetHelperList = null;
    private DamageOverTimeData m_DamageOverTimeData = null;
    /// <summary>
    /// Index of the puddle whose helper Update is refreshing. RefreshTargetRule reads it to choose
    /// which puddle position to search around.
    /// </summary>
    private int m_TargetIndex = 0;

    public override void Cast() {
        // Must be set before UnleashPower is handed to the caster, because UnleashPower and
        // everything it starts read the typed data.
        m_TypedPowerData = mPowerData.SpecificData as LivingGlueData;
        mCaster.CastPower(mPowerData.PowerID, UnleashPower);
    }

    public override void UnleashPower() {
        m_TargetIndex = 0;
        // Fresh lists are created on every unleash. Update and ManagePowerDone treat null lists as
        // nothing to do.
        m_AOEList = new List<LivingGlueAOE>();
        m_TargetHelperList = new List<TargetHelper>();
        m_LastEnemies = new List<CharacterController>();
        m_StunnedEnemyList = new List<CharacterController>();
        base.UnleashPower();

        MonoSingleton<GameAudioManager>.Instance.Play2DSound(m_TypedPowerData.m_AppearSfx);

        AddCastingFx();
        AddElementFx();
    }

    private void Update() {
        if (m_TargetHelperList != null && m_AOEList != null) {
            for (int i = 0; i < m_AOEList.Count; i++) {
                // A puddle is refreshed only once its helper exists. OnJumpEnd adds both together,
                // so the two counts normally match.
                if (i <= m_TargetHelperList.Count - 1) {
                    m_TargetIndex = i;
                    m_TargetHelperList[i].UpdateTargets();
                }
            }
        }
    }

    private void AddStunEffect(CharacterController a_Character) {
        StunnedEffect stunnedEffect = a_Character.gameObject.GetComponent<StunnedEffect>();

        // An enemy already stunned by this caster is left alone, so overlapping puddles do not
        // stack stuns. GetComponent checks only the first StunnedEffect on the object.
        if (stunnedEffect != null && stunnedEffect.Caster == mCaster) {
            return;
        }

        stunnedEffect = a_Character.AddStatusEffect<StunnedEffect>(mPowerData.PowerColor, false);

        if (stunnedEffect != null) {
            if (m_StunnedEffectData == null) {
                CreateStunEffectData();
            }

            // One data object is shared by every stun. Its duration is overwritten with the
            // power's remaining time before each Init, so a stun applied late lasts only as long
            // as the power has left.
            m_StunnedEffectData.m_Duration = RemainingTime;

            stunnedEffect.Init(m_StunnedEffectData);

            // Tracked so that ManagePowerDone can end the stun and damage-over-time effects on
            // every enemy stunned here.
            if (m_StunnedEnemyList.Contains(a_Character) == false) {
                m_StunnedEnemyList.Add(a_Character);
            }
        }
    }

    private void CreateStunEffectData() {
        m_StunnedEffectData = new StunnedEffectData {
            m_Icon = EFX.STUNNED_FX,
            m_Caster = mCaster,
            m_PoolName = "Power",
            m_PowerColor = mPowerData.PowerColor,
            m_PowerElement = mPowerData.m_PowerElement,
            m_StatusClass = typeof(StunnedEffect)
        };
    }

    private void AddDOTEffect(CharacterController a_Character) {
        DamageOverTimeEffect dotEffect = a_Character.gameObject.GetComponent<DamageOverTimeEffect>();

        if (dotEffect != null && dotEffect.Caster == mCaster) {
            return;
        }

        dotEffect = a_Character.AddStatusEffect<DamageOverTimeEffect>(mPowerData.PowerColor, false);

        if (dotEffect != null) {
            if (m_DamageOverTimeData == null) {
                CreateDamageOverTimeEffectData();
            }

            // As with the stun, each damage-over-time effect is given the power's remaining time.
            m_DamageOverTimeData.m_Duration = RemainingTime;

            dotEffect.Init(m_DamageOverTimeData);
        }
    }

    private void CreateDamageOverTimeEffectData() {
        // Built once and shared by every damage-over-time effect this power applies, using the
        // enemy impact effect as its visual.
        HitData hitData = new HitData(m_TypedPowerData.m_DOTFlatDamage, mCaster, mPowerData.m_PowerElement) {
            AttackPowerPercent = m_TypedPowerData.m_DOTAttackPercent
        };

        m_DamageOverTimeData = new DamageOverTimeData {
            m_Caster = mCaster,
            m_HitData = hitData,
            m_StatusEffectFX = m_TypedPowerData.m_EnemyImpactFx,
            m_FXColorList = m_TypedPowerData.m_EnemyImpactFxColorArray,
            m_PoolName = "Power",
            HitFrequency = m_TypedPowerData.m_DOTHitFrequency,
            m_PowerColor = mPowerData.PowerColor,
            m_PowerElement = mPowerData.m_PowerElement,
            m_StatusClass = typeof(DamageOverTimeEffect)
        };
    }

    private void AddCastingFx() {
        // Lasts the remaining time plus the fade time, and follows the caster's visual transform
        // through SimpleFollow.
        PlayingFX castingFX = PlayPowerFX(m_TypedPowerData.m_CastingFx, mCaster.VisualTransform.position, Vector3.zero, RemainingTime + m_TypedPowerData.m_WaitingTimeFadeParticules, RemainingTime);
        castingFX.SetFxColor(m_TypedPowerData.m_CastingFxColorArray);
        castingFX.gameObject.GetComponent<SimpleFollow>().m_Target = mCaster.VisualTransform;
    }

    private void AddElementFx() {
        CombatZone currentCombatZone = MonoSingleton<EnemySpawnManager>.Instance.GetCurrentCombatZone();
        // The blob starts at the centre of the current combat zone. With no zone, it starts at the
        // world point under the middle of the camera view.
        Vector3 pos = currentCombatZone != null ? currentCombatZone.m_Center.position : CombatEnemyUtil.GetWorldPositionByRatio(MonoSingleton<CombatManager>.Instance.GetCamera, new Vector2(0.5f, 0.5f), 100);
        pos.y += CENTER_Y_OFFSET;
        // JumpLoop stops bouncing and calls GoOut once RemainingTime falls to this same offset, so
        // the effect has time left to play its exit.
        PlayingFX pFX = PlayPowerFX(m_TypedPowerData.m_ElementFx, pos, Vector3.zero, RemainingTime + m_TypedPowerData.m_ElementFxDurationOffset, -1);
        m_Element = pFX.gameObject.GetComponent<LivingGlueElement>();
        m_Element.OnJumpEnd += OnJumpEnd;
        m_Element.Init(m_TypedPowerData.m_XZAnimationCurve, m_TypedPowerData.m_ElementImpactDelay);
        // Stopping first means only one JumpLoop runs even if the blob is spawned again.
        StopCoroutine("JumpLoop");
        StartCoroutine("JumpLoop");
    }

    private IEnumerator JumpLoop() {
        WaitForEndOfFrame fps = new WaitForEndOfFrame();
        float time = m_TypedPowerData.m_ElementInitialDelay;

        while (time > 0) {
            time -= Time.deltaTime;
            yield return fps;
        }

        // The first puddle lands where the blob appeared, without a jump.
        OnJumpEnd(m_Element.transform.position);

        bool isMoving = false;
        // Example with the defaults: time counts down from 1.067. When it reaches 0.967, 0.1 s in,
        // a target is picked and the blob moves for the 0.967 s left. At 0 the cycle restarts and
        // the bounce sound plays.
        float movingDelay = m_TypedPowerData.m_ElementJumpDuration - m_TypedPowerData.m_ElementJumpDelay;
        float timeBuffer = m_TypedPowerData.m_ElementFxDurationOffset;
        time = m_TypedPowerData.m_ElementJumpDuration;

        while (RemainingTime > timeBuffer) {
            time -= Time.deltaTime;

            if (time <= movingDelay && isMoving == false) {
                isMoving = true;
                // m_LastEnemies is passed to GetClosestEnemy. It is cleared once it holds at least
                // as many enemies as are currently targetable.
                if (m_LastEnemies.Count >= CombatEnemyUtil.GetTargetableEnemyList().Count) {
                    m_LastEnemies.Clear();
                }

                CharacterController closestEnemy = CombatEnemyUtil.GetClosestEnemy(m_Element.transform.position, m_LastEnemies, true);

                if (closestEnemy != null) {
                    m_LastEnemies.Add(closestEnemy);
                }

                // When no enemy is found, the target is null and MoveLoop heads for the backup
                // position set next.
                m_Element.SetTarget(closestEnemy);
                m_Element.SetBackupPosition(GetRandomPositionAroundCaster(m_TypedPowerData.m_DOTRange));
                // The time left in the cycle becomes the move duration, so the move ends together
                // with the cycle.
                m_Element.Move(time);
            }

            if (time <= 0) {
                isMoving = false;
                time = m_TypedPowerData.m_ElementJumpDuration;
                MonoSingleton<GameAudioManager>.Instance.Play2DSound(m_TypedPowerData.m_BounceSfx);
            }

            yield return null;
        }

        m_Element.GoOut();
    }

    private void OnJumpEnd(Vector3 a_Pos) {
        MonoSingleton<GameAudioManager>.Instance.Play2DSound(m_TypedPowerData.m_GroundHitSfx);
        // The puddle gets the remaining time as its particle lifetime, so a late puddle is
        // shorter-lived than an early one.
        PlayingFX pFX = PlayPowerFX(m_TypedPowerData.m_FloorImpactFx, a_Pos, Vector3.zero, RemainingTime + m_TypedPowerData.m_WaitingTimeFadeParticules, RemainingTime);
        LivingGlueAOE lGAOE = pFX.gameObject.GetComponent<LivingGlueAOE>();
        lGAOE.Init(RemainingTime);

        // The puddle and its helper are added together so that index i refers to the same landing
        // in both lists. Update and RefreshTargetRule rely on this.
        m_AOEList.Add(lGAOE);
        m_TargetHelperList.Add(CreateTargetHelper());
    }

    private TargetHelper CreateTargetHelper() {
        TargetHelper targetHelper = new TargetHelper();
        targetHelper.OnCharacterAdded = OnCharacterAdded;
        targetHelper.OnCharacterRemoved = OnCharacterRemoved;
        targetHelper.RefreshTargetRule = RefreshTargetRule;
        return targetHelper;
    }

    /// <summary>
    /// The callbacks are unhooked before the targets are cleared, so clearing cannot call back into
    /// this power through the helper.
    /// </summary>
    private void DeleteTargetHelper(TargetHelper a_TargetHelper) {
        if (a_TargetHelper != null) {
            a_TargetHelper.OnCharacterAdded = null;
            a_TargetHelper.OnCharacterRemoved = null;
            a_TargetHelper.RefreshTargetRule = null;
            a_TargetHelper.ClearTargets();
            a_TargetHelper = null;
        }
    }

    private void OnCharacterAdded(CharacterController a_Character) {
        if (!a_Character.IsTargetable()) {
            return;
        }
        AddDOTEffect(a_Character);
        AddStunEffect(a_Character);
    }

    private void OnCharacterRemoved(CharacterController a_Character) {
        StunnedEffect stunnedEffect = a_Character.gameObject.GetComponent<StunnedEffect>();
        if (stunnedEffect != null) {
            stunnedEffect.EndEffect();
        }

        // Only a damage-over-time effect from this caster is ended.
        foreach (DamageOverTimeEffect dotEffect in a_Character.gameObject.GetComponents<DamageOverTimeEffect>()) {
            if (dotEffect.Caster == mCaster) {
                dotEffect.EndEffect();
                break;
            }
        }
    }

    private List<CharacterController> RefreshTargetRule() {
        // Searches around the puddle at m_TargetIndex, so its result is right only while Update
        // has that index set for the helper being refreshed.
        return CombatEnemyUtil.FindEnemiesInRange(m_AOEList[m_TargetIndex].transform.position, m_TypedPowerData.m_DOTRange);
    }

    protected override void ManagePowerDone(bool a_IsPowerCanceled) {
        // JumpLoop is stopped first so that no puddles or helpers are added while the lists are
        // torn down.
        StopAllCoroutines();
        if (m_TargetHelperList != null) {
            while (m_TargetHelperList.Count > 0) {
                DeleteTargetHelper(m_TargetHelperList[0]);
                m_TargetHelperList.RemoveAt(0);
            }

            m_TargetHelperList = null;
        }

        if (m_StunnedEnemyList != null) {
            while (m_StunnedEnemyList.Count > 0) {
                // Destroyed enemies compare equal to null in Unity, so they are skipped but still
                // removed from the list.
                if (m_StunnedEnemyList[0] != null) {
                    StunnedEffect stunEffect = m_StunnedEnemyList[0].gameObject.GetComponent<StunnedEffect>();
                    if (stunEffect != null) {
                        stunEffect.EndEffect();
                    }
                    DamageOverTimeEffect dotEffect = m_StunnedEnemyList[0].gameObject.GetComponent<DamageOverTimeEffect>();
                    if (dotEffect != null) {
                        dotEffect.EndEffect();
                    }
                }
                m_StunnedEnemyList.RemoveAt(0);
            }
            m_StunnedEnemyList = null;
        }

        if (m_AOEList != null) {
            while (m_AOEList.Count > 0) {
                if (m_AOEList[0] != null) {
                    // Puddles are given the fade time as their lifetime instead of being removed
                    // outright.
                    m_AOEList[0].Stop(m_TypedPowerData.m_WaitingTimeFadeParticules);
                }
                m_AOEList.RemoveAt(0);
            }
            m_AOEList = null;
        }

        if (m_Element != null) {
            // Unsubscribed so that a reused blob does not call back into this power.
            m_Element.OnJumpEnd -= OnJumpEnd;
            m_Element = null;
        }
    }
}
