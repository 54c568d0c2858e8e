/*
 * Summons a drill beside the caster that, after a delay, becomes a vortex: enemies within
 * m_SpinRadius of it are spun and given a damage-over-time effect, and every other targetable
 * enemy gets a pull crowd control. UnleashPower resets per-cast state, builds the DOT data and
 * places the casting and drill FX, then starts TornadoFxDelay, which creates both TargetHelper
 * zones only once the delay ends. Update then refreshes the zones each frame and fires the drill's
 * exit animation near the end. ManagePowerDone releases both crowd controls, ends the DOT effects
 * this power added, and drops the zones and the loop sound.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AlphaDrillPower : Power
{
    /// <summary>
    /// Crowd-control IDs; ReleaseCrowdControl removes an effect by this same ID, so these strings
    /// must match the ones given to each CrowdControlledInfo.
    /// </summary>
    private const string VORTEX_CC = "ALPHA_DRILL_VORTEX";
    private const string PULL_CC = "ALPHA_DRILL_PULL";
    /// <summary>
    /// Animator trigger for the drill's exit animation; cleared when the drill FX is spawned and
    /// set once from Update.
    /// </summary>
    private const string TO_OUT_ID = "to_out";

    private AlphaDrillData m_TypedPowerData;

    private Vector3 m_DrillPosition;

    /// <summary>
    /// Templates built only while null; UnleashPower nulls them so each cast rebuilds them around
    /// that cast's drill transform.
    /// </summary>
    private CrowdControlledInfo m_VortexCCInfo;
    private CrowdControlledInfo m_PullCCInfo;
    private Transform m_VortexTransform;
    private TargetHelper m_VortexZone;

    private TargetHelper m_PullZone;

    private DamageOverTimeData m_DamageOverTimeData;
    /// <summary>
    /// Enemies that received this power's DOT; ManagePowerDone releases both crowd controls on them
    /// and ends their DOT effect.
    /// </summary>
    private List<CharacterController> m_AffectedEnemyList;

    private AudioObject m_LoopSfx;
    private Animator m_DrillAnimator;
    /// <summary>
    /// Latch so the exit trigger is set only once per cast.
    /// </summary>
    private bool m_AnimatorCalled;
    private float m_DrillOutDelay;

    //--------------------------------------------------------------------------

    public override void Cast()
    {
        m_TypedPowerData = mPowerData.SpecificData as AlphaDrillData;

        // The rest of the power starts from UnleashPower, which is handed to the caster as the
        // callback.
        mCaster.CastPower(mPowerData.PowerID, UnleashPower);
    }

    //--------------------------------------------------------------------------

    public override void UnleashPower()
    {
        base.UnleashPower();

        // A fresh list, with the latch and CC templates cleared, so nothing carries over from a
        // previous cast of this component.
        m_AffectedEnemyList = new List<CharacterController>();
        m_AnimatorCalled = false;
        m_PullCCInfo = null;
        m_VortexCCInfo = null;
        m_DrillOutDelay = m_TypedPowerData.m_DrillOutDelay;

        // Built before any zone exists, because ApplyVortexCC, through AddEffect, hands
        // m_DamageOverTimeData to every new DOT effect.
        CreateDOTData();

        AddCastingFx();
        AddDrillFx();
    }

    //--------------------------------------------------------------------------

    private void Update()
    {
        // Both zones stay null until TornadoFxDelay finishes and again after ManagePowerDone, so
        // during the spawn delay nothing is pulled or spun. The pull zone is refreshed first; its
        // rule leaves out the enemies currently in vortex range.
        if (m_PullZone != null)
        {
            m_PullZone.UpdateTargets();
        }

        if (m_VortexZone != null)
        {
            m_VortexZone.UpdateTargets();
        }

        // Fires once when the remaining time falls to m_DrillOutDelay; for example, with a delay
        // of 1 the exit animation starts with 1 second left. If the animator is missing, only the
        // latch is set.
        if (RemainingTime <= m_DrillOutDelay && m_AnimatorCalled == false)
        {
            m_AnimatorCalled = true;

            if (m_DrillAnimator != null)
            {
                m_DrillAnimator.SetTrigger(TO_OUT_ID);
            }
        }
    }

    //--------------------------------------------------------------------------

    private void CreateDOTData()
    {
        // Each tick hits for m_DOTFlatDamage plus m_DOTAttackPower, in the power's element and
        // colour.
        HitData hitData = new HitData(m_TypedPowerData.m_DOTFlatDamage, mCaster, mPowerData.m_PowerElement)
        {
            AttackPowerPercent = m_TypedPowerData.m_DOTAttackPower,
            PowerColor = mPowerData.PowerColor,
            HitSoundName = m_TypedPowerData.m_HitSfx,
        };

        // Each DOT is given the full power duration as its length whenever it is applied;
        // ManagePowerDone ends the ones still running.
        m_DamageOverTimeData = new DamageOverTimeData()
        {
            HitFrequency = m_TypedPowerData.m_DOTHitFrequency,
            m_HitData = hitData,
            m_Caster = mCaster,
            m_Duration = GetDuration(),
            m_PowerColor = mPowerData.PowerColor,
            m_PowerElement = mPowerData.m_PowerElement,
            m_StatusClass = typeof(DamageOverTimeEffect),
        };
    }

    //--------------------------------------------------------------------------

    private void AddEffect(CharacterController a_Enemy)
    {
        // If the DamageOverTimeEffect found belongs to this caster, the enemy is left as is, so
        // re-entering the vortex neither stacks a second DOT nor adds a duplicate entry to
        // m_AffectedEnemyList.
        DamageOverTimeEffect dot = a_Enemy.GetComponent<DamageOverTimeEffect>();

        if (dot != null && dot.Caster == mCaster)
        {
            return;
        }

        // AddStatusEffect can return null; the enemy then gets no DOT and is not tracked for
        // cleanup.
        dot = a_Enemy.AddStatusEffect<DamageOverTimeEffect>(mPowerData.PowerColor);

        if (dot != null)
        {
            dot.Init(m_DamageOverTimeData);
            m_AffectedEnemyList.Add(a_Enemy);
        }
    }

    //--------------------------------------------------------------------------

    private void SetupPullZone()
    {
        // The drag is anchored to the drill's transform and reads its remaining time from
        // GetVortexRemainingTime.
        if (m_PullCCInfo == null)
        {
            DraggedBehavior.Params dragParams = new DraggedBehavior.Params(m_TypedPowerData.m_DraggedParams)
            {
                m_DragSource = m_VortexTransform,
                GetDragRemainingTime = GetVortexRemainingTime,
            };

            m_PullCCInfo = new CrowdControlledInfo(PULL_CC, typeof(DraggedBehavior), ECrowdControlPriority.MAGNETIZED, mPowerData.PowerColor, dragParams);
        }

        // A new zone on each call; its rule decides the targets, and the two callbacks apply and
        // release the pull control.
        m_PullZone = new TargetHelper()
        {
            OnCharacterAdded = ApplyPullCC,
            OnCharacterRemoved = RemovePullCC,
            RefreshTargetRule = RefreshPullTargets,
        };
    }

    //--------------------------------------------------------------------------

    private void ApplyPullCC(CharacterController a_Character)
    {
        // Passes a new CrowdControlledInfo constructed from the template rather than the template
        // itself.
        a_Character.GetCrowdControlled(new CrowdControlledInfo(m_PullCCInfo));
    }

    //--------------------------------------------------------------------------

    private void RemovePullCC(CharacterController a_Character)
    {
        a_Character.ReleaseCrowdControl(PULL_CC);
    }

    //--------------------------------------------------------------------------

    private List<CharacterController> RefreshPullTargets()
    {
        // Pull targets are all targetable enemies minus those in vortex range, so an enemy drawn
        // inside m_SpinRadius leaves this list and shows up in the vortex list instead, trading
        // the pull control for the spin control and the DOT.
        List<CharacterController> enemiesInArena = CombatEnemyUtil.GetTargetableEnemyList();
        List<CharacterController> enemiesAlreadyInVortex = RefreshVortexTargets();
        return CombatEnemyUtil.FilterExceptions(enemiesInArena, enemiesAlreadyInVortex);
    }

    //--------------------------------------------------------------------------

    private void SetupVortexZone()
    {
        if (m_VortexCCInfo == null)
        {
            TwisterSpinBehavior.Params twisterParams = new TwisterSpinBehavior.Params(m_TypedPowerData.m_SpinParams)
            {
                m_SpinCenter = m_VortexTransform,
                GetSpinRemainingTime = GetVortexRemainingTime,
            };

            // Uses the TRAPPED_IN_TORNADO priority, while the pull uses MAGNETIZED.
            m_VortexCCInfo = new CrowdControlledInfo(VORTEX_CC, typeof(TwisterSpinBehavior), ECrowdControlPriority.TRAPPED_IN_TORNADO, mPowerData.PowerColor, twisterParams);
        }

        m_VortexZone = new TargetHelper()
        {
            OnCharacterAdded = ApplyVortexCC,
            OnCharacterRemoved = RemoveVortexCC,
            RefreshTargetRule = RefreshVortexTargets,
        };
    }

    //--------------------------------------------------------------------------

    private void ApplyVortexCC(CharacterController a_Character)
    {
        // Only vortex targets receive the DOT, and it is added before the spin control.
        AddEffect(a_Character);
        a_Character.GetCrowdControlled(new CrowdControlledInfo(m_VortexCCInfo));
    }

    //--------------------------------------------------------------------------

    private void RemoveVortexCC(CharacterController a_Character)
    {
        // Releases only the spin; a DOT already added keeps running.
        a_Character.ReleaseCrowdControl(VORTEX_CC);
    }

    //--------------------------------------------------------------------------

    private List<CharacterController> RefreshVortexTargets()
    {
        // Depends on m_VortexTransform, which AddDrillFx sets before either zone is created.
        return CombatEnemyUtil.FindEnemiesInRange(m_VortexTransform.position, m_TypedPowerData.m_SpinRadius);
    }

    //--------------------------------------------------------------------------

    private float GetVortexRemainingTime()
    {
        // Read from the PowerActivationManager singleton, not from this power's RemainingTime; the
        // spin and drag behaviours call it through their params.
        return PowerActivationManager.Instance.RemainingTime;
    }

    //--------------------------------------------------------------------------

    private void AddCastingFx()
    {
        // One time value is the duration plus m_WaitingTimeFadeParticules, the other the bare
        // duration.
        PlayingFX castingFx = PlayPowerFX(
            m_TypedPowerData.m_CastingFx,
            mCaster.VisualTransform.position,
            Vector3.zero,
            GetDuration() + m_TypedPowerData.m_WaitingTimeFadeParticules,
            GetDuration()
        );

        // Parented with worldPositionStays true, so it keeps its spawn point and then moves with
        // the caster.
        castingFx.transform.SetParent(mCaster.VisualTransform, true);
        castingFx.SetFxColor(m_TypedPowerData.m_CastingFxColorArray);
    }

    //--------------------------------------------------------------------------

    private void AddDrillFx()
    {
        // Tries the caster's current facing first, then turns its yaw by m_DrillAngleIncrementer
        // each pass until the point m_DrillSpawnDistance ahead lies inside the arena. For example,
        // with an increment of 45, a spot outside the arena at yaw 0 leads to a try at yaw 45,
        // then 90. The caster is left facing the accepted direction, because the increment made
        // after it is never applied.
        Vector3 direction = mCaster.transform.eulerAngles;
        do
        {
            mCaster.transform.eulerAngles = direction;
            m_DrillPosition = mCaster.Position + (mCaster.transform.forward * m_TypedPowerData.m_DrillSpawnDistance);
            direction.y += m_TypedPowerData.m_DrillAngleIncrementer;

        } while (CombatManager.Instance.IsPositionInsideArena(m_DrillPosition) == false);

        PlayingFX drillFx = PlayPowerFX(
            m_TypedPowerData.m_DrillFx,
            m_DrillPosition,
            Vector3.zero,
            GetDuration() + m_TypedPowerData.m_WaitingTimeFadeParticules,
            GetDuration()
        );

        GameObject drill = drillFx.gameObject;
        // The drill FX transform is the vortex centre used for the spin, the drag and the range
        // search.
        m_VortexTransform = drill.transform;

        // The drill's animator sits on the first specific child of the FXReference; it is hidden
        // and its exit trigger cleared here, and TornadoFxDelay shows it one frame later.
        m_DrillAnimator = drill.GetComponent<FXReference>().GetSpecificChild(0).GetComponent<Animator>();
        m_DrillAnimator.gameObject.SetActive(false);
        m_DrillAnimator.ResetTrigger(TO_OUT_ID);

        GameAudioManager.Instance.Play3DSound(m_TypedPowerData.m_AppearSfx, m_DrillPosition, 0, 500);
        // Started by name; StopAllCoroutines in ManagePowerDone stops it, so a power ended during
        // the delay never creates its zones.
        StartCoroutine("TornadoFxDelay");
    }

    //--------------------------------------------------------------------------

    private IEnumerator TornadoFxDelay()
    {
        // One frame passes before the animator object is turned back on.
        yield return null;
        m_DrillAnimator.gameObject.SetActive(true);

        // Counted down with scaled Time.deltaTime, so slowing or pausing time stretches the delay.
        float time = m_TypedPowerData.m_TornadoFxDelay;
        while (time > 0)
        {
            time -= Time.deltaTime;
            yield return null;
        }

        // Zones are created only now, so enemies are neither pulled nor spun during the drill's
        // spawn delay.
        SetupVortexZone();
        SetupPullZone();

        AddTornadoFx();
    }

    //--------------------------------------------------------------------------

    private void AddTornadoFx()
    {
        // RemainingTime is already reduced by the spawn delay here. Half the fade time goes on
        // each side of it: with 6 seconds left and a fade of 1, the FX gets 6.5 and 5.5.
        float timeFXFeedback = m_TypedPowerData.m_WaitingTimeFadeParticules * 0.5f;
        PlayPowerFX(m_TypedPowerData.m_TornadoFx, m_DrillPosition, Vector3.zero, RemainingTime + timeFXFeedback, RemainingTime - timeFXFeedback);

        m_LoopSfx = GameAudioManager.Instance.Play3DSound(m_TypedPowerData.m_LoopSfx, m_DrillPosition, 0, 500);

        if (m_LoopSfx != null)
        {
            // Clears the reference when the sound finishes, so ManagePowerDone only stops a sound
            // still playing.
            m_LoopSfx.SetPlayingCompleteCallback((aAudioObject) =>
            {
                m_LoopSfx = null;
            });
        }
    }

    //--------------------------------------------------------------------------

    private void AddExplosionFx()
    {
        GameAudioManager.Instance.Play3DSound(m_TypedPowerData.m_ExplosionSfx, m_DrillPosition, 0, 500);

        PlayingFX explosionFx = PlayPowerFX(
            m_TypedPowerData.m_ExplosionFx,
            m_DrillPosition,
            Vector3.zero,
            m_TypedPowerData.m_ExplosionFxDuration,
            -1
        );

        explosionFx.SetFxColor(m_TypedPowerData.m_ExplosionFxColorArray);

        CharacterController[] enemies = CombatEnemyUtil.GetEnemiesInRange(m_DrillPosition, m_TypedPowerData.m_ExplosionFxRadius).ToArray();

        for (int i = 0; i < enemies.Length; ++i)
        {
            enemies[i].KnockBack(m_TypedPowerData.m_ExplosionStrength, m_DrillPosition, m_TypedPowerData.m_ExplosionFxRadius);
        }
    }

    //--------------------------------------------------------------------------

    protected override void ManagePowerDone(bool a_IsPowerCanceled)
    {
        // Stops TornadoFxDelay first, so no zone can be created after this cleanup.
        base.StopAllCoroutines();

        if (m_AffectedEnemyList != null)
        {
            // Count is read once, at the start of the loop.
            for (int i = m_AffectedEnemyList.Count, j = 0; j < i; j++)
            {
                // Unity's null check also skips enemies destroyed since they were affected.
                if (m_AffectedEnemyList[j] != null)
                {
                    m_AffectedEnemyList[j].ReleaseCrowdControl(PULL_CC);
                    m_AffectedEnemyList[j].ReleaseCrowdControl(VORTEX_CC);

                    DamageOverTimeEffect effect = m_AffectedEnemyList[j].GetComponent<DamageOverTimeEffect>();
                    if (effect != null)
                    {
                        effect.EndEffect();
                    }
                }
            }

            m_AffectedEnemyList.Clear();
            m_AffectedEnemyList = null;
        }

        // Pull targets are released here because only vortex targets are in m_AffectedEnemyList.
        if (m_PullZone != null)
        {
            for (int i = 0; i < m_PullZone.m_Targets.Count; i++)
            {
                m_PullZone.m_Targets[i].ReleaseCrowdControl(PULL_CC);
            }

            m_PullZone.ClearTargets();
            // Callbacks and rule are cleared and the field nulled, so Update stops refreshing the
            // zone.
            m_PullZone.OnCharacterAdded = null;
            m_PullZone.OnCharacterRemoved = null;
            m_PullZone.RefreshTargetRule = null;
            m_PullZone = null;
        }

        if (m_VortexZone != null)
        {
            for (int i = 0; i < m_VortexZone.m_Targets.Count; i++)
            {
                m_VortexZone.m_Targets[i].ReleaseCrowdControl(VORTEX_CC);
            }

            m_VortexZone.ClearTargets();
            m_VortexZone.OnCharacterAdded = null;
            m_VortexZone.OnCharacterRemoved = null;
            m_VortexZone.RefreshTargetRule = null;
            m_VortexZone = null;
        }

        if (m_LoopSfx != null)
        {
            // A cancelled power stops the loop with 0; a power that runs out passes 1.
            m_LoopSfx.Stop(a_IsPowerCanceled ? 0 : 1);
        }
    }
}
