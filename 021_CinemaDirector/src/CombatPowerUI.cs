/*
 * Drives one combat HUD power slot through charging, ready, activation and cooldown for a single
 * power. SetPower builds a state machine that Update ticks each frame, and the state enter/exit
 * handlers subscribe to PowerActivationManager events: PowerIncrease while charging, PowerDecrease
 * and PowerDeactivated while active, and PowerActivationCompleted and PowerCompleted once any cast
 * starts. Charge animates toward a target until it reaches the recharge rate, which switches to
 * READY; a click there adds the power component to the controlled knight, a successful activation
 * enters ACTIVE, and deactivation returns to CHARGING. SetPower must run before clicks or events
 * arrive, because the handlers read mPowerData and mStateMachine.
 */
using System;
using System.Collections;
using System.Linq;

using BelmeZa;
using UnityEngine;

public class CombatPowerUI : UnityBehaviour
{
    public CombatPowerChargeUI m_PowerIcon;
    public GenericPowerIcon m_PowerIconDisable;
    public TweenScale m_ReadyTweener;
    public Transform m_MiddleTransform;

    // Power data
    private GenericPowerData mPowerData;

    // Depleting fx
    PowerChargedFX mReadyFX;
    PowerChargedFX mCooldownFX;
    GameObject mDepleteLine;
    PlaySoundOnClick mClickButton;

    // Variables
    StateMachine mStateMachine;
    /// <summary>
    /// Charge level the fill animates toward; it accumulates PowerIncrease amounts, is capped at
    /// mRechargeRate and is reset to 0 on entering CHARGING.
    /// </summary>
    private float mTargetCharge;
    /// <summary>
    /// Charge amount that counts as full; every icon fill passes charge divided by this, so the
    /// icon always receives a fraction of full.
    /// </summary>
    private float mRechargeRate;
    /// <summary>
    /// Charge currently shown on the icon; UpdateFill eases it upward, OnPowerDecrease drains it
    /// and OnPowerDeactivated zeroes it.
    /// </summary>
    private float mCurrentCharge;
    /// <summary>
    /// Written through the IsLocked setter everywhere except Awake, so the setter's change check
    /// compares against this value.
    /// </summary>
    private bool mIsLocked;
    private bool mIsActive;

    /// <summary>
    /// Handle of the running ScaleDown coroutine, or null when none runs; UpdateCharging uses it to
    /// start at most one, so it must be cleared wherever coroutines are stopped.
    /// </summary>
    private Coroutine m_ScaleDown;

    // Asset references
    private const string NORMAL_FRAME = "UiPowerHud_Ui";
    private const string READY_FRAME = "UiPowerHudSelected_Ui";
    private const string SELECTED_FRAME = "UiPowerHudActivated_Ui";
    private const string EMPTY_FRAME = "UiPowerSlotEmpty_Ui";

    /// <summary>
    /// True for any power that PowerUtil does not flag as a Merlok power, and otherwise only while
    /// a fight is ongoing, so such powers cannot be activated between fights.
    /// </summary>
    private bool merlokPowerCombatCheck
    {
        get
        {
            return !PowerUtil.IsMerlokPower(mPowerData, true) || MonoSingleton<EnemySpawnManager>.Instance.IsFightOngoing;
        }
    }

    /// <summary>
    /// Fields are set directly rather than through IsLocked, so the icon's locked or unlocked
    /// visuals are left untouched here.
    /// </summary>
    void Awake()
    {
        mIsLocked = false;
        mIsActive = false;
    }

    /// <summary>
    /// Each call builds a fresh state machine, so any earlier slot state is dropped; the slot ends
    /// in CHARGING with an empty icon.
    /// </summary>
    public void SetPower(GenericPowerData aPowerData)
    {
        // Set up state machine
        mStateMachine = new StateMachine();

        // Create state machine
        InitStateMachine();

        // Set references
        mClickButton = GetComponent<PlaySoundOnClick>();

        // Any handler from an earlier call is removed first, so only one stays registered.
        MonoSingleton<PowerActivationManager>.Instance.PowerCastStarted -= OnPowerCastStarted;
        MonoSingleton<PowerActivationManager>.Instance.PowerCastStarted += OnPowerCastStarted;

        // mPowerData is assigned only below, so this runs only when a power was already set and
        // the TryPower scene is loaded; the coroutine waits for the UISpecific pool and then
        // forces READY.
        if (mPowerData != null && MonoSingleton<UnityScreenManagerGame>.Instance.CurrentLevel == EScene.TryPower)
        {
            StartCoroutine(WaitUISpecificPoolLoad());
        }

        // Set values
        mPowerData = aPowerData;
        // The full-charge amount comes from the power's base rate adjusted by its colour.
        mRechargeRate = PowerUtil.GetRechargeRate(mPowerData.SpecificData.RechargeRate, mPowerData.PowerColor);

        // Set power slot frame and icon
        m_PowerIcon.SetPower(mPowerData.PowerID);
        m_PowerIconDisable.SetPower(mPowerData.PowerID, false, false);

        // Set normal frame
        m_PowerIcon.PowerImage.SetFrameSprite(NORMAL_FRAME);

        // Set to empty
        m_PowerIcon.Charge(0);

        // Set up initial state
        mStateMachine.SetState(POWER_UI_STATE.CHARGING);
    }

