/*
 * Runs a phased boss that shoots arrows, summons enemy pillars, casts a spirit vortex at its
 * target and throws dynamite that splits into smaller charges, with the settings for each phase
 * read from BeastMasterData. The idle, move, flee, hurt and fall updates tick four cooldown
 * timers, and each timer that comes due switches the state machine into its attack state, while
 * OnAnimEnd sends the boss back to idle. Each hit compares the HP fraction with the next phase's
 * threshold, then advances the phase, resets the timers and reverses the flee direction. Launched
 * arrows and dynamite are tracked in lists that pool callbacks trim, so a cutscene can cancel
 * whatever is still in flight.
 */
using static StateMachineGame;
using System.Collections.Generic;
using BelmeZa;
using UnityEngine;

public class BeastMaster : BossController, IArcher
{
    /// <summary>
    /// Numbering starts at 10, so the later members take the values 11 to 14.
    /// </summary>
    public enum BEASTMASTER_STATE
    {
        REGULAR_SHOOT_SINGLE = 10,
        SUMMONING,
        VORTEX,
        DYNAMITE,
        PHASE_CHANGE
    }

    private BeastMasterData m_BeastMasterData;
    private BeastMasterData.BeastMasterPhase[] m_Phases;

    private float m_ShootDelay;
    private float m_PillarDelay;
    private float m_VortexDelay;
    private float m_DynamiteDelay;

    private int m_SpiritVortexDamage;
    private int m_DynamightyBigDamage;
    private int m_DynamightySmallDamage;

    private List<PlayingFX> m_ArrowShotFX;
    private PlayingFX m_GoblinFX;
    private PlayingFX m_PillarFX;
    private PlayingFX m_VortexFX;
    private List<Dynamite> m_DynamiteLaunched;

    private AudioObject m_AttackSFX;
    private AudioObject m_LauncherSFX;
    private AudioObject m_SpiritVortexSFX;

    private BeastMasterVisualReference m_VisualReference;

    private void OnEnable()
    {
        // These are reset on every enable, so a re-enabled boss starts again from its first phase.
        mUseHurtState = false;

        m_CurrentPhase = 0;
        m_DissolveSpeed = 0.6f;
    }

    /// <summary>
    /// Each custom state registers its callbacks before the base setup runs. VORTEX, DYNAMITE and
    /// PHASE_CHANGE register only an OnEnter handler, so leaving those states depends on a later
    /// ChangeState call such as the one in OnAnimEnd.
    /// </summary>
    protected override void InitStateMachine()
    {
        mStateMachine.AddState(BEASTMASTER_STATE.REGULAR_SHOOT_SINGLE, TypeActionState.OnEnter, OnEnterShootSingle);
        mStateMachine.AddState(BEASTMASTER_STATE.REGULAR_SHOOT_SINGLE, TypeActionState.Update, OnUpdateShootSingle);
        mStateMachine.AddState(BEASTMASTER_STATE.REGULAR_SHOOT_SINGLE, TypeActionState.OnExit, OnExitShootSingle);

        mStateMachine.AddState(BEASTMASTER_STATE.SUMMONING, TypeActionState.OnEnter, OnEnterSummoning);
        mStateMachine.AddState(BEASTMASTER_STATE.SUMMONING, TypeActionState.OnExit, OnExitSummoning);

        mStateMachine.AddState(BEASTMASTER_STATE.VORTEX, TypeActionState.OnEnter, OnEnterVortex);

        mStateMachine.AddState(BEASTMASTER_STATE.DYNAMITE, TypeActionState.OnEnter, OnEnterDynamite);

        mStateMachine.AddState(BEASTMASTER_STATE.PHASE_CHANGE, TypeActionState.OnEnter, OnPhaseChangeEnter);

        base.InitStateMachine();
    }

    public override void SetupEnemy(EEnemy aEnemyToSpawn,
                                    bool aVortexSpawning)
    {
        // The base setup has to run first, because GetEnemyData below depends on it.
        base.SetupEnemy(aEnemyToSpawn, aVortexSpawning);

        m_BeastMasterData = GetEnemyData() as BeastMasterData;
        m_Phases = m_BeastMasterData.m_Phases;

        // Both lists are created before SwitchPhase and before any attack can add arrows or
        // dynamite to them.
        m_ArrowShotFX = new List<PlayingFX>();
        m_DynamiteLaunched = new List<Dynamite>();

        m_VisualReference = GetComponent < BeastMasterVisualReference>();

        SwitchPhase();
    }

