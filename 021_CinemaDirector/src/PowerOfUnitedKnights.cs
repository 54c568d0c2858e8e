/*
 * Defines the settings for a power that summons a temporary knight ally, and the power that places
 * that ally. Cast stores the typed settings and asks the caster to run UnleashPower. UnleashPower
 * picks a ground point near the caster, plays a target marker there, and spawns a randomly drawn
 * knight clone high above that point, with an aura attached to it. Knight types are drawn from a
 * working list obtained from ProgressionManager: each draw removes the chosen type, and an empty
 * list is refilled from the unlocked knights. When the power ends, the ally is unspawned and the
 * working list is cleared.
 */
using System.Collections.Generic;
using BelmeZa;
using UnityEngine;

public class PowerOfUnitedKnightsData : PowerData
{
    public float m_AttackPowerPercent;
    /// <summary>
    /// Not set in data; SpawnClone writes the current caster here on every cast.
    /// </summary>
    public KnightController m_Caster;
    /// <summary>
    /// Absolute world Y at which the clone and its aura appear; it replaces the height of the
    /// chosen ground point.
    /// </summary>
    public float m_SpawnHeight = 10f;
    /// <summary>
    /// Maximum horizontal offset of the spawn point from the caster, in world units.
    /// </summary>
    public float m_SpawnDistance = 4f;
    public float m_ImpulsionForce = 10f;
    public float m_PatrolRadius = 3f;
    public float m_AllySpeed = 2f;
    public float m_AllyDetectRange = 10f;
    public float m_TimeStayInPositionPatrol = 3f;
    public float m_AllyAttackFrequency = .25f;
    public RData m_AllyAuraFX;
    public RData m_ImpactAuraFX;
    public RData m_TargetFX;
    public RData m_TrailFX;
    /// <summary>
    /// There is one clone prefab per knight type, chosen by the switch in GetAllyToUse.
    /// </summary>
    public RData m_ClayClone;
    public RData m_MacyClone;
    public RData m_LanceClone;
    public RData m_AxlClone;
    public RData m_AaronClone;
    public RData m_AaronArrow;
    public string m_KnightFallSfxLinkage = "Fall";
    public string m_KnightImpactSfxLinkage = "Impact";
    public string m_KnightFliesOutSfxLinkage = "Flies_Out";
}

public class PowerOfUnitedKnightsPower : Power
{
    private PowerOfUnitedKnightsData mTypedPowerData;

    // Ally
    private PlayingFX m_AllyAuraFX;
    private PlayingFX m_AllyFX;
    private PowerOfUnitedKnightsClone m_Ally;
    private EKnightType m_KnightType;

    // FX for target appearance
    private const float TARGET_FX_TIME = 4f;

    private const float ACTIVATION_FX_TIMING = 1f;

    /// <summary>
    /// Working pool of knight types. Draws shrink it, ResetKnightList appends the unlocked types
    /// when it is empty, and ManagePowerDone clears it.
    /// </summary>
    private List<EKnightType> m_UnlockedPlayerListAlterable;

    public override void Cast()
    {
        // Every later step reads mTypedPowerData, so this must run before UnleashPower. The
        // as-cast gives null if SpecificData is of another type.
        mTypedPowerData = mPowerData.SpecificData as PowerOfUnitedKnightsData;
        mCaster.CastPower(mPowerData.PowerID, UnleashPower);
    }

    public override void UnleashPower()
    {
        base.UnleashPower();

        // The marker and the clone share this point. Vector3 is a struct, so SpawnClone raises
        // only its own copy, and the marker stays on the ground.
        var spawnPosition = GetSpawnPosition();

        PlayPowerFX(mTypedPowerData.m_TargetFX, spawnPosition, Vector3.zero, TARGET_FX_TIME);
        SpawnClone(spawnPosition);
    }

