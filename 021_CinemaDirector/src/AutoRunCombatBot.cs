using UnityEngine;
using BelmeZa;

/// <summary>
/// Handles the behaviour characteristics of the AI in the Experience Mission
/// </summary>
public class AutoRunCombatBot : MonoBehaviour
{
    /// <summary>
    /// The frequency of time the bot attacks enemies.
    /// </summary>
    private float m_AttackFrequency = 0.05f;

    /// <summary>
    /// The time since the last attack.
    /// </summary>
    private float m_AttackTime;

    /// <summary>
    /// The frequency of time the bot checks if it needs to move.
    /// </summary>
    private float m_MovementFrequency = 0.5f;

    /// <summary>
    /// The time since the last move.
    /// </summary>
    private float m_MovementTime;

    /// <summary>
    /// The player's knight.
    /// </summary>
    private KnightController m_Knight;

    /// <summary>
    /// The enemy.
    /// </summary>
    private CharacterController m_BestEnemy;

    /// <summary>
    /// The direction of the move.
    /// </summary>
    private Vector3 m_MoveDirection;

    /// <summary>
    /// Indicates if it has to collect a chest.
    /// </summary>
    private bool m_HasToCollectChest;

    /// <summary>
    /// Indicatesif the mission combat as started.
    /// </summary>
    private bool m_MissionCombatStarted;

    /// <summary>
    /// Indicates if it's the fisrt move.
    /// </summary>
    private bool m_IsFirstMove;

    /// <summary>
    /// How much AI has to move forward after the combat.
    /// </summary>
    private const float AUTOMATIC_MOVE_DISTANCE = 50f;

    /// <summary>
    /// At what percentage of life does the bot needs to heal itself.
    /// </summary>
    private const float MIN_LIFE_BEFORE_HEAL = 60f;

    /// <summary>
    /// How far can the AI spot an enemy to attack it.
    /// </summary>
    private const float MIN_DISTANCE_SPOTTED = 12f;

    /// <summary>
    /// On start register to a few events.
    /// </summary>
    public void Start()
    {
        // Combat logic stays idle until the intro animation has completed.
        MonoSingleton<CombatManager>.Instance.OnIntroAnimCompleted += StartCombat;
    }

    /// <summary>
    /// Called when the combat intro is completed. Adds damage to knight when mission starts.
    /// </summary>
    private void StartCombat()
    {
        m_MissionCombatStarted = true;
        // Applied once per combat start, each time the intro completes.
        MonoSingleton<CombatManager>.Instance.GetControlledKnight().HackMinDamage();

        // Chest events are subscribed here rather than in Start, only after combat begins.
        MonoSingleton<EnemySpawnManager>.Instance.OnChestSpawn += OnChestSpawn;
        MonoSingleton<EnemySpawnManager>.Instance.OnChestOpened += OnChestOpened;
    }

    /// <summary>
    /// Unregister any event registered.
    /// </summary>
    public void OnDestroy()
    {
        // Guards avoid creating a singleton during teardown just to unsubscribe.
        if (MonoSingleton<CombatManager>.IsInstantiated)
        {
            MonoSingleton<CombatManager>.Instance.OnIntroAnimCompleted -= StartCombat;
        }

        if (MonoSingleton<EnemySpawnManager>.IsInstantiated)
        {
            MonoSingleton<EnemySpawnManager>.Instance.OnChestSpawn -= OnChestSpawn;
            MonoSingleton<EnemySpawnManager>.Instance.OnChestOpened -= OnChestOpened;
        }
    }