    protected override void InitEnemyStats()
    {
        base.InitEnemyStats();

        m_SpiritVortexDamage = GetEnemyStat("Spirit_Vortex");
        m_DynamightyBigDamage = GetEnemyStat("Dynamighty_Big");
        m_DynamightySmallDamage = GetEnemyStat("Dynamighty_Small");

        m_FleeDirection = EFleeDirection.CLOCKWISE;
    }

    /// <summary>
    /// The phase thresholds are HP fractions. For example, with MaxHP 1000 a hit that leaves 590 HP
    /// gives 0.59, which is below a next-phase m_MaxHP of 0.6, so the phase advances. The check
    /// looks at one phase per hit, so a hit that drops HP past several thresholds advances only one
    /// phase, and the following hits advance the rest.
    /// </summary>
    public override void ReceiveHit(HitData aHitData)
    {
        base.ReceiveHit(aHitData);

        float hpPercentage = mHP / (float)MaxHP;
        // The Length - 1 guard stops m_CurrentPhase + 1 from indexing past the final phase.
        if (m_CurrentPhase < m_Phases.Length - 1 && hpPercentage < m_Phases[m_CurrentPhase + 1].m_MaxHP)
        {
            ChangeState(BEASTMASTER_STATE.PHASE_CHANGE);

            MonoSingleton<GameAudioManager>.Instance.PlayVO("BeastMasterRandomQuote",VOType.SecondaryQueued);
            MonoSingleton<GameAudioManager>.Instance.PlayKnightRandomQuote(EKnightType.None);

            if (mHP > 1)
            {
                PlayingFX l_Fx = MonoSingleton<FXManager>.Instance.PlayFX(m_BeastMasterData.m_DeathFX, transform.position, Vector3.zero, 3.0f, "CombatSpecific");
                l_Fx.transform.parent = transform;
            }
            // The phase index only increases after ChangeState has been called.
            m_CurrentPhase++;
            if (m_FleeDirection == EFleeDirection.CLOCKWISE)
            {
                m_FleeDirection = EFleeDirection.COUNTER_CLOCKWISE;
            }
            else if (m_FleeDirection == EFleeDirection.COUNTER_CLOCKWISE)
            {
                m_FleeDirection = EFleeDirection.CLOCKWISE;
            }

            // Resetting all four timers makes every cooldown in the new phase count from zero.
            m_ShootDelay = 0.0f;
            m_DynamiteDelay = 0.0f;
            m_VortexDelay = 0.0f;
            m_PillarDelay = 0.0f;

            SwitchPhase();
        }
    }

    /// <summary>
    /// Each pooled effect is returned and each sound is stopped. The pool callbacks are detached
    /// before AddToPool or Kill, so that OnArrowReturnedToPool and OnDynamiteReturnedToPool cannot
    /// remove items from the lists while these loops are walking through them.
    /// </summary>
    protected override void CancelAttackForCutscene()
    {
        if (m_GoblinFX != null)
        {
            m_GoblinFX.AddToPool();
        }
        if (m_PillarFX != null)
        {
            m_PillarFX.AddToPool();
        }
        if (m_VortexFX != null)
        {
            m_VortexFX.AddToPool();
        }
        if (m_ArrowShotFX != null)
        {
            for (int l_Index = 0; l_Index < m_ArrowShotFX.Count; l_Index++)
            {
                m_ArrowShotFX[l_Index].OnAddedToPool -= OnArrowReturnedToPool;
                m_ArrowShotFX[l_Index].AddToPool();
            }
            m_ArrowShotFX.Clear();
            m_ArrowShotFX = null;
        }
        if (m_DynamiteLaunched != null)
        {
            for (int l_Index = 0; l_Index < m_DynamiteLaunched.Count; l_Index++)
            {
                m_DynamiteLaunched[l_Index].GetComponent<PlayingFX>().OnAddedToPool -= OnDynamiteReturnedToPool;
                m_DynamiteLaunched[l_Index].Kill();
            }
            m_DynamiteLaunched.Clear();
            m_DynamiteLaunched = null;
        }
        if (m_AttackSFX != null && m_AttackSFX.IsPlaying()) { m_AttackSFX.Stop(); }
        if (m_LauncherSFX != null && m_LauncherSFX.IsPlaying()) { m_LauncherSFX.Stop(); }
        if (m_SpiritVortexSFX != null && m_SpiritVortexSFX.IsPlaying()) { m_SpiritVortexSFX.Stop(); }
    }

