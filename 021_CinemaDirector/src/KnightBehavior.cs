/*
 * Runs a combo power phase that repeatedly sends a knight FX charging out from the caster toward
 * the closest enemy, or toward a random point when there is none, hitting enemies along the way.
 * ActivateEffects fires the first Attack, and every Attack ends by restarting the cooldown
 * coroutine, which calls Attack again after m_AttackCoolDown seconds; the chain runs until
 * ManagePhaseDone stops it. Each spawned knight is kept in m_KnightList until its OnMovingEnd
 * callback pools its FX and trail, and ManagePhaseDone pools whatever is still moving.
 * InitialisePhase must run first because it builds the list and the shared hit data.
 */
using UnityEngine;
using System.Collections.Generic;

public class KnightBehavior : ComboPowerBehavior
{
    private Coroutine m_CoolDownLoop;

    /// <summary>
    /// One HitData instance built once per phase and handed to every knight, so all knights hit
    /// with the same damage settings.
    /// </summary>
    private HitData m_HitData;
    /// <summary>
    /// Knights currently in flight; entries leave it in OnKnightMovingEnd or when the phase ends.
    /// </summary>
    private List<KnightBehaviorKnight> m_KnightList;
    private KnightBehaviorData m_TypedData;

    public override void InitialisePhase(ComboPowerPhaseData aPhaseData, GenericPowerData aPowerData)
    {
        base.InitialisePhase(aPhaseData, aPowerData);

        // The as-cast yields null for any other phase data type, and the first member access on
        // m_TypedData then throws.
        m_TypedData = aPhaseData as KnightBehaviorData;

        m_KnightList = new List<KnightBehaviorKnight>();

        m_HitData = CreateComboHitData(
            m_TypedData.m_FlatDamage
            , m_TypedData.m_AttackPowerPercent
            , Color.yellow
            , m_PowerData.PowerColor
        );

        m_HitData.HitFX = m_TypedData.m_ImpactFx;
        m_HitData.FxPoolName = "Power";
        m_HitData.HitSoundName = m_TypedData.m_KnightHitSfx;
        // Every knight hit is flagged as a critical hit.
        m_HitData.IsCrit = true;
    }

    public override void ActivateEffects()
    {
        Attack();
    }

    private void StartCoolDown()
    {
        // Stopping the previous loop keeps a single cooldown timer alive, so attacks never stack
        // up at a faster rate.
        if (null != m_CoolDownLoop)
        {
            StopCoroutine(m_CoolDownLoop);
        }

        m_CoolDownLoop = StartCoroutine("CoolDownLoop");
    }

    private System.Collections.IEnumerator CoolDownLoop()
    {
        float time = 0.0f;

        // Time accumulates per frame, so with the default 1.0 s cooldown at 60 fps the loop yields
        // about 60 times before attacking again.
        while (time < m_TypedData.m_AttackCoolDown)
        {
            time += Time.deltaTime;
            yield return null;
        }

        Attack();
    }