    /// <summary>
    /// Update loop for the bot. Handles movement and attacks.
    /// </summary>
    public void Update()
    {
        if (!m_MissionCombatStarted)
        {
            return;
        }

        // Fetched every frame because the controlled knight can change.
        m_Knight = MonoSingleton<CombatManager>.Instance.GetControlledKnight();
        if (m_Knight != null)
        {
            // Movement is tried only when no attack was made this frame.
            if (!CanAttackEnemy())
            {
                MoveBot();
            }

            // HP is compared directly with 60, so it reads as a percentage only if HP is on a
            // 0-100 scale.
            if (m_Knight.HP < MIN_LIFE_BEFORE_HEAL)
            {
                MonoSingleton<CombatManager>.Instance.HealCheat();
            }
        }
    }

    /// <summary>
    /// Called when the mission is stopped.
    /// </summary>
    public void ResetMissionBehaviour()
    {
        m_MissionCombatStarted = false;
    }

    /// <summary>
    /// Unregisters the callback for when the knight reaches a zone.
    /// </summary>
    /// <param name="aTileIndex">A tile index.</param>
    private void OnReachedBattleZone(int aTileIndex)
    {
        MonoSingleton<EnemySpawnManager>.Instance.ReachNewBattleZone -= OnReachedBattleZone;
    }

    /// <summary>
    /// Called when chest spawns. Sets AI mission goal to go after it.
    /// </summary>
    private void OnChestSpawn()
    {
        m_HasToCollectChest = true;
    }

    /// <summary>
    /// Called when chest is opened. Sets AI mission goal to fight.
    /// </summary>
    /// <param name="aTileIndex">A tile index.</param>
    private void OnChestOpened(int aTileIndex)
    {
        m_HasToCollectChest = false;
    }

    /// <summary>
    /// Determines if the AI can attack enemy. Triggers an attack if it can.
    /// </summary>
    private bool CanAttackEnemy()
    {
        // Also stores m_BestEnemy, which MoveBot reads to decide whether to move.
        m_BestEnemy = CombatEnemyUtil.GetClosestEnemy(m_Knight.transform.position, null, true);

        if (m_BestEnemy == null)
        {
            return false;
        }

        float distance = (m_BestEnemy.transform.position - m_Knight.transform.position).magnitude;
        // Enemies beyond 12 units are ignored, and the bot moves instead.
        if (distance > MIN_DISTANCE_SPOTTED)
        {
            return false;
        }

        // With 0.05 s between tries, an attack is attempted at most about 20 times a second.
        m_AttackTime += Time.deltaTime;
        if (m_AttackTime > m_AttackFrequency)
        {
            m_AttackTime = 0f;
            return m_Knight.AttackTarget(m_BestEnemy, true, true);
        }

        return false;
    }

    /// <summary>
    /// Determines and triggers the bot movement.
    /// </summary>
    private void MoveBot()
    {
        m_MovementTime += Time.deltaTime;
        if (m_MovementTime > m_MovementFrequency)
        {
            m_MovementTime = 0f;

            // The very first move tick only runs DoFirstMove, then waits for the next tick.
            if (!m_IsFirstMove)
            {
                m_Knight.gameObject.GetComponent<PlayerKnightController>().DoFirstMove();
                m_IsFirstMove = true;
                return;
            }

            // An enemy within spotting range stops movement this tick.
            if (m_BestEnemy != null && (m_BestEnemy.transform.position - m_Knight.transform.position).magnitude <= MIN_DISTANCE_SPOTTED)
            {
                return;
            }

            // During a fight or with a chest pending, walks to the combat zone center; otherwise
            // advances 50 units along -X.
            if (MonoSingleton<EnemySpawnManager>.Instance.IsFightOngoing || m_HasToCollectChest)
            {
                m_MoveDirection = MonoSingleton<EnemySpawnManager>.Instance.GetCurrentCombatZone().m_Center.transform.position - m_Knight.transform.position;
                m_Knight.MoveTo(m_Knight.transform.position + m_MoveDirection, true, false);
            }
            else
            {
                m_MoveDirection = Vector3.left * AUTOMATIC_MOVE_DISTANCE;
                m_Knight.MoveTo(m_Knight.transform.position + m_MoveDirection, true, false);
            }
        }
    }
}
