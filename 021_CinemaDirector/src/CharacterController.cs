/*
 * Holds the shared combat, movement and crowd-control logic that every knight and enemy character
 * builds on, with the subclass supplying damage math, velocity, state changes and stun/hurt/idle
 * reactions. Awake gathers the Rigidbody, Collider, Animator and icon looper and builds the state
 * machine, and Start then fills HP from the stats. After that, Update, FixedUpdate and LateUpdate
 * drive that machine each frame. ReceiveHit runs each incoming hit through the immunity counters,
 * shield, hit FX, damage text and HP, and ends in GoKO or GetHurt. Crowd controls keep one active
 * entry that runs a behaviour component, plus a queue keyed by ID from which the highest priority
 * entry is promoted when the active one is released. Status effects and heals are added as
 * components through AddStatusEffect, which checks the per-type immunity locks first.
 */
using UnityEngine;
using System.Collections;
using BelmeZa;
using System.Collections.Generic;
using System;
using System.Linq;


/// <summary>
/// Subclasses must provide damage calculation, velocity, state changes, visibility and the idle,
/// stun and hurt reactions. They must also say whether the character is a knight.
/// </summary>
public abstract class CharacterController : HitableObject , IPoolableObject
{

    /// <summary>
    /// Raised through NotifyImmunityChanged, which the status-effect and crowd-control immunity
    /// setters call only when their counters go from 0 to 1 or back to 0.
    /// </summary>
    public event System.Action<CharacterController> OnImmunityChanged;
    /// <summary>
    /// Raised by ReceiveHit on the hit that brings the shield hit count from a positive value down
    /// to zero or below.
    /// </summary>
    public event System.Action ShieldDestroyed;
    /// <summary>
    /// Raised by the HP setter only when the clamped new value differs from the stored one.
    /// </summary>
    public event System.Action HPChanged;

    /// <summary>
    /// DELEGATE FUNCTION
    /// First parameter: CharacterController - The character received the hit
    /// Second parameter: float - number between 0 and 1 representing the percentage of damage taken
    /// </summary>
    public event System.Action<CharacterController, float> HitReceived;
    
    /// <summary>
    /// DELEGATE FUNCTION
    /// First parameter: CharacterController - The character which died
    /// </summary>
    public event System.Action<CharacterController> DeathReached;

    /// <summary>
    /// DELEGATE FUNCTION
    /// First parameter: CharacterController - The character which was added to pool
    /// </summary>
    public event System.Action<CharacterController> OnAddedToPool;

    /// <summary>
    /// DELEGATE FUNCTION
    /// Called when the character reaches its destination for any stopping condition
    /// </summary>
    public event System.Action OnDestinationReached;

    #region crowd control
    /// <summary>
    /// DELEGATE FUNCTION
    /// First parameter: CharacterController - The character from which the behaviour is finished
    /// Second parameter: string - The ID of the crowd control which just finished
    /// </summary>
    public event System.Action<CharacterController, string> CrowdControlledBehaviorDone;
    #endregion

    /// <summary>
    /// DELEGATE FUNCTION
    /// Callback receiving the hit audio object to be played upon a receive hit
    /// </summary>
    public event System.Func<AudioObject> PlayHitAudioObject;

    #region members
    /// <summary>
    /// Nesting counter behind IsInvincible: each true assignment adds one, each false removes one
    /// without going below zero.
    /// </summary>
    private int m_InvincibleCounter;

    /// <summary>
    /// Seconds of timed invincibility left, set by SetTimedInvicibility and counted down in Update
    /// only while not paused.
    /// </summary>
    private float m_InvincibilityRemainingTime;

    /// <summary>
    /// While above zero, ReceiveHit returns at once, so no sound, shield tick, FX or damage
    /// happens.
    /// </summary>
    private int m_UntouchableCounter;

    /// <summary>
    /// While above zero, IsImmune reports every status type except HealEffect as blocked.
    /// </summary>
    private int m_ImmuneToStatusEffectCounter;

    /// <summary>
    /// While above zero, hits whose power colour is NONE are ignored entirely by ReceiveHit.
    /// </summary>
    private int m_ImmuneToNormalAttackCounter;

    /// <summary>
    /// While above zero, GetCrowdControlled and crowd-control status effects are refused with the
    /// immune icon.
    /// </summary>
    private int m_ImmuneToCrowdControlCounter;

    /// <summary>
    /// Set to true whenever the weapon hit power FX is added or removed, and reset to false in
    /// Awake.
    /// </summary>
    protected bool m_ResetHitData = false;
    /// <summary>
    /// Power colour of the last hit. ReceiveHit writes it before any immunity check.
    /// </summary>
    public EPowerColor m_HitPowerColor = EPowerColor.NONE;

	protected Animator mAnimator;
    protected float mInitialDrag = 0;

    protected IconLooper mIconLooper = null;

    /// <summary>
    /// Named locks added and removed through AddDeathLock and RemoveDeathLock.
    /// </summary>
    protected DictionaryLock mCanDieLock = new DictionaryLock();

    protected StateMachineGame mStateMachine;

    /// <summary>
    /// Per status type, the set of lock names holding that immunity. A type counts as immune while
    /// its key exists, and StopImmunity removes the key once its last lock is gone.
    /// </summary>
    protected Dictionary<System.Type, DictionaryLock> mStatusImmunity = new Dictionary<Type, DictionaryLock>();

    /// <summary>
    /// A hit plays the hurt reaction only when its HitStrength, compared as an integer, is strictly
    /// greater than this value.
    /// </summary>
    protected EHitStrength mHitStrenghtResistance = EHitStrength.MIN;

    #region final stat values
    /// <summary>
    /// Read through GetCappedValue by GetChanceToMiss and raised through AddChanceToMiss.
    /// </summary>
    protected CharacterStatusValue mChanceToMiss = new CharacterStatusValue(0.0f, 0.0f, 1);
    /// <summary>
    /// The move and global multipliers both feed GetMoveSpeed, which in turn drives rigidbody drag.
    /// </summary>
    protected CharacterStatusValue mMoveSpeedMultiplier = new CharacterStatusValue(1f, 0.0f, 2f);
    protected CharacterStatusValue mGlobalSpeedMultiplier = new CharacterStatusValue(1f, 0.0f, 2f);
    protected CharacterStatusValue mReceivedDamageMultiplier = new CharacterStatusValue(1f, 0.0f, float.MaxValue);
    protected CharacterStatusValue mDealtDamageMultiplier = new CharacterStatusValue(1f, 0.0f, float.MaxValue);
    /// <summary>
    /// Number of hits still absorbed by a shield. Each received hit takes one off while it is
    /// positive, but this class does not use it to lower the damage.
    /// </summary>
    protected CharacterStatusValue mAmountOfHitToShield = new CharacterStatusValue(0.0f, 0.0f, float.MaxValue);
    #endregion

    /// <summary>
    /// When set, replaces the hit's own FX, pool name and colours in ReceiveHit.
    /// </summary>
    protected RData mReceiveHitFXOverride = null;
    protected string mReceiveHitFXOverridePoolName = string.Empty;
    protected List<FXColor> mReceiveHitFXOverrideColors = null;

    #region crowd control vars
    /// <summary>
    /// Active crowd control. It is the only entry whose behaviour component is subscribed and
    /// updated.
    /// </summary>
    protected CrowdControlledInfo mCrowdControlledInfo;
    /// <summary>
    /// Queued crowd controls by ID. When the active one is released, the entry with the highest
    /// priority here is removed and made active.
    /// </summary>
    protected Dictionary<string, CrowdControlledInfo> mCrowdControlInfoByID = new Dictionary<string, CrowdControlledInfo>();
    /// <summary>
    /// True only inside ReleaseAllCrowdControls. It stops ReleaseCrowdControl from calling GoKO
    /// again while GoKO is already releasing everything.
    /// </summary>
    private bool mIsReleasingAllCrowdControls = false;
    #endregion