    /// <summary>
    /// Called every frame from the idle, move, flee, hurt and fall updates. All four timers are
    /// checked in the same frame, so more than one ChangeState call can happen in a single update.
    /// The order is shoot, pillar, vortex, dynamite.
    /// </summary>
    private void UpdateCooldown()
    {
        if (IsPaused == true)
        {
            return;
        }
        BeastMasterData.BeastMasterPhase l_Phase = m_Phases[m_CurrentPhase];
        UpdateShootCooldown(l_Phase);
        UpdatePillarCooldown(l_Phase);
        UpdateVortexCooldown(l_Phase);
        UpdateDynamiteCooldown(l_Phase);
    }

    /// <summary>
    /// When the shot is due but the target is farther than m_ProjectileRange, the timer is not
    /// reset. The shot therefore stays due, and it fires on the first frame the target comes within
    /// range. While m_Target is null the timer keeps accumulating.
    /// </summary>
    private void UpdateShootCooldown(BeastMasterData.BeastMasterPhase aPhase)
    {
        if (aPhase.m_EnableShoot == true)
        {
            m_ShootDelay += Time.deltaTime;
            if (m_ShootDelay >= aPhase.m_ShootDelay && m_Target != null)
            {
                float l_Distance = Vector3.Distance(transform.position, m_Target.transform.position);
                if (l_Distance > m_BeastMasterData.m_ProjectileRange)
                {
                    ChangeState(CHARACTER_STATE.MOVE);
                }
                else
                {
                    m_ShootDelay = 0.0f;
                    ChangeState(BEASTMASTER_STATE.REGULAR_SHOOT_SINGLE);
                }
            }
        }
    }

    /// <summary>
    /// Unlike the shoot timer, this timer has no target or range check, and it resets as soon as it
    /// fires. The vortex and dynamite timers below follow the same rule.
    /// </summary>
    private void UpdatePillarCooldown(BeastMasterData.BeastMasterPhase aPhase)
    {
        if (aPhase.m_EnablePillar == true)
        {
            m_PillarDelay += Time.deltaTime;
            if (m_PillarDelay >= aPhase.m_PillarDelay)
            {
                ChangeState(BEASTMASTER_STATE.SUMMONING);
                m_PillarDelay = 0.0f;
            }
        }
    }

    private void UpdateVortexCooldown(BeastMasterData.BeastMasterPhase aPhase)
    {
        if (aPhase.m_EnableVortex == true)
        {
            m_VortexDelay += Time.deltaTime;
            if (m_VortexDelay >= aPhase.m_VortexDelay)
            {
                ChangeState(BEASTMASTER_STATE.VORTEX);
                m_VortexDelay = 0.0f;
            }
        }
    }

    private void UpdateDynamiteCooldown(BeastMasterData.BeastMasterPhase aPhase)
    {
        if (aPhase.m_EnableDynamite == true)
        {
            m_DynamiteDelay += Time.deltaTime;
            if (m_DynamiteDelay >= aPhase.m_DynamiteDelay)
            {
                ChangeState(BEASTMASTER_STATE.DYNAMITE);
                m_DynamiteDelay = 0.0f;
            }
        }
    }

    protected override void OnEnterIdle()
    {
        LookAtTarget();
        mAnimator.SetTrigger("GoIdle");
    }

    /// <summary>
    /// The cooldowns are ticked before the flee check, so the flee transition is requested after
    /// any attack that came due in this frame.
    /// </summary>
    protected override void OnUpdateIdle()
    {
        base.OnUpdateIdle();

        UpdateCooldown();

        if (m_Target == null)
        {
            return;
        }

        // The squared distance uses only X and Z, so height differences are ignored, and comparing
        // it with m_FleeRange_squared avoids a square root.
        float l_SqrDistance = (m_Target.transform.position.x - transform.position.x) * (m_Target.transform.position.x - transform.position.x) +
                              (m_Target.transform.position.z - transform.position.z) * (m_Target.transform.position.z - transform.position.z);
        if (l_SqrDistance <= m_FleeRange_squared)
        {
            ChangeState(ENEMY_STATE.FLEE);
        }
    }

    protected override void OnExitIdle()
    {
        mAnimator.ResetTrigger("GoIdle");
    }

    /// <summary>
    /// Keeps walking toward the target until it is within m_ProjectileRange, then drops back to
    /// idle, where the shoot timer can fire.
    /// </summary>
    protected override void OnUpdateMoving()
    {
        base.OnUpdateMoving();

        UpdateCooldown();

        if (m_Target == null)
        {
            return;
        }

        float l_SqrDistance = (m_Target.transform.position.x - transform.position.x) * (m_Target.transform.position.x - transform.position.x) +
                              (m_Target.transform.position.z - transform.position.z) * (m_Target.transform.position.z - transform.position.z);
        // Compares a squared distance with the squared m_ProjectileRange, unlike the plain
        // distance used in UpdateShootCooldown.
        if (l_SqrDistance <= m_BeastMasterData.m_ProjectileRange * m_BeastMasterData.m_ProjectileRange)
        {
            ChangeState(CHARACTER_STATE.IDLE);
        }
    }

