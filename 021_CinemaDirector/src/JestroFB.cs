/*
 * Runs a boss enemy through a scripted attack sequence that depends on the current phase, using
 * the inherited state machine. Each attack state has an enter handler that spawns effects and
 * sounds, and an update handler that moves through numbered sub-phases. Attacks end by calling
 * CompleteStep, which returns the boss to idle. From idle or flee, UpdateBossState waits out the
 * finished step's wait time, then starts the next attack in the sequence and wraps to the first.
 * The fields m_AttackTimer, m_CurrentStepPhase and m_CurrentAttackFX are shared scratch state that
 * each attack resets on entry. Pillar exposure relies on the pillar and magic circle that pillar
 * ascension creates, so ascension must come earlier in the sequence.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using BelmeZa;

/// <summary>
/// Phase, pillar and state-machine members such as m_CurrentBossPhase, m_AllowedPillarState,
/// m_PhaseChanging and mStateMachine are not declared here and come from the inherited classes.
/// </summary>
public class JestroFB : ForbiddenBoss
{
    #region Enums
    /// <summary>
    /// JESTRO_FORBIDDEN_POWER is 10 and ERUPTING_PILLAR is set to 13, so the unnumbered members
    /// that follow take 14 through 21, and COUNT is 22.
    /// </summary>
    public enum JESTRO_FINAL_BATTLE_STATE
    {
        JESTRO_FORBIDDEN_POWER = 10,
        ERUPTING_PILLAR = 13,
        DESTRUCTIVE_STORM,
        PILLAR_ASCENSION,
        STONE_CALL,
        COSMIC_RAY,
        COLOSSUS_CRUSH,
        PILLAR_EXPOSURE,
        JESTRO_STUNNED,
        COUNT,
    }
    #endregion

    /// <summary>
    /// A cell index into m_DropGrid: x indexes the first dimension (length) and y the second
    /// (width).
    /// </summary>
    public struct GridPos
    {
        public int x, y;

        public GridPos(int x, int y)
		{
			this.x = x;
			this.y = y;
		}

        /// <summary>
        /// Returns a new (-1, -1) value on each read; GetRandomBoltPosision overwrites both fields
        /// before the value is used.
        /// </summary>
        public static GridPos empty
        {
            get { return new GridPos(-1, -1); }
        }
	}

    #region Consts
    /// <summary>
    /// Seconds spent in idle, counted by m_StartDelayTimer, before the first attack can be picked.
    /// </summary>
    private const float JESTRO_START_DELAY = 3.0f;


    /// <summary>
    /// Counted in update calls rather than seconds, because OnUpdateColossusCrush adds 1 to
    /// m_AttackTimer per call.
    /// </summary>
    private const int COLOSSUS_HAND_CRUSH_DELAY = 34;

    /// <summary>
    /// Length in seconds of both the dissolve-out and the dissolve-back of the special pillar
    /// during exposure.
    /// </summary>
    private const float EXPOSURE_ANIM_DURATION = 1.0f;
    /// <summary>
    /// Seconds the pillar-appear effect plays in InvokePillar before the real special pillar
    /// replaces it.
    /// </summary>
    private const float PILLAR_ASCENT_ANIM_DURATION = 2.0f;
    #endregion

    protected JestroFBVisualReference m_VisualReference;

    protected JestroFBData m_Data;
    protected CombatZone m_CombatZone;

    private float m_StartDelayTimer = 0.0f;

    /// <summary>
    /// Index into the current phase's attack sequence; it wraps to 0 and is reset on a phase change
    /// or set directly after a missed exposure.
    /// </summary>
    protected int m_CurrentAttackStep = 0;
    /// <summary>
    /// True once an attack has finished and the boss is waiting out that step's wait time; false
    /// while the current step's attack should be started or is running.
    /// </summary>
    protected bool m_IsStepCompleted = false;

    /// <summary>
    /// Shared timer: it counts seconds up in most attacks, counts update calls in colossus crush,
    /// and counts down in the stun.
    /// </summary>
    protected float m_AttackTimer = 0f;

    protected PlayingFX m_CurrentAttackFX;

    /// <summary>
    /// Live minion pillars; OnPillarFxDone adds to it, while OnPillarDestroyed and the next
    /// erupting-pillar attack remove from it.
    /// </summary>
    protected List<JestroFBPillar> m_MinionPillar;
    /// <summary>
    /// Colliders inside the rising pillar portals; each is checked until it rises above y = 0, then
    /// deals its hit once and is removed.
    /// </summary>
    protected List<BoxColliderDelegate> m_MinionPillarSecureLocation;
    /// <summary>
    /// Non-null while TeleportToCenter is running; OnUpdatePillarAscension does nothing until the
    /// coroutine clears it.
    /// </summary>
    protected Coroutine m_TeleportToCenter;

    /// <summary>
    /// Null until a pillar ascension starts its cast; it is pooled and cleared only when the
    /// special pillar breaks.
    /// </summary>
    protected PlayingFX m_MagicCircle;

    protected JestroFBSpecialPillar m_JestroPillar;
    /// <summary>
    /// Set only between the pillar-appear effect spawning and its replacement by the real pillar;
    /// while it is set, the boss rides its position.
    /// </summary>
    protected BoxColliderDelegate m_JestroPillarSecureLocation;
    /// <summary>
    /// Lets the rising special pillar deal its hit only once.
    /// </summary>
    protected bool m_JestroPillarHitDetection = false;

    protected JestroFBCosmicRay m_CosmicRay;

    protected Coroutine m_CosmicRayMoveCoroutine;



    protected AudioObject m_CosmicRaySFX;
    protected AudioObject m_CosmicRayExplosionSFX;


    /// <summary>
    /// Sub-phase index inside the running attack; each attack's update switches on it.
    /// </summary>
    protected int m_CurrentStepPhase = 0;

    private const float LIGHTNING_ANIM_DELAY = 1.0f;
    private const float LIGHTNING_ANIM_DURATION = 1.0f;

    private const float PILLAR_FADE_TIME = 1.5f;
    private const float PILLAR_KNOCKBACK_STRENGHT = 30f;

    private const float SUMMON_MINION_DELAY = 1.0f;

    /// <summary>
    /// During the lightning drop this counts bolts still expected to leave an orb (a bolt that hits
    /// is subtracted again); during the orb phase it is the index of the next orb to shoot.
    /// </summary>
    protected int m_LightningCount = 0;
    /// <summary>
    /// Number of bolts started so far; it schedules the next bolt time.
    /// </summary>
    protected int m_LightningDropCount = 0;
    protected List<JestroFBElectricOrb> m_LightningOrb;

    /// <summary>
    /// Cells of the combat zone already struck during the current storm, so no two bolts share a
    /// cell.
    /// </summary>
    protected bool[,] m_DropGrid;

    /// <summary>
    /// Collider of the electric dome; bolt positions inside its bounds are rejected.
    /// </summary>
    protected SphereCollider m_ShieldCollider;


    protected AudioObject m_StormShieldSFX;
    protected PlayingFX m_FatigueOverHead;
    protected AudioObject m_StunSFX;

    /// <summary>
    /// Built from the enemy stats in InitEnemyStats, with the boss as the source of each hit.
    /// </summary>
    protected HitData m_RisingPillarHit;
    protected HitData m_JestroPillarHit;
    protected HitData m_ElectricFissureHit;
    protected HitData m_CosmicRayHit;
    protected HitData m_ElectricalDomeHit;
    protected HitData m_LightningBoltHit;
    /// <summary>
    /// Kept as a float and rounded to an int when passed to each electric orb.
    /// </summary>
    protected float m_ElectricOrbDamage;
    
    protected HitData m_ColossusCrushHit;

    /// <summary>
    /// Hurt state is turned off and the minion pillar list is created before any state can run.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        mUseHurtState = false;
        m_MoveEpsilonSqr = GetComponent<CapsuleCollider>().radius;
        m_MinionPillar = new List<JestroFBPillar>();
        m_StartDelayTimer = 0.0f;
        m_MaxDissolveValue = -1f;
        m_MinDissolveValue = 1f;
    }

    protected override void Start()
    {
        // The phase and attack step are reset before base.Start runs, so the base setup sees the
        // first phase and step 0.
        m_CurrentBossPhase = FORBIDDEN_BOSS_PHASE.PHASE_ONE;
        m_VisualReference = GetComponent<JestroFBVisualReference>();
        m_CurrentAttackStep = 0;
        m_IsStepCompleted = false;
        base.Start();
    }

    public override void GoKO()
    {
        // Stops every pending coroutine of this boss, including bolts, teleports and pillar
        // spawns, so none of them runs after the knockout.
        StopAllCoroutines();

        if (BelmeZa.MonoSingleton<CombatManager>.Instance != null)
        {
            IList<CharacterController> enemies = BelmeZa.MonoSingleton<CombatManager>.Instance.GetEnemyList();
            // Every other enemy in the combat list that is an EnemyController is taken off its
            // pillar and knocked out along with the boss.
            foreach(CharacterController enemy in enemies)
            {
                if(enemy != this)
                {
                    if(enemy is EnemyController)
                    {
                        (enemy as EnemyController).RemoveFromPillar();
                        enemy.GoKO();
                    }
                }
            }
        }
       
        base.GoKO();
    }

    protected override void CancelAttackForCutscene()
    {
        // Only the looping storm-shield and cosmic-ray sounds are stopped; attack state and
        // effects are left as they are.
        StopAllLoops();
    }

    public override void SetupEnemy(global::EEnemy aEnemyToSpawn, bool aVortexSpawning)
    {
        base.SetupEnemy(aEnemyToSpawn, aVortexSpawning);
        m_Data = base.GetEnemyData() as JestroFBData;


        // Summon weights are summed once here so GetRandomSummon can draw a number in [0, total);
        // for chances 2, 3 and 5 the total is 10.
        m_Data.m_MinionSummonTotalWeight = 0.0f;
        for (int i = 0; i < m_Data.m_MinionSummonData.Length; i++)
        {
            m_Data.m_MinionSummonTotalWeight += m_Data.m_MinionSummonData[i].m_SummonChance;
        }

        m_Data.m_StoneCallTotalWeight = 0.0f;
        for (int i = 0; i < m_Data.m_StoneCallData.Length; i++)
        {
            m_Data.m_StoneCallTotalWeight += m_Data.m_StoneCallData[i].m_SummonChance;
        }
    }

    protected override void InitEnemyStats()
    {
        base.InitEnemyStats();

        // Flee starts clockwise, and OnExitFlee flips the direction after each flee.
        m_FleeDirection = EFleeDirection.CLOCKWISE;
        m_RisingPillarHit = new HitData(GetEnemyStat("RisingPillarDamage"), this, null);
        m_JestroPillarHit = new HitData(GetEnemyStat("JestroPillarDamage"), this, null);
        m_ElectricFissureHit = new HitData(GetEnemyStat("ElectricFissureDamage"), this, null);
        m_CosmicRayHit = new HitData(GetEnemyStat("CosmicRayDamage"), this, null);
        m_ElectricalDomeHit = new HitData(GetEnemyStat("ElectricalDomeDamage"), this, null);
        m_LightningBoltHit = new HitData(GetEnemyStat("LightningBoltDamage"), this, null);
        m_ElectricOrbDamage = GetEnemyStat("ElectricOrbDamage");
        m_ColossusCrushHit = new HitData(GetEnemyStat("ColossusCrushDamage"), this, null);
    }

    /// <summary>
    /// Each attack state gets only an enter and an update handler; the attacks end themselves
    /// through CompleteStep or GoIdle instead of exit handlers.
    /// </summary>
    protected override void InitStateMachine()
    {
        base.InitStateMachine();

        mStateMachine.AddState(JESTRO_FINAL_BATTLE_STATE.ERUPTING_PILLAR, StateMachineGame.TypeActionState.OnEnter, OnEnterEruptingPillar);
        mStateMachine.AddState(JESTRO_FINAL_BATTLE_STATE.ERUPTING_PILLAR, StateMachineGame.TypeActionState.Update, OnUpdateEruptingPillar);

        mStateMachine.AddState(JESTRO_FINAL_BATTLE_STATE.DESTRUCTIVE_STORM, StateMachineGame.TypeActionState.OnEnter, OnEnterDestructiveStorm);
        mStateMachine.AddState(JESTRO_FINAL_BATTLE_STATE.DESTRUCTIVE_STORM, StateMachineGame.TypeActionState.Update, OnUpdateDestructiveStorm);

        mStateMachine.AddState(JESTRO_FINAL_BATTLE_STATE.PILLAR_ASCENSION, StateMachineGame.TypeActionState.OnEnter, OnEnterPillarAscension);
        mStateMachine.AddState(JESTRO_FINAL_BATTLE_STATE.PILLAR_ASCENSION, StateMachineGame.TypeActionState.Update, OnUpdatePillarAscension);

        mStateMachine.AddState(JESTRO_FINAL_BATTLE_STATE.STONE_CALL, StateMachineGame.TypeActionState.OnEnter, OnEnterStoneCall);
        mStateMachine.AddState(JESTRO_FINAL_BATTLE_STATE.STONE_CALL, StateMachineGame.TypeActionState.Update, OnUpdateStoneCall);

        mStateMachine.AddState(JESTRO_FINAL_BATTLE_STATE.COSMIC_RAY, StateMachineGame.TypeActionState.OnEnter, OnEnterCosmicRay);
        mStateMachine.AddState(JESTRO_FINAL_BATTLE_STATE.COSMIC_RAY, StateMachineGame.TypeActionState.Update, OnUpdateCosmicRay);

        mStateMachine.AddState(JESTRO_FINAL_BATTLE_STATE.COLOSSUS_CRUSH, StateMachineGame.TypeActionState.OnEnter, OnEnterColossusCrush);
        mStateMachine.AddState(JESTRO_FINAL_BATTLE_STATE.COLOSSUS_CRUSH, StateMachineGame.TypeActionState.Update, OnUpdateColossusCrush);

        mStateMachine.AddState(JESTRO_FINAL_BATTLE_STATE.PILLAR_EXPOSURE, StateMachineGame.TypeActionState.OnEnter, OnEnterPillarExposure);
        mStateMachine.AddState(JESTRO_FINAL_BATTLE_STATE.PILLAR_EXPOSURE, StateMachineGame.TypeActionState.Update, OnUpdatePillarExposure);

        mStateMachine.AddState(JESTRO_FINAL_BATTLE_STATE.JESTRO_STUNNED, StateMachineGame.TypeActionState.OnEnter, OnEnterJestroStunned);
        mStateMachine.AddState(JESTRO_FINAL_BATTLE_STATE.JESTRO_STUNNED, StateMachineGame.TypeActionState.Update, OnUpdateJestroStunned);

        // These five attacks are added to the inherited m_AllowedPillarState; erupting pillar,
        // destructive storm and the stun are not added.
        m_AllowedPillarState.Add(JESTRO_FINAL_BATTLE_STATE.PILLAR_ASCENSION);
        m_AllowedPillarState.Add(JESTRO_FINAL_BATTLE_STATE.STONE_CALL);
        m_AllowedPillarState.Add(JESTRO_FINAL_BATTLE_STATE.COSMIC_RAY);
        m_AllowedPillarState.Add(JESTRO_FINAL_BATTLE_STATE.COLOSSUS_CRUSH);
        m_AllowedPillarState.Add(JESTRO_FINAL_BATTLE_STATE.PILLAR_EXPOSURE);
    }

    protected override void OnUpdateIdle()
    {
        if (m_IsPaused)
        {
            return;
        }

        base.OnUpdateIdle();

        // Attacks are picked only after the start delay; until then the timer simply accumulates.
        if (m_StartDelayTimer > JESTRO_START_DELAY)
        {
            bool isNextStatePicked = UpdateBossState();

            // The boss flees only when no attack was started this frame and it is not on a pillar.
            if (!isNextStatePicked && !m_IsOnPillar)
            {
                // Squared distance on the XZ plane only, compared with a squared range to avoid a
                // square root; for example dx = 3 and dz = 4 give 25, which triggers a flee when
                // m_FleeRange_squared is at least 25.
                float rangeSqr = (m_Target.transform.position.x - transform.position.x) * (m_Target.transform.position.x - transform.position.x) + (m_Target.transform.position.z - transform.position.z) * (m_Target.transform.position.z - transform.position.z);
                if (rangeSqr <= m_FleeRange_squared)
                {
                    ChangeState(ENEMY_STATE.FLEE);
                }
            }
        }
        else
        {
            m_StartDelayTimer += Time.deltaTime;
        }
    }

    protected override void OnUpdateFlee()
    {
        if (m_IsPaused)
        {
            return;
        }

        base.OnUpdateFlee();

        // An attack can start in the middle of a flee once the step's wait time runs out; the
        // return value is not needed here.
        UpdateBossState();
    }

    protected override void OnExitFlee()
    {
        base.OnExitFlee();

        // Alternates the flee direction so consecutive flees circle opposite ways.
        if (m_FleeDirection == EFleeDirection.CLOCKWISE)
        {
            m_FleeDirection = EFleeDirection.COUNTER_CLOCKWISE;
        }
        else if (m_FleeDirection == EFleeDirection.COUNTER_CLOCKWISE)
        {
            m_FleeDirection = EFleeDirection.CLOCKWISE;
        }
    }

    //###ERUPTING_PILLAR###//
    protected void OnEnterEruptingPillar()
    {
        m_CurrentStepPhase = 0;

        // Pillars left from a previous eruption are broken and faded out first; the loop runs
        // backwards so RemoveAt does not skip entries.
        if (m_MinionPillar.Count > 0)
        {
            for (int i = m_MinionPillar.Count-1; i >= 0; i--)
            {
                // Unsubscribing before breaking keeps any break event these pillars raise from
                // reaching OnPillarDestroyed, which would also remove them from the list.
                m_MinionPillar[i].OnPillarBreak -= OnPillarDestroyed;
                m_MinionPillar[i].BreakGPI(m_CombatZone.m_Center.position);
                StartCoroutine(DestroyPillar(m_MinionPillar[i].GetComponentInParent<PlayingFX>()));
                m_MinionPillar.RemoveAt(i);
            }
        }
        mAnimator.SetTrigger("EruptingPillars");

        // The combat zone is refetched here, and the other attacks that use it fetch it again
        // themselves.
        m_CombatZone = MonoSingleton<EnemySpawnManager>.Instance.GetCurrentCombatZone();

        m_MinionPillarSecureLocation = new List<BoxColliderDelegate>();

        // A copy of the spawn points; each chosen point is removed so two pillars never share one,
        // so the per-phase pillar count must not exceed the number of spawn points.
        List<SpawnPoint> cz = new List<SpawnPoint>(m_CombatZone.m_SpawnPoints);

        for (int i = 0; i < m_Data.m_PillarCountByPhase[(int)m_CurrentBossPhase]; i++)
        {
            int rand = Random.Range(0, cz.Count);
            SpawnPoint sp = cz[rand];

            cz.RemoveAt(rand);

            PlayingFX pillarPortal = PlayEnemyFX(m_Data.m_PillarPortalFX, sp.transform.position, Vector3.forward, 3f);

            // When a portal effect returns to the pool, OnPillarFxDone spawns the actual pillar
            // where the portal stood.
            pillarPortal.OnAddedToPool += OnPillarFxDone;
            MonoSingleton<GameAudioManager>.Instance.Play3DSound("JestroFB_EruptPillars_SFX", sp.transform.position);
            // The portal's collider is tracked so OnUpdateEruptingPillar can hit knights when the
            // rising pillar breaks the surface.
            m_MinionPillarSecureLocation.Add(pillarPortal.GetComponentInChildren<BoxColliderDelegate>());
        }
    }
    protected void OnPillarFxDone(PlayingFX aPillar)
    {
        aPillar.OnAddedToPool -= OnPillarFxDone;
        // The pillar stays invulnerable until OnUpdateEruptingPillar places a minion on it.
        JestroFBPillar minionPillar = PlayEnemyFX(m_Data.m_Pillar, aPillar.transform.position, Vector3.forward, 0f).GetComponentInChildren<JestroFBPillar>();
        minionPillar.OnPillarBreak += OnPillarDestroyed;
        minionPillar.m_IsInvulnerable = true;
        m_MinionPillar.Add(minionPillar);
    }
    /// <summary>
    /// Runs when a minion pillar breaks: it is dropped from the list and its effect is pooled after
    /// PILLAR_FADE_TIME seconds.
    /// </summary>
    protected void OnPillarDestroyed(JestroFBPillar aPillar)
    {
        aPillar.OnPillarBreak -= OnPillarDestroyed;
        m_MinionPillar.Remove(aPillar);
        MonoSingleton<GameAudioManager>.Instance.Play3DSound("JestroFB_MinionPillarDestroyed_SFX", aPillar.transform.position);
        StartCoroutine(DestroyPillar(aPillar.GetComponentInParent<PlayingFX>()));
    }
    protected void OnUpdateEruptingPillar()
    {
        switch(m_CurrentStepPhase)
        {
            case 0:
                // Sub-phase 0 checks every portal collider each frame; when one rises above y = 0
                // it deals m_RisingPillarHit once and is removed, and the size-- and i-- keep the
                // loop on the next element.
                int size = m_MinionPillarSecureLocation.Count;
                if (size > 0)
                {
                    for (int i = 0; i < size; i++)
                    {
                        if (m_MinionPillarSecureLocation[i].transform.position.y > 0f)
                        {
                            CheckPillarHitAt(m_MinionPillarSecureLocation[i].transform.position, m_RisingPillarHit);
                            m_MinionPillarSecureLocation.RemoveAt(i);
                            size--;
                            i--;
                        }
                    }
                }
                else
                {
                    m_AttackTimer = 0.0f;
                    m_CurrentStepPhase++;
                }
                break;
            case 1:
                // Sub-phase 1 waits until every pillar for this phase has spawned, then waits
                // SUMMON_MINION_DELAY more seconds before summoning.
                if (m_MinionPillar.Count >= m_Data.m_PillarCountByPhase[(int)m_CurrentBossPhase])
                {
                    m_AttackTimer += Time.deltaTime;
                    if (m_AttackTimer >= SUMMON_MINION_DELAY)
                    {
                        mAnimator.SetTrigger("Summon");

                        // One weighted-random minion is created per pillar at Vector3.down and
                        // handed to that pillar, which then becomes breakable.
                        for (int i = 0; i < m_MinionPillar.Count; i++)
                        {
                            global::EEnemy enemyType = GetRandomSummon(m_Data.m_MinionSummonData, m_Data.m_MinionSummonTotalWeight);
                            EnemyController enemy = BelmeZa.MonoSingleton<EnemySpawnManager>.Instance.CreateEnemy(enemyType, Vector3.down, null, EPowerColor.NONE, true, false, false, false);
                            enemy.IsElite = false;
                            m_MinionPillar[i].SetEnemy(enemy);
                            PlayEnemyFX(m_Data.m_TeleportFX, m_MinionPillar[i].SecurePoint.transform.position, Vector3.forward, 2f);
                            MonoSingleton<GameAudioManager>.Instance.Play3DSound("JestroFB_SummonMinions_SFX", m_MinionPillar[i].SecurePoint.transform.position);
                            m_MinionPillar[i].m_IsInvulnerable = false;
                        }

                        CompleteStep();
                    }
                }
                break;
        }
    }

    //###DESTRUCTIVE_STORM###//
    protected void OnEnterDestructiveStorm()
    {
        m_AttackTimer = 0.0f;
        m_LightningCount = 0;
        m_LightningDropCount = 0;
        m_CurrentStepPhase = 0;
        m_LightningOrb = new List<JestroFBElectricOrb>();
        mAnimator.SetBool("CastStorm", true);
        // The electric dome effect is centred on the boss and followed each frame in
        // OnUpdateDestructiveStorm.
        m_CurrentAttackFX = PlayEnemyFX(m_Data.m_DomeOfElectricity,
                    transform.position, Vector3.forward, 0f);
        m_ShieldCollider = m_CurrentAttackFX.GetComponentInChildren<SphereCollider>();

        EffectZone zone = m_CurrentAttackFX.GetComponentInChildren<EffectZone>();

        // Knights inside the dome take m_ElectricalDomeHit every m_ElectricalDomeDamageInterval
        // through a damage-over-time status on the zone.
        DamageOverTimeData zoneDamage = new DamageOverTimeData();
        zoneDamage.HitFrequency = m_Data.m_ElectricalDomeDamageInterval;
        zoneDamage.m_StatusClass = typeof(DamageOverTimeEffect);
        zoneDamage.m_HitData = m_ElectricalDomeHit;
        zone.AddStatus(zoneDamage);

        // A loop still playing from an earlier storm is stopped before a new one starts.
        if (m_StormShieldSFX != null)
        {
            m_StormShieldSFX.Stop();
            m_StormShieldSFX = null;
        }

        m_StormShieldSFX = MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent("JestroFB_DestructiveStorm_SFX", this.transform);

        m_CombatZone = MonoSingleton<EnemySpawnManager>.Instance.GetCurrentCombatZone();

        // Grid size in whole units: each collision limit is truncated before summing, so back 5.7
        // and front 4.2 give a width of 9.
        int width = (int)m_CombatZone.m_CollisionLimits.m_Back + (int)m_CombatZone.m_CollisionLimits.m_Front;
        int length = (int)m_CombatZone.m_CollisionLimits.m_Left + (int)m_CombatZone.m_CollisionLimits.m_Right;

        // First dimension spans left to right (x) and second spans back to front (z), matching
        // FindPositionInZone.
        m_DropGrid = new bool[length, width];
    }
    /// <summary>
    /// Sub-phase 0 drops lightning for the storm's duration; sub-phase 1 shoots the orbs left by
    /// missed bolts at the target.
    /// </summary>
    protected void OnUpdateDestructiveStorm()
    {
        m_CurrentAttackFX.transform.position = transform.position;
        m_AttackTimer += Time.deltaTime;

        switch(m_CurrentStepPhase)
        {
            case 0:
                UpdateLightningDrop();
                break;
            case 1:
                UpdateOrbMove();
                break;
        }
    }
    protected void UpdateLightningDrop()
    {
        if (m_AttackTimer < m_Data.m_DestructiveStormDuration)
        {
            // Bolt n starts once the timer reaches interval × n; with an interval of 0.5 and a
            // duration of 3, bolts start at 0.5, 1.0, 1.5, 2.0 and 2.5.
            if (m_AttackTimer >= m_Data.m_LightningBoltInterval * (m_LightningDropCount + 1))
            {
                StartCoroutine(DropLightning());
                m_LightningCount++;
                m_LightningDropCount++;
            }
        }
        else if(m_LightningOrb.Count == m_LightningCount)
        {
            m_AttackTimer = 0.0f;
            m_LightningCount = 0;
            mAnimator.SetBool("CastStorm", false);
            m_CurrentStepPhase++;
        }
    }

    protected void UpdateOrbMove()
    {
        // Orb k is shot once (timer − DelayAfterLastLightningBolt) reaches launch interval × (k +
        // 1); with a delay of 1 and an interval of 0.4, the first two orbs fire at 1.4 s and 1.8 s
        // after the phase starts.
        if (m_AttackTimer - m_Data.m_DelayAfterLastLightningBolt >= m_Data.m_ElectricOrbLaunchInterval * (m_LightningCount + 1))
        {
            Vector3 direction = (m_Target.transform.position - m_LightningOrb[m_LightningCount].transform.position).normalized;
            direction.y = 0.0f;

            // Orbs that are no longer active in the hierarchy are skipped without shooting.
            while(m_LightningCount < m_LightningOrb.Count && !m_LightningOrb[m_LightningCount].gameObject.activeInHierarchy)
            {
                m_LightningCount++;
            }

            if (m_LightningCount < m_LightningOrb.Count)
            { 
                MonoSingleton<GameAudioManager>.Instance.Play3DSound("JestroFB_DestructiveStorm_OrbShoot_SFX", m_LightningOrb[m_LightningCount].transform.position);
                m_LightningOrb[m_LightningCount].Shoot(direction, m_Data.m_ElectricOrbSpeed);
                m_LightningCount++;
            }
        }

        // When every orb has been shot or skipped, the dome fades out over one second, its loop
        // sound stops and the attack completes.
        if (m_LightningCount >= m_LightningOrb.Count)
        {
            m_LightningOrb.Clear();
            m_CurrentAttackFX.FadeAndAddToPool(1);
            m_CurrentAttackFX = null;

            if(m_StormShieldSFX != null)
            {
                m_StormShieldSFX.Stop();
                m_StormShieldSFX = null;
            }

            CompleteStep();
        }
    }

    /// <summary>
    /// Shows a target marker, strikes after one second and resolves the hit one second after that;
    /// a bolt that hits no knight leaves an electric orb for the orb phase.
    /// </summary>
    protected IEnumerator DropLightning()
    {
        Vector3 zonePos = GetRandomBoltPosision();

        PlayingFX target = PlayEnemyFX(m_Data.m_TargetFollow, zonePos, Vector3.forward, 0f);

        yield return new WaitForSeconds(LIGHTNING_ANIM_DELAY);

        PlayingFX bolt = PlayEnemyFX(m_Data.m_LightningStrike, zonePos, Vector3.forward, 0f);
        MonoSingleton<GameAudioManager>.Instance.Play3DSound("JestroFB_DestructiveStorm_LightningStrike_SFX", zonePos);

        yield return new WaitForSeconds(LIGHTNING_ANIM_DELAY);

        // Only colliders on the knight layer are checked, and only those holding a
        // KnightController are hit.
        Collider[] characters = Physics.OverlapSphere(zonePos, 1.5f, (int)LayerMaskConstants.KNIGHT);
        bool lightninHit = false;
        for (int i = 0; i < characters.Length; i++)
        {
            KnightController knight = characters[i].GetComponent<KnightController>();
            if(knight != null)
            {
                m_LightningBoltHit.HitFX = m_Data.m_ElectricOrbImpact;
                m_LightningBoltHit.FxPoolName = "CombatSpecific";
                knight.ReceiveHit(m_LightningBoltHit);
                lightninHit = true;
            }
        }

        target.AddToPool();
        bolt.FadeAndAddToPool(1.0f);

        // A hit bolt leaves no orb, so it is subtracted from m_LightningCount to keep that count
        // equal to the orb count UpdateLightningDrop waits for.
        if (lightninHit == false)
        {
            PlayingFX orb = PlayEnemyFX(m_Data.m_ElectricOrb, zonePos, Vector3.forward, 0f);
            JestroFBElectricOrb script = orb.GetComponent<JestroFBElectricOrb>();
            script.Init(Mathf.RoundToInt(m_ElectricOrbDamage), m_Data.m_ParalyzeDuration, m_Data.m_ElectricOrbImpact, this, "JestroFB_DestructiveStorm_OrbHit_SFX");
            m_LightningOrb.Add(script);
        }
        else
        {
            m_LightningCount--;
        }
    }

    /// <summary>
    /// Draws random cells until it finds one not yet struck whose world position lies outside the
    /// dome bounds, then marks that cell; the loop has no retry limit, so a free cell outside the
    /// dome must exist.
    /// </summary>
    protected Vector3 GetRandomBoltPosision()
    {
        GridPos gridPos = GridPos.empty;
        Vector3 worldPos = Vector3.zero;
        bool hitValid = false;
        int length = m_DropGrid.GetLength(0);
        int width = m_DropGrid.GetLength(1);

        while (hitValid == false)
        {
            gridPos.x = Random.Range(0, length);
            gridPos.y = Random.Range(0, width);
            worldPos = FindPositionInZone(gridPos);

            if (!m_DropGrid[gridPos.x,gridPos.y])
            {
                if (m_ShieldCollider.bounds.Contains(worldPos) == false)
                {
                    hitValid = true;
                }
            }
        }
        m_DropGrid[gridPos.x, gridPos.y] = true;
        return worldPos;
    }

    /// <summary>
    /// Cell x moves from +Left toward −X and cell y moves from −Back toward +Z around the zone
    /// centre; with Left 6 and Back 5, cell (0, 0) maps to centre + (6, 0, −5) and cell (11, 9) to
    /// centre + (−5, 0, 4).
    /// </summary>
    protected Vector3 FindPositionInZone(GridPos aPos)
    {
        Vector3 pos = m_CombatZone.m_Center.position;
        pos.x += -aPos.x + (int)m_CombatZone.m_CollisionLimits.m_Left;
        pos.z += aPos.y - (int)m_CombatZone.m_CollisionLimits.m_Back;
        return pos;
    }

    /// <summary>
    /// Marks the step completed with a reset timer before the base coroutine, so the attack
    /// sequence resumes after the usual wait.
    /// </summary>
    protected override IEnumerator TerminatePowerDelayed()
    {
        m_AttackTimer = 0;
        m_IsStepCompleted = true;

        yield return base.TerminatePowerDelayed();
    }

    protected void BasicAttackDoneAnimEvent()
    {
        MonoSingleton<GameAudioManager>.Instance.Play3DSound("JestroFB_Attack_SFX", transform.position, 0f, 500f);
        // Applies a melee hit for Damage through the sampler on the visual reference, after
        // playing the attack sound.
        base.MeleeHit(m_VisualReference.m_MeleeAttackSampler, Damage, false);
    }

    //###PILLAR_ASCENSION###//
    protected void OnEnterPillarAscension()
    {
        m_CombatZone = MonoSingleton<EnemySpawnManager>.Instance.GetCurrentCombatZone();
        m_TeleportToCenter = StartCoroutine(TeleportToCenter());
        // The boss cannot be touched or crowd-controlled and is made kinematic while on the
        // pillar; OnJestroPillarBreak undoes all three.
        IsUntouchable = true;
        IsImmuneToCrowdControl = true;
        GetComponent<Rigidbody>().isKinematic = true;
    }

    /// <summary>
    /// Teleport effects play at the start and the centre; the handle is cleared only after the
    /// extra one-second pause, which releases OnUpdatePillarAscension.
    /// </summary>
    protected IEnumerator TeleportToCenter()
    {
        PlayEnemyFX(m_Data.m_TeleportFX, transform.position, Vector3.forward, 2.0f);
        MonoSingleton<GameAudioManager>.Instance.Play3DSound("JestroFB_Ascention_TeleportStart_SFX", transform.position);
        yield return new WaitForSeconds(0.5f);

        transform.position = m_CombatZone.m_Center.transform.position;
        PlayEnemyFX(m_Data.m_TeleportFX, m_CombatZone.m_Center.transform.position, Vector3.forward, 2.0f);
        MonoSingleton<GameAudioManager>.Instance.Play3DSound("JestroFB_Ascention_TeleportEnd_SFX", m_CombatZone.m_Center.transform.position);
        yield return new WaitForSeconds(1f);
        m_TeleportToCenter = null;
    }

    protected void OnUpdatePillarAscension()
    {
        if (m_TeleportToCenter != null)
        {
            return;
        }

        // On the first update after the teleport, the boss snaps to the centre facing forward, and
        // the cast effects start with InvokePillar; m_MagicCircle being set keeps this block from
        // running again.
        if (m_MagicCircle == null)
        {
            transform.position = m_CombatZone.m_Center.transform.position;
            transform.forward = Vector3.forward;

            m_MagicCircle = PlayEnemyFX(m_Data.m_MagicRuneFX, transform.position, Vector3.forward, 0f, -1.0f);
            PlayEnemyFX(m_Data.m_MagicRuneGlowFX, transform.position, Vector3.forward, m_Data.m_PillarCastingTime, -1.0f);
            PlayEnemyFX(m_Data.m_CastFX, transform.position, Vector3.forward, m_Data.m_PillarCastingTime);

            MonoSingleton<GameAudioManager>.Instance.Play3DSound("JestroFB_Ascention_Casting_SFX", transform.position);
            mAnimator.SetTrigger("EruptingPillars");

            StartCoroutine(InvokePillar());
        }
        else if (m_JestroPillarSecureLocation != null)
        {
            if (m_JestroPillarSecureLocation.transform.position.y > 0f)
            {
                if (m_JestroPillarHitDetection)
                {
                    CheckPillarHitAt(m_JestroPillarSecureLocation.transform.position, m_JestroPillarHit);
                    m_JestroPillarHitDetection = false;
                }

                transform.position = m_JestroPillarSecureLocation.transform.position;
            }
        }
    }

    /// <summary>
    /// After the cast time, the rising pillar appears with three electric fissures, and two seconds
    /// later it is swapped for the real, invulnerable special pillar before the step completes.
    /// </summary>
    protected IEnumerator InvokePillar()
    {
        yield return new WaitForSeconds(m_Data.m_PillarCastingTime);
        mAnimator.SetBool("PillarAscending", true);
        m_CurrentAttackFX = PlayEnemyFX(m_Data.m_JestroPillarAppearFX, m_CombatZone.m_Center.transform.position, Vector3.forward, 0f);
        m_JestroPillarSecureLocation = m_CurrentAttackFX.GetComponentInChildren<BoxColliderDelegate>();
        m_JestroPillarHitDetection = true;


        PlayingFX fissure = PlayEnemyFX(m_Data.m_ThreeFissuresFX, m_CombatZone.m_Center.transform.position, Vector3.forward, m_Data.m_ElectricFissureDuration);
        EffectZone[] fissureZone = fissure.GetComponentsInChildren<EffectZone>();
        m_ElectricFissureHit.HitFX = m_Data.m_ElectricOrbImpact;
        m_ElectricFissureHit.FxPoolName = "CombatSpecific";

        // One damage-over-time data object is shared by every fissure zone of the effect.
        DamageOverTimeData fissureEffect = new DamageOverTimeData();

        fissureEffect.HitFrequency = m_Data.m_ElectricFissureDamageInterval;
        fissureEffect.m_StatusClass = typeof(DamageOverTimeEffect);
        fissureEffect.m_HitData = m_ElectricFissureHit;
        

        for (int i = 0; i < fissureZone.Length; i++)
        {
            fissureZone[i].AddStatus(fissureEffect);
        }

        MonoSingleton<GameAudioManager>.Instance.Play3DSound("JestroFB_Ascention_Pillar_SFX", transform.position);

        yield return new WaitForSeconds(PILLAR_ASCENT_ANIM_DURATION);

        m_CurrentAttackFX.AddToPool();
        // Clearing the secure location stops OnUpdatePillarAscension from moving the boss any
        // further.
        m_JestroPillarSecureLocation = null;
        m_JestroPillar = PlayEnemyFX(m_Data.m_JestroPillar, m_CombatZone.m_Center.transform.position, Vector3.forward, 0f).GetComponentInChildren<JestroFBSpecialPillar>();
        m_JestroPillar.m_IsInvulnerable = true;
        m_JestroPillar.SetEnemy(this);

        mAnimator.SetBool("PillarAscending", false);
        
        CompleteStep();
    }

    protected void OnEnterStoneCall()
    {
        mAnimator.SetTrigger("Summon");
    }
    /// <summary>
    /// Every stone minion is spawned in the first update and the step completes at once.
    /// </summary>
    protected void OnUpdateStoneCall()
    {
        int nbToSpawn = m_Data.m_StoneCallCountByPhase[(int)m_CurrentBossPhase];
        Vector3 pos = m_Target.transform.position;
        EEnemy type;
        Vector3 spawnPos;

        float incrementalAngle = 0.0f;
        // The angle step is in radians: 2π divided by the count. With 4 minions, the offsets from
        // the target are (0, r), (r, 0), (0, −r) and (−r, 0) on x and z. With a count of 0 the
        // step is infinite, but the loop never runs.
        float degreeIncrement = (Mathf.PI * 2.0f) / nbToSpawn;
        
        for(int i = 0; i < nbToSpawn; i++)
        {
            spawnPos = Vector3.zero;
            spawnPos.x = pos.x + m_Data.m_StoneCallSpawnRadius * Mathf.Sin(incrementalAngle);
            spawnPos.z = pos.z + m_Data.m_StoneCallSpawnRadius * Mathf.Cos(incrementalAngle);
            // Spawn height comes from the player spawn point plus 0.1, not from the target's
            // height.
            spawnPos.y = BelmeZa.MonoSingleton<CombatManager>.Instance.GetPlayerSpawnPoint().y + 0.1f;
			type = GetRandomSummon(m_Data.m_StoneCallData, m_Data.m_StoneCallTotalWeight);

			EnemyController enemy = BelmeZa.MonoSingleton<EnemySpawnManager>.Instance.CreateEnemy(type, spawnPos, null, EPowerColor.NONE, false, true, true, false);
            enemy.IsElite = false;

            // Each minion gets a gray stone armor with a duration of −1 that regenerates only in
            // phases whose flag is set.
            StoneArmorEffect se = enemy.AddStatusEffect<StoneArmorEffect>(EPowerColor.NONE, true);
            if(se != null)
            {
                StoneArmorEffectData stoneData = new StoneArmorEffectData();
                stoneData.m_Color = Color.gray;
                stoneData.m_Duration = -1f;
                stoneData.m_StatusClass = typeof(StoneArmorEffect);
                stoneData.m_IsRegenerating = m_Data.m_IsRegenerativeArmorByPhase[(int)m_CurrentBossPhase];
                se.Init(stoneData);

            }
            MonoSingleton<GameAudioManager>.Instance.Play3DSound("JestroFB_StoneCall_SFX", spawnPos);
			incrementalAngle += degreeIncrement;
        }
        CompleteStep();
    }
    /// <summary>
    /// The ray is charged at the shield bone for m_CosmicRayAnticipation seconds before it fires.
    /// </summary>
    protected void OnEnterCosmicRay()
    {
        mAnimator.SetBool("ShootCosmicRay", true);
        m_AttackTimer = 0f;

        m_CurrentAttackFX = PlayEnemyFX(m_Data.m_CosmicRayAccumulationFX, m_VisualReference.m_ShieldBone.position, Vector3.forward, m_Data.m_CosmicRayAnticipation);
        MonoSingleton<GameAudioManager>.Instance.Play3DSound("JestroFB_CosmicRay_Anticipation_SFX", m_VisualReference.m_ShieldBone.position);
    }

    protected void OnUpdateCosmicRay()
    {
        if (m_AttackTimer < m_Data.m_CosmicRayAnticipation)
        {
            m_AttackTimer += Time.deltaTime;
            m_CurrentAttackFX.transform.position = m_VisualReference.m_ShieldBone.position;
        }
        else if (m_CosmicRay == null)
        {
            PlayingFX ray = PlayEnemyFX(m_Data.m_CosmicRayFX, transform.position, Vector3.forward, m_Data.m_CosmicRayDuration);
            ray.OnAddedToPool += OnCosmicRayDone;
            m_CosmicRay = ray.GetComponentInChildren<JestroFBCosmicRay>();

            m_CosmicRay.m_StartRay.position = m_VisualReference.m_ShieldBone.position;
            m_CosmicRay.m_EndRay.position = transform.position;

            EffectZone damageRun = ray.GetComponentInChildren<EffectZone>();

            DamageOverTimeData rayDamage = new DamageOverTimeData();

            rayDamage.HitFrequency = m_Data.m_CosmicRayDamageInterval;
            rayDamage.m_StatusClass = typeof(DamageOverTimeEffect);
            rayDamage.m_HitData = m_CosmicRayHit;

            if (m_CosmicRaySFX != null)
            {
                m_CosmicRaySFX.Stop();
                m_CosmicRaySFX = null;
            }
            m_CosmicRaySFX = MonoSingleton<GameAudioManager>.Instance.Play2DSound("JestroFB_CosmicRay_SFX", 1f, 0f);
            m_CosmicRayExplosionSFX = MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent("JestroFB_CosmicRay_Explosion_SFX", m_CosmicRay.m_EndRay);

            damageRun.AddStatus(rayDamage);
        }
        else if (m_CosmicRayMoveCoroutine == null)
        {
            // Each frame the ray end covers deltaTime × speed of its remaining distance to the
            // target; at speed 2 and 60 fps that is about 3.3% of the gap per frame, so it trails
            // a moving target.
            m_CosmicRay.m_StartRay.position = m_VisualReference.m_ShieldBone.position;
            Vector3 move = m_Target.transform.position - m_CosmicRay.m_EndRay.position;
            Vector3 pos = m_CosmicRay.m_EndRay.position + move * Time.deltaTime * m_Data.m_CosmicRaySpeed;

            m_CosmicRay.m_EndRay.position = pos;
        }
    }

    /// <summary>
    /// Runs when the ray effect returns to the pool; both ray sounds stop and the attack completes.
    /// </summary>
    protected void OnCosmicRayDone(PlayingFX aRay)
    {
        if (m_CosmicRaySFX != null)
        {
            m_CosmicRaySFX.Stop();
            m_CosmicRaySFX = null;
        }

        if (m_CosmicRayExplosionSFX != null)
        {
            m_CosmicRayExplosionSFX.Stop();
            m_CosmicRayExplosionSFX = null;
        }
        aRay.OnAddedToPool -= OnCosmicRayDone;
        m_CosmicRay = null;
        mAnimator.SetBool("ShootCosmicRay", false);
        CompleteStep();
    }
    //###COLOSSUS CRUSH###//
    protected void OnEnterColossusCrush()
    {
        mAnimator.SetTrigger("Summon");
        m_AttackTimer = 0.0f;
        // The crush lands where the target stood when the attack began.
        m_CurrentAttackFX = PlayEnemyFX(m_Data.m_ColossusCrushFX, m_Target.transform.position, Vector3.forward, 2f);
        m_CurrentAttackFX.OnAddedToPool += OnColossusHandFXDone;
        MonoSingleton<GameAudioManager>.Instance.Play3DSound("JestroFB_ColossusCrush_SFX", m_Target.transform.position);
    }

    protected void OnUpdateColossusCrush()
    {
        m_AttackTimer++;
        // On exactly the 34th update, the hand's collision sampler is tested against the
        // controlled knight; the float timer only ever holds whole numbers, so the equality test
        // matches.
        if (m_AttackTimer == COLOSSUS_HAND_CRUSH_DELAY)
        {
            CollisionSampler zone = m_CurrentAttackFX.GetComponentInChildren<CollisionSampler>();
            KnightController knight = BelmeZa.MonoSingleton<CombatManager>.Instance.GetControlledKnight();
            MonoSingleton<GameAudioManager>.Instance.Play3DSound("JestroFB_ColossusCrush_Smash_SFX", zone.transform.position);
            if (zone.IsCollidingWith(knight.gameObject))
            {
                knight.ReceiveHit(m_ColossusCrushHit);

                ChangeGlobalSpeedEffect slow = knight.AddStatusEffect<ChangeGlobalSpeedEffect>(EPowerColor.NONE, false);
                if(slow != null)
                {
                    ChangeGlobalSpeedEffectData speedData = new ChangeGlobalSpeedEffectData();
                    // The slow is passed as a negative speed multiplier.
                    speedData.m_SpeedMultiplier = -m_Data.m_SlowEffect;
                    speedData.m_Duration = m_Data.m_SlowDuration;
                    speedData.m_Caster = this;
                    speedData.m_Icon = EFX.SLOW_ICON;
                    speedData.m_PoolName = "CombatSpecific";
                    speedData.m_StatusClass = typeof(ChangeGlobalSpeedEffect);
                    slow.Init(speedData);
                }
            }
        }
    }
    /// <summary>
    /// The step completes only when the hand effect is pooled, not when the crush lands.
    /// </summary>
    protected void OnColossusHandFXDone(PlayingFX aColossusHand)
    {
        aColossusHand.OnAddedToPool -= OnColossusHandFXDone;
        CompleteStep();
    }

    //###PILLAR_EXPOSURE###//
    protected void OnEnterPillarExposure()
    {
        m_AttackTimer = 0.0f;
        m_CurrentStepPhase = 0;
        PlayEnemyFX(m_Data.m_BannerFlammesFX, m_JestroPillar.transform.position, Vector3.forward, 1f);
        m_JestroPillar.OnPillarBreak += OnJestroPillarBreak;
        MonoSingleton<GameAudioManager>.Instance.Play3DSound("JestroFB_PillarExposure_SFX", m_JestroPillar.transform.position);
    }

    protected void OnUpdatePillarExposure()
    {
        m_AttackTimer += Time.deltaTime;

        switch(m_CurrentStepPhase)
        {
            // Sub-phase 0 dissolves the pillar for one second, then makes it breakable and hides
            // the magic circle.
            case 0:
                if (m_AttackTimer < EXPOSURE_ANIM_DURATION)
                {
                    m_JestroPillar.SetDissolveToEmpty(m_AttackTimer);
                }
                else
                {
                    m_JestroPillar.SetDissolveToEmpty(EXPOSURE_ANIM_DURATION);
                    m_JestroPillar.m_IsInvulnerable = false;
                    m_MagicCircle.gameObject.SetActive(false);
                    m_CurrentStepPhase++;
                }
                break;
            case 1:
                // Sub-phase 1 lasts the phase's exposure time; for an exposure of 5, the pillar
                // turns invulnerable again at 6 s into the attack.
                if (m_AttackTimer > m_Data.m_PillarExposureTimeByPhase[(int)m_CurrentBossPhase] + EXPOSURE_ANIM_DURATION)
                {
                    m_JestroPillar.m_IsInvulnerable = true;
                    m_MagicCircle.gameObject.SetActive(true);

                    MonoSingleton<GameAudioManager>.Instance.Play3DSound("JestroFB_PillarExposureMissed_SFX", m_JestroPillar.transform.position);

                    m_CurrentStepPhase++;
                }
                break;
            case 2:
                // Sub-phase 2 times the reappearance from the end of the exposure window; in the
                // example above it runs from 6 s to 7 s.
                float time = m_AttackTimer - (m_Data.m_PillarExposureTimeByPhase[(int)m_CurrentBossPhase] + EXPOSURE_ANIM_DURATION);
                if (time < EXPOSURE_ANIM_DURATION)
                {
                    m_JestroPillar.SetDissolveToFull(time);
                }
                else
                {
                    m_JestroPillar.SetDissolveToFull(EXPOSURE_ANIM_DURATION);
                    m_JestroPillar.OnPillarBreak -= OnJestroPillarBreak;
                    // A missed exposure jumps to the phase's configured attack index;
                    // m_IsStepCompleted is still false, so UpdateBossState starts that attack from
                    // idle with no wait.
                    m_CurrentAttackStep = m_Data.m_AttackPhases[(int)m_CurrentBossPhase].m_MissedExposureAttackIndex;
                    GoIdle();
                }
                break;
        }
    }

    /// <summary>
    /// A broken special pillar fades out, the magic circle is pooled, the boss gets physics and
    /// vulnerability back, and it falls into the fall state.
    /// </summary>
    protected void OnJestroPillarBreak(JestroFBPillar aPillar)
    {
        m_JestroPillar.OnPillarBreak -= OnJestroPillarBreak;
        MonoSingleton<GameAudioManager>.Instance.Play3DSound("JestroFB_PillarDestroyed_SFX", m_JestroPillar.transform.position);
        StartCoroutine(DestroyPillar(m_JestroPillar.GetComponentInParent<PlayingFX>()));
        m_MagicCircle.AddToPool();
        m_MagicCircle = null;

        GetComponent<Rigidbody>().isKinematic = false;
        IsImmuneToCrowdControl = false;
        IsUntouchable = false;

        mAnimator.SetBool("FallingFromPillar", true);
        ChangeState(ENEMY_STATE.FALL);
    }

    /// <summary>
    /// The base fall update is replaced; reaching the ground completes the current step.
    /// </summary>
    protected override void OnUpdateFall()
    {
        if(IsGrounded())
        {
            mAnimator.SetBool("FallingFromPillar", false);
            CompleteStep();
        }
    }

    protected void OnEnterJestroStunned()
    {
        // The timer counts down from the stun duration here, unlike the other attacks.
        m_AttackTimer = m_Data.m_DropStunDuration;

        m_FatigueOverHead = MonoSingleton<FXManager>.Instance.PlayFX(EFX.STUNNED_FX, m_VisualReference.OverheadTransform.position,
            Quaternion.identity.eulerAngles, m_Data.m_DropStunDuration, "CombatGeneric");

        // The stun effect is parented to the overhead point so it follows the boss.
        m_FatigueOverHead.transform.SetParent(m_VisualReference.OverheadTransform);
        m_StunSFX = MonoSingleton<GameAudioManager>.Instance.Play3DSound("JestroFB_Stun_SFX", transform.position);
    }

    protected void OnUpdateJestroStunned()
    {
        m_AttackTimer -= Time.deltaTime;

        if (m_AttackTimer < 0.0f)
        {
            // The stun effect is not pooled here; only the reference is dropped.
            m_FatigueOverHead = null;

            if (m_StunSFX != null)
            {
                m_StunSFX.Stop();
                m_StunSFX = null;
            }
            CompleteStep();
        }
    }

    //END OF STATES//

    private void CompleteStep()
    {
        m_AttackTimer = 0.0f;
        m_IsStepCompleted = true;
        GoIdle();
    }

    /// <summary>
    /// Returns true when it has just issued ChangeState to an attack; callers use false to decide
    /// whether to flee.
    /// </summary>
    private bool UpdateBossState()
    {
        if (HasTarget())
        {
            if (!mStateMachine.CompareState(FORBIDDEN_BOSS_STATE.POWER_ACTIVATION)
            || !mStateMachine.CompareState(JESTRO_FINAL_BATTLE_STATE.JESTRO_FORBIDDEN_POWER))
            {
                // After a phase change the sequence restarts at step 0 in the not-completed state,
                // so the first attack of the new phase starts at once.
                if (m_PhaseChanging)
                {
                    m_PhaseChanging = false;
                    m_CurrentAttackStep = 0;
                    m_IsStepCompleted = false;
                }

                if (m_IsStepCompleted)
                {
                    m_AttackTimer += Time.deltaTime;

                    // The wait time belongs to the step that just finished; only after it passes
                    // does the index advance, wrapping so a sequence of length 3 goes from step 2
                    // back to step 0.
                    if (m_Data.m_AttackPhases[(int)m_CurrentBossPhase].m_AttackSequence[m_CurrentAttackStep].m_WaitTime < m_AttackTimer)
                    {
                        m_CurrentAttackStep++;
                        m_CurrentAttackStep = m_CurrentAttackStep >= m_Data.m_AttackPhases[(int)m_CurrentBossPhase].m_AttackSequence.Length ? 0 : m_CurrentAttackStep;
                        m_IsStepCompleted = false;

                        ChangeState(m_Data.m_AttackPhases[(int)m_CurrentBossPhase].m_AttackSequence[m_CurrentAttackStep].m_AttackType);

                        return true;
                    }
                }
                else
                {
                    // A step not yet completed is started directly; this covers the very first
                    // attack, a phase change and a missed exposure.
                    ChangeState(m_Data.m_AttackPhases[(int)m_CurrentBossPhase].m_AttackSequence[m_CurrentAttackStep].m_AttackType);
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Knights within 3 units are hit and knocked back horizontally away from the combat zone
    /// centre; the impact effect is written onto the HitData passed in.
    /// </summary>
    private void CheckPillarHitAt(Vector3 aPillarPosition, HitData aDamage)
    {
        Collider[] characters = Physics.OverlapSphere(aPillarPosition, 3f, (int)LayerMaskConstants.KNIGHT);

        for(int i = 0; i < characters.Length; i++)
        {
            KnightController knight = characters[i].GetComponent<KnightController>();
            if(knight != null)
            {
                aDamage.HitFX = m_Data.m_ImpactLarge;
                aDamage.FxPoolName = "CombatSpecific";
                knight.ReceiveHit(aDamage);

                Vector3 KnockBackDirection = aPillarPosition - m_CombatZone.m_Center.position;
                KnockBackDirection.y = 0f;
                knight.KnockBack(KnockBackDirection, PILLAR_KNOCKBACK_STRENGHT);
            }
        }
    }

    /// <summary>
    /// Walks the list, subtracting each chance until the draw falls inside one; with chances [2, 3,
    /// 5] a draw of 4.2 becomes 2.2 after the first entry and selects the second. An empty list, or
    /// a draw that exceeds every remaining chance, returns EEnemy.NONE.
    /// </summary>
    private global::EEnemy GetRandomSummon(JestroFBData.Summon[] aSummonList, float aTotalChance)
    {
        float rand = Random.Range(0f, aTotalChance);
        for (int i = 0; i < aSummonList.Length; i++)
        {
            if (rand < aSummonList[i].m_SummonChance)
            {
                return aSummonList[i].m_SummonType;
            }
            rand -= aSummonList[i].m_SummonChance;
        }
        return global::EEnemy.NONE;
    }

    /// <summary>
    /// Keeps the pillar effect around for PILLAR_FADE_TIME seconds before returning it to the pool.
    /// </summary>
    private IEnumerator DestroyPillar(PlayingFX aPillar)
    {
        yield return new WaitForSeconds(PILLAR_FADE_TIME);
        aPillar.AddToPool();
    }

    private bool HasTarget()
    {
        // m_Target must be a KnightController whenever it is set, since the cast result is used
        // without a null check.
        return m_Target != null && !(m_Target as KnightController).IsDead();
    }

    protected void OnDestroy()
    {
        StopAllLoops();
        base.OnDestroy();
    }

    /// <summary>
    /// Only the storm-shield and cosmic-ray loops are stopped; the explosion and stun sounds are
    /// not stopped here.
    /// </summary>
    private void StopAllLoops()
    {
        if (m_StormShieldSFX != null)
        {
            m_StormShieldSFX.Stop();
            m_StormShieldSFX = null;
        }

        if (m_CosmicRaySFX != null)
        {
            m_CosmicRaySFX.Stop();
            m_CosmicRaySFX = null;
        }
    }
}