    /// <summary>
    /// Accumulated by AddFlatDamageToReceive. Nothing in this class subtracts it.
    /// </summary>
    protected int mFlatDamageToReceive = 0;
    protected HitableObject m_Target = null;
    protected Rigidbody m_RigidBody = null;
    protected Collider m_Collider = null;
    /// <summary>
    /// Only meaningful while m_HasMoveDestination is true. The MoveDestination setter writes both.
    /// </summary>
    protected Vector3 m_MoveDestination = Vector3.zero;
    private bool m_HasMoveDestination;

    protected RData m_WeaponHitPowerFX = null;
    /// <summary>
    /// Default pool name. RemoveWeaponHitPowerFX sets it to an empty string rather than back to
    /// this value.
    /// </summary>
    protected string m_WeaponHitPowerFXPoolName = "CombatSpecific";
    protected List<FXColor> m_WeaponHitPowerFXColorList = null;
    protected bool m_IsVisible = true;
    protected bool m_IsPaused = false;
    protected bool m_IsFromRelentlessCrowd = false;

    [SerializeField]
    private CharacterStats m_FinalStats = new CharacterStats();

    private CharacterVisualReference m_VisualReference;

    /// <summary>
    /// Squared arrival distance for MoveTowards: 0.25 means the character stops within 0.5 units of
    /// the target.
    /// </summary>
    protected float m_MoveEpsilonSqr = 0.25f;

    /// <summary>
    /// True during the 0.5 seconds after a knockback. While it is set, MoveTowards and StopMoving
    /// leave the rigidbody velocity alone so the impulse is not overwritten.
    /// </summary>
    protected bool m_OngoingKnockback= false;
    #endregion

    #region Virtual functions
    /// <summary>
    /// The Rigidbody is read immediately, so the object needs a Rigidbody and a Collider. An
    /// IconLooper is added and anchored overhead if missing, which needs a CharacterVisualReference
    /// on the same object. The state machine must exist before InitStateMachine registers states on
    /// it.
    /// </summary>
    protected virtual void Awake()
    {
        m_ResetHitData = false;
        mStateMachine = new StateMachineGame();
        mAnimator = GetComponent<Animator>();
        m_RigidBody = GetComponent<Rigidbody>();
        // Base drag that UpdateDrag adjusts from, so speed changes never accumulate on top of
        // earlier drag changes.
        mInitialDrag = m_RigidBody.drag;
        m_OngoingKnockback = false;
        m_Collider = GetComponent<Collider>();
        m_MoveEpsilonSqr = 0.25f;
        mIconLooper = GetComponent<IconLooper>();
        if(mIconLooper == null)
        {
            mIconLooper = gameObject.AddComponent<IconLooper>();
            mIconLooper.IconAnchor = VisualReference.OverheadTransform;
        }
        InitStateMachine();
    }

    /// <summary>
    /// Runs after Awake, so Stats must already hold MaxHP. The HP setter clamps to it.
    /// </summary>
    protected virtual void Start()
    {
        HP = MaxHP;
    }

    /// <summary>
    /// Idle handlers run on Update, but the move handler runs on FixedUpdate because it writes
    /// rigidbody velocity. Overrides should call this base method to keep these states.
    /// </summary>
    protected virtual void InitStateMachine()
    {
        mStateMachine.AddState(CHARACTER_STATE.IDLE, StateMachineGame.TypeActionState.OnEnter, OnEnterIdle);
        mStateMachine.AddState(CHARACTER_STATE.IDLE, StateMachineGame.TypeActionState.Update, OnUpdateIdle);
        mStateMachine.AddState(CHARACTER_STATE.IDLE, StateMachineGame.TypeActionState.OnExit, OnExitIdle);

        mStateMachine.AddState(CHARACTER_STATE.MOVE, StateMachineGame.TypeActionState.OnEnter, OnEnterMoving);
        mStateMachine.AddState(CHARACTER_STATE.MOVE, StateMachineGame.TypeActionState.FixedUpdate, OnUpdateMoving);
        mStateMachine.AddState(CHARACTER_STATE.MOVE, StateMachineGame.TypeActionState.OnExit, OnExitMoving);
    }

    /// <summary>
    /// A character is targetable only while active, alive and not paused, and only if the base
    /// class also agrees.
    /// </summary>
    public override bool IsTargetable()
    {
        if (!gameObject.activeSelf)
        {
            return false;
        }

        if (IsDead())
        {
            return false;
        }

        if (IsPaused)
        {
            return false;
        }

        return base.IsTargetable();
    }

    public void AddDeathLock(string aLock)
    {
        mCanDieLock.AddLock(aLock);
    }

    public virtual bool RemoveDeathLock(string aLock)
    {
        return mCanDieLock.RemoveLock(aLock);
    }

    #endregion

    #region Heal

    /// <summary>
    /// Pausing stops both the invincibility countdown and the state machine's Update handlers.
    /// FixedUpdate and LateUpdate below do not check the pause flag.
    /// </summary>
    protected virtual void Update()
    {
        if (m_IsPaused) {
            return;
        }

        if (m_InvincibilityRemainingTime > 0.0f)
        {
            m_InvincibilityRemainingTime -= Time.deltaTime;
        }

        if (null != mStateMachine)
        {
            mStateMachine.SMUpdate();
        }
    }

    /// <summary>
    /// Runs the state machine's FixedUpdate handlers, including OnUpdateMoving, even while paused.
    /// </summary>
    private void FixedUpdate()
    {
        if (null != mStateMachine)
        {
            mStateMachine.SMFixedUpdate();
        }
    }

    private void LateUpdate()
    {
        if (null != mStateMachine)
        {
            mStateMachine.SMLateUpdate();
        }
    }

    public float GetChanceToMiss()
    {
        return mChanceToMiss.GetCappedValue();
    }

    #endregion

    #region Damage

    public float GetDamageMultiplier()
    {
        return mDealtDamageMultiplier.GetCappedValue();
    }