    /// <summary>
    /// Only CHARGING registers an Update action, so per-frame work through SMUpdate happens just
    /// while charging; the DISABLE enter and ACTIVATION exit callbacks are empty methods.
    /// </summary>
    private void InitStateMachine()
    {
        mStateMachine.AddState(POWER_UI_STATE.DISABLE, StateMachine.TypeActionState.OnEnter, OnEnterDisable);

        mStateMachine.AddState(POWER_UI_STATE.ACTIVE, StateMachine.TypeActionState.OnEnter, OnEnterActive);
        mStateMachine.AddState(POWER_UI_STATE.ACTIVE, StateMachine.TypeActionState.OnExit, OnExitActive);

        mStateMachine.AddState(POWER_UI_STATE.ACTIVATION, StateMachine.TypeActionState.OnEnter, OnEnterActivation);
        mStateMachine.AddState(POWER_UI_STATE.ACTIVATION, StateMachine.TypeActionState.OnExit, OnExitActivation);

        mStateMachine.AddState(POWER_UI_STATE.CHARGING, StateMachine.TypeActionState.OnEnter, OnEnterCharging);
        mStateMachine.AddState(POWER_UI_STATE.CHARGING, StateMachine.TypeActionState.Update, UpdateCharging);
        mStateMachine.AddState(POWER_UI_STATE.CHARGING, StateMachine.TypeActionState.OnExit, OnExitCharging);

        mStateMachine.AddState(POWER_UI_STATE.READY, StateMachine.TypeActionState.OnEnter, OnEnterReady);
        mStateMachine.AddState(POWER_UI_STATE.READY, StateMachine.TypeActionState.OnExit, OnExitReady);

        // Set initial state of the state machine
        mStateMachine.SetState(POWER_UI_STATE.DISABLE);
    }

    private void OnDisable()
    {
        m_ScaleDown = null;
    }

    /// <summary>
    /// Polls once per frame until the pool reports loaded, since READY spawns FX from that pool.
    /// </summary>
    private IEnumerator WaitUISpecificPoolLoad()
    {
        while (!MonoSingleton<FXManager>.Instance.PoolIsLoaded("UISpecific"))
        {
            yield return null;
        }

        mStateMachine.SetState(POWER_UI_STATE.READY);
    }

    // Update is called once per frame
    void Update()
    {
        // Does nothing until SetPower has created the state machine.
        if (mStateMachine != null)
        {
            mStateMachine.SMUpdate();
        }
    }

    /// <summary>
    /// All six handlers are removed; the IsInstantiated check avoids reaching for Instance when the
    /// manager no longer exists, and removing a handler that is not subscribed has no effect on a
    /// C# event.
    /// </summary>
    protected void OnDestroy()
    {
        if (MonoSingleton<PowerActivationManager>.IsInstantiated)
        {
            MonoSingleton<PowerActivationManager>.Instance.PowerDecrease -= OnPowerDecrease;
            MonoSingleton<PowerActivationManager>.Instance.PowerDeactivated -= OnPowerDeactivated;
            MonoSingleton<PowerActivationManager>.Instance.PowerActivationCompleted -= OnPowerActivationCompleted;
            MonoSingleton<PowerActivationManager>.Instance.PowerIncrease -= OnPowerIncrease;
            MonoSingleton<PowerActivationManager>.Instance.PowerCastStarted -= OnPowerCastStarted;
            MonoSingleton<PowerActivationManager>.Instance.PowerCompleted -= OnPowerCompleted;
        }


        base.OnDestroy();
    }


