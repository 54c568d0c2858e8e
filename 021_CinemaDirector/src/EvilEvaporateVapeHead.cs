/*
 * Drives a pooled floating head that wanders around a spawn point and glides between characters,
 * applying a damage-over-time effect to each one it picks up. Init places the head, builds one
 * shared damage template and a TargetHelper, then starts the wander coroutine. The owner must call
 * ManualUpdate every frame: it refreshes the helper and supplies the remaining time that every
 * movement loop checks between legs. AddTarget and RemoveTarget switch movement between wandering
 * and chasing. SpawnOut detaches the helper and glides the head back to its start point over one
 * second.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using BelmeZa;
using UnityEngine;

public class EvilEvaporateVapeHead : UnityBehaviour, IPoolableObject
{
    /// <summary>
    /// Sound names: HIT_SFX is attached to every DOT hit, EVAP_SFX plays in SpawnOut and LOL_SFX
    /// plays in OnHitCallback.
    /// </summary>
    private const string HIT_SFX = "EvilEvap_HitEnemy_SFX";
    private const string EVAP_SFX = "EvilEvap_Evaporate_SFX";
    private const string LOL_SFX = "EvilEvaporate_Laugh_SFX";

    /// <summary>
    /// StartCoroutine and StopCoroutine look up coroutines by these strings, so each must exactly
    /// match its method name; renaming a method would make the call fail at run time, not at
    /// compile time.
    /// </summary>
    private const string MOVE_TO_CHAR_ID = "MoveToTargetChar";
    private const string MOVE_TO_VEC_ID = "MoveToTargetVec";
    private const string SPAWN_OUT_LOOP_ID = "SpawnOutLoop";

    private const string OUT_TRIGGER = "Out";

    private const float FX_DURATION = 2f;
    private const float MIN_DISTANCE_TO_TARGET = 0.5f;

    private const float HEAD_RISE_MAX_Y = 3.0f;
    private const float HEAD_RISE_SPEED = 20f;
    /// <summary>
    /// Seeds m_RemainingTime in Init and sets the length of the glide in SpawnOutLoop.
    /// </summary>
    public const float SPAWN_OUT_DURATION = 1f;

    public Animator m_Animator;

    private EvilEvaporateData m_Data;

    /// <summary>
    /// The character chosen for the current chase leg; RemoveTarget compares against it to cut a
    /// leg short.
    /// </summary>
    private CharacterController m_CurrentTarget;
    /// <summary>
    /// One cached yield instruction shared by every coroutine, so each frame step allocates nothing
    /// new.
    /// </summary>
    private WaitForEndOfFrame m_WaitForEndOfFrame;
    /// <summary>
    /// Characters passed to AddTarget, without duplicates; MoveToTargetChar picks from this list at
    /// random.
    /// </summary>
    private List<CharacterController> m_TargetList;
    /// <summary>
    /// Centre of the wander area and end point of the SpawnOut glide.
    /// </summary>
    private Vector3 m_StartingPos;

    private TargetHelper m_TargetHelper;
    /// <summary>
    /// Selects the targeting rule in RefreshTargetRule and whether the damage ratio is applied in
    /// CreateDOTData.
    /// </summary>
    private bool m_IsKnightCaster;

    /// <summary>
    /// Movement loops continue while this is above zero; ManualUpdate overwrites it every frame.
    /// </summary>
    private float m_RemainingTime;
    /// <summary>
    /// One template shared by every effect this head creates; OnCharacterAdded rewrites its
    /// duration before each Init.
    /// </summary>
    private DamageOverTimeData m_DamageOverTimeData;

    private List<DamageOverTimeEffect> m_DOTList;

    /// <summary>
    /// True while MoveToTargetChar controls movement; AddTarget restarts the chase only when it is
    /// false.
    /// </summary>
    private bool m_IsFollowingTarget;

    /// <summary>
    /// m_Data and m_IsKnightCaster are assigned before CreateDOTData because that method reads
    /// both. The lists are rebuilt on every call because a pooled instance is reused.
    /// </summary>
    public void Init(EvilEvaporateData aData, Vector3 aStartingPos, CharacterController aCaster)
    {
        m_TargetList = new List<CharacterController>();
        m_IsFollowingTarget = false;
        m_WaitForEndOfFrame = new WaitForEndOfFrame();
        m_Data = aData;
        m_IsKnightCaster = aCaster.IsKnight();
        m_StartingPos = aStartingPos;

        transform.position = aStartingPos.uSetY(HEAD_RISE_MAX_Y);

        m_DOTList = new List<DamageOverTimeEffect>();
        CreateDOTData(aCaster);

        CreateTargetHelper();

        // Lets the wander loop pass its first check before ManualUpdate has supplied the real
        // remaining time.
        m_RemainingTime = SPAWN_OUT_DURATION;

        // Stopping first prevents a reused pooled head from running two wander loops at once.
        StopCoroutine(MOVE_TO_VEC_ID);
        StartCoroutine(MOVE_TO_VEC_ID);
    }

    /// <summary>
    /// Non-knight casters have their attack power percent scaled: with m_APPercent 40 and
    /// m_BossDmgRatio 0.5 a non-knight caster deals 20, and a knight caster deals 40. Each tick
    /// reports back through OnHitCallback.
    /// </summary>
    private void CreateDOTData(CharacterController aCaster)
    {
        HitData _HitData = new HitData(m_Data.m_FlatDamage, aCaster, m_Data.GenericData.m_PowerElement)
        {
            AttackPowerPercent = m_Data.m_APPercent * (m_IsKnightCaster ? 1f : m_Data.m_BossDmgRatio),
            PowerColor = m_Data.GenericData.PowerColor,
            HitStrength = m_Data.m_HitStrength,
            HitSoundName = HIT_SFX
        };

        m_DamageOverTimeData = new DamageOverTimeData()
        {
            HitFrequency = 1f,
            m_StatusClass = typeof(DamageOverTimeEffect),
            m_HitData = _HitData,
            m_PowerColor = m_Data.GenericData.PowerColor,
            m_PowerElement = m_Data.GenericData.m_PowerElement,
            m_Caster = aCaster,
            m_OnHitCallback = OnHitCallback
        };
    }

    /// <summary>
    /// Runs for each DOT hit. It plays the hit FX for two seconds, tinted with m_FXColours, and the
    /// laugh sound at the enemy's position.
    /// </summary>
    private void OnHitCallback(CharacterController a_Enemy, HitData a_HitData)
    {
        // FX
        MonoSingleton<FXManager>.Instance.PlayFX(m_Data.m_HitFX, a_Enemy.Position, Vector3.zero, FX_DURATION, "Power")
            .SetFxColor(m_Data.m_FXColours);
        
        // SFX
        MonoSingleton<GameAudioManager>.Instance.Play3DSound(LOL_SFX, a_Enemy.Position);
    }

    public void ManualUpdate(float a_Remaining)
    {
        // The helper is null after SpawnOut, but the owner may still call this method.
        if (m_TargetHelper != null)
        {
            m_TargetHelper.UpdateTargets();
        }

        m_RemainingTime = a_Remaining;
    }

    /// <summary>
    /// A duplicate target is ignored. If the head is not chasing, every coroutine, including the
    /// wander loop, is stopped and the chase begins. If it is already chasing, a new target can
    /// only be picked on a later leg.
    /// </summary>
    public void AddTarget(CharacterController a_NewTarget)
    {
        if (!m_TargetList.Contains(a_NewTarget))
        {
            m_TargetList.Add(a_NewTarget);
        }

        if (!m_IsFollowingTarget)
        {
            StopAllCoroutines();
            StartCoroutine(MOVE_TO_CHAR_ID);
        }
    }

    public void RemoveTarget(CharacterController a_NewTarget)
    {
        // Cuts the current leg short so the head stops gliding toward the removed character.
        if (m_CurrentTarget == a_NewTarget)
        {
            StopAllCoroutines();
            m_CurrentTarget = null;
            m_IsFollowingTarget = false;
        }

        if (m_TargetList.Contains(a_NewTarget))
        {
            m_TargetList.Remove(a_NewTarget);
        }

        // An empty list sends the head back to wandering. Otherwise the chase restarts only if it
        // was stopped above.
        if (m_TargetList.Count <= 0)
        {
            StopAllCoroutines();
            StartCoroutine(MOVE_TO_VEC_ID);
        }
        else if (!m_IsFollowingTarget)
        {
            StartCoroutine(MOVE_TO_CHAR_ID);
        }
    }

    /// <summary>
    /// Each leg glides from the current position to a random point around m_StartingPos.
    /// m_RemainingTime is checked only between legs, so a leg that has started runs to its end.
    /// </summary>
    IEnumerator MoveToTargetVec()
    {
        m_IsFollowingTarget = false;

        while (m_RemainingTime > 0)
        {
            Vector3 _StartingPos = transform.position;

            Vector3 _EndingPos = CombatEnemyUtil.GetRandomPositionAroundPosition(m_StartingPos, m_Data.m_RandomHeadRange,
                m_Data.m_RandomHeadRange / 2f, 0.7f);

            // Leg duration equals distance divided by m_HeadMoveSpeed: 6 units at a speed of 3
            // takes 2 seconds. A zero distance gives zero duration and the inner loop is skipped.
            float _Ratio = Vector3.Distance(_StartingPos, _EndingPos) / m_Data.m_HeadMoveSpeed;

            float _Duration = _Ratio;
            float _Time = 0f;

            while (_Time < _Duration)
            {
                _Time += Time.deltaTime;
                // On the last frame _Time / _Duration can exceed 1, but Vector3.Lerp clamps t to
                // 1, so the head stops exactly on _EndingPos.
                transform.position = Vector3.Lerp(_StartingPos, _EndingPos, _Time / _Duration);
                yield return m_WaitForEndOfFrame;
            }

            // Guarantees one frame yield per leg even when the duration is zero, which keeps the
            // outer loop from spinning within a single frame.
            yield return m_WaitForEndOfFrame;
        }
    }

    /// <summary>
    /// Each leg picks a target and glides to the position of its overhead transform as captured
    /// when the leg starts; the target's later movement is not followed until the next leg.
    /// </summary>
    IEnumerator MoveToTargetChar()
    {
        m_IsFollowingTarget = true;

        while (m_RemainingTime > 0)
        {
            Vector3 _StartingPos = transform.position;

            if (m_TargetList.Count <= 0)
            {
                yield break;
            }

            // The integer overload of Random.Range excludes its maximum, so three targets give an
            // index from 0 to 2.
            m_CurrentTarget = m_TargetList.Count == 1
                ? m_TargetList[0]
                : m_TargetList[UnityEngine.Random.Range(0, m_TargetList.Count)];

            Vector3 _EndingPos = m_CurrentTarget.VisualReference.OverheadTransform.position;

            float _Ratio = Vector3.Distance(_StartingPos, _EndingPos) / m_Data.m_HeadMoveSpeed;

            float _Duration = _Ratio;
            float _Time = 0f;

            while (_Time < _Duration)
            {
                _Time += Time.deltaTime;
                transform.position = Vector3.Lerp(_StartingPos, _EndingPos, _Time / _Duration);

                yield return m_WaitForEndOfFrame;
            }

            yield return m_WaitForEndOfFrame;
        }
    }

    /// <summary>
    /// UpdateTargets, called from ManualUpdate, works through these callbacks.
    /// </summary>
    public void CreateTargetHelper()
    {
        m_TargetHelper = new TargetHelper()
        {
            OnCharacterAdded = OnCharacterAdded,
            OnCharacterRemoved = OnCharacterRemoved,
            RefreshTargetRule = RefreshTargetRule
        };
    }

    /// <summary>
    /// The callbacks are cleared before ClearTargets, so the helper can no longer reach this head.
    /// DOT effects already applied are not ended here.
    /// </summary>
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

    /// <summary>
    /// A character that already carries a DamageOverTimeEffect from the same caster is skipped, so
    /// this caster's effects never stack. Otherwise the effect's duration is set to the power's
    /// current remaining time; for example, 4.5 seconds left gives 4.5.
    /// </summary>
    private void OnCharacterAdded(CharacterController a_Character)
    {
        DamageOverTimeEffect _DamageOverTimeEffect = a_Character.GetComponent<DamageOverTimeEffect>();

        if (_DamageOverTimeEffect != null && _DamageOverTimeEffect.Caster == m_DamageOverTimeData.m_Caster)
        {
            return;
        }

        _DamageOverTimeEffect = a_Character.AddStatusEffect<DamageOverTimeEffect>(m_Data.GenericData.PowerColor);

        if (_DamageOverTimeEffect != null)
        {
            m_DamageOverTimeData.m_Duration = MonoSingleton<PowerActivationManager>.Instance.RemainingTime;
            _DamageOverTimeEffect.Init(m_DamageOverTimeData);
            m_DOTList.Add(_DamageOverTimeEffect);
        }
    }

    /// <summary>
    /// Only an effect from this caster is ended and removed from m_DOTList.
    /// </summary>
    private void OnCharacterRemoved(CharacterController a_Character)
    {
        DamageOverTimeEffect _DamageOverTimeEffect = a_Character.GetComponent<DamageOverTimeEffect>();

        if (_DamageOverTimeEffect != null && _DamageOverTimeEffect.Caster == m_DamageOverTimeData.m_Caster)
        {
            _DamageOverTimeEffect.EndEffect();
            m_DOTList.Remove(_DamageOverTimeEffect);
        }
    }

    /// <summary>
    /// A knight caster targets every enemy within m_ZoneFxRadius. Any other caster targets only the
    /// controlled knight, and only while it is within m_MaxHeadRange; otherwise the list is empty.
    /// A new list is returned on each call.
    /// </summary>
    private List<CharacterController> RefreshTargetRule()
    {
        if (m_IsKnightCaster)
        {
            return CombatEnemyUtil.FindEnemiesInRange(transform.position, m_Data.m_ZoneFxRadius);
        }

        CharacterController _ControlledKnight = MonoSingleton<CombatManager>.Instance.GetControlledKnight();
        List<CharacterController> _MonsterList = new List<CharacterController>();

        if (Vector3.Distance(transform.position, _ControlledKnight.Position) <= m_Data.m_MaxHeadRange)
        {
            _MonsterList.Add(_ControlledKnight);
            return _MonsterList;
        }

        return _MonsterList;
    }

    /// <summary>
    /// Stops movement and deletes the helper so no more effects are added or removed. It then plays
    /// the sound, fires the Out animation and starts the glide back.
    /// </summary>
    public void SpawnOut()
    {
        StopAllCoroutines();
        DeleteTargetHelper();

        MonoSingleton<GameAudioManager>.Instance.Play2DSound(EVAP_SFX);

        m_Animator.SetTrigger(OUT_TRIGGER);

        StopCoroutine(SPAWN_OUT_LOOP_ID);
        StartCoroutine(SPAWN_OUT_LOOP_ID);
    }

    /// <summary>
    /// Glides from the current position to m_StartingPos over SPAWN_OUT_DURATION, independent of
    /// m_RemainingTime; at 0.25 seconds per frame it takes four frames.
    /// </summary>
    IEnumerator SpawnOutLoop()
    {
        Vector3 _StartingPos = transform.position;

        float _Time = 0f;

        while (_Time < SPAWN_OUT_DURATION)
        {
            _Time += Time.deltaTime;
            transform.position = Vector3.Lerp(_StartingPos, m_StartingPos, _Time / SPAWN_OUT_DURATION);
            yield return m_WaitForEndOfFrame;
        }
    }

    public void OnEnterPool()
    {
        StopAllCoroutines();
        // Clears an Out trigger that was not consumed, so a reused head does not replay the exit
        // animation.
        m_Animator.ResetTrigger(OUT_TRIGGER);
    }

    public void OnExitPool()
    {
    }
}