    /// <summary>
    /// Order matters here. Immunities can end the hit early, and colour immunity or invincibility
    /// turn it into zero damage that still plays sound, ticks the shield and shows FX. Then the
    /// damage text is shown, HP is reduced, HitReceived is raised, and the hit ends in either GoKO
    /// or GetHurt.
    /// </summary>
    public override void ReceiveHit(HitData aHitData)
    {
        m_HitPowerColor = aHitData.PowerColor;
        // Normal-attack immunity only stops colourless hits, while being untouchable stops every
        // hit.
        if ((IsImmuneToNormalAttack && m_HitPowerColor == EPowerColor.NONE) || IsUntouchable)
        {
            return;
        }

        int damageTaken;
        int displayedDamage;
        bool isCrit;
        bool isCharged;
        bool showDamage;
        // IsImmuneToColor returns false for every colour, so this branch is entered through
        // invincibility.
        if (IsImmuneToColor(m_HitPowerColor) || IsInvincible)
        {
            isCrit = false;
            isCharged = false;
            // On this zero-damage path, non-knights still show a 0, but knights show no number.
            showDamage = !IsKnight();
            damageTaken = displayedDamage = 0;
        }
        else
        {
            showDamage = true;
            isCrit = aHitData.IsCrit;
            isCharged = aHitData.IsCharged;
            // The displayed number is the full calculated damage. Only damageTaken is lowered to
            // MaxHP, and only when the calculated damage is above MaxHP. With MaxHP 500 and a
            // calculated 800, the text shows the full calculated figure while 500 is subtracted.
            damageTaken = displayedDamage = CalculateDamageToReceive(aHitData);
            if (damageTaken > MaxHP)
            {
                damageTaken = MaxHP;
            }
        }

        PlayHitSound(aHitData);

        // The shield counts down by exactly one per hit, whatever the damage.
        if (mAmountOfHitToShield.GetRealValue() > 0.0f)
        {
            mAmountOfHitToShield.SetValue(mAmountOfHitToShield.GetRealValue() - 1.0f);
            if (mAmountOfHitToShield.GetRealValue() <= 0.0f && null != ShieldDestroyed)
            {
                ShieldDestroyed();
            }
        }

        // FX plays if the hit carries FX or an override is set. An override replaces the FX, pool
        // and colours together.
        if (!RData.IsNullOrEmpty(aHitData.HitFX) || mReceiveHitFXOverride != null)
        {
            RData hitFX = aHitData.HitFX;
            string hitFXPoolName = aHitData.FxPoolName;
            List<FXColor> hitFXColors = aHitData.HitFXColors;
            if (mReceiveHitFXOverride != null)
            {
                hitFX = mReceiveHitFXOverride;
                hitFXPoolName = mReceiveHitFXOverridePoolName;
                hitFXColors = mReceiveHitFXOverrideColors;
            }

            PlayingFX playingFX = null;
            // The effect points from the hitter toward this character, or straight up when the hit
            // has no hitter.
            Vector3 hitDirection = Vector3.up;
            if (aHitData.Hitter != null)
            {
                hitDirection = transform.position - aHitData.Hitter.transform.position;
            }

            // The effect is parented to HitFXParent when there is one, otherwise to the character
            // root. Its local position is zeroed afterwards so it sits on that parent.
            if (VisualReference.HitFXParent != null)
            {
                playingFX = MonoSingleton<FXManager>.Instance.PlayFX(hitFX, VisualReference.HitFXParent.position, hitDirection, 2f, hitFXPoolName, -1f, false, false);
                playingFX.transform.parent = VisualReference.HitFXParent;
            }
            else
            {
                playingFX = MonoSingleton<FXManager>.Instance.PlayFX(hitFX, Vector3.zero, hitDirection, 2f, aHitData.FxPoolName, -1f, false, false);
                playingFX.transform.parent = transform;
            }

            playingFX.transform.localPosition = Vector3.zero;
            if (hitFXColors != null && hitFXColors.Count > 0)
            {
                playingFX.SetFxColor(hitFXColors);
            }
        }

        // In an arena battle a knight returns here, so the damage text, the HP reduction,
        // HitReceived and the death check below are skipped for it.
        if (MonoSingleton<CombatManager>.Instance.MissionData.BattleType == EBattleType.ARENA && IsKnight())
        {
            return;
        }

        // Characters flagged as from the relentless crowd never show damage numbers.
        if (!m_IsFromRelentlessCrowd && showDamage)
        {
            // Crits and charged hits use 0.06 intensity, other hits 0.02.
            float damageTextIntensity = (isCrit || isCharged) ? 0.06f : 0.02f;
            // Color.clear on the hit means no colour was given, so white is used.
            Color damageColor = aHitData.DamageColor != Color.clear ? aHitData.DamageColor : Color.white;
            // During a fight the number appears overhead, otherwise at the hit FX anchor.
            Vector3 damagePosition = MonoSingleton<EnemySpawnManager>.Instance.IsFightOngoing ? VisualReference.OverheadTransform.transform.position : VisualReference.HitFXParent.position;

            // Outside the arena, knights use the friendly style, and so do allies unless a knight
            // hit them. Everything else uses the enemy style.
            if (MonoSingleton<CombatManager>.Instance.MissionData.BattleType != EBattleType.ARENA)
            {
                if (IsKnight())
                {
                    AnalyticsManager.BattleAnalytics.OnKnightReceivedDammage(damageTaken);
                    MonoSingleton<CombatManager>.Instance.ShowFriendlyDamage(damagePosition, displayedDamage, damageColor, damageTextIntensity);
                }
                else if (IsAlly() && (aHitData.Hitter == null || !aHitData.Hitter.IsKnight()))
                {
                    MonoSingleton<CombatManager>.Instance.ShowFriendlyDamage(damagePosition, displayedDamage, damageColor, damageTextIntensity);
                }
                else
                {
                    MonoSingleton<CombatManager>.Instance.ShowDamage(damagePosition, displayedDamage, damageColor, damageTextIntensity);
                }
            }
        }

        // The HP setter clamps the result to 0..MaxHP and raises HPChanged. With HP 120 and
        // damageTaken 200, HP becomes 0.
        HP -= damageTaken;

        if (null != HitReceived)
        {
            // The hitter is passed as the first argument, and the second is the fraction of MaxHP
            // lost. For example, 250 damage on a MaxHP of 1000 gives 0.25.
            HitReceived(aHitData.Hitter, (float)damageTaken / MaxHP);
        }

        // A character with 0 HP goes to GoKO. A survivor plays hurt only if the hit is stronger
        // than its resistance and actually did damage.
        if (IsDead())
        {
            if (IsKnight())
            {
                AnalyticsManager.BattleAnalytics.LogPlayerKilled(GetKnightController().GetKnightType(), aHitData);
            }
            GoKO();
        }
        else if ((int)aHitData.HitStrength > (int)mHitStrenghtResistance && damageTaken > 0)
        {
            GetHurt();
        }
    }

    /// <summary>
    /// Raises OnAddedToPool first, then clears the cached visual reference. CancelShake right after
    /// fetches it again through VisualReference and recentres the visual.
    /// </summary>
    public virtual void OnEnterPool()
    {
        if(null != OnAddedToPool)
        {
            OnAddedToPool(this);
        }

        m_VisualReference = null;
        CancelShake();
    }

    public virtual void OnExitPool()
    {
    }

    /// <summary>
    /// Called by MoveTowards on arrival, before HasMoveDest is cleared.
    /// </summary>
    protected void DestinationReached()
    {
        if(null != OnDestinationReached)
        {
            OnDestinationReached();
        }
    }

    /// <summary>
    /// With the default arguments, the body becomes kinematic without gravity and the collider is
    /// turned off. GoKO uses these defaults.
    /// </summary>
    public virtual void DisablePhysics(bool aDisableCollider = true, bool aDisableGrav = true, bool aMakeKinematic = true)
    {
        m_RigidBody.isKinematic = aMakeKinematic;
        m_RigidBody.useGravity = !aDisableGrav;
        m_Collider.enabled = !aDisableCollider;
    }

    public virtual void EnablePhysics()
    {
        m_RigidBody.isKinematic = false;
        m_RigidBody.useGravity = true;

        m_Collider.enabled = true;
    }

    /// <summary>
    /// Compares against the state machine's current state.
    /// </summary>
    public bool CompareState(Enum aState)
    {
        return mStateMachine.CompareState(aState);
    }

    /// <summary>
    /// Waits the given seconds, then removes the immune icon.
    /// </summary>
    IEnumerator WaitingTimeImmuneIcon(float aWaitingTime)
    {
        yield return new WaitForSeconds(aWaitingTime);
        RemoveIcon(EFX.IMMUNE_ICON);
    }

    public abstract void SetVisible(bool aValue, bool aSelectedVFX = false);

    #endregion

    #region state machine methods

    #region idle
    protected virtual void OnEnterIdle()
    {
    }

    protected virtual void OnUpdateIdle()
    {
    }

    protected virtual void OnExitIdle()
    {
    }
    #endregion

    #region xgmove
    /// <summary>
    /// Y rotation is freed while moving so the character can turn to face its direction.
    /// OnExitMoving freezes it again.
    /// </summary>
    protected virtual void OnEnterMoving()
    {
        
        FreezeRotationY(false);
        mAnimator.SetBool("IsRunning", true);

    }

    /// <summary>
    /// Runs each FixedUpdate while in MOVE. An explicit destination takes precedence over the
    /// target, and reaching either switches to IDLE.
    /// </summary>
    protected virtual void OnUpdateMoving()
    {
        if (HasMoveDest)
        {
            if (MoveTowards(MoveDestination))
            {
                ChangeState(CHARACTER_STATE.IDLE);
            }
        }
        else if(m_Target != null && MoveTowards(m_Target.transform.position))
        {
            ChangeState(CHARACTER_STATE.IDLE);
        }
    }