    /// <summary>
    /// Raised for any cast, not filtered by power, so every slot locks while a power is cast; both
    /// completion handlers added here remove themselves when they fire.
    /// </summary>
    private void OnPowerCastStarted()
    {
        IsLocked = true;

        MonoSingleton<PowerActivationManager>.Instance.PowerActivationCompleted += OnPowerActivationCompleted;
        MonoSingleton<PowerActivationManager>.Instance.PowerCompleted += OnPowerCompleted;
    }

    /// <summary>
    /// Hides the tutorial arrow while onboarding has not passed the ClickPower step and this slot
    /// holds STRONGHOLD_OF_RESOLUTION.
    /// </summary>
    public void OnPowerClick()
    {
        if (MonoSingleton<OnboardingManager>.Instance.CurrentOnboardingStep <= EOnboardingStep.ClickPower
            && mPowerData.PowerID == EPower.STRONGHOLD_OF_RESOLUTION)
        {
            MonoSingleton<OnboardingManager>.Instance.HideTutorialArrow();
        }


        if (mPowerData != null)
        {
            PowerActivationSequence();
        }
    }

    private void PowerActivationSequence()
    {
        // Get Knight
        KnightController knightCaster = MonoSingleton<CombatManager>.Instance.GetControlledKnight();
        if (knightCaster != null)
        {
            // Block clicking while power is active or if the power icon is locked
            // and all enemies are defeated
            if (mStateMachine.CurrentState == (int)POWER_UI_STATE.READY && !mIsLocked && !knightCaster.IsDead() && merlokPowerCombatCheck)
            {
                // Trigger power activation signal
                MonoSingleton<CombatManager>.Instance.GetCombatHUD().SetKnightsSwitchable(false);
                MonoSingleton<CombatManager>.Instance.GetCombatHUD().CurrentKnightLifeBar.m_IsPowerActive = true;

                // Next FX steps in the sequence
                mStateMachine.SetState(POWER_UI_STATE.ACTIVATION);

                // Instanciate the Power on the Knight
                Power lPowerScript = knightCaster.gameObject.AddComponent(mPowerData.m_PowerScriptClass) as Power;
                lPowerScript.SetCaster(knightCaster);
                lPowerScript.SetPowerData(mPowerData);
                lPowerScript.Cast();

                // Trigger power use analytics event
                AnalyticsManager.BattleAnalytics.OnPowerUsed(mPowerData.PowerID);
            }
        }
        else if (ProgressionManager.PowerProgressionManager.m_DebugNexPowerButtonActivate)
        {
            mStateMachine.SetState(POWER_UI_STATE.READY);
        }
    }


    // Increase the power draw meter
    private void OnPowerIncrease(float aAmount)
    {
        // Debug for Tutorials
        if (MonoSingleton<UnityScreenManagerGame>.Instance.CurrentLevel == EScene.TryPower)
        {
            // In the TryPower scene every increase counts as a full charge, so one event fills the
            // slot.
            aAmount = mRechargeRate;
        }

        // Target charge is update to the new amount.
        if (mStateMachine.CurrentState == (int)POWER_UI_STATE.CHARGING)
        {
            if (mTargetCharge < mRechargeRate)
            {
                mTargetCharge += aAmount;

                // Cap value to max charge
                mTargetCharge = Mathf.Min(mRechargeRate, mTargetCharge);

                // Unity cannot start coroutines on an inactive object; stopping by name works
                // because UpdateFill is always started by name, so a new increase restarts the
                // fill from the shown charge.
                if (gameObject.activeInHierarchy)
                {
                    StopCoroutine("UpdateFill");
                    StartCoroutine("UpdateFill");
                }
            }
        }
    }

    // Charging UI Routine of the Action bar
    private IEnumerator UpdateFill()
    {
        float lMissingCharge = mTargetCharge - mCurrentCharge;
        float lProgress = 0;
        const float lDuration = 0.3f;
        float lStartCharge = mCurrentCharge;
        while (lProgress < lDuration)
        {
            lProgress += Time.deltaTime;

            // ease out filling
            mCurrentCharge = Easing.QuadEaseOut(lProgress, lStartCharge, lMissingCharge, lDuration);
            m_PowerIcon.Charge(mCurrentCharge / mRechargeRate);

            yield return null;
        }

        // Reaching the full rate here is how charging leads to READY.
        if (mCurrentCharge >= mRechargeRate)
        {
            mStateMachine.SetState(POWER_UI_STATE.READY);
        }
    }

