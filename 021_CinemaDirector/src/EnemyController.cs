/*
 * Implements the shared behaviour of enemy characters on top of CharacterController. SetupEnemy
 * prepares a pooled instance: it loads data, computes level-based stats, collects dissolve and
 * glow materials and enters a vortex, zap or instant spawn state. Each Update then counts down
 * attack cooldowns, picks an attack and switches between moving and attacking toward m_Target,
 * which is chosen through CombatManager. Hits pass through CalculateDamageToReceive and
 * ReceiveHit, which can advance boss phases. GoKO drops loot or plays an outro cutscene, and a
 * death coroutine fades the materials and returns the object to the pool.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using BelmeZa;

/// <summary>
/// Abstract base for enemies; each subclass supplies CancelAttackForCutscene and handles the attack
/// states its enemy data names.
/// </summary>
public abstract class EnemyController : CharacterController
{
    #region Private Attributes

    /// <summary>
    /// Shader property name that is both the key into m_PropertyMaterial and the float written on
    /// each matching material.
    /// </summary>
    protected const string DISSOLVE_MATERIAL_PROPERTY_NAME = "_Dissolve";
    private const string GLOW_COLOR_MATERIAL_PROPERTY_NAME = "_GlowColor";

    /// <summary>
    /// One cached one-second wait, reused by KillY on every poll instead of creating a new yield
    /// instruction each second.
    /// </summary>
    private WaitForSeconds mWaitForASecond = new WaitForSeconds(1);

    protected const string DAMAGE_STAT_NAME = "Damage";
    protected const string HP_STAT_NAME = "HP";
    protected const string DEFENSE_STAT_NAME = "Defense";

    /// <summary>
    /// GetEnemyStat multiplies every stat by this in mech missions, so a stat of 30 becomes 150.
    /// </summary>
    protected const int MECH_MISSION_STAT_MULTIPLIER = 5;

    protected bool m_IsElite = false;
	/// <summary>
	/// Set for enemies summoned by a power. Such an enemy counts as an ally, registers through
	/// RegisterEnemyAsAlly, drops no memory bits in GoKO and gets no challenge health bonus.
	/// </summary>
	public bool m_isCreatedByPower = false;
    /// <summary>
    /// When true, MeleeHit keeps whatever HitLayer was assigned from outside, and IsAlly reports
    /// true; InitEnemyStats clears it on each setup.
    /// </summary>
    public bool m_IsOverridingHitLayer = false;
    public EPowerColor m_PowerColorAffiliation = EPowerColor.NONE;
    public List<EElement> m_PowerElement;

    /// <summary>
    /// Invoked by GoKO just before a boss outro cutscene starts; subclasses assign it.
    /// </summary>
    protected Action m_OnBossOutroCutsceneStart;
    #endregion

    #region ENEMY ELITE DATA
    /// <summary>
    /// These are used as multipliers, not added percentages: IsElite sets HP to base HP times
    /// EliteHealthBonusPercent (100 with 1.5 gives 150), and zero leaves HP and attack at their
    /// base values. The size value becomes the uniform scale.
    /// </summary>
    public float EliteHealthBonusPercent = 0;
    public float EliteAttackBonusPercent = 0;
    public float EliteSizeBonusPercent = 0;
    /// <summary>
    /// Multiplies the data's damage reduction fraction when the enemy becomes elite, e.g. 0.2 times
    /// 1.5 gives 0.3.
    /// </summary>
    public float m_EliteDamageReductionPercentMultiplier = 0;
    #endregion

    /// <summary>
    /// Death effect. When it is already set, PlayDeathBurnFX reattaches it instead of spawning a
    /// new one; ReturnToPool and OnEnterPool clear it.
    /// </summary>
    public PlayingFX m_EnemyDeathFX;
    /// <summary>
    /// Enemy kind set by SetupEnemy; values above 99 are what IsRockTexture and the spawn code
    /// treat as rock-textured.
    /// </summary>
    protected EEnemy mEnemyType;
    protected bool mIsMoving = false;

    /// <summary>
    /// Cleared through SetTargetable(false) to hide the enemy from targeting; OnEnterPool sets it
    /// back to true.
    /// </summary>
    protected bool m_IsTargetable = true;

    
    /// <summary>
    /// Backing field for FightTimer; GoKO saves it in whole milliseconds as a gauntlet boss score.
    /// </summary>
    private TimeSpan m_FightTimer;

    protected Vector3 mFleeDirection;
    /// <summary>
    /// Seconds left during which a cornered enemy heads for the screen centre with knight
    /// collisions ignored; direction is not recomputed while it is above zero.
    /// </summary>
    protected float mIgnoreKnightCountdown;
    /// <summary>
    /// Seconds left before the flee direction is recomputed after sliding along an arena limit.
    /// </summary>
    protected float mAvoidingObstacleCountdown;
    protected float mAvoidanceDir;
    protected float m_FleeRange;
    /// <summary>
    /// Flee ends once the target is at least 7.5 units away; the comparison uses squared distance,
    /// so no square root is needed.
    /// </summary>
    protected float m_FleeRange_squared = Mathf.Pow(7.5f, 2);
    /// <summary>
    /// Longest time in seconds a single flee may last before OnUpdateFlee stops it.
    /// </summary>
    protected float m_FleeMaxDuration = 3f;
    /// <summary>
    /// Radius of the sphere casts that detect arena limits while fleeing.
    /// </summary>
    protected float m_ColliderWidth = 0.60f;
    /// <summary>
    /// Chooses which way to slide along a wall. Any value other than the two rotations picks the
    /// tangent closer to the current flee direction.
    /// </summary>
    protected EFleeDirection m_FleeDirection;

    /// <summary>
    /// When false, GetHurt plays the hurt animation and hit sound without leaving the current
    /// state.
    /// </summary>
    protected bool mUseHurtState = true;
    /// <summary>
    /// Dissolve units removed per second in PlayDeathBurnFX; at 1.5, going from 1 to below -1 takes
    /// about 1.33 seconds. Zero skips the fade.
    /// </summary>
    protected float m_DissolveSpeed = 1.5f;
    /// <summary>
    /// Bounds for the _Dissolve shader value: SetupEnemy starts materials at the maximum and the
    /// spawn states lerp them down to the minimum.
    /// </summary>
    protected float m_MaxDissolveValue = 1;
    protected float m_MinDissolveValue = -1;

    /// <summary>
    /// Sentinel meaning no attack is selected; also the "no override" value for
    /// m_NextAttackOverride.
    /// </summary>
    protected const int ATTACK_NONE = -1;
    /// <summary>
    /// Index into the enemy data's attack list. While it is set, ChooseNextAttack keeps it and
    /// UpdateCooldowns leaves its timer alone; entering IDLE clears it.
    /// </summary>
    protected int m_CurrentAttack = ATTACK_NONE;
    /// <summary>
    /// Attack index forced by a phase change. ChooseNextAttack takes it once, ahead of normal
    /// selection, then resets it.
    /// </summary>
    private int m_NextAttackOverride = ATTACK_NONE;
    /// <summary>
    /// Remaining flee time; OnUpdateFlee stops fleeing once it goes below zero.
    /// </summary>
    protected float m_FleeCurrentTimer;
    /// <summary>
    /// Red circle effect for elites and bosses; RemoveRedCircle divides its scaling back out before
    /// returning it to the pool.
    /// </summary>
    protected PlayingFX mEliteFX;
    /// <summary>
    /// Chosen in SetupEnemy from the slow-spawn flag and texture kind. OnEnterSpawning calls
    /// StartCombat itself only for vortex and zap spawns.
    /// </summary>
    private SPAWN_TYPE m_SpawnType;

    /// <summary>
    /// Resistance saved by SetUnStaggerable or SetVulnerable before they override it, so
    /// SetStaggerable or RemoveVulnerable can put it back.
    /// </summary>
    private EHitStrength m_InitialHitStrenghtResistance;
    /// <summary>
    /// Hit sound still playing. A new hit stops it, and HitSoundCallback clears it when it
    /// finishes.
    /// </summary>
    private AudioObject m_HitSFX;
    /// <summary>
    /// Set when the outro cutscene starts; GoKO skips the cutscene-or-KO branch while it is set.
    /// </summary>
    private bool m_OutroPlaying;
    /// <summary>
    /// Prevents GoKO from dropping memory bits twice; SetupEnemy clears it for each spawn.
    /// </summary>
    private bool m_LootDropped;
    /// <summary>
    /// Passed to the loot drop as the try-it flag; exposed through DropMemoryBitsInTryIt.
    /// </summary>
    private bool m_DropInTryIt;

    /// <summary>
    /// Local Y of the visual at the start of a zap spawn: one unit deeper than the collider height,
    /// so height 2 gives -3.
    /// </summary>
    private float m_BurrowDepth = 0f;
    /// <summary>
    /// Particle scale factors for spawn effects by enemy size; GetSize maps the data's size class
    /// to one of them.
    /// </summary>
    const float BIG_ENEMY_VORTEX_SPAWNING_SIZE = 2;
    const float MEDIUM_ENEMY_VORTEX_SPAWNING_SIZE = 1.5f;
    const float NORMAL_ENEMY_VORTEX_SPAWNING_SIZE = 1;

    /// <summary>
    /// Multiplier on one full turn per second, so the visual spins 360 × 30 = 10800 degrees per
    /// second while rising out of the ground.
    /// </summary>
    const float UNBURROW_ROTATE_SPEED = 30f;
    const int CORRUPTED_ENEMY_INDEX = 129;

    /// <summary>
    /// Materials per shader property name, rebuilt from the visual's renderers in SetupEnemy after
    /// clearing, so reuse from the pool does not pile up entries. The setters below do nothing for
    /// a property no material has.
    /// </summary>
    protected Dictionary<string, List<Material>> m_PropertyMaterial = new Dictionary<string, List<Material>>();

    /// <summary>
    /// Effects started through PlayEnemyFX that are still live. OnFXPooled removes each one as it
    /// returns to the pool; CleanLocalFXList fades the rest on death.
    /// </summary>
    private List<PlayingFX> m_PlayedFXList = new List<PlayingFX>();

    /// <summary>
    /// Drop chance and min/max counts, copied from enemy data in InitEnemyStats and handed to the
    /// loot drop.
    /// </summary>
    private LootStats m_LootStats = new LootStats();

    /// <summary>
    /// Raised with this enemy when it leaves the FALL state.
    /// </summary>
    public event Action<EnemyController> OnLanding;
	/// <summary>
	/// Raised from OnEnterKO through SpawnBlueprint when anything is subscribed.
	/// </summary>
	public event Action m_SpawnBlueprint;

    /// <summary>
    /// Layer mask for melee hits; MeleeHit recomputes it unless m_IsOverridingHitLayer is set.
    /// </summary>
    private LayerMaskConstants m_HitLayer;

    /// <summary>
    /// Characters passed as exclusions when an ally picks a random enemy; InitEnemyStats adds this
    /// enemy itself.
    /// </summary>
    private List<CharacterController> m_ExceptedTarget = new List<CharacterController>();

    /// <summary>
    /// Index into the enemy data's phase list; CheckNextPhase advances it and OnExitPool resets it
    /// to 0.
    /// </summary>
    protected int m_CurrentPhase = 0;

    /// <summary>
    /// While set, the enemy is kinematic, has no active collider, is untargetable, and ChangeState
    /// only accepts states in m_AllowedPillarState.
    /// </summary>
    protected bool m_IsOnPillar = false;
    protected List<Enum> m_AllowedPillarState = new List<Enum>();

    /// <summary>
    /// Called in GoKO before the outro cutscene or KO, so the subclass can stop any attack in
    /// progress.
    /// </summary>
    protected abstract void CancelAttackForCutscene();

    /// <summary>
    /// Registers the enemy-only state handlers on top of the base ones. Flee and fall run their
    /// per-step logic in the FixedUpdate slot because they move the rigidbody; CROWD_CONTROLLED has
    /// only an update handler.
    /// </summary>
    protected override void InitStateMachine()
    {
        base.InitStateMachine();
        mStateMachine.AddState(ENEMY_STATE.VORTEXSPAWNING, StateMachineGame.TypeActionState.OnEnter, OnEnterVortexSpawning);
        mStateMachine.AddState(ENEMY_STATE.VORTEXSPAWNING, StateMachineGame.TypeActionState.Update, OnUpdateVortexSpawning);
        mStateMachine.AddState(ENEMY_STATE.VORTEXSPAWNING, StateMachineGame.TypeActionState.OnExit, OnExitVortexSpawning);

        mStateMachine.AddState(ENEMY_STATE.ZAP_SPAWNING, StateMachineGame.TypeActionState.OnEnter, OnEnterZapSpawning);
        mStateMachine.AddState(ENEMY_STATE.ZAP_SPAWNING, StateMachineGame.TypeActionState.Update, OnUpdateZapSpawning);
        mStateMachine.AddState(ENEMY_STATE.ZAP_SPAWNING, StateMachineGame.TypeActionState.OnExit, OnExitZapSpawning);

        mStateMachine.AddState(ENEMY_STATE.SPAWNING, StateMachineGame.TypeActionState.OnEnter, OnEnterSpawning);
        mStateMachine.AddState(ENEMY_STATE.SPAWNING, StateMachineGame.TypeActionState.OnExit, OnExitSpawning);

        mStateMachine.AddState(ENEMY_STATE.HURT, StateMachineGame.TypeActionState.OnEnter, OnEnterHurt);
        mStateMachine.AddState(ENEMY_STATE.HURT, StateMachineGame.TypeActionState.Update, OnUpdateHurt);
        mStateMachine.AddState(ENEMY_STATE.HURT, StateMachineGame.TypeActionState.OnExit, OnExitHurt);

        mStateMachine.AddState(ENEMY_STATE.CROWD_CONTROLLED, StateMachineGame.TypeActionState.Update, OnUpdateCrowdControlled);

        mStateMachine.AddState(ENEMY_STATE.KO, StateMachineGame.TypeActionState.OnEnter, OnEnterKO);
        mStateMachine.AddState(ENEMY_STATE.KO, StateMachineGame.TypeActionState.Update, OnUpdateKO);
        mStateMachine.AddState(ENEMY_STATE.KO, StateMachineGame.TypeActionState.OnExit, OnExitKO);

        mStateMachine.AddState(ENEMY_STATE.FLEE, StateMachineGame.TypeActionState.OnEnter, OnEnterFlee);
        mStateMachine.AddState(ENEMY_STATE.FLEE, StateMachineGame.TypeActionState.FixedUpdate, OnUpdateFlee);
        mStateMachine.AddState(ENEMY_STATE.FLEE, StateMachineGame.TypeActionState.OnExit, OnExitFlee);

        mStateMachine.AddState(ENEMY_STATE.FALL, StateMachineGame.TypeActionState.OnEnter, OnEnterFall);
        mStateMachine.AddState(ENEMY_STATE.FALL, StateMachineGame.TypeActionState.FixedUpdate, OnUpdateFall);
        mStateMachine.AddState(ENEMY_STATE.FALL, StateMachineGame.TypeActionState.OnExit, OnExitFall);

        // IDLE is the only state a pillar-bound enemy may enter unless a subclass adds more.
        m_AllowedPillarState.Add(CHARACTER_STATE.IDLE);
    }

    /// <summary>
    /// Per frame, while not paused and not in SPAWNING: counts down cooldowns, selects an attack
    /// and, only from IDLE or MOVE, moves toward it or starts it. Then retargets when a non-power
    /// enemy's target was deactivated, or when an ally's target is missing or dead, before running
    /// the base update.
    /// </summary>
    protected override void Update()
    {
        if (m_IsPaused == false && mStateMachine.CompareState(ENEMY_STATE.SPAWNING) == false)
        {
            UpdateCooldowns();
            // Enemies with no attacks in their data skip selection, so CheckNextState never
            // indexes an empty attack list.
            if (GetEnemyData().m_Attack.Count > 0)
            {
                ChooseNextAttack();
                if (mStateMachine.CompareState(CHARACTER_STATE.IDLE) || mStateMachine.CompareState(CHARACTER_STATE.MOVE))
                {
                    CheckNextState();
                }
            }
        }

        // Power-created enemies skip this branch and fall through to the ally check below.
        if (m_Target != null && !m_Target.gameObject.activeSelf && !m_isCreatedByPower)
        {
            if (CombatManager.Instance.MissionData == null)
            {
                // Without mission data the base update is skipped for this frame too.
                return;
            }
            
            if (CombatManager.Instance.MissionData.BattleType == EBattleType.ARENA)
            {
                UpdateArenaTarget();
            }
            else
            {
                UpdateTarget();
            }
        }
        else if (IsAlly())
        {
            if(m_Target == null || m_Target.IsDead())
            {
                // Allies pick a random enemy, passing m_ExceptedTarget as the exclusion list.
                m_Target = CombatEnemyUtil.GetRandomEnemy(m_ExceptedTarget);
            }
        }
		
        base.Update();
    }

    /// <summary>
    /// Subclasses return their intro sound; the base plays none.
    /// </summary>
    public virtual AudioObject PlayIntroSound()
    {
        return null;
    }

    /// <summary>
    /// Counts each attack's cooldown down by the frame time, except the attack in use, whose timer
    /// was reset when it started. Values can go below zero; anything at or below zero counts as
    /// ready in ChooseNextAttack.
    /// </summary>
    protected virtual void UpdateCooldowns()
    {
        EnemyData lEnemyData = GetEnemyData();
        for (int i = 0; i < lEnemyData.m_Attack.Count; i++)
        {
            if (m_CurrentAttack == i)
            {
                continue;
            }
            lEnemyData.m_Attack[i].m_CurrentCooldown -= Time.deltaTime;
        }
    }

    /// <summary>
    /// Puts every attack on its full cooldown; StartCombat calls it, so a freshly started enemy
    /// waits before its first attack.
    /// </summary>
    private void ResetCooldowns()
    {
        EnemyData lEnemyData = GetEnemyData();
        for (int i = 0; i < lEnemyData.m_Attack.Count; i++)
        {
            lEnemyData.m_Attack[i].m_CurrentCooldown = lEnemyData.m_Attack[i].m_CooldownDuration;
        }
    }

    private void AttackDone()
    {
        m_CurrentAttack = ATTACK_NONE;
    }

    /// <summary>
    /// Keeps an attack already chosen, then takes a pending phase override, and otherwise picks the
    /// attack with the longest cooldown duration among those allowed in this phase, off cooldown
    /// and, if required, in range. The comparison is strict, so ties go to the later index: ready
    /// durations 2, 5, 5 select index 2. If none qualify, m_CurrentAttack stays ATTACK_NONE.
    /// </summary>
    private void ChooseNextAttack()
    {
        if (m_CurrentAttack != ATTACK_NONE)
        {
            return;
        }

        if (m_NextAttackOverride != ATTACK_NONE)
        {
            m_CurrentAttack = m_NextAttackOverride;
            m_NextAttackOverride = ATTACK_NONE;
            return;
        }

        float lLongestCoolDown = 0f;
        EnemyData lEnemyData = GetEnemyData();

        for (int i = 0; i < lEnemyData.m_Attack.Count; i++)
        {
            // With no phases defined every attack is allowed; otherwise the current phase lists
            // the allowed attack indices.
            if((lEnemyData.m_Phase.Count > 0) && (!lEnemyData.m_Phase[m_CurrentPhase].m_Attack.Contains(i)))
            {
                continue;
            }
            
            if (lEnemyData.m_Attack[i].m_CurrentCooldown > 0f)
            {
                continue;
            }

            if (lEnemyData.m_Attack[i].m_AttackOnlyIfInRange && !CheckAttackRange(i))
            {
                continue;
            }

            if (lEnemyData.m_Attack[i].m_CooldownDuration < lLongestCoolDown)
            {
                continue;
            }

            lLongestCoolDown = lEnemyData.m_Attack[i].m_CooldownDuration;
            m_CurrentAttack = i;
        }
    }

    /// <summary>
    /// True when the target is strictly closer than the attack's max distance, compared in squared
    /// units: max 3 at 2.9 away gives 8.41 &lt; 9. No target means out of range.
    /// </summary>
    protected bool CheckAttackRange(int aAttackIndex)
    {
        if (m_Target == null)
        {
            return false;
        }
        EnemyData lEnemyData = GetEnemyData();
        return ((transform.position - m_Target.transform.position).sqrMagnitude < lEnemyData.m_Attack[aAttackIndex].m_MaxDistance * lEnemyData.m_Attack[aAttackIndex].m_MaxDistance);
    }

    /// <summary>
    /// Turns the chosen attack into a state change. Out of range, the enemy switches to MOVE; in
    /// range, it restarts that attack's cooldown and enters the attack's state. It returns early
    /// when no attack is chosen or its state is already active, so the cooldown is reset once per
    /// start.
    /// </summary>
    protected void CheckNextState()
    {
        EnemyData lEnemyData = GetEnemyData();
        if (m_CurrentAttack == ATTACK_NONE || mStateMachine.CompareState((ENEMY_STATE)lEnemyData.m_Attack[m_CurrentAttack].m_AttackState))
        {
            return;
        }

        if (!CheckAttackRange(m_CurrentAttack))
        {
            ChangeState(CHARACTER_STATE.MOVE);
            return;
        }

        lEnemyData.m_Attack[m_CurrentAttack].m_CurrentCooldown = lEnemyData.m_Attack[m_CurrentAttack].m_CooldownDuration;
        ChangeState((ENEMY_STATE)lEnemyData.m_Attack[m_CurrentAttack].m_AttackState);
    }

    /// <summary>
    /// Enters the next phase once HPPercentage is strictly below its threshold, queues that phase's
    /// entry attack when it is non-negative, and recurses so one large hit can cross several
    /// thresholds. With thresholds 100, 60, 30 and HP falling from 70 to 25, phases 1 and 2 are
    /// entered and phase 2's entry attack wins. SwitchPhase runs once per phase crossed, after the
    /// recursion, so every call sees the final phase.
    /// </summary>
    protected void CheckNextPhase()
    {
        EnemyData lEnemyData = GetEnemyData();
        // Stops at the last phase, and also when no phases exist, since 0 >= -1.
        if(m_CurrentPhase >= lEnemyData.m_Phase.Count - 1)
        {
            return;
        }

        int lNextPhase = m_CurrentPhase + 1;
        if( HPPercentage < lEnemyData.m_Phase[lNextPhase].m_HealthPercentage)
        {
            m_CurrentPhase = lNextPhase;
            int lAttackNumber = lEnemyData.m_Phase[lNextPhase].m_EnterPhaseAttack;
            if (lAttackNumber >= 0)
            {
                m_NextAttackOverride = lAttackNumber;
            }
            // Check next phase is also reached if multiple phases should be simultaneously entered due to rapid health decay 
            CheckNextPhase();

            if (IsBoss)
            {
                SwitchPhase();
            }
        }
    }

    /// <summary>
    /// Hook for bosses, called from CheckNextPhase.
    /// </summary>
    protected virtual void SwitchPhase()
    {
        return;
    }

    /// <summary>
    /// Hides or shows by toggling every child renderer instead of deactivating the object, so its
    /// scripts and coroutines keep running while invisible. The object is activated in both cases;
    /// repeating the current value returns early.
    /// </summary>
    public override void SetVisible(bool aValue, bool aSelectedVFX = false)
    {
        if (m_IsVisible == aValue)
        {
            return;
        }
        m_IsVisible = aValue;

        gameObject.SetActive(true);

        Renderer[] lRenderers = GetComponentsInChildren<Renderer>();
        for (int i = lRenderers.Length - 1; i >= 0; --i)
        {
            lRenderers[i].enabled = aValue;
        }
    }

    /// <summary>
    /// Maps the data's size class to a spawn effect scale of 1, 1.5 or 2; any other size gives 0.
    /// </summary>
    private float GetSize()
    {
        switch (GetEnemyData().m_EnemySize)
        {
            case EEnemySize.NORMAL:
                return NORMAL_ENEMY_VORTEX_SPAWNING_SIZE;
            case EEnemySize.MEDIUM:
                return MEDIUM_ENEMY_VORTEX_SPAWNING_SIZE;
            case EEnemySize.BIG:
                return BIG_ENEMY_VORTEX_SPAWNING_SIZE;
        }
        return 0f;
    }

    /// <summary>
    /// Entering IDLE ends the current attack, letting ChooseNextAttack pick a new one.
    /// </summary>
    protected override void OnEnterIdle()
    {
        base.OnEnterIdle();
        AttackDone();
    }

    /// <summary>
    /// Idle checks each update whether the enemy has lost the ground and should fall.
    /// </summary>
    protected override void OnUpdateIdle()
    {
        base.OnUpdateIdle();
        CheckFall();
    }

    /// <summary>
    /// Horizontal velocity is direction times data move force times current move speed times the
    /// fixed step: direction (1,0,0), force 100, speed 1 and step 0.02 give x = 2. The rigidbody's
    /// vertical velocity is kept, so gravity is not overwritten.
    /// </summary>
    protected override Vector3 ComputeNextVelocity(Vector3 aDirection)
    {
        var lNextVelocity = aDirection * GetEnemyData().MoveForce * GetMoveSpeed() * Time.fixedDeltaTime;
        lNextVelocity.y = m_RigidBody.velocity.y;
        return lNextVelocity;
    }

    /// <summary>
    /// Registers with CombatManager (as an ally when power-created), plays the spawn telegraph
    /// scaled to the enemy's size and the named spawn sound, then hides the renderers until the
    /// state exits.
    /// </summary>
    protected virtual void OnEnterVortexSpawning()
    {
        if (m_isCreatedByPower)
        {
            CombatManager.Instance.RegisterEnemyAsAlly(this, true, false);
        }
        else
        {
            CombatManager.Instance.RegisterEnemy(this);
        }
        
        Rigidbody lRigidBody = GetComponent<Rigidbody>();

        PlayingFX lFx = PlayEnemyFX(FXToRDataMapper.GetValue(EFX.SPAWN_TELEGRAPH), transform.position, Vector3.zero, 2.5f, -1, "CombatGeneric", true);
        if(lFx != null)
        {
            FXManager.Instance.ScaleParticlesFX(lFx.gameObject, GetSize());
            // The effect comes from a shared pool, so SpawnFXPooled undoes the size scaling when
            // it goes back.
            lFx.OnAddedToPool += SpawnFXPooled;
        }
        GameAudioManager.Instance.Play3DSound(GetEnemyData().Name + "_Spawning_SFX", transform.position, 0f, 500f);
        SetVisible(false);
    }

    /// <summary>
    /// Unhooks itself and scales the pooled effect by the inverse of the spawn size, e.g. 1 / 1.5
    /// for a medium enemy.
    /// </summary>
    private void SpawnFXPooled(PlayingFX aFX)
    {
        aFX.OnAddedToPool -= SpawnFXPooled;
        FXManager.Instance.ScaleParticlesFX(aFX.gameObject, 1 / GetSize());
    }

    /// <summary>
    /// During the spawning wait, rock-textured enemies lerp dissolve from max to min by elapsed
    /// fraction: a 2 s wait at 0.5 s gives Lerp(1, -1, 0.25) = 0.5. After the wait the enemy enters
    /// SPAWNING.
    /// </summary>
    protected void OnUpdateVortexSpawning()
    {
        if (mStateMachine.StateTimer < GetEnemyData().m_SpawningWaitingTime)
        {
            if((int)mEnemyType > 99)
            {
                float lDissolve = Mathf.Lerp(m_MaxDissolveValue, m_MinDissolveValue, mStateMachine.StateTimer / GetEnemyData().m_SpawningWaitingTime);
                SetDissolveValue(lDissolve);
            }
        }
        else
        {
            ChangeState(ENEMY_STATE.SPAWNING);
        }
    }

    /// <summary>
    /// Shows the renderers hidden on entry.
    /// </summary>
    protected void OnExitVortexSpawning()
    {
        Rigidbody lRigidBody = GetComponent<Rigidbody>();

        SetVisible(true);
    }

    /// <summary>
    /// Registers the enemy, makes it invincible and immune to status effects while it rises, sinks
    /// the visual below its root, and starts the ground shake, spawn sound and lightning effect.
    /// </summary>
    protected void OnEnterZapSpawning()
    {
        CombatManager.Instance.RegisterEnemy(this);

        IsInvincible = true;
        IsImmuneToStatusEffect = true;
        Rigidbody lRigidBody = GetComponent<Rigidbody>();

        m_BurrowDepth = -(GetHeight() + 1);
        VisualTransform.localPosition = new Vector3(VisualTransform.localPosition.x, m_BurrowDepth, VisualTransform.localPosition.z);

        GroundShake(GetEnemyData().m_SpawningWaitingTime);
        GameAudioManager.Instance.Play3DSound(GetEnemyData().Name + "_Spawning_SFX", transform.position, 0f, 500f);
        PlayingFX lFx = PlayEnemyFX(FXToRDataMapper.GetValue(EFX.ENEMY_SPAWN_LIGHTNING), transform.position, Vector3.zero, 2.5f, MEDIUM_ENEMY_VORTEX_SPAWNING_SIZE, "CombatGeneric", true);
        if (lFx != null)
        {
            FXManager.Instance.ScaleParticlesFX(lFx.gameObject, GetSize());
            lFx.OnAddedToPool += SpawnFXPooled;
        }
    }

    /// <summary>
    /// Over the wait, raises the visual from the burrow depth to 0, spins it and lerps dissolve
    /// from max to min. With depth -3 and a 2 s wait, at 1 s the visual is at -1.5 and dissolve is
    /// 0. Afterwards it pins dissolve at the minimum and enters SPAWNING.
    /// </summary>
    protected void OnUpdateZapSpawning()
    {
        if (mStateMachine.StateTimer < GetEnemyData().m_SpawningWaitingTime)
        {
            float lCurrentPos = Mathf.Lerp(m_BurrowDepth, 0f, mStateMachine.StateTimer / GetEnemyData().m_SpawningWaitingTime);
            float lDissolve = Mathf.Lerp(m_MaxDissolveValue, m_MinDissolveValue, mStateMachine.StateTimer / GetEnemyData().m_SpawningWaitingTime);
            VisualTransform.localPosition = new Vector3(VisualTransform.localPosition.x, lCurrentPos, VisualTransform.localPosition.z);
            VisualTransform.Rotate(Vector3.up, 360f * Time.deltaTime * UNBURROW_ROTATE_SPEED);

            SetDissolveValue(lDissolve);
        }
        else
        {
            SetDissolveValue(m_MinDissolveValue);
            ChangeState(ENEMY_STATE.SPAWNING);
        }
    }

    /// <summary>
    /// Restores local height 0, clears the spawn invincibility and immunity and pins dissolve at
    /// the minimum, even when the state is left before the wait ends.
    /// </summary>
    protected void OnExitZapSpawning()
    {
        VisualTransform.localPosition = new Vector3(VisualTransform.localPosition.x, 0f, VisualTransform.localPosition.z);
        IsInvincible = false;
        IsImmuneToStatusEffect = false;
        SetDissolveValue(m_MinDissolveValue);
        Rigidbody lRigidBody = GetComponent<Rigidbody>();
    }

    /// <summary>
    /// Enemies that spawn while the battle is paused start paused. Rock-textured enemies are pinned
    /// to the minimum dissolve value. Vortex and zap spawns start combat here.
    /// </summary>
    protected virtual void OnEnterSpawning()
    {
        if (CombatManager.Instance.IsBattlePaused())
        {
            SetPaused(true);
        }
        if ((int)mEnemyType > 99)
        {
            SetDissolveValue(m_MinDissolveValue);
        }
        if (m_SpawnType != SPAWN_TYPE.INSTANT_SPAWN)
        {
            StartCombat();
        }
    }

    /// <summary>
    /// Registers with CombatManager when SPAWNING ends, as an ally when power-created.
    /// </summary>
    protected virtual void OnExitSpawning()
    {
        if (m_isCreatedByPower)
        {
            CombatManager.Instance.RegisterEnemyAsAlly(this, true, false);
        }
        else
        {
            CombatManager.Instance.RegisterEnemy(this);
        }
    }

    /// <summary>
    /// Only fires the animation trigger; HurtDone returns the enemy to IDLE.
    /// </summary>
    protected virtual void OnEnterHurt()
    {
        mAnimator.SetTrigger("Hurt");
    }

    /// <summary>
    /// Ends the hurt reaction by returning to IDLE.
    /// </summary>
    protected virtual void HurtDone()
    {
        ChangeState(CHARACTER_STATE.IDLE);
    }

    protected virtual void OnUpdateHurt()
    { }

    protected virtual void OnExitHurt()
    { }

    /// <summary>
    /// Ignores hits once KO. Stops a hit sound still playing, shakes the enemy, applies the hit
    /// through the base, then checks whether the new HP crosses a phase threshold.
    /// </summary>
    public override void ReceiveHit(HitData aHitData)
    {
        if (CompareState(ENEMY_STATE.KO))
        {
            return;
        }

		if(m_HitSFX != null && m_HitSFX.IsPlaying())
        {
            m_HitSFX.Stop();
        }

        Shake(0.2f, 1f, 8f);

        base.ReceiveHit(aHitData);
        CheckNextPhase();
    }

    /// <summary>
    /// Builds damage in stages and rounds once at the end. First hitter multipliers: combo
    /// finisher, crit or charge for knights, dash or shockwave for mechs. Then flat bonus plus
    /// capped received multiplier, then the damage reduction for knight or mech hits, then the
    /// element modifier. Example: 100 with crit 1.5 and crit modifier 1.2 gives 180; flat 0 and
    /// multiplier 1 keep 180; reduction 0.25 gives 135; element modifier 1.2 gives 162.
    /// </summary>
    public override int CalculateDamageToReceive(HitData aHitData)
    {
        // While any shield hits remain, the hit deals no damage.
        if(mAmountOfHitToShield.GetRealValue() > 0)
        {
            return 0;
        }

        float lTotalDamage = aHitData.Damage;
        LogDamage("totalDamage Received: " + lTotalDamage);

        if (aHitData.Hitter is KnightController)
        {
            KnightController lKnightController = (aHitData.Hitter as KnightController);
            KnightData lKnightData = lKnightController.GetKnightData();
            if (aHitData.IsComboFinalHit)
            {
                lTotalDamage = lTotalDamage * lKnightData.ComboLastHitAttackMultiplier;
                LogDamage("totalDamage: " + lTotalDamage + " *knightData.ComboLastHitAttackMultiplier: " + lKnightData.ComboLastHitAttackMultiplier);
            }

            // Crit multipliers only apply to uncharged hits; charged hits take the charge
            // multiplier and the per-hit charge reduction instead.
            if (aHitData.IsCrit && !aHitData.IsCharged)
            {
                lTotalDamage = lTotalDamage * lKnightData.CriticalMultiplier;
                LogDamage("totalDamage: " + lTotalDamage + " *knightData.CriticalMultiplier: " + lKnightData.CriticalMultiplier);

                lTotalDamage = lTotalDamage * lKnightController.CritDamageModifier;
                LogDamage("totalDamage: " + lTotalDamage + " *knight.CritDamageModifier: " + lKnightController.CritDamageModifier);
            }
            else if (aHitData.IsCharged)
            {
                lTotalDamage = lTotalDamage * lKnightData.ChargeAttackMultiplier;
                LogDamage("totalDamage: " + lTotalDamage + " *knightData.ChargeAttackMultiplier: " + lKnightData.ChargeAttackMultiplier);

                lTotalDamage = lTotalDamage * lKnightController.ChargeReductionPerHit;
                LogDamage("totalDamage: " + lTotalDamage + " *knight.ChargeReductionPerHit: " + lKnightController.ChargeReductionPerHit);
            }
        }

        if (aHitData.Hitter is MechController)
        {
            MechController lMechController = (aHitData.Hitter as MechController);
            MechData lMechData = lMechController.GetMechData();

            if (aHitData.IsDash)
            {
                lTotalDamage = lTotalDamage * lMechData.m_DashDamageMultiplier;
                LogDamage("totalDamage: " + lTotalDamage + " *mechData.m_DashDamageMultiplier: " + lMechData.m_DashDamageMultiplier);
            }
            else if (aHitData.isShockwave)
            {
                lTotalDamage = lTotalDamage * lMechData.m_ShockWaveDamageMultiplier;
                LogDamage("totalDamage: " + lTotalDamage + " *mechData.m_ShockWaveDamageMultiplier: " + lMechData.m_ShockWaveDamageMultiplier);

                lTotalDamage = lTotalDamage * ComboPowerManager.Instance.ShockWaveDamageModifier;
                LogDamage("totalDamage: " + lTotalDamage + " *ComboPowerManager.ShockWaveDamageModifier: " + ComboPowerManager.Instance.ShockWaveDamageModifier);
            }
        }

        // apply percent damage increase at the very end:
        lTotalDamage = mFlatDamageToReceive + (lTotalDamage * mReceivedDamageMultiplier.GetCappedValue());
        // The formula is logged only when both a flat bonus and a non-unit multiplier took part.
        if (mFlatDamageToReceive > 0 && mReceivedDamageMultiplier.GetCappedValue() != 1)
        {
            LogDamage("totalDamage = mFlatDamageToReceive + (totalDamage * mReceivedDamageMultiplier.GetCappedValue())");
            LogDamage("totalDamage: " + lTotalDamage + " mFlatDamageToReceive: " + mFlatDamageToReceive + " ReceivedDamageMultiplier.GetCappedValue(): " + mReceivedDamageMultiplier.GetCappedValue());
        }

        if (aHitData.m_IsFromKnightOrMech)
        {
            // The reduction is a fraction, so 0.25 removes a quarter; hits not flagged as from a
            // knight or mech skip it.
            lTotalDamage = lTotalDamage - (lTotalDamage * Stats.m_DamageReductionPercent);
            LogDamage("totalDamage = totalDamage - (totalDamage * Stats.m_DamageReductionPercent)");
            LogDamage("totalDamage: " + lTotalDamage + " Stats.m_DamageReductionPercent: " + Stats.m_DamageReductionPercent);
        }

        // Element modifiers only apply when the hit carries an element list.
        if (aHitData.DamageElement != null)
        {
            float lPowerModifier = GetElitePowerWeaknessResistance(aHitData);
            lTotalDamage *= lPowerModifier;
            LogDamage("totalDamage: " + lTotalDamage + " *powerModifier: " + lPowerModifier);
        }

        //If you need to round to int at some point do it here as the lowest point we do multiplications then final round!!
        int lRoundedDamage = Mathf.RoundToInt(lTotalDamage);
        LogDamage("roundedDamage: " + lRoundedDamage);
        return lRoundedDamage;
    }

    private void LogDamage(string aMessage)
    {
        if (ProgressionManager.Instance.m_DesignData.m_ActivateDamageLogs)
        {
        }
    }

    public override T AddStatusEffect<T>(EPowerColor a_PowerColor = EPowerColor.NONE, bool a_ForceEffect = false)
    {
        T lStatusEffect = base.AddStatusEffect<T>(a_PowerColor, a_ForceEffect);
        if (lStatusEffect != null)
        {
            return lStatusEffect;
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// Returns a multiplier starting at 1. In arenas, the featured boss's weaknesses decide it.
    /// Elsewhere only elites gain, and only while combat is allowed and the onboarding flag enables
    /// it. Each hit element found in the elite's weakness list adds the design weakness percent
    /// once, so two matches at 0.25 give 1.5. The HUD is told which elements hit.
    /// </summary>
    private float GetElitePowerWeaknessResistance(HitData aHitData)
    {
        float lPowerModifier = 1f;
        if (CombatManager.Instance.MissionData.BattleType == EBattleType.ARENA && aHitData.DamageElement != null)
        {
            lPowerModifier = CalculateArenaComboPowerDamage(aHitData, lPowerModifier);
        }
        else if (IsElite && aHitData.DamageElement != null && 
            CombatTransitionManager.Instance.IsCombatForbidden == false && OnboardingManager.Instance.IsElitePowerModifierActive)
        {
            EnemyData lEnemyData = GetEnemyData();
            if (aHitData.DamageElement != null && aHitData.DamageElement.Count > 0)
            {
                CombatManager.Instance.CombatHUD.UpdatePowerElementAgainstEliteWeakness(aHitData.DamageElement);

                for (int i = 0; i < aHitData.DamageElement.Count; i++)
                {
                    if (lEnemyData.m_EliteElementalWeakness.Contains(aHitData.DamageElement[i]))
                    {
                        lPowerModifier += ProgressionManager.Instance.m_DesignData.m_ElitePowerElementWeaknessPercent;
                    }
                }
            }
        }

        return lPowerModifier;
    }

    /// <summary>
    /// Takes the first N weaknesses of the current featured boss, N coming from the current
    /// difficulty's spawn category, and adds the weakness percent for each hit element among them.
    /// It adds the percent once more when the boss's power weakness is set and equipped. The boss
    /// index is 1-based here, and the weakness array must hold at least N entries.
    /// </summary>
    private float CalculateArenaComboPowerDamage(HitData aHitData, float aPowerModifier)
    {
        ArenaManager lArenaManager = ProgressionManager.Instance.ArenaProgression;
        EElement[] lWeaknesses = lArenaManager.ArenaData.m_FeaturedEnemyRotation[lArenaManager.m_CurrentArenaBossIndex - 1].m_Weaknesses;
        int lNumberOfWeaknesses = lArenaManager.ArenaData.m_FeaturedArenaSpawnCategory[(int)lArenaManager.CurrentArenaDifficulty].m_NumberOfWeaknesses;
        List<EElement> lFoundWeaknesses = new List<EElement>();
        for (int i = 0; i < lNumberOfWeaknesses; i++)
        {
            lFoundWeaknesses.Add(lWeaknesses[i]);
        }
        if (aHitData.DamageElement != null && aHitData.DamageElement.Count > 0)
        {
            CombatManager.Instance.CombatHUD.UpdatePowerElementAgainstEliteWeakness(aHitData.DamageElement);

            for (int i = 0; i < aHitData.DamageElement.Count; i++)
            {
                if (lFoundWeaknesses.Contains(aHitData.DamageElement[i]))
                {
                    aPowerModifier += ProgressionManager.Instance.m_DesignData.m_ElitePowerElementWeaknessPercent;
                }
            }
        }
        EPower lComboPowerWeakness = lArenaManager.ArenaData.m_FeaturedEnemyRotation[lArenaManager.m_CurrentArenaBossIndex - 1].m_MerlokPowerWeakness;
        ReadOnlyCollection<EPower> lEquippedPowers = ComboPowerManager.Instance.GetEquippedPowers();
        // This extra bonus applies to any hit with elements while that power is equipped, whether
        // or not the elements match.
        if (lComboPowerWeakness != EPower.NONE && lEquippedPowers.Contains(lComboPowerWeakness) && aHitData.DamageElement.Count > 0)
        {
            aPowerModifier += ProgressionManager.Instance.m_DesignData.m_ElitePowerElementWeaknessPercent;
        }
        return aPowerModifier;
    }

    /// <summary>
    /// Falls back to the enemy's named hit sound when the base plays none, and stores the result so
    /// ReceiveHit can stop it; the completion callback clears the stored reference.
    /// </summary>
    protected override AudioObject PlayHitSound(HitData aHitData)
    {        
        m_HitSFX = base.PlayHitSound(aHitData);
        if(m_HitSFX == null)
        {
            m_HitSFX = GameAudioManager.Instance.Play3DSound(GetEnemyData().Name + "_Hit_SFX", transform.position, 0f, 500f);
        }
		
		if(m_HitSFX != null)
        {
            m_HitSFX.SetPlayingCompleteCallback(HitSoundCallback);
        }
        return m_HitSFX;
    }

    /// <summary>
    /// Clears m_HitSFX only when the finished sound is the one still stored, so an older sound
    /// ending does not drop a newer one.
    /// </summary>
    private void HitSoundCallback(IAudioObject aObject)
    {
        AudioObject lAudioObject = aObject as AudioObject;
        if(m_HitSFX != null && lAudioObject == m_HitSFX)
        {
            m_HitSFX = null;
        }
    }

	/// <summary>
	/// May play a random knight quote, resets animator speed to 1 before the KO trigger, and starts
	/// the death coroutine for the enemy kind: corruption, rock or burn. Then it plays the finish
	/// or death sound and raises m_SpawnBlueprint.
	/// </summary>
	protected virtual void OnEnterKO()
    {
        if(UnityEngine.Random.value < GameAudioManager.Instance.m_KnightQuotePercentWhenEnemyDies)
        {
            GameAudioManager.Instance.PlayKnightRandomQuote();
        }

        mAnimator.speed = 1;
        mAnimator.SetTrigger("KO");

        // StartCoroutine cannot run on an inactive object, so an inactive enemy skips the circle
        // removal and death visuals.
        if (gameObject.activeInHierarchy)
        {
            RemoveRedCircle();
            if(IsCorrupted2018Enemy == true)
            {
                StartCoroutine(PlayDeathCorruptionFX(false, !m_IsFromRelentlessCrowd));
            }
            else if (IsRockTexture == true)
            {
                StartCoroutine(PlayDeathRockFX(false, !m_IsFromRelentlessCrowd));
            }
            else
            {
                StartCoroutine(PlayDeathBurnFX());
            }
        }

        if (m_isCreatedByPower)
        {
            AudioManager.Instance.PlaySound("PowerTime_Finish_SFX");
        }
        else
        {
            GameAudioManager.Instance.Play3DSound(GetEnemyData().Name + "_Death_SFX", transform.position, 0f, 500f);
        }
        SpawnBlueprint();
    }

    protected void SpawnBlueprint()
    {
        if ((m_SpawnBlueprint != null))
        {
            m_SpawnBlueprint();
        }
    }

    /// <summary>
    /// When a lock is removed from an enemy that is already dead, GoKO is tried again; GoKO only
    /// proceeds once no death lock remains.
    /// </summary>
    public override bool RemoveDeathLock(string aLock)
    {
        bool lRemoved = base.RemoveDeathLock(aLock);
        if ((lRemoved == true) && (IsDead() == true))
        {
            GoKO();
        }
        return lRemoved;
    }

    /// <summary>
    /// On the first death, spawns the death effect under the burn anchor, deactivated while it is
    /// reparented. It then steps dissolve down from max at m_DissolveSpeed per second until it
    /// drops below min, one step per frame. If an effect already exists, it is reattached and
    /// dissolve jumps to min. Either way the enemy leaves CombatManager after 0.5 s and goes back
    /// to the pool 2.5 s later.
    /// </summary>
    protected IEnumerator PlayDeathBurnFX(bool aInstant = false)
    {
        EnemyVisualReference lVisualRef = VisualReference as EnemyVisualReference;
        if (m_EnemyDeathFX == null)
        {
            m_EnemyDeathFX = FXManager.Instance.PlayFX(FXToRDataMapper.GetValue(EFX.ENEMY_DEATH), Vector3.zero, Vector3.up, 0);
            if (m_EnemyDeathFX != null)
            {
                m_EnemyDeathFX.gameObject.SetActive(false);
                m_EnemyDeathFX.transform.parent = lVisualRef.BurnFXParent;
                m_EnemyDeathFX.transform.localPosition = Vector3.zero;
                m_EnemyDeathFX.gameObject.SetActive(true);
            }

            if (m_DissolveSpeed != 0)
            {
                float lDissolve = m_MaxDissolveValue;
                // With aInstant the whole loop runs within one frame, one deltaTime step per pass.
                while (lDissolve > m_MinDissolveValue)
                {
                    lDissolve = lDissolve - (Time.deltaTime * m_DissolveSpeed);
                    SetDissolveValue(lDissolve);
                    if (aInstant == false)
                    {
                        yield return null;
                    }
                }
            }
        }
        else
        {
            if (m_DissolveSpeed != 0)
            {
                SetDissolveValue(m_MinDissolveValue);
            }
            m_EnemyDeathFX.transform.parent = lVisualRef.BurnFXParent;
            m_EnemyDeathFX.transform.localPosition = Vector3.zero;
            m_EnemyDeathFX.gameObject.SetActive(true);
        }

        yield return new WaitForSeconds(.5f);
        RemoveFromCombatManager();

        yield return new WaitForSeconds(2.5f);
        ReturnToPool(false);
    }

    /// <summary>
    /// For an instant death or a non-positive animation time, sets dissolve to max at once.
    /// Otherwise it blacks out the glow and counts the time down to 0, setting dissolve to
    /// Lerp(max, min, remaining); tech critters keep their dissolve. Lerp clamps, so with 2 s the
    /// value stays at min for the first second, then moves to max. It then plays the corruption
    /// effect, unregisters and pools.
    /// </summary>
    protected IEnumerator PlayDeathCorruptionFX(bool aInstant = false, bool aPlayFx = true)
    {
        float lAnimTime = GetEnemyData().m_RockDeathAnimationTime;
        if (aInstant == true || lAnimTime <= 0f)
        {
            SetDissolveValue(m_MaxDissolveValue);
        }
        else
        {
            SetGlowColorValue(Color.black);

            while (lAnimTime > 0f)
            {
                lAnimTime -= Time.deltaTime;
                lAnimTime = (lAnimTime <= 0f) ? 0f : lAnimTime;
                if (EnemyType != EEnemy.ARENA_TECH_CRITTER && EnemyType != EEnemy.TECH_CRITTER)
                {
                    SetDissolveValue(Mathf.Lerp(m_MaxDissolveValue, m_MinDissolveValue, lAnimTime));
                }
                yield return null;
            }

            PlayCorruptionDeathFX();
        }
        RemoveFromCombatManager();
        ReturnToPool(false);
    }

    /// <summary>
    /// Same timeline as the corruption death, applied to every enemy kind, ending with the standard
    /// death effect.
    /// </summary>
    protected IEnumerator PlayDeathRockFX(bool aInstant = false, bool aPlayFx = true)
    {
        float lAnimTime = GetEnemyData().m_RockDeathAnimationTime;
        if (aInstant == true || lAnimTime <= 0f)
        {
            SetDissolveValue(m_MaxDissolveValue);
        }
        else
        {
            SetGlowColorValue(Color.black);

            while (lAnimTime > 0f)
            {
                lAnimTime -= Time.deltaTime;
                lAnimTime = (lAnimTime <= 0f) ? 0f : lAnimTime;

                SetDissolveValue(Mathf.Lerp(m_MaxDissolveValue, m_MinDissolveValue, lAnimTime));
                yield return null;
            }

            PlayDeathFX();
        }
        RemoveFromCombatManager();
        ReturnToPool(false);
    }

    /// <summary>
    /// Plays the big or regular corruption death effect at the burn anchor for 3 s when no death
    /// effect is set; sizes other than the three listed play nothing.
    /// </summary>
    protected virtual void PlayCorruptionDeathFX()
    {
        EnemyVisualReference lVisualRef = VisualReference as EnemyVisualReference;
        if (m_EnemyDeathFX == null)
        {
            switch (GetEnemyData().m_EnemySize)
            {
                case EEnemySize.NORMAL:
                case EEnemySize.MEDIUM:
                    m_EnemyDeathFX = FXManager.Instance.PlayFX(FXToRDataMapper.GetValue(EFX.ENEMY_NEX18_DEATH), lVisualRef.BurnFXParent.position, Vector3.zero, 3f);
                    break;
                case EEnemySize.BIG:
                    m_EnemyDeathFX = FXManager.Instance.PlayFX(FXToRDataMapper.GetValue(EFX.ENEMY_NEX18_BIGDEATH), lVisualRef.BurnFXParent.position, Vector3.zero, 3f);
                    break;
            }
        }
    }

    /// <summary>
    /// Same size switch as the corruption version, using the standard death effects.
    /// </summary>
    protected virtual void PlayDeathFX()
    {
        EnemyVisualReference lVisualRef = VisualReference as EnemyVisualReference;
        if (m_EnemyDeathFX == null)
        {
            switch (GetEnemyData().m_EnemySize)
            {
                case EEnemySize.NORMAL:
                case EEnemySize.MEDIUM:
                    m_EnemyDeathFX = FXManager.Instance.PlayFX(FXToRDataMapper.GetValue(EFX.ENEMY_NEX17_DEATH), lVisualRef.BurnFXParent.position, Vector3.zero, 3f);
                    break;
                case EEnemySize.BIG:
                    m_EnemyDeathFX = FXManager.Instance.PlayFX(FXToRDataMapper.GetValue(EFX.ENEMY_NEX17_BIG_DEATH), lVisualRef.BurnFXParent.position, Vector3.zero, 3f);
                    break;
            }            
        }
    }

    protected virtual void PlaySpawnFX()
    {
    }

    /// <summary>
    /// Writes the value to every material collected under the dissolve key; does nothing when no
    /// material had the property at setup.
    /// </summary>
    public virtual void SetDissolveValue(float aValue)
    {
        if (m_PropertyMaterial.ContainsKey(DISSOLVE_MATERIAL_PROPERTY_NAME))
        {
            for (int i = 0; i < m_PropertyMaterial[DISSOLVE_MATERIAL_PROPERTY_NAME].Count; i++)
            {
                m_PropertyMaterial[DISSOLVE_MATERIAL_PROPERTY_NAME][i].SetFloat(DISSOLVE_MATERIAL_PROPERTY_NAME, aValue);
            }
        }
    }

    /// <summary>
    /// Same as SetDissolveValue for the glow colour property.
    /// </summary>
    private void SetGlowColorValue(Color aValue)
    {
        if (m_PropertyMaterial.ContainsKey(GLOW_COLOR_MATERIAL_PROPERTY_NAME))
        {
            for (int i = 0; i < m_PropertyMaterial[GLOW_COLOR_MATERIAL_PROPERTY_NAME].Count; i++)
            {
                m_PropertyMaterial[GLOW_COLOR_MATERIAL_PROPERTY_NAME][i].SetColor(GLOW_COLOR_MATERIAL_PROPERTY_NAME, aValue);
            }
        }
    }

    /// <summary>
    /// Power-created enemies, and any enemy currently in the ally list, unregister as allies; all
    /// others unregister as enemies. Nothing happens when no CombatManager instance exists.
    /// </summary>
    protected void RemoveFromCombatManager()
    {
        if (CombatManager.IsInstantiated)
        {
            if (m_isCreatedByPower || CombatManager.Instance.GetAllyList().Contains(this))
            {
                CombatManager.Instance.UnregisterEnemyAsAlly(this, false);
            }
            else
            {
                CombatManager.Instance.UnregisterEnemy(this);
            }
        }
    }

    /// <summary>
    /// Optionally unregisters, returns every PlayingFX found among the children to its pool,
    /// forgets the death effect, and hands the object to the pool only while it is active in the
    /// hierarchy. The death coroutines pass false because they unregister just before.
    /// </summary>
    public void ReturnToPool(bool aIsInCombatManager = true)
    {
        if (aIsInCombatManager)
        {
            RemoveFromCombatManager();
        }

        var lAllPlayingFX = gameObject.GetComponentsInChildren<PlayingFX>();
        for (int i = 0; i < lAllPlayingFX.Length; ++i)
        {
            lAllPlayingFX[i].AddToPool();
        }
        m_EnemyDeathFX = null;

        if (gameObject.activeInHierarchy)
        {
            FXManager.Instance.AddToPool(gameObject, "CombatSpecific");
        }
    }

    protected virtual void OnUpdateKO() { }

    protected virtual void OnExitKO() { }

    public override void GoIdle()
    {
        ChangeState(CHARACTER_STATE.IDLE);
    }
	
	/// <summary>
	/// Death bookkeeping runs only on the first call made while no death lock holds. Memory bits
	/// drop at once unless the enemy is power-created, in an arena, or has an outro cutscene, which
	/// drops them later. After the base KO, a boss with an outro (outside mech missions, with a
	/// HUD) pauses the battle, hides the HUD, shields the knight and plays the cutscene; otherwise
	/// the enemy enters KO. Gauntlet bosses also save their fight time.
	/// </summary>
	public override void GoKO()
	{
        // Read before base.GoKO runs, so the checks below refer to the enemy as it was when GoKO
        // was called.
        bool lWasAlive = (mStateMachine.CompareState(ENEMY_STATE.KO) == false) && (mCanDieLock.IsLocked() == false);
		if (lWasAlive == true)
		{
            OnEnemyDeath();

            if (m_isCreatedByPower == false && m_LootDropped == false && GetEnemyData().m_OutroCutscene == ECutscene.None && CombatManager.Instance.MissionData.BattleType  != EBattleType.ARENA)
            {
                m_LootDropped = true;
                this.SpawnMemoryBitOnDeath();
            }
        }

		base.GoKO();

        if(lWasAlive)
        {
            if (!m_OutroPlaying)
            {
                CleanLocalFXList();
                CancelAttackForCutscene();

                EnemyData lEnemyData = GetEnemyData();
                if (CombatManager.Instance.IsCurrentMissionMech() == false && lEnemyData.m_OutroCutscene != ECutscene.None && CombatManager.Instance.CombatHUD != null)
                {
                    m_OutroPlaying = true;
                    if (m_OnBossOutroCutsceneStart != null)
                    {
                        m_OnBossOutroCutsceneStart();
                    }

                    PowerActivationManager.Instance.CancelAllPower();
                    CombatManager.Instance.CombatHUD.gameObject.SetActive(false);
                    CombatManager.Instance.PauseBattle();
                    CombatManager.Instance.GetControlledKnight().IsInvincible = true;
                    CombatManager.Instance.GetControlledKnight().RemovePowerAndStatusEffects();

                    CombatManager.Instance.PauseBattle();
                    // OutroDialogCutSceneEnded finishes the KO when the cutscene ends. The
                    // first-time flag is read here before SetCutsceneWatched marks the cutscene as
                    // seen.
                    CutsceneManager.Instance.GetCutscenePreloader(lEnemyData.m_OutroCutscene).PlayCutscene(EnemySpawnManager.Instance.GetCurrentCombatZone().m_Center.transform.position,
                        OutroDialogCutSceneEnded, ProgressionManager.Instance.IsFirstTimeWatching(lEnemyData.m_OutroCutscene));

                    ProgressionManager.Instance.SetCutsceneWatched(lEnemyData.m_OutroCutscene);
                    CombatManager.Instance.SetCharactersVisible(false, false, true);
                }
                else
                {
                    ChangeState(ENEMY_STATE.KO);
                }
            }

            // The score is the fight time in whole milliseconds; the online score post happens
            // only when a login token was already retrieved.
            if (IsBoss && ProgressionManager.Instance.BossProgressionManager.IsBossGauntletMissionActive(CombatManager.Instance.MissionData))
            {
                ProgressionManager.Instance.BossProgressionManager.SaveGauntletBossScore(CombatManager.Instance.MissionData.m_IndexInZone, (int)FightTimer.TotalMilliseconds);

                // Update server ranking
                if(LegoIdManager.Instance.IsTokenRetrieved == true)
                {
                    CloudServices.Instance.PostScore(LegoIdManager.Instance.Token);
                }
            }
        }
    }

    /// <summary>
    /// Hook run once per death, before loot and the base KO.
    /// </summary>
    protected virtual void OnEnemyDeath()
    {
        //do something specific to individual enemy types
    }

    /// <summary>
    /// Unhooks OnFXPooled from every tracked effect first, because that callback removes entries
    /// from the list, then fades each effect out over one second and empties the list.
    /// </summary>
    private void CleanLocalFXList()
    {
        for (int lIndex = 0; lIndex < m_PlayedFXList.Count; ++lIndex)
        {
            m_PlayedFXList[lIndex].GetComponent<PlayingFX>().OnAddedToPool -= OnFXPooled;
        }
        for (int lIndex = 0; lIndex < m_PlayedFXList.Count; ++lIndex)
        {
            m_PlayedFXList[lIndex].FadeAndAddToPool(1f);
        }
        m_PlayedFXList.Clear();
    }

    /// <summary>
    /// Undoes the outro setup: unsubscribes and destroys the loader when one is given, restores the
    /// HUD, battle and knight vulnerability, shows characters and unloads the cutscene. It then
    /// pools the remaining enemies, drops the memory bits GoKO held back, and finally enters KO.
    /// </summary>
    private void OutroDialogCutSceneEnded(CutsceneLoader aCutsceneLoader = null)
    {
        if(aCutsceneLoader != null)
        {
            aCutsceneLoader.m_OnCutsceneFinished -= OutroDialogCutSceneEnded;

            CutsceneManager.Instance.UnloadAndRemoveCutsceneFromDictionary(aCutsceneLoader); 
            GameObject.Destroy(aCutsceneLoader.gameObject);            
        }

        CombatManager.Instance.CombatHUD.gameObject.SetActive(true);
        CombatManager.Instance.ResumeBattle();
        CombatManager.Instance.GetControlledKnight().IsInvincible = false;

        CombatManager.Instance.SetCharactersVisible(false, true,false);

        EnemyData enemyData = GetEnemyData();
        CutsceneManager.Instance.UnloadAndRemoveCutsceneFromDictionary(enemyData.m_OutroCutscene);

        //Destruction of the rest of the pack after the boss explosions outro has completed.
        CombatManager.Instance.ReturnEnemiesToPool();

        SpawnMemoryBitOnDeath();
        ChangeState(ENEMY_STATE.KO);
    }

    /// <summary>
    /// Spawns memory bits from LootStats at the enemy position, passing the elite, boss and try-it
    /// flags along.
    /// </summary>
    protected virtual void SpawnMemoryBitOnDeath()
    {
        LootManager.Instance.SpawnEnemyDropedMemoryBits(this.LootStats, this.IsElite, this.IsBoss, this.transform.position, m_DropInTryIt);
    }

    /// <summary>
    /// Resets per-spawn state before pooling: scale, death effect, both CombatManager
    /// registrations, layer, elite, ally and targetable flags and elite bonuses, so the next
    /// SetupEnemy starts from defaults.
    /// </summary>
    public override void OnEnterPool()
    {
        if (transform.localScale != Vector3.one)
        {
            transform.localScale = Vector3.one;
        }

        if (m_EnemyDeathFX != null)
        {
            m_EnemyDeathFX.AddToPool();
            m_EnemyDeathFX = null;
        }
		
		CombatManager.Instance.UnregisterEnemy(this);
        CombatManager.Instance.UnregisterGlobalEnemy(this);
        gameObject.layer = LayerConstants.ENEMY;
        m_IsElite = false;
        m_isCreatedByPower = false;
        m_IsTargetable = true;
        EliteHealthBonusPercent = 0f;
        EliteAttackBonusPercent = 0f;
        EliteSizeBonusPercent = 0f;
		
        base.OnEnterPool();
    }

    /// <summary>
    /// Registers globally, re-enables physics, picks a first target by battle type and restarts at
    /// phase 0.
    /// </summary>
    public override void OnExitPool()
    {
        CombatManager.Instance.RegisterGlobalEnemy(this);
        EnablePhysics();
        if (CombatManager.Instance.MissionData.BattleType == EBattleType.ARENA)
        {
            UpdateArenaTarget();
        }
        else
        {
            UpdateTarget();
        }

        m_CurrentPhase = 0;
        base.OnExitPool();
    }

    /// <summary>
    /// Every activation starts the fall-out-of-world check.
    /// </summary>
    void OnEnable()
    {
        StartCoroutine(KillY());
    }

    protected override void OnDisable()
    {
        StopCoroutine(KillY());
        base.OnDisable();
    }

    /// <summary>
    /// After one second, checks once per second whether the enemy has fallen more than 50 units
    /// below the player spawn point, and pools it when it has. The threshold is read once per run.
    /// </summary>
    IEnumerator KillY()
    {
        yield return mWaitForASecond;

        float lKillThreshold = CombatManager.Instance.GetPlayerSpawnPoint().y - 50f;

        while (transform.position.y > lKillThreshold)
        {
            yield return mWaitForASecond;
        }
        ReturnToPool(true);
    }

    /// <summary>
    /// In arenas, targets a random ally with about even odds when any ally exists, otherwise the
    /// controlled knight. A missing or dead pick falls back to the knight.
    /// </summary>
    public void UpdateArenaTarget()
    {
        ReadOnlyCollection<CharacterController> lAllyMechList = CombatManager.Instance.GetAllyList();
        float lTargetValue = UnityEngine.Random.Range(0f, 1f);
        if (lTargetValue < 0.5f && lAllyMechList.Count > 0)
        {
            m_Target = lAllyMechList[UnityEngine.Random.Range(0, lAllyMechList.Count)];
        }
        else
        {
            m_Target = CombatManager.Instance.GetControlledKnight();
        }

        if (m_Target == null || m_Target.IsDead())
        {
            m_Target = CombatManager.Instance.GetControlledKnight();
        }
    }

    /// <summary>
    /// Regular enemies prefer a random decoy, then a random ally mech, then the knight; elites and
    /// bosses target the knight. An ally enemy that sees allies but no decoys keeps its current
    /// target.
    /// </summary>
    public void UpdateTarget()
    {
        if (IsBoss == false && IsElite == false)
        {
            ReadOnlyCollection<HitableObject> lDecoyList = CombatManager.Instance.GetDecoyList();
            ReadOnlyCollection<CharacterController> lAllyMechList = CombatManager.Instance.GetAllyList();

            if (lDecoyList.Count > 0)
            {
                m_Target = lDecoyList[UnityEngine.Random.Range(0, lDecoyList.Count)];
            }
            else if (lAllyMechList.Count > 0)
            {
                //if I am an ally, dont target allies
                if (!IsAlly())
                {
                    m_Target = lAllyMechList[UnityEngine.Random.Range(0, lAllyMechList.Count)];
                }
            }
            else
            {
                m_Target = CombatManager.Instance.GetControlledKnight();
            }
        }
        else
        {
            m_Target = CombatManager.Instance.GetControlledKnight();
        }
    }

    /// <summary>
    /// Prepares a pooled enemy for a new spawn: ensures an icon looper, loads data when none is
    /// set, computes stats, copies hit resistance and boss flags, collects dissolve and glow
    /// materials, starts at max dissolve, adds the boss circle and enters a spawn state. Slow
    /// spawns use zap for rock-textured kinds and vortex otherwise; other spawns go straight to
    /// SPAWNING.
    /// </summary>
    public virtual void SetupEnemy(EEnemy aEnemyToSpawn, bool aSlowSpawn)
    {
        m_LootDropped = false;
        mIconLooper = gameObject.GetComponent<IconLooper>();
        if (mIconLooper == null)
        {
            mIconLooper = gameObject.AddComponent<IconLooper>();
            mIconLooper.IconAnchor = VisualReference.OverheadTransform;
        }

        // Data and animator are looked up only when no data is set yet.
        if (GetEnemyData() == null)
        {
            m_HitableObjectData = EEnemyMap.GetValue(aEnemyToSpawn).target as CharacterData;
            mAnimator = VisualReference.gameObject.GetComponent<Animator>();
        }

        InitEnemyStats();
        mEnemyType = aEnemyToSpawn;

        mHitStrenghtResistance = GetData().HitStrengthResistance;

        IsBoss = (m_HitableObjectData as EnemyData).m_IsBoss;
        // Bosses are immune to crowd control; other enemies become susceptible again here.
        IsImmuneToCrowdControl = IsBoss;
        IsImmuneToStatusEffect = false;

        m_PropertyMaterial.Clear();
        foreach (Renderer lRender in ((EnemyVisualReference)VisualReference).RendererList)
        {
            // Renderer.materials returns per-renderer material instances, so dissolve and glow
            // writes affect only this enemy.
            for (int i = 0; i < lRender.materials.Length; i++)
            {
                if (lRender.materials[i].HasProperty(DISSOLVE_MATERIAL_PROPERTY_NAME))
                {
                    if (!m_PropertyMaterial.ContainsKey(DISSOLVE_MATERIAL_PROPERTY_NAME))
                    {
                        m_PropertyMaterial[DISSOLVE_MATERIAL_PROPERTY_NAME] = new List<Material>();
                    }
                    m_PropertyMaterial[DISSOLVE_MATERIAL_PROPERTY_NAME].Add(lRender.materials[i]);
                }

                if (lRender.materials[i].HasProperty(GLOW_COLOR_MATERIAL_PROPERTY_NAME))
                {
                    if (!m_PropertyMaterial.ContainsKey(GLOW_COLOR_MATERIAL_PROPERTY_NAME))
                    {
                        m_PropertyMaterial[GLOW_COLOR_MATERIAL_PROPERTY_NAME] = new List<Material>();
                    }
                    m_PropertyMaterial[GLOW_COLOR_MATERIAL_PROPERTY_NAME].Add(lRender.materials[i]);
                }
            }
            
        }

        SetDissolveValue(m_MaxDissolveValue);

        // Baseline restored later by SetStaggerable and RemoveVulnerable.
        m_InitialHitStrenghtResistance = mHitStrenghtResistance;

        if (IsBoss)
        {
            AddRedCircleVFX();
        }
        m_SpawnType = aSlowSpawn ? (IsRockTexture ? SPAWN_TYPE.ZAP_SPAWN : SPAWN_TYPE.VORTEX_SPAWN) : SPAWN_TYPE.INSTANT_SPAWN;
        switch (m_SpawnType)
        {
            case SPAWN_TYPE.VORTEX_SPAWN:
                ChangeState(ENEMY_STATE.VORTEXSPAWNING);
                break;
            case SPAWN_TYPE.ZAP_SPAWN:
                ChangeState(ENEMY_STATE.ZAP_SPAWNING);
                break;
            case SPAWN_TYPE.INSTANT_SPAWN:
                ChangeState(ENEMY_STATE.SPAWNING);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Starts running, zeroes both avoidance countdowns so the first step computes a direction,
    /// arms the flee timer, listens for arrival and frees rotation around Y.
    /// </summary>
    protected virtual void OnEnterFlee()
    {    
        mAnimator.SetBool("IsRunning", true);
        mAvoidingObstacleCountdown = 0;
        mIgnoreKnightCountdown = 0;
        m_FleeCurrentTimer = m_FleeMaxDuration;

        OnDestinationReached += OnFleeDone;
        FreezeRotationY(false);
    }

    /// <summary>
    /// Stops once far enough from the target or out of time. Otherwise counts down the timers,
    /// recomputes the direction away from the target when no avoidance is active, and moves toward
    /// a point one flee direction ahead. m_Target must be set.
    /// </summary>
    protected virtual void OnUpdateFlee()
    {
        if ((m_Target.transform.position - transform.position).sqrMagnitude >= m_FleeRange_squared || m_FleeCurrentTimer < 0)
        {
            StopFleeing();
            return;
        }

        m_FleeCurrentTimer -= Time.deltaTime;
        mIgnoreKnightCountdown -= Time.deltaTime;
        mAvoidingObstacleCountdown -= Time.deltaTime;

        //If we are really close to the center of the screen stop ignoring them.
        if (mIgnoreKnightCountdown > 0 && (transform.position - GetScreenCenterPos()).sqrMagnitude < 1)
        {
            mIgnoreKnightCountdown = 0;
        }

        //If we are not currently trying to get away from an obstacle or the knight
        if (mIgnoreKnightCountdown <= 0 && mAvoidingObstacleCountdown <= 0)
        { 
            AvoidTargetAndWalls(m_Target.transform);
        }

        //Move Toward - FleeDirection
        MoveTowards(transform.position + mFleeDirection, false, true);
    }

    protected virtual void StopFleeing()
    {
        ChangeState(CHARACTER_STATE.IDLE);
    }

    /// <summary>
    /// Points the flee direction straight away from the given transform, normalised, then bends it
    /// along any arena limit ahead.
    /// </summary>
    public void AvoidTargetAndWalls(Transform aTransform)
    {
        mFleeDirection = transform.position - aTransform.position;
        mFleeDirection.Normalize();

        CheckArenaLimitCollisions();
    }

    /// <summary>
    /// When an arena limit lies within one unit ahead, the wall normal crossed with down gives a
    /// tangent to slide along. The flee setting, or else the tangent closer to the current
    /// direction, picks its sign, and the new direction holds for 0.8 s. If the tangent is blocked
    /// too, the enemy is cornered and the block below runs.
    /// </summary>
    public void CheckArenaLimitCollisions()
    {
        Ray lRay = new Ray(transform.position + Vector3.up, mFleeDirection);
        RaycastHit lHit;
        int lLayerMask = (int)LayerMaskConstants.ARENA_LIMIT;
        // Sphere-casts one unit ahead at chest height along the flee direction against the arena
        // limits.
        bool lHitAnObject = Physics.SphereCast(lRay, m_ColliderWidth, out lHit, 1, lLayerMask);
        if (lHitAnObject)
        {
            Vector3 lPerpendicularDirection = (Vector3.Cross(lHit.normal, -Vector3.up) * 1f);
            if (m_FleeDirection == EFleeDirection.CLOCKWISE)
            {
                mFleeDirection = -lPerpendicularDirection;
            }
            else if (m_FleeDirection == EFleeDirection.COUNTER_CLOCKWISE)
            {
                mFleeDirection = lPerpendicularDirection;
            }
            else
            {
                // Equal dot products, as when running head-on into a wall, fall to the else branch
                // and pick the negative tangent.
                if (Vector3.Dot(mFleeDirection, lPerpendicularDirection) > Vector3.Dot(mFleeDirection, -lPerpendicularDirection))
                {
                    mFleeDirection = lPerpendicularDirection;
                }
                else
                {
                    mFleeDirection = -lPerpendicularDirection;
                }
            }
            
            mAvoidingObstacleCountdown = 0.8f;
        }
        if (lHitAnObject && Physics.SphereCast(new Ray(transform.position + Vector3.up, mFleeDirection), m_ColliderWidth, 1, lLayerMask))
        {
            //If my perpindicular ray has hit an obstacle then it means that i'm cornered.
            //We should temporairly ignore collisions with the knight char.
            KnightController lKnight = CombatManager.Instance.GetControlledKnight();
            Physics.IgnoreCollision(GetComponent<Collider>(), lKnight.GetComponent<Collider>(), true);

            mIgnoreKnightCountdown = 3;

            //Then Flee toward the center of the screen.
            mFleeDirection = GetScreenCenterPos() - transform.position;
        }
    }

    /// <summary>
    /// Restores knight collisions that a cornered flee may have disabled, locks Y rotation again,
    /// stops listening for arrival and stops the run animation.
    /// </summary>
    protected virtual void OnExitFlee()
    {
        KnightController lKnight = CombatManager.Instance.GetControlledKnight();
        Physics.IgnoreCollision(GetComponent<Collider>(), lKnight.GetComponent<Collider>(), false);
        FreezeRotationY(true);

        OnDestinationReached -= OnFleeDone;
        mAnimator.SetBool("IsRunning", false);
    }

    /// <summary>
    /// Reaching the flee destination ends the flee before the timer does.
    /// </summary>
    protected virtual void OnFleeDone()
    {
        OnDestinationReached -= OnFleeDone;
        ChangeState(CHARACTER_STATE.IDLE);
    }

    protected virtual void OnEnterFall()
    { }

    /// <summary>
    /// Lands into IDLE when grounded or placed on a pillar; OnExitFall then raises OnLanding.
    /// </summary>
    protected virtual void OnUpdateFall()
    {
        if(IsGrounded() || IsOnPillar())
        {
            ChangeState(CHARACTER_STATE.IDLE);
        }
    }

    protected virtual void OnExitFall()
    {
        if (OnLanding != null)
        {
            OnLanding(this);
        }
    }

    /// <summary>
    /// Places the enemy on a pillar, frozen in place: kinematic, collider off, untouchable and
    /// immune to crowd control. ChangeState then limits it to m_AllowedPillarState.
    /// </summary>
    public void SetOnPillar(Vector3 aPosition)
    {
        transform.position = aPosition;
        m_IsOnPillar = true;
        IsUntouchable = true;
        IsImmuneToCrowdControl = true;
        GetComponent<Rigidbody>().isKinematic = true;
        GetComponent<Collider>().enabled = false;
    }

    /// <summary>
    /// Restores physics and vulnerability, adds FakeGravity for one second (removed by the Invoke
    /// below), then triggers the hurt reaction.
    /// </summary>
    public virtual void RemoveFromPillar()
    {
        m_IsOnPillar = false;
        IsUntouchable = false;
        IsImmuneToCrowdControl = false;
        GetComponent<Rigidbody>().isKinematic = false;
        GetComponent<Collider>().enabled = true;

        gameObject.AddComponent<FakeGravity>();
        Invoke("RemoveFakeGravity", 1);

        GetHurt();
    }

    private void RemoveFakeGravity()
    {
        // Checks the object still exists, since it may be destroyed during the one-second delay.
        if (gameObject && gameObject.GetComponent<FakeGravity>())
        {
            Destroy(gameObject.GetComponent<FakeGravity>());
        }
    }

    public bool IsOnPillar()
    {
        return m_IsOnPillar;
    }

    /// <summary>
    /// Gate for every state change. It ignores a change to the current state. While crowd
    /// controlled, only a dead enemy with no death lock may change, so it can reach KO. A dead
    /// enemy already in KO stays there, and a pillar-bound enemy accepts only allowed states.
    /// </summary>
    protected override void ChangeState(Enum aState)
    {
        if (mStateMachine == null || mStateMachine.CompareState(aState))
        {
            return;
        }

        if (IsCrowdControlled())
        {
            if (!IsDead() || mCanDieLock.IsLocked())
            {
                return;
            }
        }

        if (IsDead() && mStateMachine.CompareState(ENEMY_STATE.KO))
        {
            return;
        }

        if (m_IsOnPillar && !m_AllowedPillarState.Contains(aState))
        {
            return;
        }

        mStateMachine.SetState(aState);
    }

    #region PROTECTED_METHODS
    protected void Attack(HitableObject aObjectToAttack, HitData aHitData)
    {
        aObjectToAttack.ReceiveHit(aHitData);
    }

    /// <summary>
    /// With the hurt state disabled, the reaction plays without interrupting the current state.
    /// </summary>
    public override void GetHurt()
    {
        if(mUseHurtState)
        {
           ChangeState(ENEMY_STATE.HURT);
        }
        else
        {
            mAnimator.SetTrigger("Hurt");
            GameAudioManager.Instance.Play3DSound(GetEnemyData().Name + "_Hit_SFX", transform.position, 0f, 500f);
        }
    }

    /// <summary>
    /// Dead enemies and bosses cannot be stunned. Others get a crowd control keyed "Stun" with the
    /// given duration, colour and stun icon, which RemoveStun later releases by that key.
    /// </summary>
    public override bool GoStun(float aStunDuration, EPowerColor aPowerColor)
    {
        if (IsDead() || IsBoss)
        {
            return false;
        }
        return GetCrowdControlled(new CrowdControlledInfo("Stun", typeof(StunBehavior), ECrowdControlPriority.STUNNED, aPowerColor, new object[] { new CrowdControlParams { m_Duration = aStunDuration, m_Icon = EFX.STUNNED_FX } }));
    }

    public override void RemoveStun()
    {
        if (IsCrowdControlled() == false)
        {
            return;
        }
        ReleaseCrowdControl("Stun");
    }

    /// <summary>
    /// A non-boss caught by the crowd control with that special-attack ID also plays its hurt
    /// animation.
    /// </summary>
    public override bool GetCrowdControlled(CrowdControlledInfo aInfo)
    {
        bool lIsControlled = base.GetCrowdControlled(aInfo);
        if(lIsControlled && false == IsBoss && aInfo.ID == "AxlSpecialAttack")
        {
            mAnimator.SetTrigger("Hurt");
        }

        return lIsControlled;
    }

    /// <summary>
    /// Turns the visual toward the target on the horizontal plane only, ignoring height difference.
    /// </summary>
    protected virtual void LookAtTarget()
    {
        if (m_Target != null)
        {
            Vector3 lHorizontalDir = m_Target.transform.position - transform.position;
            lHorizontalDir.y = 0;
            VisualTransform.forward = lHorizontalDir;
        }
    }

    private void InitChallengeData(int a_MaxHp, int a_Damage)
    {
        Stats.MaxHP = a_MaxHp;
        
        //MULTIPLY HP
        if(ChallengeManager.Instance.CurrentChallengeId == EChallenge.ENEMY_MORE_HEALTH && m_isCreatedByPower == false)
        {
            Stats.MaxHP += Mathf.RoundToInt(ChallengeManager.Instance.CurrentChallenge.m_EnemyHealthRatio * a_MaxHp);
        }

        Stats.MaxHP = (int)(Stats.MaxHP * ProgressionManager.Instance.HPReductionFactor);
        Stats.AttackPower = a_Damage;
    }

    /// <summary>
    /// Sets the level to the team level. In arenas it becomes team level plus modifier times
    /// mission index, minus one, rounded: 10 + 2 × 3 - 1 = 15. HP, damage and defense come from
    /// GetEnemyStat, the reduction fraction and loot numbers from data. Current HP is set again
    /// after the challenge bonus.
    /// </summary>
    protected virtual void InitEnemyStats()
    {
        Stats.Level = ProgressionManager.Instance.TeamLevel;

        if (CombatManager.Instance.MissionData != null && CombatManager.Instance.MissionData.BattleType == EBattleType.ARENA)
        {
            Stats.Level = Mathf.RoundToInt(ProgressionManager.Instance.TeamLevel + (ProgressionManager.Instance.ArenaProgression.ArenaData.m_EnemyLevelBonusModifier * ProgressionManager.Instance.ArenaProgression.m_CurrentArenaMissionIndex - 1));
        }

        Stats.MaxHP = GetEnemyStat(HP_STAT_NAME);
        mHP = Stats.MaxHP;
        Stats.AttackPower = GetEnemyStat(DAMAGE_STAT_NAME);
        Stats.Defense = GetEnemyStat(DEFENSE_STAT_NAME);
        Stats.m_DamageReductionPercent = GetEnemyData().m_DamageReductionPercent;
        m_ExceptedTarget.Add(this);

        // Must follow the MaxHP assignment, because the bonus is a fraction of Stats.MaxHP.
        InitChallengeData();
        mHP = Stats.MaxHP;

        m_IsOverridingHitLayer = false;

        m_LootStats.m_DropChance = GetEnemyData().m_MemoryBitDropRate;
        m_LootStats.m_MaxDrop = GetEnemyData().MemoryBitDropMax;
        m_LootStats.m_MinDrop = GetEnemyData().MemoryBitDropMin;
    }

    /// <summary>
    /// Adds the challenge's health ratio of the current max HP, rounded: ratio 0.5 on 200 adds 100.
    /// Power-created enemies get no bonus. Calling it again would compound, so both callers set
    /// MaxHP just before it.
    /// </summary>
    private void InitChallengeData()
    {
        //MULTIPLY HP
        if (ChallengeManager.Instance.CurrentChallengeId == EChallenge.ENEMY_MORE_HEALTH && m_isCreatedByPower == false)
        {
            Stats.MaxHP += Mathf.RoundToInt(ChallengeManager.Instance.CurrentChallenge.m_EnemyHealthRatio * Stats.MaxHP);
        }
    }

    /// <summary>
    /// Builds one hit carrying this enemy's elements, power colour and hit effect (the weapon power
    /// effect when set, else the given one) and applies it to every object the sampler reports on
    /// the hit layer.
    /// </summary>
    protected virtual void MeleeHit(CollisionSampler aCollisionSampler, int aDamage, bool aCreateByPower = false, RData aFx = null, string aFxPoolName = null, List<FXColor> aHitFXColors = null)
    {
        HitData lHitData = new HitData(aDamage, this, m_PowerElement);
        lHitData.PowerColor = m_PowerColorAffiliation;
        lHitData.HitFX = m_WeaponHitPowerFX == null ? aFx : m_WeaponHitPowerFX;
        lHitData.FxPoolName = aFxPoolName == null ? m_WeaponHitPowerFXPoolName : aFxPoolName;
        lHitData.HitFXColors = aHitFXColors;

        // Keeps a layer set from outside when the override flag is on; otherwise power-created
        // attackers hit the enemies and the others hit the knights.
        if(!m_IsOverridingHitLayer)
            m_HitLayer = aCreateByPower ? LayerMaskConstants.ENEMY : LayerMaskConstants.KNIGHT;

        HitableObject lHitableObject;
        List<GameObject> lCollisions = aCollisionSampler.GetCollisions(m_HitLayer);
        foreach (GameObject lGameObject in lCollisions)
        {
            lHitableObject = lGameObject.GetComponent<HitableObject>();
            Attack(lHitableObject, lHitData);
        }
    }

    /// <summary>
    /// Skipped while the weakness evaluation screen is open. Attaches the elite effect slightly
    /// above the enemy's root and scales it by visual radius times elite size, using 1 when there
    /// is no size bonus; radius 1.5 with size 2 gives 3. RemoveRedCircle divides the same factor
    /// back out.
    /// </summary>
    protected virtual void AddRedCircleVFX()
    {
        if (ScreenManager.Instance.ContainsScreen(EScreenMap.Value[EScreen.WeaknessEvaluation].m_Screen))
        {
            return;
        }

        mEliteFX = FXManager.Instance.PlayFX(EFX.ELITE_FX, 0, "CombatGeneric");
        mEliteFX.transform.SetParent(this.transform, false);
        mEliteFX.transform.localPosition = new Vector3(0, 0.1f, 0);

        float lSize = VisualReference.Radius * (EliteSizeBonusPercent > 0 ? EliteSizeBonusPercent : 1);
        FXManager.Instance.ScaleParticlesFX(mEliteFX.gameObject, lSize);
    }

    /// <summary>
    /// Arena enemies also play a dissolve-in: forward for arena tech critters, reverse for the
    /// rest. Then every cooldown is reset, the enemy goes idle and picks a target, and elites or
    /// bosses outside arenas show the boss HUD.
    /// </summary>
    public virtual void StartCombat()
    {
        if (CombatManager.Instance.MissionData.BattleType == EBattleType.ARENA && EnemyType == EEnemy.ARENA_TECH_CRITTER)
        {
            StartCoroutine(SpawnWithDissolve());
        }
        else if (CombatManager.Instance.MissionData.BattleType == EBattleType.ARENA)
        {
            StartCoroutine(SpawnWithDissolveReverse());
        }
        ResetCooldowns();
        ChangeState(CHARACTER_STATE.IDLE);

        if (CombatManager.Instance.MissionData.BattleType == EBattleType.ARENA)
        {
            UpdateArenaTarget();
        }
        else
        {
            UpdateTarget();
        }

        if ((IsElite || IsBoss))
        {
            if (CombatManager.Instance.MissionData.BattleType != EBattleType.ARENA)
            {
                CombatManager.Instance.DisplayBossHUD(this);
            }
        }
    }

    /// <summary>
    /// Ramps dissolve from 0 up to at least 1 over about one second of frames.
    /// </summary>
    private IEnumerator SpawnWithDissolve()
    {
        float lCurrentTime = 0;
        SetDissolveValue(lCurrentTime);
        while (lCurrentTime < 1f)
        {
            lCurrentTime += Time.deltaTime;
            SetDissolveValue(lCurrentTime);
            yield return null;
        }
    }

    /// <summary>
    /// Ramps dissolve from 1 down to at most -1 over about two seconds of frames.
    /// </summary>
    private IEnumerator SpawnWithDissolveReverse()
    {
        float lCurrentTime = 1f;
        SetDissolveValue(lCurrentTime);
        while (lCurrentTime > -1f)
        {
            lCurrentTime -= Time.deltaTime;
            SetDissolveValue(lCurrentTime);
            yield return null;
        }
    }

    public bool IsSpawning()
    {
        return mStateMachine.CompareState(ENEMY_STATE.SPAWNING);
    }

    public void SetTarget(HitableObject aCurrentTarget)
    {
        m_Target = aCurrentTarget;
    }

    /// <summary>
    /// Saves the current resistance and raises it to MAX; a second call while already at MAX keeps
    /// the value saved first.
    /// </summary>
    protected void SetUnStaggerable()
    {
        if (mHitStrenghtResistance == EHitStrength.MAX)
        {
            return;
        }
        m_InitialHitStrenghtResistance = mHitStrenghtResistance;
        mHitStrenghtResistance = EHitStrength.MAX;
    }

    protected void SetStaggerable()
    {
        mHitStrenghtResistance = m_InitialHitStrenghtResistance;
    }

    /// <summary>
    /// Same pattern toward MIN, sharing the saved value with SetUnStaggerable.
    /// </summary>
    protected void SetVulnerable()
    {
        if (mHitStrenghtResistance == EHitStrength.MIN)
        {
            return;
        }
        m_InitialHitStrenghtResistance = mHitStrenghtResistance;
        mHitStrenghtResistance = EHitStrength.MIN;
    }

    protected void RemoveVulnerable()
    {
        mHitStrenghtResistance = m_InitialHitStrenghtResistance;
    }

    /// <summary>
    /// Asks for FALL only when not crowd controlled, not on a pillar and not grounded, and returns
    /// true once it has asked.
    /// </summary>
    protected virtual bool CheckFall()
    {
        if (IsCrowdControlled())
        {
            return false;
        }

        if (m_IsOnPillar)
        {
            return false;
        }

        if (IsGrounded())
        {
            return false;
        }
        ChangeState(ENEMY_STATE.FALL);
        return true;
    }

    /// <summary>
    /// Every targetable character in the radius on the opposing layer gets a squished status for
    /// the given duration and then a hit for Damage with this enemy's power colour. Characters that
    /// reject the status take no damage. Returns whether anyone was squished.
    /// </summary>
    protected bool PoundAttack(Vector3 aPos, float aRadius, int aDamage, float aPoundDuration)
    {
        bool lPound = false;
		// Allies hit the enemies and normal enemies hit the knights.
		int lHitLayer = (int)((IsAlly() == true) ? LayerMaskConstants.ENEMY : LayerMaskConstants.KNIGHT);
        List<CharacterController> lCharacterList = CombatEnemyUtil.GetCharactersInRange(aPos, aRadius, lHitLayer);

        for (int i = 0; i < lCharacterList.Count; ++i)
        {
            CharacterController lCharacter = lCharacterList[i];
            if (lCharacter != null && lCharacter.IsTargetable())
            {
                SquishedEffect lSquishedEffect = lCharacter.AddStatusEffect<SquishedEffect>(m_PowerColorAffiliation);
                if (lSquishedEffect != null)
                {
                    lPound = true;
                    StatusEffectData lStatusEffectData = new StatusEffectData();
                    lStatusEffectData.m_StatusClass = typeof(SquishedEffect);
                    lStatusEffectData.m_Duration = aPoundDuration;
                    lSquishedEffect.Init(lStatusEffectData);

                    HitData lHitData = new HitData(Damage, this);
                    lHitData.PowerColor = m_PowerColorAffiliation;
                    lCharacter.ReceiveHit(lHitData);
                }
            }
        }

        return lPound;
    }

    /// <summary>
    /// Ignored during vortex spawning. On unpause, a living elite or boss outside arenas shows the
    /// boss HUD again; pausing drops the enemy to IDLE.
    /// </summary>
    public override void SetPaused(bool aValue)
    {
        if (mStateMachine.CompareState(ENEMY_STATE.VORTEXSPAWNING))
            return;

        base.SetPaused(aValue);

        if (aValue == false && IsDead() == false)
        {
            if ((IsElite || IsBoss))
            {
                if (CombatManager.Instance.MissionData.BattleType != EBattleType.ARENA)
                {
                    CombatManager.Instance.DisplayBossHUD(this);
                }
            }
        }

        if(aValue == true)
        {
            ChangeState(CHARACTER_STATE.IDLE);
        }
    }

    public void RemoveRedCircle()
    {
        if (mEliteFX != null)
        {
            float lSize = VisualReference.Radius * (EliteSizeBonusPercent > 0 ? EliteSizeBonusPercent : 1);
            FXManager.Instance.ScaleParticlesFX(mEliteFX.gameObject, 1 / lSize);
            mEliteFX.AddToPool();
            mEliteFX = null;
        }
    }

    #endregion
    #region PUBLIC
    /// <summary>
    /// Reads the stat for the mission difficulty, multiplies by level, then by 5 in mech missions,
    /// and rounds up: 12.5 per level at level 4 gives 50, or 250 in a mech mission. With no
    /// progression table the stat is 0.
    /// </summary>
    public int GetEnemyStat(string aStatName)
    {
        var lEnemyProgressionTable = GetEnemyData().ProgressionTable;

        float lTotalStat = 0;

        if (lEnemyProgressionTable)
        {
            var lMissionProgression = lEnemyProgressionTable[CombatManager.Instance.MissionData.MissionDifficulty];
            lTotalStat = lMissionProgression[aStatName] * Stats.Level;
        }
            
        if (CombatManager.Instance.IsCurrentMissionMech())
        {
            lTotalStat *= MECH_MISSION_STAT_MULTIPLIER;
        }

        return Mathf.CeilToInt(lTotalStat);
    }

    public EEnemy EnemyType
    { get { return mEnemyType; } }

    public LayerMaskConstants HitLayer
    {
        get { return m_HitLayer; }
        set { m_HitLayer = value; }
    }

    public int Damage
    { get { return Stats.AttackPower; } }

    /// <summary>
    /// Setting true rebuilds elite stats from the level tables: scale to the size bonus,
    /// unstaggerable, crowd-control immune, HP and attack times their bonuses when positive, and
    /// reduction times the multiplier. It then adds the challenge bonus and circle effect and shows
    /// the boss HUD outside arenas. Either value then multiplies the scale by the data scale for
    /// the mission type.
    /// </summary>
    public bool IsElite
    {
        get { return m_IsElite; }
        set
        {
            if (value)
            {
                transform.localScale = new Vector3(EliteSizeBonusPercent, EliteSizeBonusPercent, EliteSizeBonusPercent);
                mHitStrenghtResistance = EHitStrength.MAX;
                m_InitialHitStrenghtResistance = EHitStrength.MAX;
                IsImmuneToStatusEffect = false;
                IsImmuneToCrowdControl = true;

                int lCurrentHp = GetEnemyStat(HP_STAT_NAME);
                Stats.MaxHP = EliteHealthBonusPercent > 0 ? (int)(lCurrentHp * EliteHealthBonusPercent) : lCurrentHp;
                mHP = Stats.MaxHP;

                int lCurrentAttack = GetEnemyStat(DAMAGE_STAT_NAME);
                Stats.AttackPower = EliteAttackBonusPercent > 0 ? (int)(lCurrentAttack * EliteAttackBonusPercent) : lCurrentAttack;

                Stats.m_DamageReductionPercent = GetEnemyData().m_DamageReductionPercent * m_EliteDamageReductionPercentMultiplier;

                InitChallengeData();
                mHP = Stats.MaxHP;
                AddRedCircleVFX();
                if (CombatManager.Instance.MissionData.BattleType != EBattleType.ARENA)
                {
                    CombatManager.Instance.DisplayBossHUD(this);
                }
            }


            // The scale is multiplied rather than set, so repeated assignments compound until
            // OnEnterPool resets it to one; a knight-mission scale of -1 means none.
            if(CombatManager.Instance.IsCurrentMissionMech())
            {
                transform.localScale *= GetEnemyData().m_Scale2017;
            }
            else if(GetEnemyData().m_Scale2017KnightMission != -1f)
            {
                transform.localScale *= GetEnemyData().m_Scale2017KnightMission;
            }

            m_IsElite = value;
        }
    }

    public bool IsBoss
    {
        get;
        set;
    }

    /// <summary>
    /// Not targetable when disabled through SetTargetable, on a pillar, or while spawning;
    /// otherwise the base decides.
    /// </summary>
    public override bool IsTargetable()
    {
        if (!m_IsTargetable)
        {
            return false;
        }

        if(m_IsOnPillar)
        {
            return false;
        }

        if ((mStateMachine.CompareState(ENEMY_STATE.VORTEXSPAWNING)) || (mStateMachine.CompareState(ENEMY_STATE.SPAWNING)))
        {
            return false;
        }

        return base.IsTargetable();
    }

    public void SetTargetable(bool aIsTargetable)
    {
        if (m_IsTargetable == aIsTargetable)
        {
            return;
        }
        m_IsTargetable = aIsTargetable;
    }

    public TimeSpan FightTimer
    {
        get { return m_FightTimer; }
        set { m_FightTimer = value; }
    }

    public override bool IsKnight()
    {
        return false;
    }

    /// <summary>
    /// Power-created enemies and enemies with an overridden hit layer count as allies, which
    /// changes targeting and the pound hit layer.
    /// </summary>
    public override bool IsAlly()
    {
        return m_isCreatedByPower || m_IsOverridingHitLayer;
    }

    public override KnightController GetKnightController()
    {
        return null;
    }

    public override EnemyController GetEnemyController()
    {
        return this;
    }

    public Vector3 FleeDirection
    {
        get
        {
            return mFleeDirection;
        }
    }

    public LootStats LootStats
    {
        get
        {
            return m_LootStats;
        }
        set
        {
            m_LootStats = value;
        }
    }

    public bool DropMemoryBitsInTryIt
    {
        get
        {
            return m_DropInTryIt;
        }
        set
        {
            m_DropInTryIt = value;
        }
    }

    #endregion

    /// <summary>
    /// Sphere diameter or capsule height; other colliders give 0, which makes the zap burrow depth
    /// -1.
    /// </summary>
    public float GetHeight()
    {
        Collider lCollider = GetComponent<Collider>();
        if (lCollider is SphereCollider)
        {
            return (lCollider as SphereCollider).radius * 2f;
        }
        else if (lCollider is CapsuleCollider)
        {
            return (lCollider as CapsuleCollider).height;
        }
        return 0;
    }

    /// <summary>
    /// Plays nothing in the TryPowerMech scene. Started effects are tracked until they return to
    /// the pool, so CleanLocalFXList can fade them all on death.
    /// </summary>
    public PlayingFX PlayEnemyFX(RData aRData, Vector3 aPos, Vector3 aOrientation = default(Vector3), float aDuration = 0f, float aStartFadeTime = -1, string aPool = "CombatSpecific", bool aIsOptional = false)
    {
        if(UnityScreenManagerGame.Instance.CurrentLevel == EScene.TryPowerMech)
        {
            return null;
        }

        PlayingFX lFx = FXManager.Instance.PlayFX(aRData, aPos, aOrientation, aDuration, aPool, aStartFadeTime, false, aIsOptional);
        if (lFx != null)
        {
            m_PlayedFXList.Add(lFx);
            lFx.OnAddedToPool += OnFXPooled;
        }
        return lFx;
    }

    protected void OnFXPooled(PlayingFX aFx)
    {
        aFx.OnAddedToPool -= OnFXPooled;
        m_PlayedFXList.Remove(aFx);
    }

    /// <summary>
    /// Enum values above 99 count as rock-textured; this picks the zap spawn and rock death.
    /// </summary>
    public virtual bool IsRockTexture
    {
        get
        {
            return ((int)mEnemyType > 99);
        }
    }

    public float MinDissolve
    {
        get
        {
            return m_MinDissolveValue;
        }
    }

    public override CHARACTER_TYPE CharacterType
    {
        get { return CHARACTER_TYPE.ENEMY; }
    }

    /// <summary>
    /// Membership in this set selects the corruption death in OnEnterKO, ahead of the rock check.
    /// </summary>
    public virtual bool IsCorrupted2018Enemy
    {
        get
        {
            return mEnemyType == EEnemy.ARENA_TECH_CRITTER || mEnemyType == EEnemy.TECH_CRITTER || 
                mEnemyType == EEnemy.DATAHACK_GRAVELLER || mEnemyType == EEnemy.PEBBLER_FIREWALL || mEnemyType == EEnemy.SPIDER_TECHWARDEN ||
                mEnemyType == EEnemy.VIRUSDISPENSER_BOULDRON || mEnemyType == EEnemy.TAINTED_BARBARIAN || mEnemyType == EEnemy.DEFRAG_OCULUS || 
                mEnemyType == EEnemy.TECHNO_SCORPION || mEnemyType == EEnemy.BUG_SCARAB || mEnemyType == EEnemy.GLITCH_WARRIOR ||
                mEnemyType == EEnemy.DATA_SPECTER || mEnemyType == EEnemy.INFECTIOUS_CLAPPER || mEnemyType == EEnemy.GRIMROC ||
                mEnemyType == EEnemy.ARENA_GRIMROC;
        }
    }
}