    /// <summary>
    /// Returns true and stops once the squared distance is within m_MoveEpsilonSqr. Otherwise it
    /// sets a horizontal velocity and returns false. With steering on, the facing turns at most
    /// 0.087 radians, about 5 degrees, per call.
    /// </summary>
    public virtual bool MoveTowards(Vector3 aPos, bool aSteer = false, bool aLookAtDirection = true)
    {
        float dist = Vector3.SqrMagnitude(transform.position - aPos);
        if (dist > m_MoveEpsilonSqr)
        {
            Vector3 dir = aPos - transform.position;

            if(aSteer)
            {
                float angle = Vector3.Angle(VisualTransform.forward, dir);
                // Vector3.Angle never returns more than 180, so this skips steering only when dir
                // points exactly opposite the facing.
                if(angle < 180)
                {
                    dir = Vector3.RotateTowards(VisualTransform.forward, dir, 0.087f, 1.0f);
                }
            }

            // The vertical part is removed before normalizing, so the character only moves and
            // faces on the ground plane.
            dir.y = 0.0f;
            dir.Normalize();
            if(aLookAtDirection)
            {
                transform.forward = dir;
                VisualTransform.forward = dir;
            }

            if (!m_OngoingKnockback) {
                m_RigidBody.velocity = ComputeNextVelocity(dir);
            }
            return false;
        }

        // Arrival clears HasMoveDest, whose setter calls StopMoving the first time it goes false.
        DestinationReached();
        HasMoveDest = false;

        return true;
    }

    /// <summary>
    /// Only horizontal velocity is zeroed, so falling continues. The velocity is left untouched
    /// during a knockback.
    /// </summary>
    protected virtual void StopMoving()
    {
        Vector3 velocity = m_RigidBody.velocity;

        velocity.x = 0.0f;
        velocity.z = 0.0f;

        if (!m_OngoingKnockback) {
            m_RigidBody.velocity = velocity;
        }
    }

    public Rigidbody MasterRigidBody { get { return m_RigidBody; } }
    public Collider MasterCollider { get { return m_Collider; } }

    /// <summary>
    /// Subclasses turn a flat unit direction into the velocity that MoveTowards applies.
    /// </summary>
    protected abstract Vector3 ComputeNextVelocity(Vector3 aDirection);

    protected virtual void OnExitMoving()
    {
        FreezeRotationY(true);
        mAnimator.SetBool("IsRunning", false);
    }
    #endregion

    #endregion

    /// <summary>
    /// NONE and any colour not listed map to white.
    /// </summary>
    public Color GetColorForPowerColor(EPowerColor aColor)
    {
        Color currentColor = Color.white;
        switch (aColor)
        {
            case EPowerColor.RED: currentColor = Color.red; break;
            case EPowerColor.WHITE: currentColor = Color.white; break;
            case EPowerColor.BLUE: currentColor = Color.blue; break;
            case EPowerColor.YELLOW: currentColor = Color.yellow; break;
            case EPowerColor.GREEN: currentColor = Color.green; break;
        }

        return currentColor;
    }

   

    #region crowd control

    /// <summary>
    /// Subclasses compute the damage number. ReceiveHit then caps the HP loss at MaxHP.
    /// </summary>
    public abstract int CalculateDamageToReceive(HitData aHitData);

    /// <summary>
    /// Ticks the active crowd-control behaviour, and does nothing when there is none or it has no
    /// behaviour type.
    /// </summary>
    protected virtual void OnUpdateCrowdControlled()
    {
        if(null != mCrowdControlledInfo && null != mCrowdControlledInfo.BehaviourType)
        {
            mCrowdControlledInfo.Behavior.OnUpdate();
        }
    }

    #endregion

    /// <summary>
    /// Adds up how far each multiplier differs from 1. For example, global 1.2 and move 0.9 give 1
    /// + 0.2 − 0.1 = 1.1.
    /// </summary>
    public float GetMoveSpeed()
    {
        return 1f + (mGlobalSpeedMultiplier.GetCappedValue() - 1) + (mMoveSpeedMultiplier.GetCappedValue() - 1);
    }

    /// <summary>
    /// Starts the 0.5-second KnockbackTimer, then skips the impulse for an EnemyController that is
    /// immune to crowd control. VelocityChange applies the impulse without regard to mass.
    /// </summary>
    public void KnockBack(Vector3 aDir, float aStrength)
    {
        if (isActiveAndEnabled) {
            StartCoroutine("KnockbackTimer", 0.5f);
            EnemyController controller = GetComponent<EnemyController>();
            if (controller != null && controller.IsImmuneToCrowdControl) {
                return;
            }
            if (m_RigidBody == null)
            {
                return;
            }
            aDir.Normalize();
            m_RigidBody.AddForce(aDir * aStrength, ForceMode.VelocityChange);
        }
    }

    /// <summary>
    /// The explosion form uses no upward modifier and, like the directional form, ignores mass
    /// through VelocityChange.
    /// </summary>
    public void KnockBack(float aExplosionForce, Vector3 aExplosionCenter, float aExplosionRadius)
    {
        if (isActiveAndEnabled) {
            StartCoroutine("KnockbackTimer", 0.5f);
            EnemyController controller = GetComponent<EnemyController>();
            if (controller != null && controller.IsImmuneToCrowdControl) {
                return;
            }
            m_RigidBody.AddExplosionForce(aExplosionForce, aExplosionCenter, aExplosionRadius, 0.0f, ForceMode.VelocityChange);
        }
    }

    /// <summary>
    /// Started by name so it can be launched from both KnockBack overloads.
    /// </summary>
    private IEnumerator KnockbackTimer(float aDuration) {
        m_OngoingKnockback = true;
        yield return new WaitForSeconds(aDuration);
        m_OngoingKnockback = false;
    }
    #region missChance
    /// <summary>
    /// Rolls a random number in 0..1 against the chance passed in, not the character's own value.
    /// For example, 0.25 returns true on about a quarter of calls, and 0 never does.
    /// </summary>
    public bool IsMissingAttack(float aMissChanceToCheck)
    {
        bool result = false;
        float randomNum = UnityEngine.Random.Range(0.0f, 1.0f);
        if (randomNum < aMissChanceToCheck)
        {
            result = true;
        }
        return result;
    }
    #endregion

    /// <summary>
    /// Does nothing without an icon looper. The immune icon also plays a negative beep.
    /// </summary>
    public virtual void AddIcon(EFX aIcon, string aPoolGroupName = "CombatGeneric")
    {
        if(mIconLooper == null)
        {
            return;
        }

        if (aIcon == EFX.IMMUNE_ICON)
        {
            MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent("NegativeBeep_SFX", transform);
        }

        mIconLooper.AddIcon(aIcon, aPoolGroupName);
    }

    /// <summary>
    /// Returns early if the icon is already showing. With a positive duration, the timed removal
    /// goes through WaitingTimeImmuneIcon, which removes EFX.IMMUNE_ICON.
    /// </summary>
    public void AddIcon(EFX aIcon, float aFXDuration, string aPoolGroupName = "CombatGeneric")
    {
        if (mIconLooper != null && mIconLooper.ContainIcon(aIcon))
        {
            return;
        }

        AddIcon(aIcon, aPoolGroupName);

        if (aFXDuration > 0.0f)
        {
            StartCoroutine(WaitingTimeImmuneIcon(aFXDuration));
        }
    }

    public void RemoveIcon(EFX aIcon, string aPoolGroupName = "CombatGeneric")
    {
        if(mIconLooper == null)
        {
            return;
        }
        mIconLooper.RemoveIcon(aIcon, aPoolGroupName);
    }

    /// <summary>
    /// The modifiers below all add to their stored values, so callers undo an effect by adding the
    /// negative amount.
    /// </summary>
    public void AddChanceToMiss(float aMissChance)
    {
        mChanceToMiss.AddValue(aMissChance);
    }

    public void AddReceivedDamageMultiplier(float aPercentage)
    {
        mReceivedDamageMultiplier.AddValue(aPercentage);
    }

    public void AddFlatDamageToReceive(int aFlatDamage)
    {
        mFlatDamageToReceive += aFlatDamage;
    }

    public void AddShieldEffect(float aAmountOfHitToShield)
    {
        mAmountOfHitToShield.AddValue(aAmountOfHitToShield);
    }

    public void AddDealtDamageMultiplier(float aPercentage)
    {
        mDealtDamageMultiplier.AddValue(aPercentage);
    }

    /// <summary>
    /// Recomputes drag, and by default the animator speed follows the capped move multiplier.
    /// </summary>
    public void ChangeMoveSpeed(float aSpeedToAdd, bool aModifyAnimatorSpeed = true)
    {
        mMoveSpeedMultiplier.AddValue(aSpeedToAdd);
        UpdateDrag();

        if (aModifyAnimatorSpeed)
            mAnimator.speed = mMoveSpeedMultiplier.GetCappedValue();
    }