    private void Attack()
    {
        GameAudioManager.Instance.Play2DSound(m_TypedData.m_KnightAppearSfx);

        // A single random variant index picks the knight FX from either the left or right array
        // and the trail child to enable, so those arrays are expected to line up index for index.
        int indexFX = Mathf.FloorToInt(Random.value * m_TypedData.m_LeftKnightFx.Length);

        CharacterController closestEnemy = CombatEnemyUtil.GetClosestEnemy(m_Caster.Position);
        // The closest enemy's position is used when there is one; otherwise a random point within
        // m_KnightNoEnemyRadius of the caster gives the knight somewhere to run.
        Vector3 enemyPos = closestEnemy != null ? closestEnemy.Position :
            CombatEnemyUtil.GetRandomPositionAroundPosition(m_Caster.Position, m_TypedData.m_KnightNoEnemyRadius);

        Vector3 dir = enemyPos - m_Caster.transform.position;
        // If the target point coincides with the caster, Normalize leaves a zero vector and the
        // knight does not move.
        dir.Normalize();

        // Only the x difference picks the facing: enemy at x=5 and caster at x=2 gives 3 > 0,
        // which selects m_LeftKnightFx.
        PlayingFX knightGo = GetKnight(enemyPos.x - m_Caster.transform.position.x, indexFX);
        KnightBehaviorKnight knight = knightGo.GetComponent<KnightBehaviorKnight>();

        // The trail's lifetime is a third of a second shorter than what is left of the phase.
        PlayingFX trail = PlayComboFX(m_TypedData.m_KnightTrail, knightGo.transform.position, Vector3.zero, m_RemainingTime - 0.33f);

        for (int i = 0; i < m_TypedData.m_TrailIndexArray.Length; ++i)
        {
            GameObject go = trail.gameObject.GetComponent<FXReference>().GetSpecificChild(m_TypedData.m_TrailIndexArray[i]);
            // Only the trail child matching the chosen variant stays active; every other listed
            // child is disabled.
            go.gameObject.SetActive(i == indexFX);
        }

        trail.transform.SetParent(knightGo.transform, true);

        knight.OnMovingEnd += OnKnightMovingEnd;
        knight.Init(m_TypedData.m_KnighFxSpeed, m_TypedData.m_KnighFxRadius, dir, m_HitData, knightGo, trail);
        // The knight's Update does nothing until its target helper exists, so this call is what
        // starts the charge.
        knight.CreateTargetHelper();

        m_KnightList.Add(knight);

        StartCoolDown();
    }

    private void OnKnightMovingEnd(KnightBehaviorKnight a_Knight)
    {
        // Called by a knight once it leaves the arena; the knight drops its target helper only
        // after this returns.
        AddDisappearFx(a_Knight.transform.position);

        a_Knight.OnMovingEnd -= OnKnightMovingEnd;

        m_KnightList.Remove(a_Knight);

        a_Knight.m_TrailRef.AddToPool();
        // Clearing the trail reference stops ManagePhaseDone from pooling the same trail again.
        a_Knight.m_TrailRef = null;

        a_Knight.m_Fx.AddToPool();
    }

    private void AddDisappearFx(Vector3 a_Pos)
    {
        // Default offset is 2.0 units above the point where the knight ended.
        a_Pos.y += m_TypedData.m_DisappearFxYOffset;

        PlayComboFX(m_TypedData.m_DisappearFx, a_Pos, Vector3.zero, m_RemainingTime);
    }

    private PlayingFX GetKnight( float a_Direction, int a_I)
    {
        PlayingFX role = PlayComboFX(
            (a_Direction > 0)
                ? m_TypedData.m_LeftKnightFx[a_I]
                : m_TypedData.m_RightKnightFx[a_I],
                m_Caster.Position,
                Vector3.zero,
                m_RemainingTime
        );

        // Turning the knight toward the combat camera makes it face the viewer.
        role.transform.LookAt(CombatManager.Instance.GetCamera.transform);

        return role;
    }

    public override void ManagePhaseDone(bool aIsPhaseCanceled)
    {
        // Stopping the cooldown first prevents another Attack from adding knights to the list
        // while it is being emptied.
        if (null != m_CoolDownLoop)
        {
            StopCoroutine(m_CoolDownLoop);
        }

        if (null != m_KnightList)
        {
            // Knights still running when the phase ends get a disappear FX; their trails and
            // knight FX are pooled here.
            for (int i = 0, length = m_KnightList.Count; i < length; ++i)
            {
                if (m_KnightList[i].m_TrailRef != null)
                {
                    m_KnightList[i].m_TrailRef.AddToPool();
                    m_KnightList[i].m_TrailRef = null;
                }

                // Unsubscribing means that knight can no longer call back into this behavior after
                // the list is gone.
                m_KnightList[i].OnMovingEnd -= OnKnightMovingEnd;
                AddDisappearFx(m_KnightList[i].transform.position);
                m_KnightList[i].m_Fx.AddToPool();
            }

            m_KnightList.Clear();
            // Nulling the list makes a second call to this method skip the cleanup.
            m_KnightList = null;
        }
    }
}