    protected override void OnUpdateFlee()
    {
        base.OnUpdateFlee();

        UpdateCooldown();
    }

    protected override void OnUpdateHurt()
    {
        base.OnUpdateHurt();

        UpdateCooldown();
    }

    protected override void OnUpdateFall()
    {
        base.OnUpdateFall();

        UpdateCooldown();
    }

    private void OnEnterShootSingle()
    {
        LookAtTarget();
        mAnimator.SetTrigger("Shoot");
    }

    private void OnUpdateShootSingle()
    {
        // The boss keeps turning toward the target only while the state timer is below 2, and
        // after that it holds its aim.
        if (mStateMachine.StateTimer < 2)
        {
            LookAtTarget();
        }
    }

    /// <summary>
    /// Fires m_BulletsCount arrows for the current phase, one from each shot guide, so m_ShotGuides
    /// needs at least that many entries. Each direction runs from the boss's position to the guide
    /// with Y flattened, which makes the arrows fan out horizontally along the guides.
    /// </summary>
    private void ShootFromAnim()
    {
        m_AttackSFX = MonoSingleton<GameAudioManager>.Instance.Play3DSound(GetEnemyData().Name + "_Attack_SFX", transform.position, 0.0f);

        for (int l_Index = 0; l_Index < m_Phases[m_CurrentPhase].m_BulletsCount; l_Index++)
        {
            Vector3 l_ShotPosition = m_VisualReference.m_ShotGuides[l_Index].transform.position;
            Vector3 l_Direction = m_VisualReference.m_ShotGuides[l_Index].transform.position - transform.position;
            l_Direction.y = 0.0f;

            MonoSingleton<FXManager>.Instance.PlayFX(m_BeastMasterData.m_ArrowShoot, l_ShotPosition, Vector3.zero, 0f, "CombatSpecific");
            PlayingFX l_ArrowFX = MonoSingleton<FXManager>.Instance.PlayFX(m_BeastMasterData.m_Arrow, l_ShotPosition, Vector3.zero, 0f, "CombatSpecific");
            // Subscribing here lets OnArrowReturnedToPool drop the arrow from m_ArrowShotFX when
            // it returns to the pool, so the list holds only arrows that are still live.
            l_ArrowFX.OnAddedToPool += OnArrowReturnedToPool;
            m_ArrowShotFX.Add(l_ArrowFX);
            Arrow l_Arrow = l_ArrowFX.GetComponent<Arrow>();
            if (l_Arrow != null)
            {
                l_Arrow.Fire(this, l_ShotPosition, l_Direction, 10);
            }
        }
    }

    /// <summary>
    /// Detaching the callback first keeps a pooled effect that is reused later from calling back
    /// into this boss.
    /// </summary>
    private void OnArrowReturnedToPool(PlayingFX aArrowFX)
    {
        aArrowFX.OnAddedToPool -= OnArrowReturnedToPool;
        m_ArrowShotFX.Remove(aArrowFX);
    }

    /// <summary>
    /// Arrows that do not pierce are killed on their first hit. The impact effect is played once
    /// for each entry in aEnemyList, including entries that have no HitableObject, and every impact
    /// uses the arrow's position, which is Vector3.zero when aArrow is null.
    /// </summary>
    public void OnArrowHit(Arrow aArrow, List<GameObject> aEnemyList)
    {
        Vector3 l_ArrowPosition = Vector3.zero;
        if (aArrow != null)
        {
            if (!aArrow.IsPearcingArrow)
            {
                aArrow.Kill();
            }
            l_ArrowPosition = aArrow.transform.position;
        }

        HitData l_HitData = new HitData(Damage, this);
        for (int l_EnemyIndex = 0; l_EnemyIndex < aEnemyList.Count; l_EnemyIndex++)
        {
            HitableObject l_Hitable = aEnemyList[l_EnemyIndex].GetComponent<HitableObject>();
            if (l_Hitable != null)
            {
                Attack(l_Hitable, l_HitData);
            }
            PlayingFX l_HitFX = MonoSingleton<FXManager>.Instance.PlayFX(m_BeastMasterData.m_ArrowImpact, 0f, "CombatSpecific");
            l_HitFX.transform.position = l_ArrowPosition;
        }
    }

    private void OnExitShootSingle()
    {
        mAnimator.ResetTrigger("Shoot");
    }