    /// <summary>
    /// The animator speed is set from the global multiplier alone, replacing any value set by
    /// ChangeMoveSpeed.
    /// </summary>
    public virtual void ChangeGlobalSpeed(float aSpeedMultiplier) {
        mGlobalSpeedMultiplier.AddValue(aSpeedMultiplier);
        UpdateDrag();
        mAnimator.speed = mGlobalSpeedMultiplier.GetCappedValue();
    }

    public void SetReceiveHitFXOverride(RData aFX, string aPoolName, List<FXColor> aColors = null)
    {
        mReceiveHitFXOverride = aFX;
        mReceiveHitFXOverridePoolName = aPoolName;
        mReceiveHitFXOverrideColors = aColors;
    }

    public void ResetReceiveHitFXOverride()
    {
        mReceiveHitFXOverride = null;
        mReceiveHitFXOverridePoolName = string.Empty;
        mReceiveHitFXOverrideColors = null;
    }

    /// <summary>
    /// Drag is the initial drag plus twice the speed gain, floored at 0. With initial drag 1 and
    /// speed 1.5 this gives 2, and with speed 0.4 it gives 1 − 1.2, which is clamped to 0.
    /// </summary>
    private void UpdateDrag() {
        m_RigidBody.drag = Mathf.Max(0.0f, mInitialDrag + (GetMoveSpeed() - 1.0f) * 2.0f);
    }

    /// <summary>
    /// Calls EndEffect on every StatusEffect component on this object.
    /// </summary>
    public virtual void EndAllStatusEffect()
    {
        StatusEffect[] effects = GetComponents<StatusEffect>();
        for(int i = 0; i < effects.Length; i++)
        {
            effects[i].EndEffect();
        }
    }

    /// <summary>
    /// Calls CancelAllPower on the shared manager without passing this character, and only if the
    /// manager exists.
    /// </summary>
    protected virtual void EndAllPowers()
    {
        if(MonoSingleton<PowerActivationManager>.IsInstantiated)
        {
            MonoSingleton<PowerActivationManager>.Instance.CancelAllPower();
        }
    }

    /// <summary>
    /// Checks only the queue, not the active crowd control.
    /// </summary>
    public bool HasCrowdControlLock(string aID)
    {
        return mCrowdControlInfoByID.ContainsKey(aID);
    }

    /// <summary>
    /// Checks both the active ID, compared ordinally, and the queue.
    /// </summary>
    public bool HasCrowdControl(string aID)
    {
        if(null != mCrowdControlledInfo)
        {
            return mCrowdControlledInfo.ID.Equals(aID, StringComparison.Ordinal) || mCrowdControlInfoByID.ContainsKey(aID);
        }
        else
        {
            return mCrowdControlInfoByID.ContainsKey(aID);
        }
    }

    /// <summary>
    /// The flag keeps ReleaseCrowdControl from calling GoKO while this runs, since GoKO itself
    /// calls this method.
    /// </summary>
    protected void ReleaseAllCrowdControls()
    {
        mIsReleasingAllCrowdControls = true;
        if (null != mCrowdControlledInfo)
        {
            ReleaseCrowdControl(mCrowdControlledInfo.ID);
        }

        // ReleaseCrowdControl removes entries from this same dictionary, or re-promotes them,
        // so the keys are copied before they are enumerated.
        foreach (string key in mCrowdControlInfoByID.Keys.ToList())
        {
            ReleaseCrowdControl(key);
        }

        // Destroys any CrowdControledBehaviour components still present, including ones no longer
        // referenced by an entry.
        CrowdControledBehaviour[] behaviors = GetComponents<CrowdControledBehaviour>();
        foreach(CrowdControledBehaviour behavior in behaviors)
        {
            Destroy(behavior);
        }
        mIsReleasingAllCrowdControls = false;
    }

    /// <summary>
    /// Releases one crowd control if the Behavior is a CrowdControlledBehaviour there is an OnInterrupted method to call when the behavior is destroyed
    /// </summary>
    /// <param name="aID"></param>
    public virtual void ReleaseCrowdControl(string aID)
    {
        // Releasing the active entry unsubscribes its behaviour before OnInterrupted, so the
        // interruption cannot re-enter through OnCrowdControlBehaviorDone. After that, the
        // character is sent to GoKO or GoIdle, or the next queued entry is promoted.
        if (null != mCrowdControlledInfo && mCrowdControlledInfo.ID == aID)
        {
            if (mCrowdControlledInfo.Behavior != null && null != mCrowdControlledInfo.BehaviourType)
            {
                mCrowdControlledInfo.Behavior.BehaviorDone -= OnCrowdControlBehaviorDone;
                mCrowdControlledInfo.Behavior.OnInterrupted();
                if (mCrowdControlledInfo != null && mCrowdControlledInfo.Behavior != null)
                    Destroy(mCrowdControlledInfo.Behavior);
            }
            mCrowdControlledInfo = null;

            // IsCrowdControlled also counts FearEffect components. With only a fear effect left,
            // the character is neither sent to idle nor given a promoted entry.
            if (!IsCrowdControlled())
            {
                if (IsDead())
                {
                    if (!mIsReleasingAllCrowdControls)
                    {
                        GoKO();
                    }
                }
                else
                {
                    GoIdle();
                }
            }
            else if (!IsDead())
            {
                // With the >= comparison, among equal priorities the last one enumerated wins.
                int highestPriorityValue = 0;
                string highestPriorityID = string.Empty;
                CrowdControlledInfo highestPriorityCC = null;
                foreach (KeyValuePair<string, CrowdControlledInfo> pair in mCrowdControlInfoByID)
                {
                    if ((int)pair.Value.Priority >= highestPriorityValue)
                    {
                        highestPriorityValue = (int)pair.Value.Priority;
                        highestPriorityCC = pair.Value;
                        highestPriorityID = pair.Key;
                    }
                }
                if (null != highestPriorityCC)
                {
                    // The entry is removed from the queue first, so GetCrowdControlled does not
                    // find it queued and takes it as a fresh active control.
                    mCrowdControlInfoByID.Remove(highestPriorityID);
                    GetCrowdControlled(highestPriorityCC);
                }
            }
        }
        else
        {
            // A queued entry is dropped and its behaviour component destroyed. An ID that is
            // neither active nor queued still sends the character to GoIdle.
            CrowdControlledInfo information;
            if (mCrowdControlInfoByID.TryGetValue(aID, out information))
            {
                mCrowdControlInfoByID.Remove(aID);
                if (null != information.BehaviourType)
                {
                    Destroy(information.Behavior);
                }
                if (IsDead())
                {
                    if (!mIsReleasingAllCrowdControls)
                    {
                        GoKO();
                    }
                }
                else if (!IsCrowdControlled())
                {
                    GoIdle();
                }
            }
            else
            {
                GoIdle();
            }
        }
    }

