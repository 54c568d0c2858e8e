/*
 * Runs the conjuration phase of the vehicle combo power. InitialisePhase centres the object on the
 * current combat zone, builds the shared hit and squish data, and spawns one FX whose children act
 * as projectiles. Each child is paired with a TargetHelper at the same index. Every
 * CoroutineUpdate call walks those pairs: it sets m_CurrentIndex first, so the shared
 * RefreshTargetRule can search around the right child. Any enemy newly found by a helper is hit
 * and squished. ManagePhaseDone clears the helpers and drops both lists, and CoroutineUpdate then
 * stops doing work.
 */
using System.Collections.Generic;
using UnityEngine;
using BelmeZa;

public class VehicleConjuration : ComboPowerConjuration
{
    #region Attributes

    private VehicleConjurationData m_TypedData;
    private StatusEffectData m_SquashEffectData;
    private HitData m_HitData;
    #endregion

    #region Instance state
    /// <summary>
    /// Index-aligned with m_FxChildList: helper i tracks the enemies near FX child i.
    /// </summary>
    private List<TargetHelper> m_TargetHelperList;
    private List<Transform> m_FxChildList;
    /// <summary>
    /// Index of the child being updated right now; RefreshTargetRule reads it, so it is only
    /// meaningful during CoroutineUpdate.
    /// </summary>
    private int m_CurrentIndex;
    #endregion

    #region MonoBehaviour implementation

    public override void InitialisePhase(ComboPowerPhaseData aPhaseData, GenericPowerData aPowerData)
    {
        base.InitialisePhase(aPhaseData, aPowerData);
        m_TypedData = aPhaseData as VehicleConjurationData;

        CombatZone currentCombatZone = MonoSingleton<EnemySpawnManager>.Instance.GetCurrentCombatZone();
        // With no active combat zone, the conjuration sits on the caster instead.
        transform.position = currentCombatZone != null ? currentCombatZone.m_Center.position : m_Caster.Position; ;

        m_FxChildList = new List<Transform>();
        m_TargetHelperList = new List<TargetHelper>();
        m_CurrentIndex = 0;

        // Built once and reused for every enemy hit by any projectile child.
        m_HitData = CreateComboHitData(m_TypedData.m_ProjectileFlatDamage, m_TypedData.m_ProjectileAttackPercent, m_TypedData.m_ProjectileAttackColor, m_PowerData.PowerColor);
        // One status data object is shared by every squish effect that this phase creates.
        m_SquashEffectData = new StatusEffectData()
        {
            m_Caster = m_Caster,
            m_Duration = m_TypedData.m_SquishDuration,
            m_PowerColor = m_PowerData.PowerColor,
            m_PowerElement = m_PowerData.m_PowerElement,
            m_StatusClass = typeof(SquishedEffect)
        };

        MonoSingleton<GameAudioManager>.Instance.Play2DSound(m_TypedData.m_AppearSfx, 1f, 0);

        AddActivateFx();
    }

    private void AddActivateFx()
    {
        // We spawn a FX that contains multiple projectile with the same color (for color consistency) the first projectile will be the origin
        FXReference fxReference = PlayComboFX(m_TypedData.m_ProjectileFx, transform.position, Vector3.zero, m_RemainingTime + 3, m_RemainingTime).GetComponent<FXReference>();

        // There will be [ProjectileCount] child, each of them handled by a TargetHelper.
        for (int i = 0; i < m_TypedData.m_ProjectileCount; i++)
        {
            // GetSpecificChild(i) is expected to exist for every i below m_ProjectileCount, so the
            // FX asset must hold at least that many children.
            m_FxChildList.Add(fxReference.GetSpecificChild(i).transform);

            m_TargetHelperList.Add(new TargetHelper()
            {
                OnCharacterAdded = OnCharacterAdded,
                RefreshTargetRule = RefreshTargetRule
            });
        }
    }

    // Callback when a character is added to the target list (Receive Hit and StatusEffect)
    private void OnCharacterAdded(CharacterController a_Enemy)
    {
        a_Enemy.ReceiveHit(m_HitData);

        if (a_Enemy != null && a_Enemy.IsTargetable())
        {
            AddSquashEffect(a_Enemy);
        }
    }

    // Squashed effect duration can be extended
    private void AddSquashEffect(CharacterController a_Enemy)
    {
        SquishedEffect squashEffect = a_Enemy.gameObject.GetComponent<SquishedEffect>();

        // A squish from this same caster is reset, which extends it; a squish from another caster,
        // or none, leads to a fresh effect being added.
        if (squashEffect != null && squashEffect.Caster == m_Caster)
        {
            squashEffect.Reset();
        }
        else
        {
            squashEffect = a_Enemy.AddStatusEffect<SquishedEffect>(m_PowerData.PowerColor);

            if (squashEffect != null)
            {
                squashEffect.Init(m_SquashEffectData);
            }
        }
    }

    // Active during the TargetHelper.Update()
    private List<CharacterController> RefreshTargetRule()
    {
        // This single callback serves every helper, so it relies on CoroutineUpdate having set
        // m_CurrentIndex to the helper being updated.
        return CombatEnemyUtil.GetEnemiesInRange(m_FxChildList[m_CurrentIndex].position, m_TypedData.m_ProjectileRange);
    }

    protected override void CoroutineUpdate()
    {
        if (m_FxChildList != null)
        {
            for (int i = 0; i < m_FxChildList.Count; i++)
            {
                // Must be set before UpdateTargets, or the range search would run around the
                // previous child.
                m_CurrentIndex = i;
                m_TargetHelperList[i].UpdateTargets();
            }
        }
    }

    protected override void CallConjurationDoneEvent()
    {
        // Reports this object's transform, which InitialisePhase placed at the zone centre or at
        // the caster.
        ConjurationDone(transform, this);
    }

    public override void ManagePhaseDone(bool aIsPhaseCanceled)
    {
        // Targets are cleared before the list is dropped; once both lists are null,
        // CoroutineUpdate skips its loop.
        if (m_TargetHelperList != null)
        {
            for (int i = m_TargetHelperList.Count, j = 0; j < i; j++)
            {
                m_TargetHelperList[j].ClearTargets();
            }

            m_TargetHelperList.Clear();
            m_TargetHelperList = null;
        }

        if (m_FxChildList != null)
        {
            m_FxChildList.Clear();
            m_FxChildList = null;
        }
    }

    #endregion MonoBehaviour implementation
}