    private Vector3 GetSpawnPosition()
    {
        var spawnPosition = mCaster.transform.position;
        // The random offset is flattened, then scaled. For example, (0.5, 0.8, -0.3) becomes (0.5,
        // 0, -0.3), then (2, 0, -1.2) with a distance of 4.
        var offsetVec = Random.insideUnitSphere;
        offsetVec.y = 0;
        spawnPosition += offsetVec * mTypedPowerData.m_SpawnDistance;

        // make sure the clone spawn inside the combat arena
        return MonoSingleton<CombatManager>.Instance.GetClosestPositionInArenaForObject(null, spawnPosition);
    }

    private RData GetAllyToUse()
    {
        m_UnlockedPlayerListAlterable = ProgressionManager.Instance.GetUnlockedKnightListAlterable();
        // An empty pool is refilled before drawing, so the random index below has types to pick
        // from when any knight is unlocked.
        if (m_UnlockedPlayerListAlterable.Count == 0)
        {
            ResetKnightList();   
        }

        // Integer Random.Range excludes its upper bound, so the index falls in 0..Count-1. The
        // chosen type is kept in m_KnightType for the clone's Init.
        m_KnightType = m_UnlockedPlayerListAlterable[Random.Range(0, m_UnlockedPlayerListAlterable.Count)];
        RemoveKnightInList(m_KnightType);

        switch (m_KnightType)
        {
            case EKnightType.Clay:
                {
                    return mTypedPowerData.m_ClayClone;
                }

            case EKnightType.Macy:
                {
                    return mTypedPowerData.m_MacyClone;
                }

            case EKnightType.Aaron:
                {
                    return mTypedPowerData.m_AaronClone;
                }

            case EKnightType.Lance:
                {
                    return mTypedPowerData.m_LanceClone;
                }

            case EKnightType.Axl:
                {
                    return mTypedPowerData.m_AxlClone;
                }
        }

        // Reached for any knight type that has no case above.
        return null;
    }

    private void RemoveKnightInList(EKnightType aKnightType)
    {
        // The list is fetched again before removing, so the removal acts on whatever list the
        // manager currently returns.
        m_UnlockedPlayerListAlterable = ProgressionManager.Instance.GetUnlockedKnightListAlterable();
        m_UnlockedPlayerListAlterable.Remove(aKnightType);
    }

    protected void ResetKnightList()
    {
        m_UnlockedPlayerListAlterable = ProgressionManager.Instance.GetUnlockedKnightListAlterable();
        // Appends each unlocked type rather than replacing the contents, so it relies on the
        // working list being empty first.
        var unlokedList = ProgressionManager.Instance.GetUnlockedKnightList();
        for (int i = 0; i < unlokedList.Count; i++)
        {
            m_UnlockedPlayerListAlterable.Add(unlokedList[i]);
        }
    }
    
    private void SpawnClone(Vector3 aSpawnPosition)
    {
        // Effects live for the power's duration plus the particle fade time, so the particles can
        // finish after the power ends.
        var realDuration = GetDuration() + mTypedPowerData.m_WaitingTimeFadeParticules;
        aSpawnPosition.y = mTypedPowerData.m_SpawnHeight;

        // GetAllyToUse runs here, which sets m_KnightType before the Init call below.
        m_AllyFX = PlayPowerFX(GetAllyToUse(), aSpawnPosition, Vector3.zero, realDuration, GetDuration());

        m_Ally = m_AllyFX.GetComponent<PowerOfUnitedKnightsClone>();
        m_AllyAuraFX = PlayPowerFX(mTypedPowerData.m_AllyAuraFX, aSpawnPosition, Vector3.zero, realDuration, GetDuration());
        // Parenting the aura to the clone makes the aura follow the ally as it moves.
        m_AllyAuraFX.transform.SetParent(m_Ally.transform);
        mTypedPowerData.m_Caster = mCaster;

        m_Ally.Init(m_KnightType);
    }

    /// <summary>
    /// Clearing the pool means the next cast finds it empty and refills it before drawing.
    /// </summary>
    protected override void ManagePowerDone(bool a_IsPowerCanceled)
    {
        if (m_Ally != null)
        {
            m_Ally.UnspawnClone();   
        }

        if(m_UnlockedPlayerListAlterable != null)
            m_UnlockedPlayerListAlterable.Clear();
    }
}