    /// <summary>
    /// Gets crowd controlled
    /// </summary>
    /// <param name="aInfo"></param>
    public virtual bool GetCrowdControlled(CrowdControlledInfo aInfo)
    {
        // Refuses a dead character or an ID that is already the active one. A queued entry with
        // the same ID is overwritten further down.
        if((IsCrowdControlled() && IsCrowdControlled(aInfo.ID)) 
            || IsDead())
        {
            return false;
        }

        // Shows the immune icon, removes it after 1.5 seconds, and returns false.
        if (IsImmuneToCrowdControl || IsImmuneToColor(aInfo.PowerColor))
        {
            AddIcon(EFX.IMMUNE_ICON);
            StartCoroutine(WaitingTimeImmuneIcon(1.5f));
            return false;
        }

        // The state switches to CROWD_CONTROLLED even when the new entry only goes into the queue.
        Enum state = IsKnight() ? (Enum)KNIGHT_STATE.CROWD_CONTROLLED : (Enum)ENEMY_STATE.CROWD_CONTROLLED;

        ChangeState(state);
        // A strictly higher priority takes over. The previous active entry is queued under its ID,
        // and its behaviour is interrupted and unsubscribed but not destroyed.
        if (null == mCrowdControlledInfo || (int)aInfo.Priority > (int)mCrowdControlledInfo.Priority)
        {
            if (null != mCrowdControlledInfo)
            {
                mCrowdControlInfoByID[mCrowdControlledInfo.ID] = mCrowdControlledInfo;
                if (null != mCrowdControlledInfo.BehaviourType)
                {
                    mCrowdControlledInfo.Behavior.BehaviorDone -= OnCrowdControlBehaviorDone;
                    mCrowdControlledInfo.Behavior.OnInterrupted();
                }
            }

            mCrowdControlledInfo = aInfo;

            // The behaviour is added as a component of the given type, subscribed to BehaviorDone,
            // and then entered with the entry's parameters.
            if (null != aInfo.BehaviourType)
            {
                mCrowdControlledInfo.Behavior = gameObject.AddComponent(aInfo.BehaviourType) as CrowdControledBehaviour;
                mCrowdControlledInfo.Behavior.BehaviorDone += OnCrowdControlBehaviorDone;
                mCrowdControlledInfo.Behavior.OnEnter(aInfo.Params);
            }
        }
        else
        {
            // An equal or lower priority only joins the queue when something is already active.
            if(null != mCrowdControlledInfo)
            {
                mCrowdControlInfoByID[aInfo.ID] = aInfo;
            }
            else
            {
                mCrowdControlledInfo = aInfo;
                if (null != aInfo.BehaviourType)
                {
                    mCrowdControlledInfo.Behavior = gameObject.AddComponent(aInfo.BehaviourType) as CrowdControledBehaviour;
                    mCrowdControlledInfo.Behavior.BehaviorDone += OnCrowdControlBehaviorDone;
                    mCrowdControlledInfo.Behavior.OnEnter(aInfo.Params);
                }
            }
        }
        return true;
    }

    private bool IsControlledByPower(CrowdControlledInfo aInfo)
    {
        m_HitPowerColor = EPowerColor.NONE;
        bool result = false;

        if(aInfo.Priority == ECrowdControlPriority.TRAPPED_IN_TORNADO)
        {
            result = true;
            m_HitPowerColor = EPowerColor.YELLOW;
        }
        return result;
    }

    /// <summary>
    /// The ID is read before ReleaseCrowdControl clears the active entry. The event fires
    /// afterwards, once the next entry may already be active.
    /// </summary>
    protected void OnCrowdControlBehaviorDone()
    {
        string crowdControlID = mCrowdControlledInfo.ID;
        ReleaseCrowdControl(crowdControlID);

        if (null != CrowdControlledBehaviorDone)
        {
            CrowdControlledBehaviorDone(this, crowdControlID);
        }
    }

    /// <summary>
    /// The integer form passes a flat amount to HealEffectData, and the float form passes a
    /// fraction.
    /// </summary>
    public void Heal(int aHealAmount, List<EElement> aPowerElement = null, EPowerColor aPowerColor = EPowerColor.NONE)
    {
        HealEffectData data = new HealEffectData(aHealAmount);
        data.m_PowerElement = aPowerElement;
        data.m_PowerColor = aPowerColor;
        Heal(data);
    }

    public void Heal(float aHealPerc, List<EElement> aPowerElement = null, EPowerColor aPowerColor = EPowerColor.NONE)
    {
        HealEffectData data = new HealEffectData(aHealPerc);
        data.m_PowerElement = aPowerElement;
        data.m_PowerColor = aPowerColor;
        Heal(data);
    }

    /// <summary>
    /// The heal is forced, so AddStatusEffect skips its immunity and death checks. The status class
    /// is set before Init is called.
    /// </summary>
    public void Heal(HealEffectData aHealData)
    {
        HealEffect healComp = AddStatusEffect<HealEffect>(aHealData.m_PowerColor, true);
        if (healComp == null)
        {
            return;
        }
        aHealData.m_StatusClass = typeof(HealEffect);
        healComp.Init(aHealData);
    }

    /// <summary>
    /// Heals at once, with FX, sound and floating text outside the arena. Unlike the percentage
    /// overload, this one does not call TriggerHealCallbacks.
    /// </summary>
    public void DirectHeal(int aHealAmount)
    {
        Transform healFX = MonoSingleton<FXManager>.Instance.PlayFX(EFX.KNIGHT_HEAL, transform.position, Vector3.forward, 3, "CombatGeneric").transform;
        healFX.parent = transform;
        MonoSingleton<BelmeZa.AudioManager>.Instance.PlaySound("Heal_SFX", transform);

        if (MonoSingleton<CombatManager>.Instance.MissionData.BattleType != EBattleType.ARENA)
        {
            GameObject go = MonoSingleton<FXManager>.Instance.PlayFX(EFX.FLOATING_HEALTH_TEXT, 2.5f, "CombatGeneric").gameObject;
            go.transform.position = transform.position + new Vector3(0, 2f);

            var textMesh = go.GetComponentInChildren<TMPro.TextMeshProUGUI>();
            textMesh.text = "" + aHealAmount;

            var animator = go.GetComponentInChildren<Animator>();
            animator.Play("FloatingHealthText");
        }

        HP += aHealAmount;
    }

    public void DirectHeal(float aHealPercent)
    {
        Transform healFX = MonoSingleton<FXManager>.Instance.PlayFX(EFX.KNIGHT_HEAL, transform.position, Vector3.forward, 3, "CombatGeneric").transform;
        healFX.parent = transform;
        MonoSingleton<BelmeZa.AudioManager>.Instance.PlaySound("Heal_SFX", transform);

        // Rounds up. For example, MaxHP 250 at 0.25 gives 62.5, which becomes 63.
        int healAmount = Mathf.CeilToInt(MaxHP * aHealPercent);
        if (MonoSingleton<CombatManager>.Instance.MissionData.BattleType != EBattleType.ARENA)
        {
            
            GameObject go = MonoSingleton<FXManager>.Instance.PlayFX(EFX.FLOATING_HEALTH_TEXT, 2.5f, "CombatGeneric").gameObject;
            go.transform.position = transform.position + new Vector3(0, 2f);

            var textMesh = go.GetComponentInChildren<TMPro.TextMeshProUGUI>();
            textMesh.text = "" + healAmount;

            var animator = go.GetComponentInChildren<Animator>();
            animator.Play("FloatingHealthText");
        }
        // The callbacks get the full computed amount before HP is clamped by the setter.
        TriggerHealCallbacks(healAmount);
        HP += healAmount;
    }

    public virtual void TriggerHealCallbacks(int aAmmount) {
        //Implemented by inherited classes
    }

    /// <summary>
    /// Returns false for every colour, so the colour checks in ReceiveHit, GetCrowdControlled and
    /// AddStatusEffect never block anything.
    /// </summary>
    public bool IsImmuneToColor(EPowerColor a_PowerColor)
    {
        return false;
    }

    /// <summary>
    /// True if there is an active entry, a queued entry, or any FearEffect component.
    /// </summary>
    public bool IsCrowdControlled()
    {
        bool isFearEffect = false;
        StatusEffect[] statusEffects = GetComponents<StatusEffect>();
        for (int i = 0; i < statusEffects.Length; i++)
        {
            if (statusEffects[i] is FearEffect)
                isFearEffect = true;
        }

        return mCrowdControlledInfo != null || mCrowdControlInfoByID.Count != 0 || isFearEffect;
    }

    /// <summary>
    /// Only the active entry is compared. Queued IDs return false.
    /// </summary>
    public bool IsCrowdControlled(string aID)
    {
        bool result = false;
        if(mCrowdControlledInfo != null || mCrowdControlInfoByID.Count != 0)
        {
            if(mCrowdControlledInfo != null && mCrowdControlledInfo.ID == aID)
            {
                result = true;
            }
        }
        return result;
    }

