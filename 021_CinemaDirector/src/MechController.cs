/*
 * Runs a player mech in combat: dash, shockwave, charge effects, KO with a timed repair, and
 * once-per-second tutorial popups about nearby destructibles and enemies. The base knight class
 * calls into it through animation events and state hooks. A dash clears two per-dash lists on
 * entry, and each update then hits or pushes only targets not yet in them. The shockwave event
 * breaks destructibles, completes their onboarding steps (which silences the matching first-time
 * popups) and stuns, knocks back and damages enemies. On KO a named coroutine sets a deadline in
 * m_RepairTimer. OnUpdateKO then waits for the controlled knight to come close, and ResurectMech
 * moves the knight in and revives the mech.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using BelmeZa;

public class MechController : KnightController
{
    /// <summary>
    /// Raised only through CallOnDashDone, which this class does not call itself.
    /// </summary>
    public event Action OnDashDone;

    private const string SFX_IMMUNE = "BattleSuitImmune_SFX";
    private const string FOOTSTEP_SFX = "MechFootStep01_SFX";

    /// <summary>
    /// Holds the one charge effect attached to the mech, either the charging or the fully charged
    /// one; StopShockwaveChargeFX returns it to the pool and sets it to null.
    /// </summary>
    protected PlayingFX m_ShockwaveChargeFX;
    /// <summary>
    /// Repair effect started one second after the explosion through StartRepairFX and returned to
    /// the pool by StopRepairFX.
    /// </summary>
    protected PlayingFX m_RepairFX;

    private MechVisualReference m_MechVisualReference;

    private HitData     m_DashHitData;
    /// <summary>
    /// Enemies already hit in the current dash; cleared in OnEnterDash so each enemy takes dash
    /// damage at most once per dash.
    /// </summary>
    private List<CharacterController> m_DashHitList = new List<CharacterController>();

    /// <summary>
    /// Destructibles already pushed in the current dash, cleared together with m_DashHitList.
    /// </summary>
    private List<DestructableGPI>     m_DashPushList = new List<DestructableGPI>();

    private HitData             m_ShockwaveHitData;
    private MechCooldown        m_MechCooldown;
    private MechCombatHUD       m_MechCombatHud = null;

    /// <summary>
    /// Zero means no repair is pending; otherwise it is the Time.time at which the repair
    /// completes, as set in AddRepairCallback.
    /// </summary>
    private float               m_RepairTimer = 0.0f;
    /// <summary>
    /// World distance from mech to controlled knight that OnUpdateKO must see the knight under
    /// before entry starts.
    /// </summary>
    private const float         DIST_TO_ENTER_MECH = 2.0f;
    /// <summary>
    /// Counts resurrections and selects the m_ResurectionTime entry GetRepairTime uses for the next
    /// repair.
    /// </summary>
    private int                 m_NumberOfMechResurect = 0;

    /// <summary>
    /// Keeps OnUpdateKO from showing the tutorial arrow again every frame while the repaired mech
    /// waits to be entered.
    /// </summary>
    private bool                m_ArrowIsShown = false;

    /// <summary>
    /// Counts once-per-second checks that found a rock pillar or rock wall in range; it resets when
    /// nothing is in range or after a popup, and reaching 5 can show the popup for an already
    /// learned kind.
    /// </summary>
    private int                 m_ExplainGPIProximityTime = 0;
    /// <summary>
    /// First destructible found whose onboarding step is incomplete; kept until no destructible at
    /// all is in range.
    /// </summary>
    private DestructableGPI     m_ExplainGPIRef = null;
    /// <summary>
    /// Accumulates frame time so UpdateExplainGPI runs about once per second.
    /// </summary>
    private float               m_ExplainGPITimer = 0.0f;

    /// <summary>
    /// Counts checks with a stone armor enemy or squirebot in range and drops to 0 on the first
    /// check with neither.
    /// </summary>
    private int                 m_ExplainEnemyGPIProximityTime = 0;

    /// <summary>
    /// Set by SetInCombatWithForbiddenBoss; this private flag is never cleared in this class, so
    /// the recharge multiplier in ChargePowers stays on for the rest of this instance's life.
    /// </summary>
    private bool                m_InCombatWithForbiddenBoss = false;

    /// <summary>
    /// Becomes true when BreakGPIs breaks a boss rock pillar, which ends the boss-pillar trigger in
    /// UpdateExplainGPI.
    /// </summary>
    private bool                m_FirstBossPillarShown = false;

    protected override void Awake()
    {
        base.Awake();

        // Set after base.Awake so this is the value in place once Awake returns.
        m_MoveEpsilonSqr = 1.5f;
    }
    protected override void Start()
    {
        base.Start();

        // The cooldown component must sit on the same object; it is initialised with the dash
        // cooldown from the mech data.
        m_MechCooldown = GetComponent<MechCooldown>();
        m_MechCooldown.Init(GetMechData().m_DashCooldown);

        // Hit data
        m_DashHitData = new HitData(0, mMinDamage, mDamageRange, this, null);
        // Both hit data objects are built once here and reused for every hit; the dash one has
        // medium strength and the dash flag.
        m_DashHitData.HitStrength = EHitStrength.MEDIUM;
        m_DashHitData.IsDash = true;
        m_DashHitData.m_IsFromKnightOrMech = true;

        // Same damage values as the dash hit data, but flagged as a shockwave instead of a dash
        // and with no strength set here.
        m_ShockwaveHitData = new HitData(0, mMinDamage, mDamageRange, this, null);
        m_ShockwaveHitData.isShockwave = true;
        m_ShockwaveHitData.m_IsFromKnightOrMech = true;

        //Load HUD
        m_MechCombatHud = ((MechCombatHUD)ScreenManager.Instance.GetScreen(EScreenMap.GetValue(EScreen.MechCombatHud).m_Screen));
        // The HUD may be missing. When it is found, its cooldown display subscribes to
        // m_MechCooldown, and OnDestroy undoes this.
        if (m_MechCombatHud)
        {
            m_MechCombatHud.m_Cooldowns.AddCallbacks(m_MechCooldown);
        }
    }

    protected override void Update()
    {
        // Checks run only while the mech has HP. Time past one second is dropped on reset:
        // reaching 1.03 resets to 0 and loses 0.03, so checks drift slightly later.
        if (mHP > 0)
        {
            m_ExplainGPITimer += Time.deltaTime;
            if (m_ExplainGPITimer >= 1.0f)
            {
                m_ExplainGPITimer = 0.0f;
                UpdateExplainGPI();
            }
        }
       
        base.Update();
    }
    private void UpdateExplainGPI()
    {
        // Uses the shockwave range, the same one OnShockWaveAnimEvent and BreakGPIs use.
        List<DestructableGPI> destructiblesInRange = CombatEnemyUtil.GetDestructiblesInRange(transform.position, GetMechData().m_ShockWaveRange, null, (int)LayerMaskConstants.ENEMY);

        // Walks backward so RemoveAt does not shift items not yet visited; pillars that are
        // currently invulnerable are dropped and never trigger a popup.
        for (int i = destructiblesInRange.Count - 1; i >= 0; i--)
        {
            if (destructiblesInRange[i] is GeneralGargPillar && !((GeneralGargPillar)destructiblesInRange[i]).IsPillarVulnerable
                || destructiblesInRange[i] is JestroFBPillar && ((JestroFBPillar)destructiblesInRange[i]).m_IsInvulnerable)
            {
                    destructiblesInRange.RemoveAt(i);
            }
        }

        // A non-null result counts as the charge attack tutorial popup already being up; it blocks
        // new popups and is the one hidden at the end.
        TutorialPowerChargePopup tpcPopup = ((TutorialPowerChargePopup)ScreenManager.Instance.GetScreen(EScreenMap.Value[EScreen.ChargeAttackTutorialPopup].m_Screen));

        bool CheckProximityTime = false;
        bool bossPillarViability = false;

        DestructableGPI gemRockRef = null;

        // Stops at the first object whose onboarding step is incomplete. Otherwise only pillars
        // and walls advance the proximity count, and a boss pillar sets the boss trigger only
        // while none has been broken. gemRockRef ends as that unlearned object or as the last item
        // checked.
        for (int i = 0; i < destructiblesInRange.Count; i++)
        {
            gemRockRef = destructiblesInRange[i];

            if (gemRockRef is Boulder && !OnboardingManager.Instance.IsSingleOnboardingStepCompleted(ESingleOnboardingStep.GPIBoulder)
                || gemRockRef is ExplodingRock && !OnboardingManager.Instance.IsSingleOnboardingStepCompleted(ESingleOnboardingStep.GPIExplodingRock)
                || gemRockRef is RockPillar && !OnboardingManager.Instance.IsSingleOnboardingStepCompleted(ESingleOnboardingStep.GPIRockPillar)
                || gemRockRef is RockWall && !OnboardingManager.Instance.IsSingleOnboardingStepCompleted(ESingleOnboardingStep.GPIRockWall))
            {
                 m_ExplainGPIRef = gemRockRef;
                 break;
            }
            else if(gemRockRef is RockPillar || gemRockRef is RockWall)
            {  
                if (!m_FirstBossPillarShown && gemRockRef is RockPillar && ((RockPillar)gemRockRef).IsBossPillar())
                {
                    bossPillarViability = true;
                }

                CheckProximityTime = true;
            }
        }
        if (destructiblesInRange.Count > 0)
        {
            if (CheckProximityTime)
            {
                m_ExplainGPIProximityTime++;
            }
            // && binds tighter than ||, so a popup fires for a boss pillar while none is broken,
            // for a count of at least 5, or for a stored unlearned object. Example: a learned rock
            // wall in range for five checks takes the count from 1 to 5 and shows the rock wall
            // popup.
            if((bossPillarViability || (m_ExplainGPIProximityTime >= 5 && gemRockRef != null || m_ExplainGPIRef != null)) && tpcPopup == null)
            {
                   // A stored unlearned object decides the popup type ahead of the last item
                   // scanned.
                   DestructableGPI rock = m_ExplainGPIRef != null ? m_ExplainGPIRef : gemRockRef;

                   if (rock is Boulder)
                   {
                       PopupManagerGame.Instance.ShowChargeAttackTutorialPopup(null, TutorialPowerChargePopup.ETutorialAttackType.GPIBoulder);
                   }
                   else if (rock is ExplodingRock) // Barrel
                   {
                       PopupManagerGame.Instance.ShowChargeAttackTutorialPopup(null, TutorialPowerChargePopup.ETutorialAttackType.GPIBarrel);
                   }
                   else if (rock is RockPillar)
                   {
                       PopupManagerGame.Instance.ShowChargeAttackTutorialPopup(null, TutorialPowerChargePopup.ETutorialAttackType.GPIRockPillar);
                   }
                   else if (rock is RockWall)
                   {
                       PopupManagerGame.Instance.ShowChargeAttackTutorialPopup(null, TutorialPowerChargePopup.ETutorialAttackType.GPIRockWall);
                   }
                   // After a popup, an object of a learned kind needs five more checks before its
                   // popup can return.
                   m_ExplainGPIProximityTime = 0;
            }
        }
        else
        {
            // With nothing in range, the stored object and the count are dropped, so leaving and
            // coming back starts the count over.
            m_ExplainGPIRef = null;
            m_ExplainGPIProximityTime = 0;
        }

        //CHECK FOR STONE ARMOR ENEMY IN RANGE 
        bool stoneArmorEnemyInRange = false;
        bool squirebotInRange = false;

        // Enemies are gathered in the same shockwave range; one enemy can set both flags.
        List<CharacterController> enemiesInRange = CombatEnemyUtil.GetEnemiesInRange(transform.position, GetMechData().m_ShockWaveRange, null, (int)LayerMaskConstants.ENEMY);

        for (int i = 0; i < enemiesInRange.Count; i++)
        {
            StoneArmorEffect stoneArmorEffect = enemiesInRange[i].transform.GetComponent<StoneArmorEffect>();
            if (stoneArmorEffect != null)
                stoneArmorEnemyInRange = true;

            UnluckySquirebot unluckySquirebot = enemiesInRange[i].gameObject.GetComponent<UnluckySquirebot>();

            if (unluckySquirebot != null)
                squirebotInRange = true;
        }

        // Because of this reset, only back-to-back checks can reach 5.
        if (stoneArmorEnemyInRange || squirebotInRange)
            m_ExplainEnemyGPIProximityTime++;
        else
            m_ExplainEnemyGPIProximityTime = 0;

        // Shows at once while the matching onboarding step is incomplete, otherwise after five
        // checks in a row; stone armor wins when both kinds are near.
        if (m_ExplainEnemyGPIProximityTime >= 5 || (stoneArmorEnemyInRange && !OnboardingManager.Instance.IsSingleOnboardingStepCompleted(ESingleOnboardingStep.GPIStoneArmor)) 
                                                || (squirebotInRange && !OnboardingManager.Instance.IsSingleOnboardingStepCompleted(ESingleOnboardingStep.GPIUnluckySquirebot)) )
        {
            if (tpcPopup == null)
            {
                if (stoneArmorEnemyInRange)
                    PopupManagerGame.Instance.ShowChargeAttackTutorialPopup(null, TutorialPowerChargePopup.ETutorialAttackType.StoneArmor);
                else if (squirebotInRange)
                    PopupManagerGame.Instance.ShowChargeAttackTutorialPopup(null, TutorialPowerChargePopup.ETutorialAttackType.GPIUnluckySquirebot);
            }
        }
        // To clear popup.
        if(tpcPopup != null && OnboardingManager.Instance.CurrentOnboardingStep != EOnboardingStep.WinMission_2_2 && OnboardingManager.Instance.CurrentOnboardingStep != EOnboardingStep.ExplainDashGPI && destructiblesInRange.Count == 0 && !stoneArmorEnemyInRange && !squirebotInRange)
            tpcPopup.Hide();
    }

    /// <summary>
    /// DashOut is reset first so a trigger still pending from an earlier dash cannot fire right
    /// after DashIn.
    /// </summary>
    public void EnterDashAnim()
    {
        ChangeState(MECH_STATE.DASH);

        mAnimator.ResetTrigger("DashOut");
        mAnimator.SetTrigger("DashIn");
    }

    /// <summary>
    /// Must run at the start of every dash; without it, enemies and objects hit in the previous
    /// dash would be skipped.
    /// </summary>
    public void OnEnterDash()
    {
        m_DashHitList.Clear();
        m_DashPushList.Clear();
    }

    /// <summary>
    /// Called repeatedly during a dash; damage and push each skip targets already in their own
    /// list.
    /// </summary>
    public void UpdateDash()
    {
        UpdateDashDamage();
        UpdateDashPush();
    }

    /// <summary>
    /// Animation event at the end of the dash; it returns to idle but does not raise OnDashDone.
    /// </summary>
    public void DashDoneAnimEvent()
    {
        GoIdle();
    }

    /// <summary>
    /// Each new enemy within the dash push range is hit once and set spinning, and any with an
    /// UnluckySquirebot component is knocked out.
    /// </summary>
    private void UpdateDashDamage()
    {
        List<CharacterController> enemiesInRange = CombatEnemyUtil.GetEnemiesInRange(transform.position, GetMechData().m_DashPushRange, null, (int)LayerMaskConstants.ENEMY);

        for (int i = 0; i < enemiesInRange.Count; i++)
        {
            if (!m_DashHitList.Contains(enemiesInRange[i]))
            {
                m_DashHitList.Add(enemiesInRange[i]);

                enemiesInRange[i].ReceiveHit(m_DashHitData);

                // Spin setup is skipped when AddStatusEffect returns null.
                SpinEffect spinEffect = enemiesInRange[i].AddStatusEffect<SpinEffect>(EPowerColor.NONE, false);

                if (spinEffect != null)
                {
                    SpinEffectData spinData = new SpinEffectData();
                    spinData.m_Duration = -1.0f;

                    spinData.m_StatusClass = typeof(SpinEffect);

                    // The spin direction comes from which side of the mech's facing the enemy
                    // stands on; see IsLeftOf.
                    spinData.m_Clockwise = IsLeftOf(enemiesInRange[i].transform);

                    spinEffect.Init(spinData);
                }

                UnluckySquirebot unluckySquirebot = enemiesInRange[i].gameObject.GetComponent<UnluckySquirebot>();

                if (unluckySquirebot != null)
                    unluckySquirebot.GoKO();
            }
        }
    }

    /// <summary>
    /// Destructibles use the shockwave range, not the dash push range used for enemies; each is
    /// pushed away from the mech's current position once per dash.
    /// </summary>
    private void UpdateDashPush()
    {
        List<DestructableGPI> PushablesInRange = CombatEnemyUtil.GetDestructiblesInRange(transform.position, GetMechData().m_ShockWaveRange, null, (int)LayerMaskConstants.ENEMY);

        for (int i = 0; i < PushablesInRange.Count; i++)
        {
            if (!m_DashPushList.Contains(PushablesInRange[i]))
            {
                m_DashPushList.Add(PushablesInRange[i]);
                PushablesInRange[i].PushGPI(transform.position);
            }
        }
    }

    /// <summary>
    /// True when AngleDirection gives 1. Example: mech at the origin facing +z with up +y and
    /// target at (1, 0, 0): the cross product is (0, 1, 0) and its dot with up is 1, so the result
    /// is true. A target at (-1, 0, 0) gives false, and one straight ahead or behind gives 0 and
    /// false.
    /// </summary>
    private bool IsLeftOf(Transform aTarget)
    {
        //offset
        Vector3 direction = aTarget.position - transform.position;
        float angle = AngleDirection(transform.forward, direction, transform.up);
        return (angle > 0);
    }
    /// <summary>
    /// Keeps only the sign of the side test as -1, 0 or 1; the length of the cross product, and
    /// with it the actual angle, is discarded.
    /// </summary>
    private float AngleDirection(Vector3 aFoward, Vector3 aTargetDirection, Vector3 aUp)
    {
        Vector3 perp = Vector3.Cross(aFoward, aTargetDirection);
        float dir = Vector3.Dot(perp, aUp);

        if (dir > 0.0f)
        {
            return 1.0f;
        }
        else if (dir < 0.0f)
        {
            return -1.0f;
        }
        else
        {
            return 0.0f;
        }
    }

    /// <summary>
    /// Returns None, which is also the key GetMechData looks up when its data is not set yet.
    /// </summary>
    public override EKnightType GetKnightType()
    {
        return EKnightType.None;
    }

    /// <summary>
    /// Looks up the MechVisualController component on first access, stores it in the base field,
    /// and reuses it afterwards.
    /// </summary>
    public override KnightVisualController VisualController
    {
        get
        {
            if (m_VisualController == null)
            {
                m_VisualController = gameObject.GetComponent<MechVisualController>();
            }

            return m_VisualController;
        }
    }

    /// <summary>
    /// Null when the stored visual controller is not a MechVisualController.
    /// </summary>
    public MechVisualController MechVisualController
    {
        get {return VisualController as MechVisualController; }
    }

    // Axlmech Shockwave
    public void OnShockWaveDoneAnimEvent()
    {
        // Animation event at the end of the shockwave; returns to idle through ForcedChangeState
        // rather than ChangeState.
        ForcedChangeState(CHARACTER_STATE.IDLE);
    }

    protected override void PlayHurtSound()
    {
        AudioManager.Instance.PlaySound("Mech_Hit_SFX", transform);
    }

    protected override void OnAttackDone()
    {
        // The weapon trail is always hidden, but combo chaining and the attack sound follow only
        // when the mech is not crowd controlled.
        if (KnightVisualRef.m_WeaponTrail != null)
        {
            KnightVisualRef.m_WeaponTrail.SetActive(false);
        }

        if (!mStateMachine.CompareState(KNIGHT_STATE.CROWD_CONTROLLED))
        {
            mCanChainNextCombo = true;
            UpdateNextCombo();
            PlayAttackSound();
        }
    }

    protected override void OnMeleeHit()
    {
        // Enemy-layer collisions from the hit volume are damaged, with a BIG attack type passed on
        // as the big-attack flag; nothing is hit while crowd controlled.
        if (!mStateMachine.CompareState(KNIGHT_STATE.CROWD_CONTROLLED))
        {
            bool isBigAttack = (mType == KNIGHT_ATTACK_TYPE.BIG);
            HitEnemies(KnightVisualRef.m_HitEnemiesCollision.GetCollisions(LayerMaskConstants.ENEMY), Vector3.zero, false, isBigAttack);
        }


    }

    /// <summary>
    /// Example: a recharge rate of 0.2 and a multiplier of 1.5 charge 0.3 while the forbidden boss
    /// flag is set; aEnemyCount is not used here.
    /// </summary>
    protected override void ChargePowers(int aEnemyCount, float aRechargeRate)
    {
        if (IsPowerChargeable())
        {
            if (m_InCombatWithForbiddenBoss)
                aRechargeRate *= GetMechData().m_ComboPowerRechargeRateVsForbiddenBoss; 


            PowerActivationManager.Instance.ChargePower(aRechargeRate);
        }
    }

    public void SetInCombatWithForbiddenBoss()
    {
        m_InCombatWithForbiddenBoss = true;
    }

    /// <summary>
    /// Replaces the base idle update with nothing, so no idle logic runs for the mech.
    /// </summary>
    protected override void OnUpdateIdle()
    {
    }

    /// <summary>
    /// The target is cleared before power activation starts; the added ComboPowerActivation gets
    /// EPower.NONE, this controller and aPowerHitCallback.
    /// </summary>
    public virtual void CastComboPower(System.Action aPowerHitCallback)
    {
        PowerActivationManager.Instance.StartComboCast();
        ComboPowerManager.Instance.IsCasting = true;

        m_Target = null;

        ChangeState(KNIGHT_STATE.POWER_ACTIVATION);
        ComboPowerActivation activation = gameObject.AddComponent<ComboPowerActivation>();
        activation.Init(EPower.NONE, this, aPowerHitCallback);
    }

    /// <summary>
    /// Grants invincibility and both immunities for the whole activation; PowerCanceled is reset so
    /// a leftover trigger does not act on the new activation.
    /// </summary>
    protected override void OnEnterPowerActivate()
    {
        mAnimator.ResetTrigger("PowerCanceled");
        IsInvincible = true;
        IsImmuneToStatusEffect = true;
        IsImmuneToCrowdControl = true;
    }

    /// <summary>
    /// Immunities are removed only inside a combat level; elsewhere the mech keeps them after
    /// activation ends.
    /// </summary>
    protected override void OnExitPowerActivation()
    {
        if (CombatTransitionManager.Instance.IsInCombatLevel)
        {
            IsInvincible = false;
            IsImmuneToStatusEffect = false;
            IsImmuneToCrowdControl = false;
        }
    }

    /// <summary>
    /// Unity animation events call methods by name, including private ones; this one returns the
    /// mech to idle when the combo cast ends.
    /// </summary>
    private void ComboCastDoneAnimEvent()
    {
        ChangeState(CHARACTER_STATE.IDLE);
    }

    /// <summary>
    /// Changes to idle after the full-life reset, so the mech leaves whatever state it was in
    /// before.
    /// </summary>
    public override void InitWithFullLife()
    {
        base.InitWithFullLife();
        ChangeState(CHARACTER_STATE.IDLE);
    }

    public override string GetKnightStepSFX()
    {
        return FOOTSTEP_SFX;
    }

    /// <summary>
    /// With no icon looper, both the icon and the immune sound are skipped; the immune sound plays
    /// as a 2D sound.
    /// </summary>
    public override void AddIcon(EFX aIcon,string aPoolGroupName = "CombatGeneric")
    {
        if (mIconLooper == null)
        {
            return;
        }

        if (aIcon == EFX.IMMUNE_ICON)
        {
            GameAudioManager.Instance.Play2DSound(SFX_IMMUNE);
        }
        mIconLooper.AddIcon(aIcon, aPoolGroupName);
    }

    // Axlmech Shockwave
    public void OnShockWaveAnimEvent()
    {
        // Sound, effect and camera shake come first; enemies are collected before destructibles in
        // the same range are broken.
        PlayShockwaveActivateFX();

        CombatManager.Instance.AddCameraShake(new CamShake(1.5f, 85f, 0.955f));

        List<CharacterController> enemiesInRange = CombatEnemyUtil.GetEnemiesInRange(transform.position, GetMechData().m_ShockWaveRange, null, (int)LayerMaskConstants.ENEMY);

        BreakGPIs();

        for (int i = 0; i < enemiesInRange.Count; i++)
        {
            // An enemy with stone armor loses the armor instead of taking shockwave damage;
            // knockback and stun apply in both cases.
            StoneArmorEffect stoneArmorEffect = enemiesInRange[i].transform.GetComponent<StoneArmorEffect>();
            if (stoneArmorEffect != null)
                stoneArmorEffect.EndEffect();
            else
                enemiesInRange[i].ReceiveHit(m_ShockwaveHitData);

            // The knockback vector runs from the mech to the enemy, so enemies are pushed outward.
            Vector3 vToHeroes = enemiesInRange[i].transform.position - transform.position;

            enemiesInRange[i].KnockBack(vToHeroes, GetMechData().m_ShockwavePushForce);

            // The stun duration is the data value passed through PowerUtil.GetEffect with the
            // shockwave color; Init is skipped when no effect was added.
            StunnedEffect stuneffect = enemiesInRange[i].AddStatusEffect<StunnedEffect>(GetMechData().m_ShockwaveColor);
            StatusEffectData stundata = new StatusEffectData();
            stundata.m_Duration = PowerUtil.GetEffect(GetMechData().m_ShockwaveStunDuration, 
                                                                                    GetMechData().m_ShockwaveColor);
            stundata.m_StatusClass = typeof(StunnedEffect);
            if (stuneffect != null)
                stuneffect.Init(stundata);
        }

        // Power is gained once per shockwave that reached any enemy, not once per enemy.
        if (enemiesInRange != null && enemiesInRange.Count > 0)
        {
            PowerActivationManager.Instance.ChargePower(GetMechData().m_ShockwavePowerGain);
        }
    }

    public void BreakGPIs()
    {
        // Breaks every destructible in shockwave range, including pillars that UpdateExplainGPI
        // filters out, and completes the onboarding step for each listed kind so its first-time
        // popup stops.
        List<DestructableGPI> breakablesInRange = CombatEnemyUtil.GetDestructiblesInRange(transform.position, GetMechData().m_ShockWaveRange,null, (int)LayerMaskConstants.ENEMY);
        foreach(DestructableGPI gemRockRef in breakablesInRange)
        {
            DestructableGPI gpi = gemRockRef;

            gpi.BreakGPI(transform.position);

            if (gpi is Boulder)
            {
                OnboardingManager.Instance.CompleteSingleOnboardingStep(ESingleOnboardingStep.GPIBoulder, false);
            }
            else if (gpi is ExplodingRock) //Barrel
            {
                OnboardingManager.Instance.CompleteSingleOnboardingStep(ESingleOnboardingStep.GPIExplodingRock, false);
            }
            else if (gpi is RockPillar)
            {
                // Breaking a boss pillar ends the boss-pillar popup trigger for this mech.
                if (((RockPillar)gpi).IsBossPillar())
                    m_FirstBossPillarShown = true;

                OnboardingManager.Instance.CompleteSingleOnboardingStep(ESingleOnboardingStep.GPIRockPillar, false);
            }
            else if (gpi is RockWall)
            {
                OnboardingManager.Instance.CompleteSingleOnboardingStep(ESingleOnboardingStep.GPIRockWall, false);
            }
        }
    }

    public override void Charge()
    {
        // The charge effect starts before the base charge logic runs.
        PlayShockwaveChargeFX();

        base.Charge();
    }

    protected override void ChargeReady()
    {
        // Swaps the charging effect for the full-charge one, both held in the same field.
        StopShockwaveChargeFX();

        PlayShockwaveChargeFullFX();

        base.ChargeReady();
    }

    public override void StopCharging()
    {
        StopShockwaveChargeFX();
        base.StopCharging();
    }

    private void PlayShockwaveChargeFX()
    {
        // Any held effect is stopped first, so only one charge effect is attached at a time;
        // parenting makes it follow the mech.
        StopShockwaveChargeFX();

        MechData data = GetKnightData() as MechData;

        m_ShockwaveChargeFX = FXManager.Instance.PlayFX(data.m_ShockwaveChargeFX, transform.position, Vector3.zero, 0f, FXManager.COMBAT_SPECIFIC_POOL_GROUP_NAME);
        m_ShockwaveChargeFX.transform.parent = transform;
    }

    private void StopShockwaveChargeFX()
    {
        if (m_ShockwaveChargeFX != null)
        {
            // Unparenting before pooling keeps the pooled object from staying attached to the mech
            // or being destroyed with it.
            m_ShockwaveChargeFX.transform.parent = null;
            FXManager.Instance.AddToPool(m_ShockwaveChargeFX.gameObject, FXManager.COMBAT_SPECIFIC_POOL_GROUP_NAME);
            m_ShockwaveChargeFX = null;
        }
    }

    private void PlayShockwaveChargeFullFX()
    {
        StopShockwaveChargeFX();

        MechData data = GetKnightData() as MechData;

        m_ShockwaveChargeFX = FXManager.Instance.PlayFX(data.m_ShockwaveChargeFullFX, transform.position, Vector3.zero, 0f, FXManager.COMBAT_SPECIFIC_POOL_GROUP_NAME);
        m_ShockwaveChargeFX.transform.parent = transform;
    }

    private void PlayShockwaveActivateFX()
    {
        // The activation effect is not stored, so nothing in this class stops it.
        AudioManager.Instance.PlaySound("Mech_Shockwave_SFX", transform);

        MechData data = GetKnightData() as MechData;

        FXManager.Instance.PlayFX(data.m_ShockwaveActivateFX, transform.position, Vector3.zero, 2.0f, FXManager.COMBAT_SPECIFIC_POOL_GROUP_NAME);
    }

    protected void OnDestroy()
    {
        // Clears immunities, removes the HUD cooldown callbacks added in Start, and touches
        // OnboardingManager.Instance only when IsInstantiated is true.
        IsImmuneToCrowdControl = false;
        IsImmuneToStatusEffect = false;
        if (m_MechCombatHud != null)
        {
            m_MechCombatHud.m_Cooldowns.RemoveCallbacks(m_MechCooldown);
        }
        if (OnboardingManager.IsInstantiated)
            OnboardingManager.Instance.HideTutorialArrow();

        base.OnDestroy();
    }

    public override void OnExitPool()
    {
        // After leaving the pool, each gem cap is hidden when the crafting manager has a gem
        // transform in the matching slot: 0 for the left cap, 1 for the right.
        base.OnExitPool();

        if(CraftingManager.Instance.GemTransform[0] != null)
        {
            MechVisualReference.m_LeftGemCap.gameObject.SetActive(false);
        }

        if (CraftingManager.Instance.GemTransform[1] != null)
        {
            MechVisualReference.m_RightGemCap.gameObject.SetActive(false);
        }
    }

    // Mech specific
    public MechData GetMechData()
    {
        // Loads the data lazily; the as cast gives null when the stored data is not MechData.
        if (m_HitableObjectData == null)
        {
            m_HitableObjectData = EKnightMap.GetKnightData(GetKnightType());
        }
        return m_HitableObjectData as MechData;
    }

    public bool IsDashing()
    {
        return mStateMachine.CompareState(MECH_STATE.DASH);
    }

    public void CallOnDashDone()
    {
        // The null check is needed because an event with no subscribers is null.
        if (OnDashDone != null)
        {
            OnDashDone();
        }
    }

    public MechCooldown Cooldown
    {
        get { return m_MechCooldown; }
    }

    public MechVisualReference MechVisualReference
    {
        // Stores the component on first access; SetVisible reads only the stored field, so it does
        // nothing until this getter has run once.
        get
        {
            if (!m_MechVisualReference)
            {
                m_MechVisualReference = gameObject.GetComponent<MechVisualReference>();
           }
            return m_MechVisualReference;
        }
    }

    public override void GoKO()
    {
        // HP is set to 0 on every call, but FX, state change, dispatch and death callback run only
        // when the mech is not already KO.
        mHP = 0;
        if (!mStateMachine.CompareState(KNIGHT_STATE.KO))
        {
            PlayExplosionFX();

            ChangeState(KNIGHT_STATE.KO);

            mAnimator.SetTrigger("KO");

            DispatchGoKo();

            ActivateDeathCallback();
        }
    }

    protected override void OnEnterKO()
    {
        // The repair coroutine is started by name so RepairInstantly can stop it; player control
        // stays disabled until ResurectMech enables it again, and any combo power is stopped.
        ChangeCamera(false);

        StartCoroutine("AddRepairCallback");

        SetKnightActive(false);

        GetComponent<PlayerMechController>().enabled = false;

        IsImmuneToCrowdControl = true;
        IsImmuneToStatusEffect = true;
        ComboPowerManager.Instance.StopComboPower(true);

        mAnimator.SetTrigger("KO");

        OnDisable();

        base.OnEnterKO();
    }

    protected override void OnExitKO()
    {
        IsImmuneToCrowdControl = false;
        IsImmuneToStatusEffect = false;

        base.OnExitKO();
    }

    private IEnumerator AddRepairCallback()
    {
        // The three waits add up to the repair time: 1 second, then repairTime - 2, then 1.
        // Example: with 10 seconds, power charging on the controlled knight is turned off at 1
        // second, the loop sound stops at 9, and collider, camera and repair effect are restored
        // at 10.
        float repairTime = GetRepairTime();
        // Stores an absolute deadline, which IsRepairReady compares with Time.time.
        m_RepairTimer = repairTime + Time.time;

        CombatManager.Instance.MechCombatHUD.m_Triangulator.OnRepair(repairTime);

        AudioObject loopRepair = AudioManager.Instance.PlaySound("MechRepair_Loop_SFX", transform) as AudioObject;

        yield return new WaitForSeconds(1);
        CombatManager.Instance.GetControlledKnight().SetPowerChargeable(false);
        yield return new WaitForSeconds(repairTime - 1 - 1);

        loopRepair.Stop();

        yield return new WaitForSeconds(1);

        GetComponent<Collider>().enabled = true;

        ChangeCamera(true);

        AudioManager.Instance.PlaySound("MechRepair_Complete_SFX", transform);
        StopRepairFX();
    }

    public void RepairInstantly()
    {
        // The repair coroutines are stopped by name, so the loop sound is stopped and the camera
        // restored here.
        StopCoroutine("AddRepairCallback");
        StopCoroutine("StartRepairFX");
        AudioManager.Instance.StopSound("MechRepair_Loop_SFX");

        // Setting the deadline to now makes IsRepairReady true from a later frame on, because it
        // needs Time.time to be strictly greater.
        m_RepairTimer = Time.time;
        GetComponent<Collider>().enabled = true;

        ChangeCamera(true);
        StopRepairFX();
    }

    protected override void OnUpdateKO()
    {
        // Once the deadline passes, the arrow is shown once and the mech waits for the controlled
        // knight; m_RepairTimer is zeroed on entry so this block stops running while ResurectMech
        // plays.
        if (IsRepairReady())
        {
            if (!m_ArrowIsShown)
            {
                m_ArrowIsShown = true;
                OnboardingManager.Instance.ShowTutorialArrow(this.transform, Camera.main, TutorialArrowScreen.ArrowOrientation.Down, 250f);
            }

            float distToRepairedMech = Vector3.Distance(transform.position, CombatManager.Instance.GetControlledKnight().transform.position);

            if (distToRepairedMech < DIST_TO_ENTER_MECH)
            {
                m_RepairTimer = 0;

                CombatManager.Instance.GetControlledKnight().SetAnimationKnightEntry();
                KnightReachedRepairedMech(CombatManager.Instance.GetControlledKnight());

                CombatManager.Instance.MechCombatHUD.m_Triangulator.RepairFinished();

                OnboardingManager.Instance.HideTutorialArrow();
                m_ArrowIsShown = false;
            }
        }

        base.OnUpdateKO();
    }

    public bool IsRepairReady()
    {
        // Ready only after a deadline was set and has passed; 0 means no repair.
        return (m_RepairTimer > 0 && m_RepairTimer < Time.time);
    }

    public bool IsRepairing()
    {
        // True from KO until entry or resurrection sets m_RepairTimer back to 0, including while
        // the mech is ready and waiting.
        return m_RepairTimer != 0;
    }

    public void KnightReachedRepairedMech(KnightController aCaller)
    {
        StartCoroutine(ResurectMech(aCaller.transform));
    }

    private IEnumerator ResurectMech(Transform aKnightTransform)
    {
        // Nothing happens if the controlled knight is dead. The knight is moved into the helmet
        // over half a second. The resurrection count rises, so the next repair uses the next time
        // entry. The mech revives and regains input only if it is the controlled mech after
        // SwapMech.
        KnightController knight = CombatManager.Instance.GetControlledKnight();

        if (!knight.IsDead())
        {
            if (knight)
            {
                knight.SetInvulnerable(2f);
            }

            PlayEntrySound();

            yield return StartCoroutine(ReturnKnightToMech(aKnightTransform));

            m_RepairTimer = 0;

            m_NumberOfMechResurect++;

            mAnimator.ResetTrigger("KO");
            mAnimator.SetTrigger("Resurect");
            ChangeState(KNIGHT_STATE.RESURECT);
            SetKnightActive(true);
            CombatManager.Instance.SwapMech();

            MechController mech = CombatManager.Instance.GetControlledMech();

            if (mech && mech == this)
            {
                Resurect(1.0f);
                SetInvulnerable(4.0f);

                PlayShockwaveChargeFX();

                // The charge effect plays for 1.7 seconds with input still off; input and
                // PlayerMechController return only afterwards.
                yield return new WaitForSeconds(1.7f);

                StopShockwaveChargeFX();

                IsListeningInput = true;
                GetComponent<PlayerMechController>().enabled = true;
            }
        }
    }

    public override void SetVisible(bool aValue, bool aIsHidingKnightMarker = true)
    {
        // Skips when visibility is unchanged or the visual reference was never stored; otherwise
        // it toggles the shield parts that exist, then calls the base visibility.
        if (m_IsVisible == aValue)
        {
            return;
        }

        MechVisualReference mechAccessor = m_MechVisualReference;

        if (mechAccessor == null)
        {
            return;
        }

        if (MechVisualReference.m_Power1ShieldPart)
        MechVisualReference.m_Power1ShieldPart.enabled = aValue;

        if (MechVisualReference.m_Power2ShieldPart)
            MechVisualReference.m_Power2ShieldPart.enabled = aValue;

        if (MechVisualReference.m_Power3ShieldPart)
            MechVisualReference.m_Power3ShieldPart.enabled = aValue;

        base.SetVisible(aValue, aIsHidingKnightMarker);
    }

    private void ChangeCamera(bool aIsMech)
    {
        CombatManager.Instance.SetCameraPosFromData(aIsMech);
    }

    private float GetRepairTime()
    {
        MechData data = GetKnightData() as MechData;

        if ((data) && (data.m_ResurectionTime != null) && (data.m_ResurectionTime.Length > 0))
        {
            // Picks the repair time by resurrection count, clamped to the last entry. Example:
            // with times [5, 8, 12], counts 0, 1 and 2 give 5, 8 and 12, and count 4 still gives
            // 12; missing data or an empty array gives 0.
            int index = (data.m_ResurectionTime.Length - 1 < m_NumberOfMechResurect) ? data.m_ResurectionTime.Length - 1 : m_NumberOfMechResurect;
            return data.m_ResurectionTime[index];
        }
        else
        {
            return 0.0f;
        }
    }

    private void SetKnightActive(bool aActive)
    {
        // Toggles the helmet renderer, and for AxlMech also the base and chest parts when that
        // reference is found.
        m_VisualReference.m_HelmetPart.enabled = aActive;
        if (GetKnightType() == EKnightType.AxlMech)
        {
            AxlMechVisualReference axlMech = m_VisualController.GetComponent<AxlMechVisualReference>();
            if (axlMech)
            {
                axlMech.m_AxlBasePart.enabled = aActive;
                axlMech.m_AxlChestPart.enabled = aActive;
            }
        }
    }

    private IEnumerator ReturnKnightToMech(Transform aKnightTransform)
    {
        // from is the moving transform itself, so each step covers percent of the remaining gap,
        // not of the first path, and the loop ends at 0.5 seconds without snapping to the helmet.
        // With a 0.02 fixed step that is 25 steps; the loop ends early if the transform is
        // destroyed.
        Transform from = aKnightTransform.transform;
        Transform to = m_VisualReference.m_HelmetPart.transform;
        float time = 0.0f;

        while (time < 0.5f && aKnightTransform != null)
        {
            float percent = time / 0.5f;
            time += Time.fixedDeltaTime;

            aKnightTransform.transform.position = Vector3.Lerp(from.position, to.position, percent);
            aKnightTransform.transform.rotation = Quaternion.Lerp(from.rotation, to.rotation, percent);

            yield return new WaitForFixedUpdate();
        }
    }

    private void PlayExplosionFX()
    {
        PlayExitSound();

        AudioManager.Instance.PlaySound("Mech_Death_SFX", transform);

        PlayingFX fx = FXManager.Instance.PlayFX(GetMechData().m_ExplosionFX, transform.position, Vector3.zero, 0f, FXManager.COMBAT_SPECIFIC_POOL_GROUP_NAME);
        ChangeFxColor(fx);

        // Started as a named coroutine one second later, so RepairInstantly can stop it before the
        // effect plays.
        StartCoroutine("StartRepairFX");
    }

    private IEnumerator StartRepairFX()
    {
        yield return new WaitForSeconds(1f);
        PlayRepairFX();
    }

    private void PlayRepairFX()
    {
        // Parented so it stays on the mech, then tinted with the knight's FX colors.
        m_RepairFX = FXManager.Instance.PlayFX(GetMechData().m_RepairFX, transform.position, Vector3.zero, 0f, FXManager.COMBAT_SPECIFIC_POOL_GROUP_NAME);
        m_RepairFX.transform.parent = transform;
        ChangeFxColor(m_RepairFX);
    }

    private void StopRepairFX()
    {
        if (m_RepairFX != null)
        {
            m_RepairFX.transform.parent = null;
            FXManager.Instance.AddToPool(m_RepairFX.gameObject, FXManager.COMBAT_SPECIFIC_POOL_GROUP_NAME);
            m_RepairFX = null;
        }
    }

    private void ChangeFxColor(PlayingFX aFx)
    {
        // Tints only when an FXStartColor child exists and the first color entry is set.
        FXStartColor fXStartColor = aFx.GetComponentInChildren<FXStartColor>();
        if (fXStartColor && GetKnightData().m_FXColor[0] != null)
        {
            fXStartColor.SetColor(GetKnightData().m_FXColor);
        }
    }

    public void GetKnightToGotoMech()
    {
        // Sets the destination only once, to the mech's current position; later mech movement does
        // not update it.
        KnightController knight = CombatManager.Instance.GetControlledKnight();
        knight.MoveDestination = transform.position;
    }

    /// <summary>
    /// These hooks are empty here, so no sound plays unless a subclass overrides them.
    /// </summary>
    public virtual void PlayFlourishSound()
    { }
    protected virtual void PlayEntrySound()
    {}
    protected virtual void PlayExitSound()
    { }
    protected virtual void PlayAttackSound()
    {}


    protected override void OnEnterAttack()
    {
        // Resets the active attack timer at the start of each attack.
        m_internalActiveAttackTimer = 0.0f;
        PlayAttackSound();
    }

    protected override AudioObject PlayChargingUpSound()
    {
        // Started through AudioManager, but StopChargingUpSound stops it by name through
        // GameAudioManager.
        return AudioManager.Instance.PlaySound("Mech_ChargingUp_SFX", transform, 0.1f) as AudioObject;
    }

    protected override void StopChargingUpSound()
    {
        GameAudioManager.Instance.StopSound("Mech_ChargingUp_SFX");
    }

    public override CHARACTER_TYPE CharacterType
    {
        get { return CHARACTER_TYPE.KNIGHT_MECH; }
    }

}