    private void OnEnterSummoning()
    {
        LookAtTarget();

        mAnimator.SetTrigger("Summon");

        m_GoblinFX = MonoSingleton<FXManager>.Instance.PlayFX(m_BeastMasterData.m_GloblinCasting, 5.0f, "CombatSpecific");
        m_GoblinFX.transform.position = transform.position;
    }

    /// <summary>
    /// The current phase's spawn setup is written onto the pillar's RandomEnemySpawner, which uses
    /// that weighted table when it picks enemy types. The pillar is then placed at the screen
    /// center rather than at the boss.
    /// </summary>
    private void SpawnPillar()
    {
        m_LauncherSFX = MonoSingleton<GameAudioManager>.Instance.Play3DSound("BeastMaster_LauncherSpin_SFX", transform.position, 0.0f);

        m_PillarFX = MonoSingleton<FXManager>.Instance.PlayFX(m_BeastMasterData.m_GloblinAttack, 10.0f, "CombatSpecific");
        m_PillarFX.GetComponent<RandomEnemySpawner>().m_SpawnSetup = m_Phases[m_CurrentPhase].m_PillarSpawnSetup;
        m_PillarFX.transform.position = GetScreenCenterPos();
        GloblinAttack l_Attack = m_PillarFX.GetComponent<GloblinAttack>();
        l_Attack.Init(null, null);
    }

    private void OnExitSummoning()
    {
        mAnimator.ResetTrigger("Summon");
    }

    private void OnEnterVortex()
    {
        LookAtTarget();

        mAnimator.SetTrigger("Vortex");
    }

    private void SpawnVortex()
    {
        BeastMasterData.BeastMasterPhase l_Phase = m_Phases[m_CurrentPhase];

        // The vortex effect's lifetime comes from the phase's m_VortexDuration. It is initialized
        // with the target's transform, the stat damage and the phase speed.
        m_VortexFX = MonoSingleton<FXManager>.Instance.PlayFX(m_BeastMasterData.m_SpiritVortex, l_Phase.m_VortexDuration, "CombatSpecific");
        m_VortexFX.transform.position = transform.position;
        m_VortexFX.GetComponent<SpiritVortexAttack>().Init(m_Target.transform, m_SpiritVortexDamage, l_Phase.m_VortexSpeed, this);

        m_SpiritVortexSFX = MonoSingleton<GameAudioManager>.Instance.Play3DSound("BeastMaster_SpiritVortex_SFX", transform.position, 0.0f);
    }

    /// <summary>
    /// Each big dynamite is thrown at the position the target has at this moment. It splits into
    /// m_SmallDynamiteCount sub-charges that deal m_DynamightySmallDamage, while the big charge
    /// itself deals m_DynamightyBigDamage.
    /// </summary>
    private void OnEnterDynamite()
    {
        LookAtTarget();

        mAnimator.SetTrigger("Dynamite");

        BeastMasterData.BeastMasterPhase l_Phase = m_Phases[m_CurrentPhase];
        for (int l_Index = 0; l_Index < l_Phase.m_BigDynamiteCount; l_Index++)
        {
            PlayingFX l_DynamiteFX = MonoSingleton<FXManager>.Instance.PlayFX(EFX.DYNAMITE, transform.position, Vector3.zero, 0f, "CombatSpecific");
            // As with the arrows, the pool callback keeps m_DynamiteLaunched limited to charges
            // that are still active.
            l_DynamiteFX.OnAddedToPool += OnDynamiteReturnedToPool;
            Dynamite l_Dynamite = l_DynamiteFX.GetComponent<Dynamite>();
            l_Dynamite.m_IsSplittingInSubDynamites = true;
            l_Dynamite.m_SubDynamiteCount = l_Phase.m_SmallDynamiteCount;
            l_Dynamite.m_SubDynamiteDamage = m_DynamightySmallDamage;
            l_Dynamite.Shoot(m_Target.transform.position, m_DynamightyBigDamage, true, this, false, 1.0f, EHitStrength.STRONG);
            m_DynamiteLaunched.Add(l_Dynamite);
        }
    }

    private void OnDynamiteReturnedToPool(PlayingFX aDynamiteFX)
    {
        aDynamiteFX.OnAddedToPool -= OnDynamiteReturnedToPool;
        m_DynamiteLaunched.Remove(aDynamiteFX.GetComponent<Dynamite>());
    }

    private void OnPhaseChangeEnter()
    {
        mAnimator.SetTrigger("PhaseChange");
    }

    /// <summary>
    /// Returns the boss to idle, which is where the cooldowns and the flee check run again.
    /// </summary>
    private void OnAnimEnd()
    {
        ChangeState(CHARACTER_STATE.IDLE);
    }
}