    // PowerEffect Prefab of the Frame with Counter + powerIcon
    private void CreateCooldownFX()
    {
        // Update current charge
        m_PowerIcon.Charge(mCurrentCharge / mRechargeRate);

        // Instantiate power fx
        mCooldownFX = MonoSingleton<FXManager>.Instance.PlayFX(EFX.UI_POWER_ACTIVE, Vector3.zero, Vector3.zero, 0.0f, "UISpecific", -1, false, false).gameObject.GetComponent<PowerChargedFX>();
        mCooldownFX.transform.parent = transform;
        mCooldownFX.transform.localPosition = Vector3.zero;

        // Color power frame
        mCooldownFX.m_TopPixels.SetActive(true);
        mCooldownFX.m_Outline.SetActive(!mPowerData.m_IsForbiddenPower);
        mCooldownFX.m_ForbiddenOutline.SetActive(mPowerData.m_IsForbiddenPower);

        // Color deplete line by color
        mDepleteLine = mCooldownFX.GetDepleteLine(mPowerData.PowerColor);
        mDepleteLine.SetActive(true);
    }

    // adjust recharge display
    private void OnPowerDecrease(EPower aPower, float aProgress)
    {
        if (mPowerData.PowerID == aPower)
        {
            // Same duration formula as OnEnterActive, which passes it to ActivatePower; the two
            // must match for the drain to end at empty.
            float lDuration = mPowerData.SpecificData.m_IsDurationExpandable ? PowerUtil.GetDuration(mPowerData.SpecificData.Duration, mPowerData.PowerColor) : mPowerData.SpecificData.Duration;
            mCurrentCharge = (mRechargeRate - Easing.QuadEaseOut(aProgress, 0, mRechargeRate, lDuration));
            m_PowerIcon.Charge(mCurrentCharge / mRechargeRate);

            // move the depleting line along the button clip
            mDepleteLine.transform.position = new Vector3(mDepleteLine.transform.position.x, m_PowerIcon.PowerFX.transform.position.y, mDepleteLine.transform.position.z);
        }
    }

    // Ready state UI of Action bar
    private void OnEnterReady()
    {
        m_PowerIcon.Charge(1);

        mClickButton.ButtonIsActive = true;

        // Launch Animation
        m_ReadyTweener.enabled = false;
        // Turning the tween off and on again restarts its animation from the beginning.
        m_ReadyTweener.enabled = true;

        // Sound FX
        MonoSingleton<BelmeZa.AudioManager>.Instance.PlaySound("Power_Ready", 1f, 0f, 0f);

        // Add FX on Icon
        MonoSingleton<FXManager>.Instance.PlayFX(EFX.UI_POWER_READY, Vector3.zero, Vector3.zero, 2.0f, "CombatGeneric", -1, false, false).gameObject.transform.SetParent(m_PowerIcon.transform, false);

        // Instantiate power fx
        mReadyFX = MonoSingleton<FXManager>.Instance.PlayFX(EFX.UI_POWER_ACTIVE, transform.position, Vector3.zero, 0.0f, "UISpecific", -1, false, false).gameObject.GetComponent<PowerChargedFX>();
        mReadyFX.transform.localScale = Vector3.one;
        // mReadyFX is placed at this slot's position and parented to the slot's parent, not to the
        // slot.
        mReadyFX.transform.parent = transform.parent;

        // Update power slot frame
        m_PowerIcon.PowerImage.SetFrameSprite(READY_FRAME);

        // Color power frame and deplete line by color
        PowerChargedFX lPowerChargedFX = mReadyFX.gameObject.GetComponent<PowerChargedFX>();
        lPowerChargedFX.m_Outline.SetActive(!mPowerData.m_IsForbiddenPower);
        lPowerChargedFX.m_ForbiddenOutline.SetActive(mPowerData.m_IsForbiddenPower);
        // The deplete line is hidden while ready; it is shown only by the cooldown FX while the
        // power is active.
        GameObject lReadyDepleteLine = mReadyFX.GetDepleteLine(mPowerData ? mPowerData.PowerColor : EPowerColor.NONE);
        lReadyDepleteLine.SetActive(false);
    }

    /// <summary>
    /// Returns the ready FX to its pool and stops every coroutine on this behaviour, including
    /// UpdateFill and ScaleDown, so the ScaleDown handle is cleared.
    /// </summary>
    private void OnExitReady()
    {
        PlayingFX lAssetToPlayingFX = mReadyFX.gameObject.GetComponent<PlayingFX>();
        if (lAssetToPlayingFX != null)
        {
            lAssetToPlayingFX.AddToPool();
            lAssetToPlayingFX = null;
        }

        // Reset FX
        mReadyFX.transform.localScale = Vector3.one;
        mReadyFX = null;

        // Stop Tween
        StopAllCoroutines();
        m_ScaleDown = null;
    }