    /// <summary>
    /// This goes through all the filters before attempting to add the status
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <returns></returns>
    public virtual T AddStatusEffect<T>(EPowerColor a_PowerColor = EPowerColor.NONE, bool a_ForceEffect = false) where T : StatusEffect
    {
        // Forcing adds the component with no immunity, death or colour checks.
        if (a_ForceEffect)
        {
            return gameObject.AddComponent(typeof(T)) as T;
        }

        // Per-type and blanket status immunity return null silently, without an icon or sound.
        if (IsImmune(typeof(T)) || IsDead())
        {
            return null;
        }

        if (IsImmuneToColor(a_PowerColor))
        {
            MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent("NegativeBeep_SFX", transform);
            AddIcon(EFX.IMMUNE_ICON, 1.5f);
            return null;
        }

        // Crowd-control effects are also blocked by crowd-control immunity, which plays the beep
        // and shows the immune icon for 1.5 seconds.
        if (typeof(T).IsSubclassOf(typeof(CrowdControlEffect)))
        {
            if (!IsImmuneToCrowdControl)
            {
                if (!IsImmune(typeof(T)))
                {
                    return gameObject.AddComponent(typeof(T)) as T;
                }
            }
            else
            {
                MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent("NegativeBeep_SFX", transform);
                AddIcon(EFX.IMMUNE_ICON, 1.5f);
                return null;
            }
        }
        else if (!IsImmune(typeof(T)) && !IsDead())
        {
            return gameObject.AddComponent(typeof(T)) as T;
        }
        return null;
    }

    /// <summary>
    /// HealEffect is exempt from the blanket status immunity, but not from a per-type immunity
    /// entry.
    /// </summary>
    public bool IsImmune(Type aStatus)
    {
        bool isHeal = aStatus == typeof(HealEffect);
        if (IsImmuneToStatusEffect && !isHeal)
        {
            return true;
        }

        return mStatusImmunity.ContainsKey(aStatus);
    }

    /// <summary>
    /// The same lock name can hold several types. Each call adds the lock to that type's set and
    /// creates the set if needed.
    /// </summary>
    public void GetImmuneTo(Type aStatus, string aLock)
    {
        DictionaryLock immunityLocks;
        if (mStatusImmunity.TryGetValue(aStatus, out immunityLocks))
        {
            immunityLocks.AddLock(aLock);

        }
        else
        {
            immunityLocks = new DictionaryLock();
            mStatusImmunity[aStatus] = immunityLocks;
            immunityLocks.AddLock(aLock);
        }
    }

    public void GetImmuneToMultiple(List<Type> aStatuses, string aLock)
    {
        for (int i = 0; i < aStatuses.Count; i++)
        {
            GetImmuneTo(aStatuses[i], aLock);
        }
    }

    /// <summary>
    /// The type must have been registered through GetImmuneTo, because the dictionary indexer
    /// throws KeyNotFoundException for an unknown key. The entry goes away only when its last lock
    /// is removed.
    /// </summary>
    public void StopImmunity(Type aStatus, string aLock)
    {
        DictionaryLock immunityLocks = mStatusImmunity[aStatus];
        immunityLocks.RemoveLock(aLock);

        if (!immunityLocks.IsLocked())
        {
            immunityLocks.Dispose();
            mStatusImmunity.Remove(aStatus);
        }
    }

    /// <summary>
    /// Stores the weapon hit FX for the read-only properties below and raises m_ResetHitData.
    /// </summary>
    public void AddWeaponHitPowerFX(RData aHitFX, string aHitFXPoolName, List<FXColor> a_WeaponHitPowerFXColorList = null)
    {
        m_WeaponHitPowerFX = aHitFX;
        m_WeaponHitPowerFXPoolName = aHitFXPoolName;
        m_WeaponHitPowerFXColorList = a_WeaponHitPowerFXColorList;
        m_ResetHitData = true;
    }

    public void RemoveWeaponHitPowerFX()
    {
        m_WeaponHitPowerFX = null;
        m_WeaponHitPowerFXPoolName = string.Empty;
        m_WeaponHitPowerFXColorList = null;
        m_ResetHitData = true;
    }

    /// <summary>
    /// Takes the current combat zone centre, drops it to height 0, and moves it to the closest
    /// arena position that fits this collider.
    /// </summary>
    public Vector3 GetScreenCenterPos()
    {
        Vector3 objPos = MonoSingleton<EnemySpawnManager>.Instance.GetCurrentCombatZone().m_Center.transform.position;
        objPos.y = 0;
        objPos = MonoSingleton<CombatManager>.Instance.GetClosestPositionInArenaForObject(m_Collider, objPos);
        return objPos;
    }

    /// <summary>
    /// Goes into K.O. state
    /// </summary>
    public virtual void GoKO()
    {
        mHP = 0;
        RemoveStun();
        DisablePhysics();
        ReleaseAllCrowdControls();
        EndAllStatusEffect();
        ActivateDeathCallback();

    }

    public void ActivateDeathCallback()
    {
        if(null != DeathReached)
        {
            DeathReached(this);
        }
    }

    #region Abstract functions
    public abstract void GoIdle();

    /// <summary>
    /// Goes into stun state
    /// </summary>
    /// <param name="aStunDuration"></param>
    public abstract bool GoStun(float aStunDuration, EPowerColor aPowerColor = EPowerColor.NONE);

    /// <summary>
    /// Removes stun from the player
    /// </summary>
    public abstract void RemoveStun();

    /// <summary>
    /// Makes the character play his hurt animation
    /// </summary>
    public abstract void GetHurt();

    /// <summary>
    /// Resurects the character; only knights come back, so the others do nothing.
    /// </summary>
    /// <param name="aHealthPerc"></param>
    public virtual void Resurect(float aHealthPerc) { }

    /// <summary>
    /// Subclasses map both CHARACTER_STATE values and knight or enemy states onto their own state
    /// machine.
    /// </summary>
    protected abstract void ChangeState(Enum aState);
    #endregion

    #region sound
    /// <summary>
    /// Plays the sound played when the character is hit down from any hit
    /// </summary>
    /// <param name="aHitData">The data of the hit to retreive the sound from</param>
    protected virtual AudioObject PlayHitSound(HitData aHitData)
    {
        if (null != PlayHitAudioObject)
        {
            return PlayHitAudioObject();
        }
        else if(!string.IsNullOrEmpty(aHitData.HitSoundName))
        {
            return MonoSingleton<GameAudioManager>.Instance.Play3DSound(aHitData.HitSoundName,transform.position, 0, 500);
        }
        return null;
    }
    #endregion

    /// <summary>
    /// Frozen locks all rotation. Unfrozen frees Y only, so the character can turn but not tip
    /// over.
    /// </summary>
    public void FreezeRotationY(bool aIsFrozen)
    {
        if(m_RigidBody == null)
        {
            return;
        }
        if(aIsFrozen)
        {
            m_RigidBody.constraints = RigidbodyConstraints.FreezeRotation;
        }
        else
        {
            m_RigidBody.constraints = RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationZ;
        }
    }

    #region shake feature
    /// <summary>
    /// Shakes with damping 0.99 and intensity 2.
    /// </summary>
    public void GroundShake(float aDuration)
    {
        Shake(aDuration, 0.99f, 2f);        
    }

    /// <summary>
    /// Any running shake is cancelled and the visual recentred before the new one starts.
    /// </summary>
    public virtual void Shake(float aDuration, float aDamping, float aIntensity)
    {
        CancelShake();
        StartCoroutine(ExecuteShake(aDuration, aDamping, aIntensity));
    }    

    /// <summary>
    /// Resets only x and z of the visual parent, keeping its height.
    /// </summary>
    public void CancelShake()
    {
        StopCoroutine("ExecuteShake");
        VisualReference.m_VisualParent.localPosition = new Vector3(0, VisualReference.m_VisualParent.localPosition.y, 0);
    }

