/*
 * Runs a player knight in combat through a state machine whose attack, hurt, charging,
 * charge-attack, power-activation, crowd-control, KO and resurrect handlers are registered in
 * InitStateMachine and entered only through the guarded ChangeState. Taps queue combo swings in
 * DoNormalAttack, and animation-driven OnMeleeHit both deals damage and advances the queued combo.
 * Each hit feeds power charge through PowerActivationManager. Stats are built once by
 * InitCharacterStats from base stats, progression, equipment, the active challenge and combo
 * element modifiers. The derived minimum damage and range then seed the cached HitData objects
 * that every melee hit reuses.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using BelmeZa;
using System;

/// <summary>
/// Abstract base for all knight types; subclasses supply the knight type and step sound and can
/// override the virtual state handlers and the charge-attack hit.
/// </summary>
public abstract class KnightController : CharacterController
{
    /// <summary>
    /// Must match the name of the WaitUntilChargeAttackHit coroutine, because string-based
    /// StartCoroutine and StopCoroutine look the method up by this name.
    /// </summary>
    protected const string WAIT_UNTIL_CHARGE_ATTACK_HIT_ID = "WaitUntilChargeAttackHit";
    public const string ATTACK_TRIGGER = "Attack";
    public const string ATTACK_BIG_TRIGGER = "AttackOutBig";

    /// <summary>
    /// While true, movement adds force instead of setting velocity, leaving the move state keeps
    /// the current velocity, and StopMoving skips the base stop.
    /// </summary>
    public bool m_IsSliding;
    /// <summary>
    /// Size of the VelocityChange impulse added each physics step while sliding.
    /// </summary>
    public float m_Slippiness = 1f;

	public event Action<bool> AttackEvent;		// is final attack?
	public event Action<KnightController> OnGoKo;
    public event Action<KnightController> OnLockedKoNotification;
    public event Action<List<GameObject>, bool> OnHitEnemies;        // enemies and is crit
    public event Action<GameObject, HitData> OnHitEnemy;
    public event Action<HitData> OnReceiveHit;
    public event Action OnReceiveArenaHit;
    public event Action<float> OnReceiveArenaHeal;
	public event Action<Vector3> OnMoveTo;
    public event Action OnWalkStep;
    public event Action OnChargeReady;
    public event Action OnChargeAttackReleased;
    public event Action OnAttack;
	public event Action<Vector3> OnMovingModifier;

    public List<EElement> m_PowerElement;

    /// <summary>
    /// Seconds spent holding the charge; reset on entering and leaving CHARGING, and compared
    /// against the knight data's charge-ready delay by WillChargeAttack.
    /// </summary>
    protected float mChargeTime;
    /// <summary>
    /// Set once per charge when the ready delay is passed, so ChargeReady fires only one time per
    /// hold.
    /// </summary>
    protected bool m_IsCharged;

    protected PlayingFX mWeaponFX;

    /// <summary>
    /// Lower bound of the melee damage band; with mDamageRange it is copied into each HitData built
    /// by CreateNewMeleeHitData.
    /// </summary>
    protected int mMinDamage;
    protected int mDamageRange;

    // Power ref
    protected bool mCanChainNextCombo;
    /// <summary>
    /// Chain window in seconds, reset to 1 by each combo swing and only decremented while chaining
    /// is allowed.
    /// </summary>
    protected float mNextComboExpirationTimer;
    /// <summary>
    /// When true, OnMeleeHit damages only mEnemyTarget instead of everything in the hit collider.
    /// </summary>
    protected bool mHitSingleTarget;
    /// <summary>
    /// Enemy chosen by the latest DoNormalAttack, kept separately from m_Target because non-Aaron
    /// knights clear m_Target on attacking.
    /// </summary>
    protected HitableObject mEnemyTarget;
    protected int mNextPowerModifierId;

    // Feature Crit
    public CharacterStatusValue m_CritChance = new CharacterStatusValue(0f, 0f, 1f);         // Capped at 1
    /// <summary>
    /// Stays -1 unless set elsewhere; when not -1, InitStateMachine resumes that state instead of
    /// choosing idle or crowd control.
    /// </summary>
    protected int mCurrentState = -1;
    /// <summary>
    /// Number of swings requested so far in the current combo; -1 means no combo is running.
    /// </summary>
    protected int mComboCount = -1;
    /// <summary>
    /// Number of swings actually triggered so far; the combo advances whenever mComboCount is ahead
    /// of this value.
    /// </summary>
    protected int mCurrentCombo = -1;
    /// <summary>
    /// Default only; InitCharacterStats replaces it with the knight data's combo count.
    /// </summary>
    protected int mMaxComboCount = 4;
    protected CharacterStatusValue m_CritDamageModifier = new CharacterStatusValue(1f, 1f, 2.0f);
    protected float mChargeReductionPerHit = 1f;
    /// <summary>
    /// Multiplies the recharge rate in GetRechargeRate; bonuses are added and removed through the
    /// raw value, not the capped one.
    /// </summary>
    protected CharacterStatusValue mRechargeBonusMultiplier = new CharacterStatusValue(1f, 0f, float.MaxValue);

    protected Vector3 m_LookatVector;
    
    /// <summary>
    /// Fraction of MaxHP restored on resurrect; set by Resurect and reset to 1 during stat init.
    /// </summary>
    protected float m_ResurectHealthPerc;

    protected KnightVisualController m_VisualController;

	protected KnightVisualReference m_VisualReference;

    /// <summary>
    /// Handle for the charge-up sound whose volume rises with charge time; null when the SFX
    /// category was muted at charge start.
    /// </summary>
    private AudioObject m_ChargingSound;
    private float ChargingVol;

	/// <summary>
	/// Power data taken from a Power component at cast time; when non-null, melee hits ask each
	/// enemy controller whether it is immune to HitColor.
	/// </summary>
	private GenericPowerData m_CurrentPower;

    [SerializeField]
    public CharacterStats m_KnightBaseStats = new CharacterStats();

    protected KNIGHT_ATTACK_TYPE mType;
    protected bool m_IsListeningInput = true;

    // idle breaker
    float m_TimerIdleBreaker = 0;
    float m_TimeWaitingIdleBreaker;
    float m_WaitingTimeMinIdleBreaker = 10.0f;
    float m_WaitingTimeMaxIdleBreaker = 20.0f;
    /// <summary>
    /// Time.time of the last footstep sound, used to space footstep sounds out.
    /// </summary>
    float m_WaitingFootStep;

    bool m_IsTargetable = true;
    /// <summary>
    /// Checked by ChargePowers; when false, normal melee hits give no power charge.
    /// </summary>
    bool m_IsPowerChargeable = true;

    public int CurrentCombo
    {
        get { return mCurrentCombo; }
    }

    /// <summary>
    /// Seconds after which CHARGE_ATTACK is forced back to idle if no animation event has ended it.
    /// </summary>
    const float CHARGEATTACKFAILSAFEDURATION = 1.5f;
    /// <summary>
    /// Fraction of an incoming hit's raw damage that always gets through defense in
    /// CalculateDamageToReceive.
    /// </summary>
    const float KNIGTH_MINIMUM_RECEIVED_DAMAGE = 0.2f;
    /// <summary>
    /// Seconds of accumulated attack-state time, excluding crowd-controlled frames, before
    /// OnUpdateAttack drops back to idle.
    /// </summary>
    public const float ATTACK_TIMEOUT_LIMIT = 2.0f;

    /// <summary>
    /// Counted from entering ATTACK; further attacks while already attacking do not reset it, since
    /// ChangeState ignores a change to the current state.
    /// </summary>
    protected float m_internalActiveAttackTimer;
    /// <summary>
    /// When false, UpdateAttackTarget skips all per-frame target tracking until AttackTarget is
    /// called again with validation on.
    /// </summary>
    private bool m_ValidateTarget = true;
    /// <summary>
    /// One HitData reused for every normal melee hit, created lazily; AddFlatDamage accumulates
    /// into it and the MinDamage setter discards it so it is rebuilt.
    /// </summary>
    private HitData m_MeleeHitData = null;
    /// <summary>
    /// One HitData reused for power-based melee hits; its hitter and elements are reset on each
    /// use.
    /// </summary>
    private HitData m_PowerMeleeHitData = null;    

    public abstract EKnightType GetKnightType();

    public abstract string GetKnightStepSFX();

    /// <summary>
    /// True once the charge has been held longer than the data's ready delay; StopCharging reads
    /// this before leaving CHARGING, because leaving it zeroes mChargeTime.
    /// </summary>
    public bool WillChargeAttack()
    {
        return mChargeTime > GetKnightData().m_ChargeReadyDelay;
    }

	/// <summary>
	/// A movement modifier is active whenever any handler is subscribed to OnMovingModifier; MoveTo
	/// then routes destinations to it instead of moving.
	/// </summary>
	public bool IsMovingModified()
	{
		return OnMovingModifier != null;
	}

    protected string m_FootstepFXOverride;
    protected bool m_IsFootstepFXOverrided;

    /// <summary>
    /// Sets up one knight before play: re-enables knight/enemy physics collisions, prepares visuals
    /// for its type, builds stats, hides the weapon trail and turns input listening off until
    /// enabled elsewhere.
    /// </summary>
    public virtual void InitKnightController()
    {
        // Passing false re-enables collisions between the knight and enemy layers in case an
        // earlier step disabled them.
        Physics.IgnoreLayerCollision(LayerConstants.KNIGHT, LayerConstants.ENEMY, false);
        VisualController.InitVisualController(GetKnightType());

        InitCharacterStats();
        if (KnightVisualRef.m_WeaponTrail != null)
        {
            KnightVisualRef.m_WeaponTrail.SetActive(false);
        }
        m_IsListeningInput = false;
		m_VisualReference = VisualReference as KnightVisualReference;
    }

    protected override void Start()
    {
        base.Start();
    }

    /// <summary>
    /// Builds Stats in a fixed order: progression updates base stats, equipment bonuses are added,
    /// a challenge may cut speed, then the combat-level modifier pass and InitFinalStats scale the
    /// result, so later steps multiply earlier ones.
    /// </summary>
    protected virtual void InitCharacterStats()
    {
        EKnightType knightType = GetKnightType();

        KnightEquipmentProgressionManager aEquipmentProgression = ProgressionManager.Instance.EquipmentProgression;
        // Equipment bonuses are floats; attack, HP and defense truncate to whole numbers while
        // crit chance keeps its fraction.
        int attackBonus = (int)aEquipmentProgression.GetEquipmentBonus(knightType, ECharacterStatsType.Attack);

        float critChanceBonus = aEquipmentProgression.GetEquipmentBonus(knightType, ECharacterStatsType.CriticalChance);

        int hpBonus = (int)aEquipmentProgression.GetEquipmentBonus(knightType, ECharacterStatsType.HitPoint);

        int defenseBonus = (int)aEquipmentProgression.GetEquipmentBonus(knightType, ECharacterStatsType.Defense);

        // Only unlocked knights get their base stats refreshed from progression; locked ones use
        // the serialized m_KnightBaseStats as is.
        if (ProgressionManager.Instance.IsKnightTypeUnlocked(knightType))
        {
            ProgressionManager.Instance.KnightProgression.UpdateKnightStatsFromKnightProgressionData(m_KnightBaseStats, knightType);
        }

        Stats.Level = m_KnightBaseStats.Level;
        Stats.CriticalChance = m_KnightBaseStats.CriticalChance + critChanceBonus;
        Stats.AttackPower = m_KnightBaseStats.AttackPower + attackBonus;
        Stats.Defense = m_KnightBaseStats.Defense + defenseBonus;
        Stats.MaxHP = m_KnightBaseStats.MaxHP + hpBonus;
        Stats.Speed = m_KnightBaseStats.Speed;

        if (ChallengeManager.Instance.CurrentChallengeId == EChallenge.KNIGHT_IS_SLOWER)
        {
            // Reduction is a ratio of base speed, not of the bonused speed: base 5 with ratio 0.2
            // removes 1 from Stats.Speed.
            Stats.Speed -= ChallengeManager.Instance.CurrentChallenge.m_KnightSpeedRatio * m_KnightBaseStats.Speed;
        }

        HP = Stats.MaxHP;
        // The speed multiplier and crit chance are built from the stats as they stand here; the
        // modifier pass below changes Stats only, so reordering these steps changes what they
        // hold.
        mMoveSpeedMultiplier = new CharacterStatusValue(Stats.Speed, 0.0f, 2.0f);
        mHitStrenghtResistance = GetKnightData().HitStrengthResistance;
        mMaxComboCount = GetKnightData().ComboCount;

        m_CritChance = new CharacterStatusValue(Stats.CriticalChance, 0.0f, 1.0f);

        m_ResurectHealthPerc = 1f;

        // The extra per-stat modifiers are applied only inside a combat level.
        if (CombatTransitionManager.Instance.IsInCombatLevel)
        {
            InitMerlokPowerStatModifier();
        }

        InitFinalStats();
    }

	/// <summary>
	/// Scales attack, defense and max HP by the combo element modifier when a ComboPowerManager
	/// exists, derives the damage band and refills HP to the new maximum.
	/// </summary>
	private void InitFinalStats()
	{
		// power el modifier
		int attackPower = Stats.AttackPower;
		if (ComboPowerManager.Instance)
		{
			attackPower = (int)(attackPower * ComboPowerManager.Instance.ComboPowerElementModifier);
		}
		Stats.AttackPower = attackPower;
		// Band is attack plus or minus ten percent: attack 100 gives range 10, min 90, then range
		// is doubled to 20, covering 90 up to 110.
		mDamageRange = (int)(Stats.AttackPower * 0.1f);
		mMinDamage = Stats.AttackPower - mDamageRange;
		mDamageRange *= 2;

		int defense = Stats.Defense;
		if (ComboPowerManager.Instance)
		{
			defense = (int)(defense * ComboPowerManager.Instance.ComboPowerElementModifier);
		}
		Stats.Defense = defense;

		int maxHP = Stats.MaxHP;
		if (ComboPowerManager.Instance)
		{
			maxHP = (int)(maxHP * ComboPowerManager.Instance.ComboPowerElementModifier);
		}
		Stats.MaxHP = maxHP;
		// HP is reset again because max HP may have changed after the earlier assignment in
		// InitCharacterStats.
		HP = Stats.MaxHP;
	}

    /// <summary>
    /// Applies each stat's modifier in turn, writing back truncated ints for attack, defense and HP
    /// and full floats for speed and crit chance.
    /// </summary>
    public void InitMerlokPowerStatModifier()
    {
        float finalModifier;

        // Attack
        finalModifier = Stats.AttackPower;
        finalModifier = CalculateMerlokStatModifier(finalModifier, ECharacterStatsType.Attack);
        Stats.AttackPower = (int)finalModifier;

        // Defense
        finalModifier = Stats.Defense;
        finalModifier = CalculateMerlokStatModifier(finalModifier, ECharacterStatsType.Defense);
        Stats.Defense = (int)finalModifier;

        // HP
        finalModifier = Stats.MaxHP;
        finalModifier = CalculateMerlokStatModifier(finalModifier, ECharacterStatsType.HitPoint);
        Stats.MaxHP = (int)finalModifier;

        // Speed:
        finalModifier = Stats.Speed;
        finalModifier = CalculateMerlokStatModifier(finalModifier, ECharacterStatsType.Speed);
        Stats.Speed = finalModifier;

        // Critical Chance:
        finalModifier = Stats.CriticalChance;
        finalModifier = CalculateMerlokStatModifier(finalModifier, ECharacterStatsType.CriticalChance);
        Stats.CriticalChance = finalModifier;

        // MEMORY BITS
        LootManager.Instance.MemoryBitGainedModifier = 1f;
        finalModifier = LootManager.Instance.MemoryBitGainedModifier;
        finalModifier = CalculateMerlokStatModifier(finalModifier, ECharacterStatsType.MemoryBitDropModifier);
        LootManager.Instance.MemoryBitGainedModifier = finalModifier;

        //XP:
        LootManager.Instance.XPGainedModifier = 1f;
        finalModifier = LootManager.Instance.XPGainedModifier;
        finalModifier = CalculateMerlokStatModifier(finalModifier, ECharacterStatsType.XPModifier);
        LootManager.Instance.XPGainedModifier = finalModifier;
    }

    /// <summary>
    /// Does nothing when visibility is unchanged or the visual reference is missing; null renderers
    /// are skipped but gem parents are not checked.
    /// </summary>
    public override void SetVisible(bool aValue, bool aIsHidingKnightMarker = true)
    {
        if (m_IsVisible == aValue)
        {
            return;
        }

        m_IsVisible = aValue;

        if (m_VisualReference == null)
        {
            return;
        }

        for (int i = 0; i < m_VisualReference.RendererList.Count; i++)
        {
            if (m_VisualReference.RendererList[i] != null)
            {
                m_VisualReference.RendererList[i].enabled = aValue;
            }
        }

        for (int i = 0; i < m_VisualReference.m_GemParent.Count; i++)
        {
            m_VisualReference.m_GemParent[i].gameObject.SetActive(aValue);
        }

        // Marker visibility follows the second argument only, whatever aValue is.
        m_VisualReference.m_SelectedFX.SetActive(!aIsHidingKnightMarker);

        // Gem parents are handed back to the crafting manager whenever the knight is shown again.
        if (aValue)
        {
            CraftingManager.Instance.SetGemParent(m_VisualReference.m_GemParent);
        }
    }

    /// <summary>
    /// Picks which glow shader property to animate; passing -1 for either fresnel argument leaves
    /// that shader value unchanged during the glow.
    /// </summary>
    public void AddGlowEffect(bool isFullGlow, float aDuration, Color aCol, float aFresnelPower = -1, float aFresnelStrength = -1)
    {
        if (isFullGlow)
        {
            StartCoroutine(ApplyGlow(aDuration, aCol, "_FullGlow", aFresnelPower, aFresnelStrength));
        }
        else
        {
            StartCoroutine(ApplyGlow(aDuration, aCol, "_PermaFresnel", aFresnelPower, aFresnelStrength));
        }
    }

    /// <summary>
    /// Raises the glow property on head, chest, legs and optional arms, holds it for aDuration,
    /// lowers it again, then restores the original fresnel values read from the head material.
    /// </summary>
    private IEnumerator ApplyGlow(float aDuration, Color aColor, string aGlowType, float aFresnelPower = -1, float aFresnelStrength = -1)
    {
        // With a step of 1 a glow starting at 0 reaches 1 in one step and returns to 0 in one
        // step, so the effect is essentially on for aDuration and then off.
        float rate = 1.0f;

		Material head = KnightVisualRef.m_HelmetPart.GetComponent<SkinnedMeshRenderer>().material;
		Material chest = m_VisualReference.ChestPart.GetComponent<SkinnedMeshRenderer>().material;
		Material leg = m_VisualReference.m_BasePart.GetComponent<SkinnedMeshRenderer>().material;
        Material arms = m_VisualReference.m_ArmsPart ? m_VisualReference.m_ArmsPart.GetComponent<SkinnedMeshRenderer>().material : null;

        // Original fresnel values are read from the head only and restored to every part at the
        // end.
        float initialFresnelPower = head.GetFloat("_FresnelPower");

        if (aFresnelPower != -1)
        {
			head.SetFloat("_FresnelPower", aFresnelPower);
			chest.SetFloat("_FresnelPower", aFresnelPower);
			leg.SetFloat("_FresnelPower", aFresnelPower);

            if (arms != null)
            {
                arms.SetFloat("_FresnelPower", aFresnelPower);
            }
        }

        float initialFresnelStrength = head.GetFloat("_FresnelStrength");

        if (aFresnelStrength != -1)
        {
			head.SetFloat("_FresnelStrength", aFresnelStrength);
			chest.SetFloat("_FresnelStrength", aFresnelStrength);
			leg.SetFloat("_FresnelStrength", aFresnelStrength);

            if (arms != null)
            {
                arms.SetFloat("_FresnelStrength", aFresnelStrength);
            }
        }

        head.SetColor("_GlowColor", aColor);
        chest.SetColor("_GlowColor", aColor);
        leg.SetColor("_GlowColor", aColor);
        
        if (arms != null)
        {
            arms.SetColor("_GlowColor", aColor);
        }

        // The head material's value decides when the ramp stops; the other parts follow in
        // lockstep.
        while (head.GetFloat(aGlowType) < 1.0f)
        {
			head.SetFloat(aGlowType, head.GetFloat(aGlowType) + rate);
			chest.SetFloat(aGlowType, chest.GetFloat(aGlowType) + rate);
			leg.SetFloat(aGlowType, leg.GetFloat(aGlowType) + rate);

            if (arms != null)
            {
                arms.SetFloat(aGlowType, arms.GetFloat(aGlowType) + rate);
            }

            yield return new WaitForSeconds(Time.unscaledDeltaTime);
        }

        yield return new WaitForSeconds(aDuration);

        while (head.GetFloat(aGlowType) > 0)
        {
			head.SetFloat(aGlowType, head.GetFloat(aGlowType) - rate);
			chest.SetFloat(aGlowType, chest.GetFloat(aGlowType) - rate);
			leg.SetFloat(aGlowType, leg.GetFloat(aGlowType) - rate);

            if (arms != null)
            {
                arms.SetFloat(aGlowType, arms.GetFloat(aGlowType) - rate);
            }

            yield return new WaitForSeconds(Time.unscaledDeltaTime);
        }

		head.SetFloat("_FresnelPower", initialFresnelPower);
		chest.SetFloat("_FresnelPower", initialFresnelPower);
		leg.SetFloat("_FresnelPower", initialFresnelPower);

        if (arms != null)
        {
            arms.SetFloat("_FresnelPower", initialFresnelPower);
        }

		head.SetFloat("_FresnelStrength", initialFresnelStrength);
		chest.SetFloat("_FresnelStrength", initialFresnelStrength);
		leg.SetFloat("_FresnelStrength", initialFresnelStrength);

        if (arms != null)
        {
            arms.SetFloat("_FresnelStrength", initialFresnelStrength);
        }
    }

    /// <summary>
    /// While paused nothing updates; target tracking runs only when not crowd controlled, before
    /// the base update.
    /// </summary>
    protected override void Update()
    {
        if (IsPaused)
        {
            return;
        }

        if (!IsCrowdControlled())
        {
            UpdateAttackTarget();
        }

        base.Update();
    }

    /// <summary>
    /// Registers the knight-specific handlers on top of the base states, then picks the start
    /// state.
    /// </summary>
    protected override void InitStateMachine()
    {
        base.InitStateMachine();

        mStateMachine.AddState(KNIGHT_STATE.ATTACK, StateMachineGame.TypeActionState.OnEnter, OnEnterAttack);
        mStateMachine.AddState(KNIGHT_STATE.ATTACK, StateMachineGame.TypeActionState.Update, OnUpdateAttack);
        mStateMachine.AddState(KNIGHT_STATE.ATTACK, StateMachineGame.TypeActionState.OnExit, OnExitAttack);

        mStateMachine.AddState(KNIGHT_STATE.HURT, StateMachineGame.TypeActionState.OnEnter, OnEnterHurt);
        mStateMachine.AddState(KNIGHT_STATE.HURT, StateMachineGame.TypeActionState.Update, OnUpdateHurt);

        mStateMachine.AddState(KNIGHT_STATE.POWER_ACTIVATION, StateMachineGame.TypeActionState.OnEnter, OnEnterPowerActivate);
        mStateMachine.AddState(KNIGHT_STATE.POWER_ACTIVATION, StateMachineGame.TypeActionState.Update, OnUpdatePowerActivation);
        mStateMachine.AddState(KNIGHT_STATE.POWER_ACTIVATION, StateMachineGame.TypeActionState.OnExit, OnExitPowerActivation);

        mStateMachine.AddState(KNIGHT_STATE.CROWD_CONTROLLED, StateMachineGame.TypeActionState.Update, OnUpdateCrowdControlled);

        mStateMachine.AddState(KNIGHT_STATE.CHARGING, StateMachineGame.TypeActionState.OnEnter, OnEnterCharging);
        mStateMachine.AddState(KNIGHT_STATE.CHARGING, StateMachineGame.TypeActionState.Update, OnUpdateCharging);
        mStateMachine.AddState(KNIGHT_STATE.CHARGING, StateMachineGame.TypeActionState.OnExit, OnExitCharging);

        mStateMachine.AddState(KNIGHT_STATE.CHARGE_ATTACK, StateMachineGame.TypeActionState.OnEnter, OnEnterChargeAttack);
        mStateMachine.AddState(KNIGHT_STATE.CHARGE_ATTACK, StateMachineGame.TypeActionState.Update, OnUpdateChargeAttack);
        mStateMachine.AddState(KNIGHT_STATE.CHARGE_ATTACK, StateMachineGame.TypeActionState.OnExit, OnExitChargeAttack);

        mStateMachine.AddState(KNIGHT_STATE.KO, StateMachineGame.TypeActionState.OnEnter, OnEnterKO);
        mStateMachine.AddState(KNIGHT_STATE.KO, StateMachineGame.TypeActionState.Update, OnUpdateKO);
        mStateMachine.AddState(KNIGHT_STATE.KO, StateMachineGame.TypeActionState.OnExit, OnExitKO);

        mStateMachine.AddState(KNIGHT_STATE.RESURECT, StateMachineGame.TypeActionState.OnEnter, OnEnterResurect);

        // A stored MOVE state is resumed as IDLE with the run animation off, since no destination
        // is carried over.
        if (mCurrentState != -1)
        {
            if (mCurrentState == (int)CHARACTER_STATE.MOVE)
            {
                mAnimator.SetBool("IsRunning", false);

                mCurrentState = (int)CHARACTER_STATE.IDLE;
            }

            ChangeState((KNIGHT_STATE)mCurrentState);
        }
        else
        {
            if (IsCrowdControlled())
            {
                ChangeState(KNIGHT_STATE.CROWD_CONTROLLED);
            }
            else
            {
                ChangeState(CHARACTER_STATE.IDLE);
            }
        }
    }

    /// <summary>
    /// Lets other components add their own handler to a state phase; pair with
    /// DetachFromStateMachine using the same delegate so it can be removed.
    /// </summary>
    public void AttachToStateMachine(Enum aState, StateMachineGame.TypeActionState aTypeAction, Action aAction)
    {
        mStateMachine.AddState(aState, aTypeAction, aAction);
    }

    public void DetachFromStateMachine(Enum aState, StateMachineGame.TypeActionState aTypeAction, Action aAction)
    {
        mStateMachine.RemoveState(aState, aTypeAction, aAction);
    }

    protected override void OnEnterIdle()
    {
        base.OnEnterIdle();

        // Each idle entry picks a new random wait, between 10 and 20 seconds by default, before
        // the next idle-breaker animation.
        m_TimeWaitingIdleBreaker = UnityEngine.Random.Range(m_WaitingTimeMinIdleBreaker, m_WaitingTimeMaxIdleBreaker);
    }

    protected override void OnUpdateIdle()
    {
        base.OnUpdateIdle();

        m_TimerIdleBreaker += Time.deltaTime;
        // Once the accumulated idle time passes the wait, the breaker animation plays and a fresh
        // wait is drawn.
        if (m_TimerIdleBreaker > m_TimeWaitingIdleBreaker)
        {
            m_TimerIdleBreaker = 0;
            m_TimeWaitingIdleBreaker = UnityEngine.Random.Range(m_WaitingTimeMinIdleBreaker, m_WaitingTimeMaxIdleBreaker);
            mAnimator.SetTrigger("IdleBreaker1");
        }
    }

    public override void ChangeGlobalSpeed(float aSpeedMultiplier)
    {
		base.ChangeGlobalSpeed(aSpeedMultiplier);

        float knightSpeed = mMoveSpeedMultiplier.GetCappedValue();
        float actualSpeedMultiplier = mMoveSpeedMultiplier.GetRealValue();
    }

    /// <summary>
    /// Sets the raw speed multiplier directly; GetMoveSpeed reads it when computing velocity.
    /// </summary>
    public void SetGlobalSpeed(float aSpeedMultiplier)
    {
        mMoveSpeedMultiplier.SetValue(aSpeedMultiplier);

        float knightSpeed = mMoveSpeedMultiplier.GetCappedValue();
        float actualSpeedMultiplier = mMoveSpeedMultiplier.GetRealValue();
    }

    /// <summary>
    /// Plays the step sound only if enough time has passed since the last one, but raises
    /// OnWalkStep on every call.
    /// </summary>
    void PlayFootStep()
    {
        if (Time.time - m_WaitingFootStep > KNIGTH_MINIMUM_RECEIVED_DAMAGE)
        {
            if (m_IsFootstepFXOverrided)
            {
                AudioManager.Instance.PlaySound(m_FootstepFXOverride, transform, 1);
            }
            else
            {
                AudioManager.Instance.PlaySound(GetKnightStepSFX(), transform, 1);
            }
            m_WaitingFootStep = Time.time;
        }

        if (OnWalkStep != null)
        {
            OnWalkStep();
        }
    }

    /// <summary>
    /// Entering ATTACK restarts the timeout clock and plays this knight type's attack sound.
    /// </summary>
    protected virtual void OnEnterAttack()
    {
        m_internalActiveAttackTimer = 0f;
        AudioManager.Instance.PlaySound(GetKnightType().ToString() + "_Attack_SFX", transform, 1);
    }

    /// <summary>
    /// Handles the chain window and the overall timeout; the timeout check runs last so it wins
    /// even if a swing was just queued.
    /// </summary>
    protected virtual void OnUpdateAttack()
    {
        if (!IsCrowdControlled())
        {
            m_internalActiveAttackTimer += Time.deltaTime;
        }

        if (mCanChainNextCombo)
        {
            mNextComboExpirationTimer -= Time.deltaTime;

            UpdateNextCombo();
        }
        if (m_internalActiveAttackTimer > ATTACK_TIMEOUT_LIMIT)
        {
            ChangeState(CHARACTER_STATE.IDLE);
        }
    }

    /// <summary>
    /// Starts one combo swing: raises OnAttack, reopens a one-second chain window and closes
    /// chaining until the swing's hit lands.
    /// </summary>
    private void ActivateNextCombo(string aTriggerName)
    {
        if (OnAttack != null)
        {
            OnAttack();
        }

        mNextComboExpirationTimer = 1f;
        mCanChainNextCombo = false;
        mAnimator.SetTrigger(aTriggerName);
    }

    public void PlayAnim(string aTriggerName)
    {
        mAnimator.SetTrigger(aTriggerName);
    }

    /// <summary>
    /// Advances the combo when a swing is queued, or ends it when the window runs out or the last
    /// swing was used; returns BIG only on the frame the finishing swing starts.
    /// </summary>
    protected KNIGHT_ATTACK_TYPE UpdateNextCombo()
    {
        mType = KNIGHT_ATTACK_TYPE.NONE;

        // With max 4: swings 1 to 4 use the normal trigger; when mComboCount reaches 4 the big
        // finishing trigger is used and mType becomes BIG.
        if (mComboCount > mCurrentCombo)
        {
            if (mComboCount < mMaxComboCount)
            {
                ActivateNextCombo(ATTACK_TRIGGER);
            }
            else
            {
                ActivateNextCombo(ATTACK_BIG_TRIGGER);
                mType = KNIGHT_ATTACK_TYPE.BIG;
            }

            mCurrentCombo++;
        }
        else if (mNextComboExpirationTimer <= 0f || mCurrentCombo == mMaxComboCount)
        {
            if (!mStateMachine.CompareState(KNIGHT_STATE.CHARGING)
                && !mStateMachine.CompareState(KNIGHT_STATE.POWER_ACTIVATION))
            {
                ChangeState(CHARACTER_STATE.IDLE);
            }
        }

        return mType;
    }

    public KNIGHT_ATTACK_TYPE GetComboAttackType()
    {
        return mType;
    }

    /// <summary>
    /// Sliding knights keep their momentum after leaving the move state; otherwise the rigidbody is
    /// stopped.
    /// </summary>
    protected override void OnExitMoving()
    {
        base.OnExitMoving();
        if (!m_IsSliding)
        {
            m_RigidBody.velocity = Vector3.zero;
        }
    }

    /// <summary>
    /// Normal movement returns direction times move force times speed multiplier times fixed step,
    /// keeping the current vertical velocity.
    /// </summary>
    protected override Vector3 ComputeNextVelocity(Vector3 aNormalizedDirection)
    {
        Vector3 velocity = aNormalizedDirection * GetKnightData().MoveForce * GetMoveSpeed() * Time.fixedDeltaTime;
        velocity.y = m_RigidBody.velocity.y;

        // Sliding doubles animation speed, adds an impulse, then clamps the whole rigidbody
        // velocity, vertical part included, to the normal top speed.
        if (m_IsSliding)
        {
            mAnimator.speed = 2f;
            m_RigidBody.AddForce(aNormalizedDirection * m_Slippiness, ForceMode.VelocityChange);

            return Vector3.ClampMagnitude(m_RigidBody.velocity, GetKnightData().MoveForce * GetMoveSpeed() * Time.fixedDeltaTime);
        }
        else
        {
            mAnimator.speed = 1f;
            return velocity;
        }
    }

    protected override void StopMoving()
    {
        mAnimator.speed = 1f;

        if (!m_IsSliding)
        {
            base.StopMoving();
        }
    }

    /// <summary>
    /// Leaving ATTACK clears both combo counters so the next attack starts a new combo at swing
    /// one.
    /// </summary>
    protected virtual void OnExitAttack()
    {
        mCurrentCombo = -1;
        mComboCount = -1;

        if (KnightVisualRef.m_WeaponTrail != null)
        {
            KnightVisualRef.m_WeaponTrail.SetActive(false);
        }
    }

    protected virtual void OnEnterHurt()
    {
        mAnimator.SetTrigger("Hurt");
    }

    /// <summary>
    /// Hurt ends by timer after 2 seconds unless HurtDone returns to idle first.
    /// </summary>
    protected virtual void OnUpdateHurt()
    {
        if (mStateMachine.StateTimer > 2f)
        {
            ChangeState(CHARACTER_STATE.IDLE);
        }
    }

    /// <summary>
    /// Charging starts only once onboarding unlocks it, and drops the current target so tracking
    /// does not pull the knight into attacks.
    /// </summary>
    public virtual void Charge()
    {
        if (OnboardingManager.Instance.IsChargeAttackUnlocked)
        {
            m_Target = null;
            ChangeState(KNIGHT_STATE.CHARGING);
        }
    }

    /// <summary>
    /// In instant mode no hold is needed: a ready charge is spent at once and CHARGE_ATTACK is
    /// entered; otherwise the state stays CHARGING with nothing started.
    /// </summary>
    protected virtual void OnEnterCharging()
    {
        if (PowerActivationManager.Instance.IsInstantChargingAttack)
        {
            if (PowerActivationManager.Instance.IsChargeAttackReady)
            {
                PowerActivationManager.Instance.IsChargeAttackReady = false;
                mAnimator.SetTrigger("InstantChargingAttack");
                ChangeState(KNIGHT_STATE.CHARGE_ATTACK);
            }
            return;
        }

        ChargingVol = GameAudioManager.Instance.GetCategoryVolume(SoundCategory.SFX);

        // The charge sound is skipped entirely when the SFX category is muted, leaving
        // m_ChargingSound null.
        if (ChargingVol != 0)
            m_ChargingSound = PlayChargingUpSound();

        mChargeTime = 0;
        m_IsCharged = false;
        mAnimator.SetBool("ChargingAttack", true);
    }

    protected virtual void OnUpdateCharging()
    {
        mChargeTime += Time.deltaTime;

        if (m_ChargingSound != null)
        {
			// Volume rises with charge progress: with a 1 second delay and SFX volume 0.8, half a
			// second gives 0.4.
			m_ChargingSound.volume = (mChargeTime / GetKnightData().m_ChargeReadyDelay) * ChargingVol;
        }

		if (!m_IsCharged && mChargeTime > GetKnightData().m_ChargeReadyDelay)
        {
            m_IsCharged = true;

            ChargeReady();
        }
    }

    protected virtual void ChargeReady()
    {
        if (OnChargeReady != null)
        {
            OnChargeReady();
        }
        AudioManager.Instance.PlaySound("PowerCharged_SFX", transform, 1);
    }

    /// <summary>
    /// Releasing a ready charge goes to CHARGE_ATTACK; an early release goes idle only if still
    /// charging, so a charge interrupted by another state is left alone.
    /// </summary>
    public virtual void StopCharging()
    {
        if (WillChargeAttack())
        {
            if (OnChargeAttackReleased != null)
            {
                OnChargeAttackReleased();
            }

            mAnimator.SetBool("DoChargeAttack", true);
            ChangeState(KNIGHT_STATE.CHARGE_ATTACK);

            AnalyticsManager.BattleAnalytics.OnChargeAttackDone();
        }
        else if (mStateMachine.CompareState(KNIGHT_STATE.CHARGING))
        {
            ChangeState(CHARACTER_STATE.IDLE);
        }

        mAnimator.SetBool("ChargingAttack", false);
    }

    /// <summary>
    /// After a full charge, the delayed hit coroutine is restarted unless the knight is going KO or
    /// into a power activation; the stop first avoids two pending hits.
    /// </summary>
    protected virtual void OnExitCharging()
    {
        if (m_IsCharged)
        {
            if (GetKnightData().m_IsUsingChargeAttackCoroutine)
            {
                StopCoroutine(WAIT_UNTIL_CHARGE_ATTACK_HIT_ID);

                if (mStateMachine.NextState != (int)KNIGHT_STATE.KO
                    && mStateMachine.NextState != (int)KNIGHT_STATE.POWER_ACTIVATION)
                {
                    StartCoroutine(WAIT_UNTIL_CHARGE_ATTACK_HIT_ID);
                }                
            }
        }

        if (m_ChargingSound != null)
        {
            StopChargingUpSound();
            m_ChargingSound = null;
        }

        mChargeTime = 0;
        mAnimator.SetBool("ChargingAttack", false);
    }

    /// <summary>
    /// Waits the data's hit delay after release, then applies the charge-attack hit.
    /// </summary>
    private IEnumerator WaitUntilChargeAttackHit()
    {
        float neededTime = GetKnightData().m_ChargeAttackHitDelay;

        yield return new WaitForSeconds(neededTime);

        ChargeAttackHit();
    }

    /// <summary>
    /// In instant mode the subclass prepares the attack and the hit is applied at once when the
    /// knight uses the coroutine path; otherwise power buttons are locked for the attack.
    /// </summary>
    protected virtual void OnEnterChargeAttack()
    {
        AudioManager.Instance.PlaySound(GetKnightType().ToString() + "_ChargedAttack_SFX", transform, 1);

        if (PowerActivationManager.Instance.IsInstantChargingAttack)
        {
            InitInstantCharging();
            if (GetKnightData().m_IsUsingChargeAttackCoroutine)
            {
                ChargeAttackHit();
            }
            return;
        }

        if (CombatManager.Instance.CombatHUD)
        {
            CombatManager.Instance.CombatHUD.PowerHUD.SetPowerButtonsLocked(true);
        }

    }

    /// <summary>
    /// Uses SetState directly, so the failsafe return to idle bypasses the crowd-control and KO
    /// guards in ChangeState.
    /// </summary>
    private void OnUpdateChargeAttack()
    {
        if (mStateMachine.StateTimer > CHARGEATTACKFAILSAFEDURATION)
        {
            mStateMachine.SetState(CHARACTER_STATE.IDLE);
        }
    }

    /// <summary>
    /// Unlocks power buttons after a normal charge attack; while a power is active only the lock
    /// flag is cleared instead of calling the unlock method.
    /// </summary>
    protected virtual void OnExitChargeAttack()
    {
        mAnimator.SetBool("DoChargeAttack", false);

        if (PowerActivationManager.Instance.IsInstantChargingAttack)
        {
            return;
        }

        if (CombatManager.Instance.CombatHUD != null)
        {
            if (!PowerActivationManager.Instance.m_PowerCurrentlyActive)
            {
                CombatManager.Instance.CombatHUD.PowerHUD.SetPowerButtonsLocked(false);
            }
            else
            {
                CombatManager.Instance.CombatHUD.PowerHUD.m_PowerButtonsLocked = false;
            }
        }
    }

    protected virtual AudioObject PlayChargingUpSound()
    {
        return AudioManager.Instance.PlaySound("ChargingUp_SFX", transform, 0.1f) as AudioObject;
    }

    protected virtual void StopChargingUpSound()
    {   
        AudioManager.Instance.StopSound("ChargingUp_SFX");
    }

    /// <summary>
    /// KO plays the voice line, turns physics off and strips all powers and status effects.
    /// </summary>
    protected virtual void OnEnterKO()
    {
        GameAudioManager.Instance.PlayVO(GetKnightType().ToString() + "_KO_SFX", VOType.QuoteVO);

        DisablePhysics(true, true, true);

        RemovePowerAndStatusEffects();
    }

    public void RemovePowerAndStatusEffects()
    {
        EndAllPowers();
        EndAllStatusEffect();
    }

    protected virtual void OnUpdateKO()
    {
    }

    protected virtual void OnExitKO()
    {
        EnablePhysics();
    }

    /// <summary>
    /// Ignores a change to the current state; while crowd controlled it proceeds only if the knight
    /// is dead and the die lock is free; a dead knight in KO can only go to RESURECT.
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

        if (IsDead() && mStateMachine.CompareState(KNIGHT_STATE.KO) &&
            Convert.ToInt32(aState) != (int)KNIGHT_STATE.RESURECT)
        {
            return;
        }

        mStateMachine.SetState(aState);
    }

    protected void ForcedChangeState(Enum aState)
    {
        if (mStateMachine == null || mStateMachine.CompareState(aState))
        {
            return;
        }

        if (!IsDead() || mCanDieLock.IsLocked())
        {
            return;
        }

        if (IsDead() && mStateMachine.CompareState(KNIGHT_STATE.KO) &&
            Convert.ToInt32(aState) != (int)KNIGHT_STATE.RESURECT)
        {
            return;
        }

        mStateMachine.SetState(aState);
    }

    /// <summary>
    /// When the last power is already active and a hit callback is given, the cast starts and the
    /// callback runs at once with no state change; otherwise the knight becomes invincible and
    /// immune for the activation.
    /// </summary>
    public virtual void CastPower(EPower aPower, Action aPowerHitCallback, Action aPowerActivatedCallback = null)
    {
        if (PowerActivationManager.Instance.IsLastPowerActive && aPowerHitCallback != null)
        {
            PowerActivationManager.Instance.StartPowerCast(aPower);
            aPowerHitCallback();
            return;
        }

        IsInvincible = true;
        IsImmuneToStatusEffect = true;
        IsImmuneToCrowdControl = true;

        m_Target = null;

		PowerActivationManager.Instance.StartPowerCast(aPower);
		
		ChangeState(KNIGHT_STATE.POWER_ACTIVATION);

        CraftingManager.Instance.PlayGemsFeedback(aPower);

        // Each cast adds its own activation component; PowerActivationDone unsubscribes both
        // handlers so repeated casts do not stack subscriptions.
        SinglePowerActivation activatePower = gameObject.AddComponent<SinglePowerActivation>();
        activatePower.Init(aPower, this, aPowerHitCallback, aPowerActivatedCallback);
		activatePower.OnPowerActivationDone += PowerActivationDone;
		PowerActivationManager.Instance.PowerCanceled += PowerCanceled;

        Power power = GetComponent<Power>();

        if (power != null)
        {
            m_CurrentPower = power.GetPowerData();
        }
    }

    private void PowerCanceled(EPower a_PowerId)
    {
        PowerActivationDone();
    }

	/// <summary>
	/// Shared end of a cast, reached from either completion or cancel; restores normal animator
	/// timing and returns to idle only if still in POWER_ACTIVATION.
	/// </summary>
	private void PowerActivationDone()
	{
        PowerActivationManager.Instance.PowerCanceled -= PowerCanceled;

        // GetComponent returns the first activation component found on the object.
        SinglePowerActivation aSinglePowerActivation = gameObject.GetComponent<SinglePowerActivation>();
        aSinglePowerActivation.OnPowerActivationDone -= PowerActivationDone;
		mAnimator.updateMode = AnimatorUpdateMode.Normal;

		if (mStateMachine.CompareState(KNIGHT_STATE.POWER_ACTIVATION))
		{
			ChangeState(CHARACTER_STATE.IDLE);
		}
	}

    protected virtual void OnPowerActivate()
    {
    }

    protected virtual void OnEnterPowerActivate()
    {
	}

    protected virtual void OnUpdatePowerActivation()
    {
    }

    protected virtual void OnExitPowerActivation()
    {
    }

    /// <summary>
    /// Restores HP as a share of MaxHP, rounded: MaxHP 250 with 0.3 gives 75, then re-enables
    /// physics and goes idle.
    /// </summary>
    private void OnEnterResurect()
    {
        HP = Mathf.RoundToInt(MaxHP * m_ResurectHealthPerc);

        EnablePhysics();

        NotifyImmunityChanged();

        ChangeState(CHARACTER_STATE.IDLE);
    }

    private void EndPowerCasting()
    {
        SinglePowerActivation anActivateSinglePower = GetComponent<SinglePowerActivation>();

        if (anActivateSinglePower != null)
        {
            anActivateSinglePower.EndPowerActivation();
        }
    }

    protected void OnPowerHit()
    {
    }

    /// <summary>
    /// Ends the hurt state early unless the knight has moved on to crowd control, power activation
    /// or KO.
    /// </summary>
    protected virtual void HurtDone()
    {
        if (!mStateMachine.CompareState(KNIGHT_STATE.CROWD_CONTROLLED)
            && !mStateMachine.CompareState(KNIGHT_STATE.POWER_ACTIVATION)
            && !mStateMachine.CompareState(KNIGHT_STATE.KO))
        {
            ChangeState(CHARACTER_STATE.IDLE);
        }
    }

	/// <summary>
	/// Skips movement while the current target is still in attack range, when paused or when crowd
	/// controlled; the floor marker event fires before either movement path.
	/// </summary>
	public virtual void MoveTo(Vector3 aPos, bool aLoseTarget = true, bool aShowFloorMarker = true)
	{
		if (m_Target != null && IsTargetInRange(m_Target))
		{
			return;
		}

		if (IsPaused || IsCrowdControlled())
        {
            return;
        }

        if (aLoseTarget)
		{
            m_Target = null;
		}

		if (aShowFloorMarker && OnMoveTo != null)
		{
			OnMoveTo(aPos);
		}

		// With a movement modifier active, the destination goes to its handlers and only while the
		// mouse is up; the knight itself does not enter MOVE.
		if (OnMovingModifier != null)
		{
			if (!this.gameObject.GetComponent<PlayerKnightController>().MouseIsDown)
				OnMovingModifier(aPos);
		}
		else
		{
			MoveDestination = aPos;
			ChangeState(CHARACTER_STATE.MOVE);
		}
	}

	public GameObject SelectedFX
	{
		get
		{
			return KnightVisualRef.m_SelectedFX;
		}
	}

    public void SpawnSelectedFX() 
    {
        SelectedFX.SetActive(true);
        StartCoroutine("SelectedFXFadeIn");
    }

    /// <summary>
    /// Fades the marker alpha from 0 to 0.75 at one unit per second, about three quarters of a
    /// second, then sets 0.75 exactly.
    /// </summary>
    IEnumerator SelectedFXFadeIn()
    {
        MeshRenderer renderer = SelectedFX.GetComponent<MeshRenderer>();

        Color color = renderer.material.GetColor("_TintColor");
        color.a = 0;
        while (color.a < 0.75f)
        {
            color.a += Time.deltaTime;
            renderer.material.SetColor("_TintColor", color);

            yield return null;
        }

        color.a = 0.75f;
        renderer.material.SetColor("_TintColor", color);
    }

	protected virtual bool IsTargetInRange(HitableObject aTarget)
	{
        return KnightVisualRef.m_CanAttackCollision.IsCollidingWith(aTarget.transform.gameObject);
	}

    /// <summary>
    /// With no hit collider configured, every target counts as in the hit zone.
    /// </summary>
    protected virtual bool IsTargetInHitZone(HitableObject aTarget)
	{
		if (KnightVisualRef.m_HitEnemiesCollision)
		{
			return KnightVisualRef.m_HitEnemiesCollision.GetCollisions(LayerMaskConstants.ENEMY).Contains(aTarget.gameObject);
		}

		return true;
	}

	/// <summary>
	/// Per-frame tracking: a valid target out of range is walked toward without dropping it, and
	/// one in range is attacked unless an instant charge attack is running.
	/// </summary>
	private void UpdateAttackTarget()
	{
		if (!m_ValidateTarget)
		{
			return;
		}

		if (!SetTarget(m_Target))
        {
            return;
        }

		if (!IsTargetInRange(m_Target))
		{
			MoveTo(m_Target.transform.position, false, true);
		}
		else if(!PowerActivationManager.Instance.IsInstantChargingAttack)
		{
            DoNormalAttack(m_Target, true);
		}
	}

    /// <summary>
    /// With validation, a target must be targetable and either in the hit zone while already
    /// attacking or in attack range otherwise; without validation it attacks directly and per-frame
    /// tracking stays off.
    /// </summary>
    public bool AttackTarget(HitableObject aTarget, bool aValidateTarget = true, bool aLookAtTarget = true)
	{
        if (PowerActivationManager.Instance.IsInstantChargingAttack)
        {
            return false;
        }

		m_ValidateTarget = aValidateTarget;
		if (m_ValidateTarget)
		{
			if (!this.SetTarget(aTarget))
			{
				return false;
			}
			
			if (this.mStateMachine.CompareState(KNIGHT_STATE.ATTACK))
			{
				if (!this.IsTargetInHitZone(aTarget))
				{
					return false;
				}
			}
			else if (!this.IsTargetInRange(aTarget))
			{
				return false;
			}
		}

		DoNormalAttack(aTarget, aLookAtTarget);
        
		return true;
	}

    /// <summary>
    /// A null target fails without clearing m_Target; an untargetable one fails and clears it.
    /// </summary>
    private bool SetTarget(HitableObject aTarget)
    {
        if (aTarget == null)
        {
            return false;
        }

        if (!aTarget.IsTargetable())
        {
            m_Target = null;
            return false;
        }
        
        m_Target = aTarget;
        return true;
    }
    
    public override bool IsTargetable()
    {
        if (!IsKnightTargetable) return false;

        return base.IsTargetable();
    }

	protected virtual void OnAttackDone()
	{
	}

    /// <summary>
    /// Queues or starts a combo swing; the return value is always NONE here.
    /// </summary>
    protected virtual KNIGHT_ATTACK_TYPE DoNormalAttack(HitableObject aTarget, bool aLookAtTarget = true)
    {
        KNIGHT_ATTACK_TYPE aRet = KNIGHT_ATTACK_TYPE.NONE;

        mEnemyTarget = aTarget;

        // Only the Aaron knight keeps m_Target after attacking, so its per-frame tracking keeps
        // queueing swings while the others attack once per target given.
        if (GetKnightType() != EKnightType.Aaron)
        {
            m_Target = null;
        }

        if (KnightVisualRef.m_WeaponTrail != null)
        {
            KnightVisualRef.m_WeaponTrail.SetActive(true);
        }

        if (aTarget != null && aLookAtTarget)
        {
            transform.LookAt(aTarget.transform.position, Vector3.up);
            VisualTransform.LookAt(aTarget.transform.position, Vector3.up);
        }

        ChangeState(KNIGHT_STATE.ATTACK);

        // The first attack fires swing one at once; later ones only raise mComboCount by one, and
        // only when the previous request has already been played, so at most one swing is queued
        // ahead.
        if (mCurrentCombo == -1)
        {
            ActivateNextCombo(ATTACK_TRIGGER);

            mCurrentCombo = 0;
            mComboCount = 0;
        }
        else if (mComboCount == mCurrentCombo && mComboCount < mMaxComboCount)
        {
            mComboCount++;
        }

        return aRet;
    }

    /// <summary>
    /// Animation joue au moment des hits.
    /// </summary>
    protected virtual void OnMeleeHit()
    {
        if (KnightVisualRef.m_WeaponTrail != null)
        {
            KnightVisualRef.m_WeaponTrail.SetActive(false);
        }

        if (!mStateMachine.CompareState(KNIGHT_STATE.CROWD_CONTROLLED))
        {
            // mType was set by the UpdateNextCombo that started the current swing, so it marks the
            // big finishing swing as it lands.
            bool isFinalAttack = (mType == KNIGHT_ATTACK_TYPE.BIG);
            DispatchAttackEvent(isFinalAttack);

            if (HitSingleEnemy && mEnemyTarget != null)
            {
                 HitEnemy(mEnemyTarget.gameObject, Vector3.zero, false, false, isFinalAttack);
            }
            else
            {
                HitEnemies(KnightVisualRef.m_HitEnemiesCollision.GetCollisions(LayerMaskConstants.ENEMY), Vector3.zero, false, isFinalAttack);
            }

            // Opening the chain window here and advancing at once lets a swing queued during this
            // one start right after the hit.
            mCanChainNextCombo = true;
            UpdateNextCombo();
        }
    }

    protected void DispatchAttackEvent(bool aIsFinalAttack)
	{
		if (AttackEvent != null)
		{
			AttackEvent(aIsFinalAttack);
		}
	}

    protected virtual void ChargeAttackHit()
    {
    }
    
    /// <summary>
    /// A knight in KO takes no hit at all; arena battles raise the arena event without hit data
    /// instead of OnReceiveHit.
    /// </summary>
    public override void ReceiveHit(HitData aHitData)
    {
        if (CompareState(KNIGHT_STATE.KO))
        {
            return;
        }

        PlayHurtSound();

        if (CombatManager.Instance.MissionData.BattleType == EBattleType.ARENA)
        {
            if (OnReceiveArenaHit != null)
            {
                OnReceiveArenaHit();
            }
        }
        else
        {
			if (OnReceiveHit != null)
			{
				OnReceiveHit(aHitData);
			}
        }
        
        base.ReceiveHit(aHitData);
    }

	/// <summary>
	/// Active shield hits absorb everything. Otherwise defense is subtracted with a floor of 20
	/// percent: damage 50 against defense 45 gives max(10, 5) = 10, then the received multiplier
	/// and flat damage apply.
	/// </summary>
	public override int CalculateDamageToReceive(HitData aHitData)
	{
		if (mAmountOfHitToShield.GetRealValue() > 0)
		{
			return 0;
		}

		int minimumDamage = Mathf.RoundToInt(aHitData.Damage * KNIGTH_MINIMUM_RECEIVED_DAMAGE);
		int aDamageBeforeMultiplier = aHitData.Damage - Stats.Defense;
		int DamageWithDefense = Mathf.Max(minimumDamage, aDamageBeforeMultiplier);
		int damageToDeal = mFlatDamageToReceive + Mathf.RoundToInt(DamageWithDefense * mReceivedDamageMultiplier.GetCappedValue());

		if (ChallengeManager.Instance.CurrentChallengeId == EChallenge.ENEMY_MORE_DAMAGE)
		{
			EnemyController enemyController = aHitData.Hitter != null ? aHitData.Hitter.GetComponent<EnemyController>() : null;

			// The challenge bonus is skipped for enemies created by a power.
			if (enemyController != null && !enemyController.m_isCreatedByPower)
			{
				damageToDeal += Mathf.RoundToInt((damageToDeal * ChallengeManager.Instance.CurrentChallenge.m_EnemyDamageRatio));
			}
		}

		return damageToDeal;
	}

    protected virtual void PlayHurtSound()
    {
        AudioManager.Instance.PlaySound("Knight_Hit_SFX", transform, 1);
    }

    public override void TriggerHealCallbacks(int aAmmount)
    {
        if (CombatManager.Instance.MissionData.BattleType == EBattleType.ARENA)
        {
            if (OnReceiveArenaHeal != null)
            {
                // Heals are reported as a share of MaxHP: 50 healed out of 200 gives 0.25.
                float healPercentage = aAmmount / (float)MaxHP;
                OnReceiveArenaHeal(healPercentage);
            }
        }
    }

    protected void ChargeAttackOutDone()
    {
        ChangeState(CHARACTER_STATE.IDLE);
    }

	/// <summary>
	/// One crit roll covers every enemy in the swing, and charge is enemy count times rate: 3
	/// enemies at rate 2 add 6.
	/// </summary>
	public virtual void HitEnemies(List<GameObject> aEnemyList, Vector3 hitPos, bool aIsChargeAttack = false, bool aIsComboFinalHit = false)
    {
        bool isCrit = UnityEngine.Random.value < m_CritChance.GetCappedValue();

        if (OnHitEnemies != null)
        {
            OnHitEnemies(aEnemyList, isCrit);
        }

        ChargePowers(aEnemyList.Count, GetRechargeRate(aIsChargeAttack));

        for (int i = 0; i < aEnemyList.Count; ++i)
        {
            GameObject aTarget = aEnemyList[i];

			HitEnemy(aTarget, hitPos, isCrit, aIsChargeAttack, aIsComboFinalHit);
		}
	}

	/// <summary>
	/// Plays the hit effect at the enemy's hit-effect anchor when it has one, else at hitPos, then
	/// passes the shared melee HitData, updated for this hit, to the target.
	/// </summary>
	private void HitEnemy(GameObject aTarget, Vector3 hitPos, bool isCrit, bool aIsChargeAttack = false, bool aIsComboFinalHit = false)
	{
		HitableObject aHitable = aTarget.GetComponent<HitableObject>();
        EnemyController aECtrl = aTarget.GetComponent<EnemyController>();

		if (aHitable != null)
		{
			Vector3 vectDir = aHitable.transform.position - transform.position;
            Vector3 position = hitPos;

            if (aECtrl != null && aECtrl.VisualReference.HitFXParent != null)
            {
                position = aECtrl.VisualReference.HitFXParent.transform.position;
            }

            // Arena battles use the arena hit effect; other battles use the knight's specific one.
            var aFXStartColor = FXManager.Instance.PlayFX(CombatManager.Instance.MissionData.BattleType != EBattleType.ARENA ? GetKnightData().m_SpecificHitFX : GetKnightData().m_ArenaHitFX, position,
				vectDir, 2f, "CombatSpecific", -1.0f, false, false).GetComponent<FXStartColor>();
			if (aFXStartColor != null)
			{
				aFXStartColor.SetColor(GetKnightData().m_FXColor);
			}

			bool isImmuneToPower = false;

			// Only checked on enemy controllers, and only when a current power is set.
			if (m_CurrentPower != null && aECtrl != null)
			{
				isImmuneToPower = aECtrl.IsImmuneToColor(HitColor);
			}

			if (m_MeleeHitData == null)
			{
				m_MeleeHitData = CreateNewMeleeHitData(EHitStrength.MEDIUM);
			}

			m_MeleeHitData.IsCrit = isCrit;
			m_MeleeHitData.IsCharged = aIsChargeAttack;
			m_MeleeHitData.IsComboFinalHit = aIsComboFinalHit;
			m_MeleeHitData.TargetImmuneToPower = isImmuneToPower;
			m_MeleeHitData.m_IsFromKnightOrMech = true;

            m_MeleeHitData.DamageElement = m_PowerElement;

            aHitable.ReceiveHit(m_MeleeHitData);

            if (OnHitEnemy != null) OnHitEnemy(aHitable.gameObject, m_MeleeHitData);
		}
	}

    protected virtual void ChargePowers(int aEnemyCount, float aRechargeRate)
	{
		if (IsPowerChargeable())
		{
			PowerActivationManager.Instance.ChargePower(aEnemyCount * aRechargeRate);
		}
	}

    /// <summary>
    /// Like HitEnemies but uses the power HitData with the given color, attack percent and
    /// elements, and marks the hit as not from a knight or mech.
    /// </summary>
    public virtual void HitEnemiesWithPower(List<GameObject> aEnemyList, Vector3 hitPos, float aAttackPowerPercent, EPowerColor aPowerColor, List<EElement> aPowerElement, bool aIsChargeAttack = false, bool aIsComboFinalHit = false)
    {
        bool isCrit = UnityEngine.Random.value < m_CritChance.GetCappedValue();

        if (OnHitEnemies != null)
        {
            OnHitEnemies(aEnemyList, isCrit);
        }

        PowerActivationManager.Instance.ChargePower(aEnemyList.Count * GetRechargeRate(aIsChargeAttack));

        foreach (GameObject aTarget in aEnemyList)
        {
            HitableObject aHitable = aTarget.GetComponent<HitableObject>();
            EnemyController aECtrl = aTarget.GetComponent<EnemyController>();

            if (aHitable != null)
            {
                Vector3 vectDir = aHitable.transform.position - transform.position;
                Vector3 position = hitPos;

                if (aECtrl != null && aECtrl.VisualReference.HitFXParent != null)
                {
                    position = aECtrl.VisualReference.HitFXParent.transform.position;
                }

                var aFXStartColor = FXManager.Instance.PlayFX(GetKnightData().m_SpecificHitFX, position,
                    vectDir, 2f, "CombatSpecific", -1.0f, false, false).GetComponent<FXStartColor>();
                if (aFXStartColor != null)
                {
                    aFXStartColor.SetColor(GetKnightData().m_FXColor);
                }

                if (m_PowerMeleeHitData == null)
                {
                    m_PowerMeleeHitData = CreateNewMeleeHitData(EHitStrength.MEDIUM, aPowerElement);
                }
                else
                {
                    m_PowerMeleeHitData.ResetHitter(this, aPowerElement);
                }

                m_PowerMeleeHitData.IsCrit = isCrit;
                m_PowerMeleeHitData.IsCharged = aIsChargeAttack;
                m_PowerMeleeHitData.IsComboFinalHit = aIsComboFinalHit;
                m_PowerMeleeHitData.PowerColor = aPowerColor;
                m_PowerMeleeHitData.AttackPowerPercent = aAttackPowerPercent;
                m_PowerMeleeHitData.m_IsFromKnightOrMech = false;
                
                aHitable.ReceiveHit(m_PowerMeleeHitData);

                if (OnHitEnemy != null) OnHitEnemy(aHitable.gameObject, m_PowerMeleeHitData);
            }
        }
    }

    /// <summary>
    /// Damage values are copied from the current band when the object is built, so cached HitData
    /// keeps the band it was made with.
    /// </summary>
    public HitData CreateNewMeleeHitData(EHitStrength aHitStrength, List<EElement> aDamageElement = null)
    {
        HitData hit = new HitData(0, mMinDamage, mDamageRange, this, aDamageElement);
        hit.HitStrength = aHitStrength;
        hit.HitFX = m_WeaponHitPowerFX;
        hit.FxPoolName = m_WeaponHitPowerFXPoolName;
        hit.PowerColor = m_HitPowerColor;

        return hit;
    }

    public void HackMinDamage()
    {
        if (CheatManagerNex.IsCheatActive)
        {
            mMinDamage = int.MaxValue / 2;
        }
    }

    public override void GoIdle()
    {
        ChangeState(CHARACTER_STATE.IDLE);
    }

	/// <summary>
	/// A locked die lock turns KO into a notification; after the base handling the knight enters KO
	/// only if not already there and the lock is still free.
	/// </summary>
	public override void GoKO()
    {
        if(mCanDieLock.IsLocked())
        {
            if(OnLockedKoNotification != null)
            {
                OnLockedKoNotification(this);
            }
            
            return;
        }

        base.GoKO();

        if (!mStateMachine.CompareState(KNIGHT_STATE.KO) && !mCanDieLock.IsLocked())
        {
            ChangeState(KNIGHT_STATE.KO);
            DispatchGoKo();
        }
    }

    protected void DispatchGoKo()
    {
        if(OnGoKo != null)
        {
            OnGoKo(this);
        }
    }

    public void AddCritChance(float aCritModifier)
    {
        m_CritChance.AddValue(aCritModifier);
    }

    public void AddCritDamage(float a_CritDamageModifier)
    {
        m_CritDamageModifier.AddValue(a_CritDamageModifier); 
    }

	public float CritDamageModifier
	{
		get { return m_CritDamageModifier.GetCappedValue(); }
	}
    
	/// <summary>
	/// Being hurt does not interrupt a power activation.
	/// </summary>
	public override void GetHurt()
	{
		if (!mStateMachine.CompareState(KNIGHT_STATE.POWER_ACTIVATION))
		{
			ChangeState(KNIGHT_STATE.HURT);
		}
	}

    public virtual void InitWithFullLife()
    {
        HP = MaxHP;
    }

    public override void Resurect(float aHealthPerc)
    {
        m_ResurectHealthPerc = aHealthPerc;
        ChangeState(KNIGHT_STATE.RESURECT);
    }

	/// <summary>
	/// The color argument is not used; the stun always carries no color and its duration goes
	/// through the crowd-control parameters.
	/// </summary>
	public override bool GoStun(float aStunDuration, EPowerColor aPowerColor = EPowerColor.NONE)
	{
		CrowdControlParams stunParams = new CrowdControlParams();
		stunParams.m_Duration = aStunDuration;

		return GetCrowdControlled(new CrowdControlledInfo("Stun", typeof(StunBehavior), ECrowdControlPriority.STUNNED, EPowerColor.NONE, new object[] { stunParams }));
	}

	public override void RemoveStun()
	{
		if (!IsCrowdControlled())
		{
			return;
		}

		ReleaseCrowdControl("Stun");
	}

	public void ShowPowerOnShield(EPower aPower)
	{
		Texture2D powerTexture = PowerUtil.GetPowerShieldTexture(aPower);
		VisualController.ChangeShieldTexture(powerTexture);
	}

    /// <summary>
    /// Any weapon effect already attached is returned to its pool before the new one is parented to
    /// the weapon bone at zero offset.
    /// </summary>
    public void AddWeaponFX(PlayingFX aWeaponFX)
    {
        Transform aWeaponBone = KnightVisualRef.WeaponBone;

        if (mWeaponFX != null)
        {
            RemoveWeaponFX();
        }

        mWeaponFX = aWeaponFX;

        aWeaponFX.transform.parent = aWeaponBone;
        aWeaponFX.transform.localPosition = Vector3.zero;
        aWeaponFX.transform.localRotation = Quaternion.identity;
    }

    public void RemoveWeaponFX()
    {
        if (mWeaponFX != null)
        {
            mWeaponFX.AddToPool();
            mWeaponFX = null;
        }
    }

    /// <summary>
    /// Clearing the visual reference makes KnightVisualRef look it up again when the knight is
    /// reused.
    /// </summary>
    public override void OnEnterPool()
    {
        IsImmuneToStatusEffect = true;
        RemovePowerAndStatusEffects();

        m_VisualReference = null;

        base.OnEnterPool();
    }

    public override void OnExitPool()
    {
        IsImmuneToStatusEffect = false;
		CraftingManager.Instance.SetGemParent(((KnightVisualReference)VisualReference).m_GemParent);

        base.OnExitPool();
    }

    protected void OnDestroy()
    {
        RemovePowerAndStatusEffects();
        base.OnDestroy();
    }
    protected virtual void InitInstantCharging()
    {
        
    }

    public virtual void InstantChargingAttackFinished()
    {
        PowerActivationManager.Instance.IsInstantChargingAttack = false;
        PowerActivationManager.Instance.IsChargeAttackReady = false;
    }

    /// <summary>
    /// The glow runs only when visuals exist, using the knight's color for the same duration as the
    /// invincibility.
    /// </summary>
    public void SetInvulnerable(float aDuration)
    {
        StatusEffect statusEffect = AddStatusEffect<InvincibilityEffect>(EPowerColor.NONE, false);

        if (statusEffect != null)
        {
            StatusEffectData data = new StatusEffectData();
            data.m_Duration = aDuration;

            data.m_StatusClass = typeof(InvincibilityEffect);

            statusEffect.Init(data);
        }

        if (m_VisualReference != null)
        {
            AddGlowEffect(false, aDuration, GetKnightData().m_Color, 2, 20);
        }
    }

    /// <summary>
    /// Add and Remove change the raw multiplier by the same amount, so matching pairs cancel out: 1
    /// plus 0.5 minus 0.5 returns to 1.
    /// </summary>
    public void AddRechargeBonus(float aRechargeMultiplier)
    {
        float actualRechargeMultiplier = mRechargeBonusMultiplier.GetRealValue();
        actualRechargeMultiplier += aRechargeMultiplier;

        mRechargeBonusMultiplier.SetValue(actualRechargeMultiplier);
    }

    public void RemoveRechargeBonus(float aRechargeMultiplier)
    {
        float actualRechargeMultiplier = mRechargeBonusMultiplier.GetRealValue();
        actualRechargeMultiplier -= aRechargeMultiplier;

        mRechargeBonusMultiplier.SetValue(actualRechargeMultiplier);
    }

    /// <summary>
    /// Charge attacks and normal hits use different base gains, times the raw bonus: gain 0.5 with
    /// multiplier 1.5 gives 0.75 per enemy.
    /// </summary>
    public float GetRechargeRate(bool aIsChargeAttack = false)
    {
        float baseRechargeRate = aIsChargeAttack ? GetKnightData().ChargedAttackPowerGain : GetKnightData().NormalAttackPowerGain;
        return baseRechargeRate * mRechargeBonusMultiplier.GetRealValue();
    }

    public void SetAnimationKnightAirborne()
    {
        StartCoroutine(ExpulseKnight());
        mAnimator.SetTrigger("MechAirborne");
    }

    public void SetAnimationKnightEntry()
    {
        mAnimator.SetTrigger("MechBackTo");
    }

    /// <summary>
    /// Pausing makes the knight invincible and idle for the 3 seconds the explosion force plays
    /// out.
    /// </summary>
    IEnumerator ExpulseKnight()
    {
        SetPaused(true);
        GetComponent<Rigidbody>().AddExplosionForce(10000, transform.position - transform.forward * 0.4f, 5);
        yield return new WaitForSeconds(3);
        SetPaused(false);
    }

    public bool IsPowerChargeable()
    {
        return m_IsPowerChargeable;
    }

    public override bool IsAlly()
    {
        return true;
    }

    public void SetPowerChargeable(bool aChargeable)
    {
        m_IsPowerChargeable = aChargeable;
    }

    public void SetFootstepSFXOverride(string aSFX)
    {
        m_IsFootstepFXOverrided = true;
        m_FootstepFXOverride = aSFX;
    }

    public void ResetFootstepSFXOverride()
    {
        m_IsFootstepFXOverrided = false;
        m_FootstepFXOverride = string.Empty;
    }

    /// <summary>
    /// Returns the stat grown by its modifier: 100 with a modifier of 0.2 becomes 120, and a
    /// modifier of 0 leaves it unchanged.
    /// </summary>
    private float CalculateMerlokStatModifier(float aStat, ECharacterStatsType aStatType)
    {
        float modifier = ProgressionManager.Instance.KnightProgression.FindMerlokPowerStatModifier(aStatType);
        float finalStatModifier = aStat * modifier;

        return (aStat + finalStatModifier);
    }

    public bool IsKnightTargetable
    {
        get
        {
            return m_IsTargetable;
        }
        set
        {
            m_IsTargetable = value;
        }
    }

	public bool HitSingleEnemy
	{
		get { return mHitSingleTarget; }
		set { mHitSingleTarget = value; }
	}

	public GenericPowerData CurrentPower
	{
		get { return m_CurrentPower; }
		set { m_CurrentPower = value; }
	}

    public EPowerColor HitColor
    {
        get { return m_HitPowerColor; }
        set { m_HitPowerColor = value; }
    }

    /// <summary>
    /// Knight data is looked up once by knight type and cached in the shared data field.
    /// </summary>
    public KnightData GetKnightData()
    {
        if (m_HitableObjectData == null)
        {
            m_HitableObjectData = EKnightMap.GetKnightData(GetKnightType());
        }

        return m_HitableObjectData as KnightData;
    }

	public virtual KnightVisualController VisualController
	{
		get
		{
			if (m_VisualController == null)
			{
				m_VisualController = gameObject.GetComponent<KnightVisualController>();
			}

			return m_VisualController;
		}
	}

	public KnightVisualReference KnightVisualRef
	{
		get
		{
			if (m_VisualReference == null)
			{
				m_VisualReference = VisualReference as KnightVisualReference;
			}

			return m_VisualReference;
		}
	}

	public Transform GetShieldBone()
	{
		return KnightVisualRef.ShieldBone;
	}

	public Transform GetWeaponBone()
	{
		return KnightVisualRef.WeaponBone;
	}

	public Transform GetRootBone()
	{
		return KnightVisualRef.RootBone;
	}

	public Transform GetSpineBone()
	{
		return KnightVisualRef.SpineBone;
	}

    public Transform GetVisorBone()
    {
        return KnightVisualRef.VisorBone;
    }

	public Transform GetShieldTransform()
	{
		return KnightVisualRef.m_ShieldPart.transform;
	}

	public float ChargeReductionPerHit
	{
		get { return mChargeReductionPerHit; }
	}

	/// <summary>
	/// Invincibility mirrors the pause flag, and pausing forces idle first, before the base pause
	/// takes effect.
	/// </summary>
	public override void SetPaused(bool aValue)
	{
		IsInvincible = aValue;
		if (aValue)
		{
			ChangeState(CHARACTER_STATE.IDLE);
		}

		base.SetPaused(aValue);
	}

    public override bool IsKnight()
    {
        return true;
    }

    public override KnightController GetKnightController()
    {
        return this;
    }

    public override EnemyController GetEnemyController()
    {
        return null;
    }

    /// <summary>
    /// Flat damage accumulates on the cached melee HitData and is lost when MinDamage is set, since
    /// that discards the cached object.
    /// </summary>
    public void AddFlatDamage(int aFlatDamage)
    {
        if (m_MeleeHitData == null)
        {
            m_MeleeHitData = CreateNewMeleeHitData(EHitStrength.MEDIUM);
        }

        m_MeleeHitData.FlatDamage += aFlatDamage;
    }

    public bool IsListeningInput
    {
        get
        {
            return m_IsListeningInput;
        }
        set
        {
            m_IsListeningInput = value;
        }
    }

    public int DamageRange
    {
        get { return mDamageRange; }
        set { mDamageRange = value; }
    }

    /// <summary>
    /// Setting the minimum discards the cached melee HitData so the next hit builds one with the
    /// new value.
    /// </summary>
    public int MinDamage
    {
        get { return mMinDamage; }
        set
        {
            MeleeHitData = null;
            mMinDamage = value;
        }
    }

    public HitData MeleeHitData
    {
        get { return m_MeleeHitData; }
        set { m_MeleeHitData = value; }
    }

    public override CHARACTER_TYPE CharacterType
    {
        get { return CHARACTER_TYPE.KNIGHT; }
    }
}
