/*
 * A freezing beam attached to the knight's shield bone that slows and damages enemies while they
 * stay inside a cone. Cast stores the typed data and hands UnleashPower to the caster as the
 * callback. UnleashPower builds one slow template and one damage-over-time template, then starts
 * ChillEnemies. ChillEnemies creates the beam and starts UpdateBeam, which turns the beam toward
 * the closest target every frame. After a fixed delay it starts FreezeTargets, which rescans the
 * cone, ends effects on enemies that left it, and applies or refreshes effects on those inside.
 * ManagePowerDone stops every coroutine, ends the remaining effects and fades the loop sound.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using BelmeZa;

public class ArticBreathPower : Power
{
    /// <summary>
    /// Set in Cast. UnleashPower and every coroutine read it, so Cast must run first.
    /// </summary>
    private ArticBreathData mData;
    private PlayingFX mIceBeamFX;
    /// <summary>
    /// The KnightController on this power's own GameObject. It is the origin of the cone scan and
    /// the parent of the beam.
    /// </summary>
    private KnightController mTarget;

    private ChangeMoveSpeedEffectData mSlowData;
    private DamageOverTimeData mDoTData;

    /// <summary>
    /// Enemies found by the last scan. FilterEnemyList replaces the whole list, and it is null
    /// before UnleashPower and after ManagePowerDone.
    /// </summary>
    private List<CharacterController> mAffectedEnemyList;

    /// <summary>
    /// Cached so the scan loop reuses one yield object instead of allocating one on each pass.
    /// </summary>
    private WaitForSeconds mCheckAffectedList;

    private const string APP_SFX = "Appear_SFX";
    private const string LOOP_SFX = "BeamLoop_SFX";
    private const string COLD_SFX = "Freeze_SFX";

    /// <summary>
    /// Seconds between creating the beam and the first enemy scan. Nothing is frozen before then.
    /// </summary>
    private const float BEAM_ANIM_TIMING = 1;

    /// <summary>
    /// The play-complete callback sets this back to null, so ManagePowerDone only stops a sound
    /// that is still referenced.
    /// </summary>
    private AudioObject mLoopSFX = null;


    public ArticBreathPower() { }

    #region Core

    public override void Cast()
    {
        mData = mPowerData.SpecificData as ArticBreathData;
        mCaster.CastPower(mPowerData.PowerID, UnleashPower);
    }

    public override void UnleashPower()
    {
        base.UnleashPower();

        // Scans run twice per damage tick. For example, a hit frequency of 1 s gives a rescan
        // every 0.5 s.
        mCheckAffectedList = new WaitForSeconds(mData.m_BeamHitFrequency / 2);

        mTarget = GetComponent<KnightController>();

        mAffectedEnemyList = new List<CharacterController>();

        // A single template object is passed to Init for every enemy the beam slows.
        mSlowData = new ChangeMoveSpeedEffectData
        {
            m_Caster = mCaster,
            m_PowerColor = mPowerData.PowerColor,
            m_Duration = mData.m_FreezeDuration,
            m_Color = Color.white,
            m_StatusClass = typeof(ChangeMoveSpeedEffect),
            m_PowerElement = mPowerData.m_PowerElement,
            m_StatusEffectFX = mData.m_AuraFX,
            m_Icon = EFX.SLOW_ICON,
            m_PoolName = "Power",

            SpeedMultiplier = mData.m_SlowPercent
        };
        // Damage per tick is the flat damage plus AttackPowerPercent of attack power. The effect
        // lasts as long as the slow.
        mDoTData = new DamageOverTimeData()
        {
            m_Caster = mCaster,
            m_PowerColor = mPowerData.PowerColor,
            m_Duration = mData.m_FreezeDuration,
            m_Color = Color.white,
            m_StatusClass = typeof(DamageOverTimeEffect),
            m_PowerElement = mPowerData.m_PowerElement,
            m_StatusEffectFX = mData.m_ImpactFX,
            m_PoolName = "Power",
            m_EffectFXPoolName = "Power",
            HitFrequency = mData.m_BeamHitFrequency,

            m_HitData = new HitData(mData.m_FlatDamage, mCaster, mPowerData.m_PowerElement)
            {
                AttackPowerPercent = mData.m_APercentDamage,
                PowerColor = mPowerData.PowerColor,
                HitSoundName = COLD_SFX
            }
        };

        // Started by name. StopAllCoroutines in ManagePowerDone ends it together with the
        // coroutines it starts.
        StartCoroutine("ChillEnemies");
    }

    private IEnumerator UpdateBeam()
    {
        while (true)
        {
            // Unity's object bool check skips frames where the knight or the beam is missing. The
            // loop itself only ends through StopAllCoroutines.
            if (mTarget && mIceBeamFX)
            {
                var rotation = Quaternion.LookRotation(CombatEnemyUtil.GetClosestTargetDirection(mTarget));
                mIceBeamFX.transform.rotation = rotation;
            }
            yield return null;
        }
    }

    private IEnumerator ChillEnemies()
    {
        // The beam is created and parented before the rotation loop starts aiming it.
        SetupBeam();

        StartCoroutine("UpdateBeam");

        yield return new WaitForSeconds(BEAM_ANIM_TIMING);

        StartCoroutine("FreezeTargets");

        //Play SFX

        mLoopSFX = GameAudioManager.Instance.Play3DSoundWithParent(LOOP_SFX, mCaster.transform, 1.0f, 0.0f);

        // The callback is attached only when Play3DSoundWithParent returned an object.
        if (mLoopSFX)
        {
            mLoopSFX.SetPlayingCompleteCallback(aAudioObject =>
            {
                mLoopSFX = null;
            });
        }
    }

    private IEnumerator FreezeTargets()
    {
        while (true)
        {
            // Filtering first means effects only go to enemies that are in the cone right now.
            FilterEnemyList();

            for (int i = 0; i < mAffectedEnemyList.Count; i++)
            {
                ApplyEffects(mAffectedEnemyList[i]);
            }
            yield return mCheckAffectedList;
        }
    }

    private void FilterEnemyList()
    {
        // A snapshot of the previous scan's enemies. Those missing from the new cone result have
        // their effects ended, so leaving the beam ends the freeze at once.
        var enemyList = new List<CharacterController>(mAffectedEnemyList);
        // The cone result becomes the new affected list, so previously affected enemies outside it
        // lose their effects on every scan.
        var enemiesInCone = CombatEnemyUtil.GetEnemiesInCone(mTarget.transform, mData.m_BeamDimensions.x, mData.m_BeamDimensions.y);
        
        for (int i = 0; i < enemyList.Count; i++)
        {
            var enemy = enemyList[i];

            if (!enemiesInCone.Contains(enemy))
            {
                RemoveEffects(enemy);
            }
        }
        enemyList.Clear();
        enemyList = null;

        mAffectedEnemyList.Clear();
        mAffectedEnemyList = null;
        mAffectedEnemyList = enemiesInCone;
    }

    /// <summary>
    /// Effects are found by component type only, so any DamageOverTimeEffect or
    /// ChangeMoveSpeedEffect on the enemy is ended, whatever added it.
    /// </summary>
    private void RemoveEffects(CharacterController aRemovedEnemy)
    {
        var dotEffect = aRemovedEnemy.GetComponent<DamageOverTimeEffect>();
        var slowEffect = aRemovedEnemy.GetComponent<ChangeMoveSpeedEffect>();

        if (dotEffect)
        {
            dotEffect.EndEffect();
        }

        if (slowEffect)
        {
            slowEffect.EndEffect();
        }
    }

    /// <summary>
    /// Refresh or add. An existing effect is Reset; otherwise a new one is added and initialised
    /// from the shared template. If AddStatusEffect returns null, that effect is skipped for this
    /// scan.
    /// </summary>
    private void ApplyEffects(CharacterController aCharacter)
    {
        var existingDoT = aCharacter.GetComponent<DamageOverTimeEffect>();
        var existingSlow = aCharacter.GetComponent<ChangeMoveSpeedEffect>();

        if (existingDoT)
        {
            existingDoT.Reset();
        }
        else
        {
            existingDoT = aCharacter.AddStatusEffect<DamageOverTimeEffect>(mPowerData.PowerColor);

            if (existingDoT)
            {
                existingDoT.Init(mDoTData);
            }
        }

        

        if (existingSlow)
        {
            existingSlow.Reset();
        }
        else
        {
            existingSlow = aCharacter.AddStatusEffect<ChangeMoveSpeedEffect>(mPowerData.PowerColor);

            if (existingSlow)
            {
                existingSlow.Init(mSlowData);
            }
        }
    }

    private void SetupBeam()
    {
        // The FX plays for the power duration and stays alive for the extra particle fade time
        // after it.
        float duration = GetDuration();

        mIceBeamFX = PlayPowerFX(mData.m_BeamFX,
                                     mCaster.Position,
                                     CombatEnemyUtil.GetClosestTargetDirection(mTarget),
                                     duration + mData.m_WaitingTimeFadeParticules,
                                     duration);

        // Parenting and then zeroing the local pose places the beam exactly on the shield bone.
        // UpdateBeam then overrides its world rotation every frame.
        mIceBeamFX.transform.parent = mTarget.GetShieldBone();
        mIceBeamFX.transform.localPosition = Vector3.zero;
        mIceBeamFX.transform.localRotation = Quaternion.Euler(Vector3.zero);

        GameAudioManager.Instance.Play3DSound(APP_SFX, mIceBeamFX.transform.position, 0f, 500.0f);
    }

    #endregion

    /// <summary>
    /// Runs on both normal end and cancel. It clears the enemy list, so a second call does nothing
    /// to enemies.
    /// </summary>
    protected override void ManagePowerDone(bool a_IsPowerCanceled)
    {
        base.StopAllCoroutines();

        // Null when UnleashPower never ran or this method has already run.
        if (mAffectedEnemyList != null)
        {
            for (int i = 0; i < mAffectedEnemyList.Count; i++)
            {
                RemoveEffects(mAffectedEnemyList[i]);
            }

            mAffectedEnemyList.Clear();
            mAffectedEnemyList = null;
        }

        //Cancel SFX
        if (mLoopSFX)
        {
            // A cancel cuts the loop at once; a normal end fades it over one second.
            mLoopSFX.Stop(a_IsPowerCanceled ? 0.0f : 1.0f);
        }
    }
}