    /// <summary>
    /// Each frame, the visual parent is offset on x and z by a random point in a sphere scaled by
    /// intensity × deltaTime. For example, intensity 2 at 60 fps moves it up to about 0.033 units.
    /// Height is kept, and the offset is cleared when the loop ends.
    /// </summary>
    private IEnumerator ExecuteShake(float aDuration, float aDamping, float aIntensity)
    {
        Vector3 wantedPos = Vector3.zero;
        float timer = 0;
        float currentIntensity = aIntensity;

        while (timer < aDuration && aIntensity > Mathf.Epsilon)
        {
            timer += Time.deltaTime;
            currentIntensity *= aDamping;

            wantedPos = UnityEngine.Random.insideUnitSphere * aIntensity * Time.deltaTime;

            VisualReference.m_VisualParent.localPosition = new Vector3(wantedPos.x, VisualReference.m_VisualParent.localPosition.y, wantedPos.z);
            yield return null;
        }

        VisualReference.m_VisualParent.localPosition = new Vector3(0, VisualReference.m_VisualParent.localPosition.y, 0);
    }
    #endregion

    #region properties

    public EHitStrength HitStrenghtResistance { get { return mHitStrenghtResistance; } set { mHitStrenghtResistance = value; } }

    public bool IsFromRelentlessCrowd { get { return m_IsFromRelentlessCrowd; } set { m_IsFromRelentlessCrowd = value; } }

    public bool IsPaused { get { return m_IsPaused; } }

    /// <summary>
    /// Virtual so subclasses can react to pausing. Here it only sets the flag read by Update and
    /// IsTargetable.
    /// </summary>
    public virtual void SetPaused(bool aValue)
    {
        m_IsPaused = aValue;
    }

    public Animator GetAnimator()
    {
        return mAnimator;
    }

    /// <summary>
    /// Cached on first use, and fetched again after OnEnterPool clears the cache.
    /// </summary>
    public CharacterVisualReference VisualReference
    {
        get
        {
            if (m_VisualReference == null)
            {
                m_VisualReference = gameObject.GetComponent<CharacterVisualReference>();
            }
            return m_VisualReference;
        }
    }

    public Transform VisualTransform { get { return VisualReference.m_VisualParent; } }

    /// <summary>
    /// The HP fraction of MaxHP. For example, HP 30 of MaxHP 120 gives 0.25.
    /// </summary>
    public float HPPercentage { get { return (float)HP / MaxHP; } }
    /// <summary>
    /// Reads and writes MaxHP in Stats.
    /// </summary>
    public int MaxHP { get { return Stats.MaxHP; } set { Stats.MaxHP = value; } }
    public int HP
    {
        get { return mHP; }
        // Clamps to 0..MaxHP. For example, HP 480 with MaxHP 500 and 50 added becomes 500. Setting
        // the value it already has raises nothing.
        set
        {
            value = Mathf.Clamp(value, 0, MaxHP);
            bool isChanged = !(mHP == value);

            mHP = value;

            if(isChanged && null != HPChanged)
            {
                HPChanged();
            }
        }
    }

    /// <summary>
    /// True while any counted request is open or the timer is running. Setting it to false never
    /// cancels the timed part.
    /// </summary>
    public bool IsInvincible
    {
        get { return m_InvincibleCounter > 0 || m_InvincibilityRemainingTime > 0.0f; }
        set
        {
            if (value)
            {
                m_InvincibleCounter++;
            }
            else
            {
                m_InvincibleCounter = Mathf.Max(m_InvincibleCounter -= 1, 0);
            }
        }
    }

    /// <summary>
    /// Replaces the remaining time rather than adding to it, so 0 ends timed invincibility at once.
    /// </summary>
    public void SetTimedInvicibility(float aTime)
    {
        m_InvincibilityRemainingTime = aTime;
    }

    public bool IsUntouchable
    {
        get { return m_UntouchableCounter > 0; }
        set
        {
            if (value)
            {
                m_UntouchableCounter++;
            }
            else
            {
                m_UntouchableCounter = Mathf.Max(m_UntouchableCounter -= 1, 0);
            }
        }
    }

    /// <summary>
    /// Notifies only on the 0→1 and 1→0 transitions, and the immune icon is removed when the last
    /// request ends.
    /// </summary>
    public bool IsImmuneToStatusEffect
    {
        get { return m_ImmuneToStatusEffectCounter > 0; }
        set
        {
            if (value)
            {
                m_ImmuneToStatusEffectCounter++;
                if (m_ImmuneToStatusEffectCounter == 1)
                {
                    NotifyImmunityChanged();
                }
            }
            else
            {
                m_ImmuneToStatusEffectCounter = Mathf.Max(m_ImmuneToStatusEffectCounter -= 1, 0);
                if (m_ImmuneToStatusEffectCounter == 0)
                {
                    NotifyImmunityChanged();
                    RemoveIcon(EFX.IMMUNE_ICON);
                }
            }
        }
    }

    /// <summary>
    /// Nesting counter with no notification. Only colourless hits are affected.
    /// </summary>
    public bool IsImmuneToNormalAttack
    {
        get { return m_ImmuneToNormalAttackCounter > 0; }
        set
        {
            if (value)
            {
                m_ImmuneToNormalAttackCounter++;
            }
            else
            {
                m_ImmuneToNormalAttackCounter = Mathf.Max(m_ImmuneToNormalAttackCounter -= 1, 0);
            }
        }
    }

    /// <summary>
    /// Notifies on the same transitions as status immunity, but leaves the icon alone.
    /// </summary>
    public bool IsImmuneToCrowdControl
    {
        get { return m_ImmuneToCrowdControlCounter > 0; }
        set
        {
            if (value)
            {
                m_ImmuneToCrowdControlCounter++;
                if (m_ImmuneToCrowdControlCounter == 1)
                {
                    NotifyImmunityChanged();
                }
            }
            else
            {
                m_ImmuneToCrowdControlCounter = Mathf.Max(m_ImmuneToCrowdControlCounter -= 1, 0);
                if (m_ImmuneToCrowdControlCounter == 0)
                {
                    NotifyImmunityChanged();
                }
            }
        }
    }

    public void NotifyImmunityChanged()
    {
        if(null != OnImmunityChanged)
        {
            OnImmunityChanged(this);
        }
    }

    

    public string WeaponHitPowerFXPoolName 
    { 
        get 
        {
            return m_WeaponHitPowerFXPoolName;
        } 
    }

    public List<FXColor> WeaponHitPowerFXColorList
    {
        get
        {
            return m_WeaponHitPowerFXColorList;
        }
    }

    public RData WeaponHitPowerFX
    {
        get
        {
            return m_WeaponHitPowerFX;
        }
    }

    public CharacterStats Stats { get { return m_FinalStats; } set { m_FinalStats = value; } }

    public CrowdControlledInfo CrowdControlledInfo { get { return mCrowdControlledInfo; } }

    public Vector3 Position
    {
        get { return transform.position; }
    }

    public Dictionary<string, CrowdControlledInfo> CrowdControlledList { get { return mCrowdControlInfoByID; } }

    /// <summary>
    /// Every assignment marks a destination and switches to MOVE, even if the position is
    /// unchanged.
    /// </summary>
    public Vector3 MoveDestination
    {
        get
        {
            return m_MoveDestination;
        }
        set
        {
            m_MoveDestination = value;
            HasMoveDest = true;
            ChangeState(CHARACTER_STATE.MOVE);
        }
    }
    /// <summary>
    /// Ignores assignments that do not change the flag. Clearing it calls StopMoving before storing
    /// false.
    /// </summary>
    public bool HasMoveDest
    {
        get
        {
            return m_HasMoveDestination;
        }
        set
        {
            if (m_HasMoveDestination == value)
            {
                return;
            }

            if (!value)
            {
                StopMoving();
            }
            m_HasMoveDestination = value;
        }
    }

    public virtual bool IsAlly()
    {
        return false;
    }

    public HitableObject GetTarget
    {
        get
        {
            return m_Target;
        }
    }

    public Collider Collider { get { return m_Collider; } }

    public IconLooper IconLooper { get { return mIconLooper; } }

    /// <summary>
    /// Returns NONE unless a subclass overrides it.
    /// </summary>
    public virtual CHARACTER_TYPE CharacterType { get { return CHARACTER_TYPE.NONE; } }

    #region abstract properties
    /// <summary>
    /// Each subclass returns itself from the accessor that matches its kind.
    /// </summary>
    public abstract KnightController GetKnightController();
    public abstract EnemyController GetEnemyController();
    public abstract bool IsKnight();
    #endregion

    #endregion
}