    // Charging state UI of Action Bar.
    private void OnEnterCharging()
    {
        m_PowerIcon.Charge(0);
        mTargetCharge = 0;

        // Stop Tween
        m_ReadyTweener.enabled = false;

        MonoSingleton<PowerActivationManager>.Instance.PowerIncrease += OnPowerIncrease;
    }

    /// <summary>
    /// Each frame while charging, if the slot is still larger than the tween's start scale and no
    /// ScaleDown runs, one is started to shrink it back.
    /// </summary>
    private void UpdateCharging()
    {
        if (m_ScaleDown == null)
        {
            if (transform.localScale.x > m_ReadyTweener.from.x)
            {
                m_ScaleDown = StartCoroutine(ScaleDown());
            }
        }
    }

    /// <summary>
    /// Leaving CHARGING stops the fill animation so it cannot change the icon in later states.
    /// </summary>
    private void OnExitCharging()
    {
        StopAllCoroutines();
        m_ScaleDown = null;
    }


    // Impulse the activation, calls launch power
    private void OnEnterActive()
    {
        mClickButton.ButtonIsActive = false;

        MonoSingleton<PowerActivationManager>.Instance.PowerIncrease -= OnPowerIncrease;

        // Update power slot frame
        m_PowerIcon.PowerImage.SetFrameSprite(SELECTED_FRAME);

        CreateCooldownFX();

        // Launch the power !
        float lDuration = mPowerData.SpecificData.m_IsDurationExpandable ? PowerUtil.GetDuration(mPowerData.SpecificData.Duration, mPowerData.PowerColor) : mPowerData.SpecificData.Duration;

        // Subscribed before ActivatePower so decrease and deactivation events for this activation
        // reach the slot.
        MonoSingleton<PowerActivationManager>.Instance.PowerDecrease += OnPowerDecrease;
        MonoSingleton<PowerActivationManager>.Instance.PowerDeactivated += OnPowerDeactivated;

        MonoSingleton<PowerActivationManager>.Instance.ActivatePower(mPowerData.PowerID, lDuration, mPowerData.SpecificData.m_UseUnscaledDeltaTime);
    }

    /// <summary>
    /// For this slot's power, releases the cooldown FX to its pool, empties the icon, drops the
    /// active-state handlers and, when the HUD exists, returns to CHARGING and re-enables knight
    /// switching.
    /// </summary>
    private void OnPowerDeactivated(EPower aPower)
    {
        if (mPowerData == null)
        {
            return;
        }

        if (mPowerData.PowerID == aPower)
        {
            if (mCooldownFX != null)
            {
                // Reset FX
                mCooldownFX.gameObject.transform.localScale = Vector3.one;

                // Power FX
                mCooldownFX.GetDepleteLine(mPowerData.PowerColor).SetActive(false);
                mCooldownFX.m_TopPixels.SetActive(false);

                // Ring
                mCooldownFX.m_Outline.SetActive(!mPowerData.m_IsForbiddenPower);
                mCooldownFX.m_ForbiddenOutline.SetActive(mPowerData.m_IsForbiddenPower);

                // Reset FX
                PlayingFX lAssetToPlayingFX = mCooldownFX.gameObject.GetComponent<PlayingFX>();
                if (lAssetToPlayingFX != null)
                {
                    lAssetToPlayingFX.AddToPool();
                    lAssetToPlayingFX = null;
                }
                mCooldownFX = null;
            }
            mCurrentCharge = 0;
            m_PowerIcon.Charge(mCurrentCharge / mRechargeRate);
            MonoSingleton<PowerActivationManager>.Instance.PowerDeactivated -= OnPowerDeactivated;
            MonoSingleton<PowerActivationManager>.Instance.PowerDecrease -= OnPowerDecrease;

            CombatHUD combatHUD = MonoSingleton<CombatManager>.Instance.GetCombatHUD();
            if (combatHUD != null)
            {
                combatHUD.CurrentKnightLifeBar.m_IsPowerActive = false;
                combatHUD.SetKnightsSwitchable(true);
                mStateMachine.SetState(POWER_UI_STATE.CHARGING);
            }

            // Clean Power
            mIsActive = false;

            KnightController controlledKnight = MonoSingleton<CombatManager>.Instance.GetControlledKnight();
            // If the knight is crowd-controlled or has a FearEffect component, the power buttons
            // stay locked after the power ends.
            if (controlledKnight != null && combatHUD != null && (controlledKnight.IsCrowdControlled() || controlledKnight.GetComponent<FearEffect>()))
            {
                combatHUD.PowerHUD.SetPowerButtonsLocked(true);
            }
        }
    }

