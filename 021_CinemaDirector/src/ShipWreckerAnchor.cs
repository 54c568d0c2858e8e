/*
 * Moves one anchor in a straight line from its spawn point and grabs the enemies it hits. Small
 * enemies are spun as crowd control, parented to the anchor and knocked out after a delay; bigger,
 * boss and elite enemies only take damage. After its run the anchor knocks out whoever it still
 * holds, plays its exit trigger and can force the power done. It also clears its grabs when the
 * power ends or is canceled.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using BelmeZa;

public class ShipWreckerAnchor : MonoBehaviour, IPoolableObject
{
    /// <summary>
    /// Revolution count passed to the twirl crowd control.
    /// </summary>
    private const int NB_OF_REVOLUTIONS = 3;
    private const float DELAY_TO_END_POWER = 1f;
    private const string CC_ID = "Knocked";

    public CollisionSampler m_CollisionSampler;
    public SphereCollider m_SphereCollider;
    public Animator m_Animator;
    public SkinnedMeshRenderer m_Mesh;

    private ShipWreckerAnchorData m_Data;
    private CrowdControlledInfo m_CCInfo;
    private HitData m_HitData;
    private Vector3 m_Dir;
    private Vector3 m_ToGo;
    private List<CharacterController> m_EnemyList;

    /// <summary>
    /// Copies the power settings into per-anchor data with m_AllowsForceEndPower set to true, so
    /// anchors made through this overload end the power after their exit animation.
    /// </summary>
    public void Init(ShipWreckerData aData, Vector3 aDirection, Vector3 aSpawnPos)
    {
        ShipWreckerAnchorData data = new ShipWreckerAnchorData()
        {
            GenericData = aData.GenericData,
            Duration = aData.Duration,
            m_FlatBaseDmg = aData.m_FlatBaseDmg,
            m_AttackPowerPercent = aData.m_AttackPowerPercent,
            m_Caster = aData.m_Caster,
            m_AnchorTravelDistance = aData.m_AnchorTravelDistance,
            m_ImpactDelay = aData.m_ImpactDelay,
            m_AnchorSpeed = aData.m_AnchorSpeed,
            m_DelayBeforeEnemyDies = aData.m_DelayBeforeEnemyDies,
            m_AllowsForceEndPower = true
        };
        Init(data, aDirection, aSpawnPos);
    }
    public void Init(ShipWreckerAnchorData aData, Vector3 aDirection, Vector3 aSpawnPos)
    {
        m_Data = aData;
        m_EnemyList = new List<CharacterController>();
        m_HitData = new HitData(m_Data.m_FlatBaseDmg, m_Data.m_Caster, m_Data.GenericData.m_PowerElement)
        {
            AttackPowerPercent = m_Data.m_AttackPowerPercent,
            PowerColor = m_Data.GenericData.PowerColor
        };
        m_Dir = aDirection;

        // Positions
        transform.position = aSpawnPos;
        // ShipWreckerPower passes Vector3.left or Vector3.right, so the anchor travels exactly
        // m_AnchorTravelDistance.
        m_ToGo = aSpawnPos + m_Dir * m_Data.m_AnchorTravelDistance;

        // Hides Mesh and disable collider
        m_Mesh.enabled = false;
        m_SphereCollider.enabled = false;

        // TriggerEvents
        m_CollisionSampler.OnCollisionStart += OnCollisionStart;
        // These subscriptions must be matched by the removals in OnEnterPool, or a reused anchor
        // would react to several casts.
        PowerActivationManager.Instance.PowerDurationDone += OnPowerDone;
        PowerActivationManager.Instance.PowerCanceled += OnPowerCanceled;

        StartCoroutine(MoveAnchor());
    }
    #region OnDone/Cancel/Pool
    /// <summary>
    /// Both handlers check the power ID because the events fire for every power. The null check
    /// stops enemies from being knocked out a second time after the list has already been released.
    /// </summary>
    private void OnPowerDone(EPower aPower)
    {
        if (aPower == m_Data.GenericData.PowerID)
        {
            StopAllCoroutines();
            if (m_EnemyList != null)
            {
                KillAllEnemies();
            }
        }
    }

    private void OnPowerCanceled(EPower aPower)
    {
        if (aPower == m_Data.GenericData.PowerID)
        {
            StopAllCoroutines();
            if (m_EnemyList != null)
            {
                KillAllEnemies();
            }
        }
    }

    private void ClearEnemyList()
    {
        m_EnemyList.Clear();
        m_EnemyList = null;
    }
    #endregion

    #region Coroutines
    /// <summary>
    /// Knocks out everyone still held before the exit animation starts. ForcePowerDone is called
    /// only when the data allows it.
    /// </summary>
    private IEnumerator SetReturnTriggerAndWaitForEnd()
    {
        KillAllEnemies();
        m_Animator.SetTrigger("GetOut");

        yield return new WaitForSeconds(DELAY_TO_END_POWER);

        if (m_Data.m_AllowsForceEndPower)
        {
            PowerActivationManager.Instance.ForcePowerDone(m_Data.GenericData.PowerID);
        }
    }

    /// <summary>
    /// The mesh is shown after two end-of-frame waits, and the collider is enabled only after
    /// m_ImpactDelay, so nothing can be hit before then. Progress is tracked as a fraction of the
    /// path: speedRatio = speed / distance. With the defaults, 20 / 20 = 1 per second, so the run
    /// takes about one second.
    /// </summary>
    private IEnumerator MoveAnchor()
    {
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();

        // Show Mesh after 2 Frames
        m_Mesh.enabled = true;

        // Wait a little before enabling collider
        float time = 0f;
        while (time < m_Data.m_ImpactDelay)
        {
            time += Time.deltaTime;
            yield return 0;
        }

        m_SphereCollider.enabled = true;

        // Movement
        float distanceTraveledInPercent = 0f;
        float maxMagnitude = Vector3.Distance(transform.position, m_ToGo);
        float speedRatio = (m_Data.m_AnchorSpeed / maxMagnitude);
        Vector3 startPos = transform.position;
        while (distanceTraveledInPercent < 1f)
        {
            distanceTraveledInPercent += speedRatio * Time.deltaTime;
            // Progress can pass 1 on the last frame; the loop then ends and the exit coroutine
            // starts.
            transform.position = Vector3.Lerp(startPos, m_ToGo, distanceTraveledInPercent);

            yield return null;
        }
        StartCoroutine(SetReturnTriggerAndWaitForEnd());
    }
    #endregion

    #region Kill System
    private void OnCollisionStart(GameObject aOther)
    {
        if( aOther == null ) 
        {
            return;
        }

        EnemyController enemyController = aOther.GetComponent<EnemyController>();

        if (enemyController != null && !enemyController.IsDead())
        {
            if(enemyController.IsImmuneToColor(m_HitData.PowerColor))
            {
                enemyController.AddIcon(EFX.IMMUNE_ICON);
                return;
            }
            // Medium and larger enemies, bosses and elites take damage every time their collision
            // starts. Only smaller enemies are grabbed.
            if (enemyController.GetEnemyData().m_EnemySize == EEnemySize.BIG ||
                enemyController.GetEnemyData().m_EnemySize == EEnemySize.MEDIUM ||
                enemyController.IsBoss  ||
                enemyController.IsElite)
            {
                enemyController.ReceiveHit(m_HitData);
            }
            else
            {
                // Grabs happen only while the list exists and only once per enemy. Parenting the
                // enemy to the anchor carries it along the anchor's path until it is knocked out.
                if (m_EnemyList != null && !m_EnemyList.Contains(enemyController) && enemyController.IsTargetable())
                {
                    m_CCInfo = new CrowdControlledInfo(CC_ID, typeof(TwirlBehaviour)
                        , ECrowdControlPriority.MAX, m_Data.GenericData.PowerColor,
                        new Vector3(360f, 0, 0),
                        PowerUtil.GetDuration(m_Data.Duration, m_Data.GenericData.PowerColor),
                        NB_OF_REVOLUTIONS);
                    m_EnemyList.Add(enemyController);
                    enemyController.GetCrowdControlled(m_CCInfo);
                    enemyController.transform.SetParent(this.transform);
                    StartCoroutine(WaitAndKillEnemy(enemyController));
                }
            }
        }
    }

    /// <summary>
    /// Releases the list afterwards, so later collisions can no longer grab enemies.
    /// </summary>
    private void KillAllEnemies()
    {
        for (int i = 0; i < m_EnemyList.Count; i++)
        {
            KillEnemy(m_EnemyList[i] as EnemyController);
        }
        ClearEnemyList();
    }

    /// <summary>
    /// Unparents the enemy before knocking it out, so it does not stay attached to the pooled
    /// anchor. Already-dead enemies are skipped, so overlapping kill paths are harmless.
    /// </summary>
    private void KillEnemy(EnemyController aEnemy)
    {
        if (aEnemy != null && !aEnemy.IsDead())
        {
            aEnemy.transform.SetParent(null);
            aEnemy.GoKO();
        }
    }

    private IEnumerator WaitAndKillEnemy( EnemyController aEnemy )
    {
        yield return new WaitForSeconds(m_Data.m_DelayBeforeEnemyDies);
        KillEnemy(aEnemy);
    }
    #endregion
    public void OnEnterPool()
    {
        StopAllCoroutines();
        PowerActivationManager.Instance.PowerDurationDone -= OnPowerDone;
        PowerActivationManager.Instance.PowerCanceled -= OnPowerCanceled;
        m_CollisionSampler.OnCollisionStart -= OnCollisionStart;
    }

    public void OnExitPool()
    {

    }

}
