/*
 * Acid hazard zone that fires an acid ball from a random spawn point every m_BubbleInterval
 * seconds. It only fires while the controlled knight is within about 27.4 units and the zone is
 * not burrowed. It also attaches an idle effect to a knight that enters.
 */
using UnityEngine;
using BelmeZa;

public class ForbiddenGPIAcid : ForbiddenGPI
{
    private float m_SpitTimer;

    private const string SFX_IMMUNE = "Acidpool_BattleSuitImmune_SFX";

    public override void InitForbiddenGPI()
    {
        base.InitForbiddenGPI();
        // make it a bit random
        m_SpitTimer = UnityEngine.Random.Range(0.0f, TypedData.m_BubbleInterval);
    }

    protected void Update()
    {
        if (!IsKnightClose() || m_IsBurrowed)
        {
            return;
        }
        // The timer runs only while those checks pass, and subtracting keeps the overshoot: with
        // interval 2, a timer of 1.99 plus 0.03 fires once and leaves 0.02.
        m_SpitTimer += Time.deltaTime;
        if (m_SpitTimer > TypedData.m_BubbleInterval)
        {
            m_SpitTimer -= TypedData.m_BubbleInterval;
            SpitAcid();
        }
    }

    protected override void AddIdleFX(CharacterController aChar)
    {
        KnightController lKnight = aChar.GetComponent<KnightController>();
        // Only knights get the effect, and only while none is playing, so one knight carries it at
        // a time.
        if (m_IdleFX == null && lKnight && !RData.IsNullOrEmpty(Data.m_InGPIIdleFX))
        {
            m_IdleFX = FXManager.Instance.PlayFX(Data.m_InGPIIdleFX, 0.0f, "CombatSpecific");
            m_IdleFX.SetParent(lKnight.gameObject.transform);
            m_IdleFX.gameObject.transform.localPosition = Vector3.zero;
        }
    }

    private void SpitAcid()
    {
        // The int Range excludes its upper bound, so any spawn point can be picked.
        int lRand = UnityEngine.Random.Range(0, m_SpawnPointFX.Count);

        FXManager.Instance.PlayFX(EFX.ACID_SHOOT, m_SpawnPointFX[lRand].position, transform.forward, 1.5f, "CombatSpecific");

        PlayingFX lPlayingFX = FXManager.Instance.PlayFX(EFX.ACID_BALL, m_SpawnPointFX[lRand].position + Vector3.up, transform.forward, 0.0f, "CombatSpecific");
        AcidProjectile lAcid = lPlayingFX.GetComponent<AcidProjectile>();
        lAcid.Init(null, 10.0f, 2.0f, 0.0f, GENERIC_GPI_DAMAGE_PERCENT, true, true, true);
        lAcid.Shoot(CombatEnemyUtil.GetRandomPositionAround(m_SpawnPointFX[lRand], 6.0f, 3.0f, 0.7f), m_SpawnPointFX[lRand].position, 2.0f);

        // Only the ground layer bit is set, so the ball's collision sampling ignores all other
        // layers.
        lAcid.GetComponent<CollisionSampler>().m_LayerMask = 1 << LayerConstants.GROUND;
    }

    private ForbiddenGPIAcidData TypedData
    {
        get
        {
            return Data as ForbiddenGPIAcidData;
        }
    }
}