    /// <summary>
    /// ScaleDown is started after StopAllCoroutines so it survives the stop, then the manager is
    /// told the power has ended.
    /// </summary>
    private void OnExitActive()
    {
        StopAllCoroutines();
        m_ScaleDown = StartCoroutine(ScaleDown());

        MonoSingleton<PowerActivationManager>.Instance.EndPower();
    }

    private void OnEnterActivation()
    {
        mIsActive = true;
    }

    /// <summary>
    /// Removes itself first, so only one completion is handled per cast; success goes to ACTIVE,
    /// failure back to READY, and a completion for another power leaves this slot locked.
    /// </summary>
    private void OnPowerActivationCompleted(EPower aPower, bool aSuccess)
    {
        MonoSingleton<PowerActivationManager>.Instance.PowerActivationCompleted -= OnPowerActivationCompleted;
        if (mPowerData != null && mPowerData.PowerID == aPower)
        {
            if (aSuccess)
            {
                mStateMachine.SetState(POWER_UI_STATE.ACTIVE);
            }
            else
            {
                mStateMachine.SetState(POWER_UI_STATE.READY);
            }
        }
        else
        {
            IsLocked = true;
        }
    }

    /// <summary>
    /// Unlocks the slot unless no fight is ongoing and all fights are done, in which case it stays
    /// locked; it also re-enables knight switching and removes itself.
    /// </summary>
    private void OnPowerCompleted()
    {
        IsLocked = false;
        mIsActive = false;

        if (!MonoSingleton<EnemySpawnManager>.Instance.IsFightOngoing && MonoSingleton<EnemySpawnManager>.Instance.AreAllFightDone())
        {
            IsLocked = true;
        }

        MonoSingleton<CombatManager>.Instance.GetCombatHUD().CurrentKnightLifeBar.m_IsPowerActive = false;
        MonoSingleton<CombatManager>.Instance.GetCombatHUD().SetKnightsSwitchable(true);

        MonoSingleton<PowerActivationManager>.Instance.PowerCompleted -= OnPowerCompleted;
    }

    /// <summary>
    /// Shrinks the slot from the tween's end scale by 0.5 per second on each axis until X reaches
    /// the start scale; for example from 1.2 down to 1.0 takes about 0.4 seconds, then the normal
    /// frame is restored.
    /// </summary>
    IEnumerator ScaleDown()
    {
        Vector3 current = m_ReadyTweener.to;
        Vector3 to = m_ReadyTweener.from;

        do
        {
            current -= new Vector3(Time.deltaTime * 0.5f, Time.deltaTime * 0.5f, Time.deltaTime * 0.5f);
            transform.localScale = current;
            yield return null;
        }
        while (current.x > to.x);

        // Update power slot frame
        m_PowerIcon.PowerImage.SetFrameSprite(NORMAL_FRAME);
    }

    /// <summary>
    /// Runs the completion cleanup (unlock, HUD reset, handler removal) before forcing READY.
    /// </summary>
    public void SetReady()
    {
        OnPowerCompleted();
        mStateMachine.SetState(POWER_UI_STATE.READY);
    }

    private void OnExitActivation()
    {
    }

    private void OnEnterDisable()
    {
    }

    #region Properties

    /// <summary>
    /// True from entering ACTIVATION until the power is deactivated or completed.
    /// </summary>
    public bool IsActive
    {
        get
        {
            return mIsActive;
        }
    }

    /// <summary>
    /// Acts only on a real change and when the icon is assigned; it swaps the icon's locked look
    /// and disables ClickFX while locked, and mIsLocked stays unchanged if the icon is missing.
    /// </summary>
    public bool IsLocked
    {
        set
        {
            if (mIsLocked != value && m_PowerIcon != null)
            {
                if (value)
                {
                    m_PowerIcon.PowerImage.SetLocked();
                }
                else
                {
                    m_PowerIcon.PowerImage.SetUnlocked();
                }

                ClickFX lClickFX = gameObject.GetComponent<ClickFX>();
                if (lClickFX != null)
                {
                    lClickFX.enabled = !value;
                }

                mIsLocked = value;
            }
        }
    }

    #endregion
}
