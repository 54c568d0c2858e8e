/*
 * A boss enemy that casts the current mission's forbidden power and moves through phases based on
 * HP. Stat setup looks up the power data and applies its shield texture, and the state machine
 * gains power activation, power behavior and phase change states. Entering activation plays the
 * cast and icon FX, then adds and casts the Power component. The PowerCastDoneAnimEvent animation
 * event then unleashes the power, switches to power behavior, and schedules StopPower and GoIdle
 * after the power's duration. Every frame, Update compares HP with the next phase threshold, while
 * subclasses fill in PhaseChange and the entrance hooks.
 */
using BelmeZa;
using System.Collections;
using UnityEngine;

public class ForbiddenBoss : EnemyController
{
    /// <summary>
    /// The order of values matters. UpdatePhase adds one to the int value of the current phase and
    /// uses the result as an index into m_PhaseHpStart.
    /// </summary>
    public enum FORBIDDEN_BOSS_PHASE { PHASE_ONE, PHASE_TWO, PHASE_THREE, PHASE_FOUR, PHASE_FIVE }
    private const string PHASE_CHANGE_TRIGGER = "ChangePhase";
    protected GenericPowerData m_ForbiddenPowerData;
    protected Power m_CastedPower;
    protected float m_ForbiddenTimer;
    private bool m_IsAlreadyCast;
    private PlayingFX m_ForbiddenCastFX;
	private GameObject m_ForbiddenIconGO;
    private PlayingFX m_FlourishFx;
    protected float m_ShieldAppearDelay;
    protected float m_BasicAttackCooldown;
    protected FORBIDDEN_BOSS_PHASE m_CurrentBossPhase;
    protected bool m_PhaseChanging;
    private Vector3 m_FlipVector = new Vector3(280f, 50f, 135f);

    protected override void InitEnemyStats() 
    {
        base.InitEnemyStats();
        m_IsAlreadyCast = false;
        m_ForbiddenTimer = 0f;
        // The power comes from the current mission data, so CombatTransitionManager must hold that
        // mission before stats are initialised.
        m_ForbiddenPowerData = EForbiddenPowerMap.GetForbiddenPowerData(MonoSingleton<CombatTransitionManager>.Instance.CurrentMissionData.m_ForbiddenPower);
        ChangeShieldTexture(m_ForbiddenPowerData.PowerShieldTexture.target as Texture2D);
    }

    protected override void InitStateMachine()
    {
        base.InitStateMachine();
        mStateMachine.AddState(FORBIDDEN_BOSS_STATE.POWER_ACTIVATION, StateMachineGame.TypeActionState.OnEnter, OnEnterPowerActivation);
        mStateMachine.AddState(FORBIDDEN_BOSS_STATE.POWER_ACTIVATION, StateMachineGame.TypeActionState.Update, OnUpdatePowerActivation);
        mStateMachine.AddState(FORBIDDEN_BOSS_STATE.POWER_ACTIVATION, StateMachineGame.TypeActionState.OnExit, OnExitPowerActivation);
        mStateMachine.AddState(FORBIDDEN_BOSS_STATE.POWER_BEHAVIOR, StateMachineGame.TypeActionState.OnEnter, OnEnterPowerBehavior);
        mStateMachine.AddState(FORBIDDEN_BOSS_STATE.POWER_BEHAVIOR, StateMachineGame.TypeActionState.Update, OnUpdatePowerBehavior);
        mStateMachine.AddState(FORBIDDEN_BOSS_STATE.POWER_BEHAVIOR, StateMachineGame.TypeActionState.OnExit, OnExitPowerBehavior);
        mStateMachine.AddState(FORBIDDEN_BOSS_STATE.PHASE_CHANGE, StateMachineGame.TypeActionState.OnEnter, OnEnterPhaseChange);
    }

    protected virtual void OnEnterPowerActivation()
    {
        // Any earlier power is terminated first, so only one m_CastedPower is live at a time.
        StopPower();
        m_ForbiddenTimer = 0f;
        ForbiddenEnemyVisualReference visualReference = GetComponent<ForbiddenEnemyVisualReference>();
        // The cast FX lasts for the power's Duration and is parented to the shield bone, so it
        // moves with the shield.
        m_ForbiddenCastFX = MonoSingleton<FXManager>.Instance.PlayFX(GetForbiddenBossData().m_ForbiddenCastFX, visualReference.m_ShieldBone.position, Vector3.zero, m_ForbiddenPowerData.SpecificData.Duration, "CombatSpecific");
        m_ForbiddenCastFX.transform.parent = visualReference.m_ShieldBone;
        m_ForbiddenCastFX.transform.localPosition = Vector3.zero;

        // Forbidden icon on arena
        if (visualReference != null && visualReference.m_ShieldBone != null)
        {
            PlayingFX forbiddenIcon = MonoSingleton<FXManager>.Instance.PlayFX(GetForbiddenBossData().m_ForbiddenIconFX, VisualReference.OverheadTransform.position, Vector3.zero, 10f, "CombatSpecific");
            m_ForbiddenIconGO = forbiddenIcon.GetComponent<FXReference>().GetSpecificChild(0);

            forbiddenIcon.transform.parent = transform;
            forbiddenIcon.transform.localPosition = Vector3.zero;
            // The icon's first child is moved under OverheadTransform below, so this handler puts
            // it back before the icon is pooled.
            forbiddenIcon.OnAddedToPool += OnForbiddenIconAddedToPool;

            // Next 2 lines automatically make the graphics follow the head of the boss.
            m_ForbiddenIconGO.transform.parent = VisualReference.OverheadTransform;
            m_ForbiddenIconGO.transform.localPosition = Vector3.zero;

            // Set the forbideen power icon texture
            Renderer powerIconRenderer = forbiddenIcon.GetComponent<FXReference>().GetSpecificChild(1).GetComponent<Renderer>();
            powerIconRenderer.transform.rotation = Quaternion.Euler(m_FlipVector);
            powerIconRenderer.material.SetTexture("_MainTex", PowerUtil.GetPowerShieldTexture(m_ForbiddenPowerData.PowerID));
        }

        mAnimator.SetTrigger("StartPower");
        // The Power script type comes from the data and is added to the boss. Caster, enemy caster
        // and data are set before Cast.
        m_CastedPower = gameObject.AddComponent(m_ForbiddenPowerData.m_PowerScriptClass) as Power;
        m_CastedPower.SetCaster(null);
        m_CastedPower.SetEnemyCaster(this);
        m_CastedPower.SetPowerData(m_ForbiddenPowerData);
        m_CastedPower.Cast();

        MonoSingleton<GameAudioManager>.Instance.PlayForbiddenPowerCalloutSoundASynch(m_ForbiddenPowerData.PowerID);

        ForbiddenBossPowerActivation forbiddenActivation = gameObject.AddComponent<ForbiddenBossPowerActivation>();
        forbiddenActivation.Init(m_ForbiddenPowerData.PowerID, this, null);
        forbiddenActivation.SetLayerRecursively(m_ForbiddenCastFX.gameObject, LayerConstants.COMBAT_FOCUS);
    }

    // Sync the death of the cast fx and the game object that contains it
    void OnForbiddenIconAddedToPool(PlayingFX aFX)
    {
        // The handler unsubscribes first so it runs once per icon. It then moves the child back
        // under the FX root; otherwise that child would stay under the boss's overhead transform
        // after the FX is pooled.
        aFX.OnAddedToPool -= OnForbiddenIconAddedToPool;
        m_ForbiddenIconGO.transform.parent = aFX.transform;
    }

    protected void OnUpdatePowerActivation()
    {
        LookAtTarget();
    }

    /// <summary>
    /// Called from an animation event. m_IsAlreadyCast keeps repeated events from unleashing twice,
    /// and only OnExitPowerBehavior resets it.
    /// </summary>
    protected void PowerCastDoneAnimEvent()
    {
        if (m_CastedPower != null && !m_IsAlreadyCast)
        {
            m_CastedPower.UnleashPower();
            StartCoroutine(TerminatePowerDelayed());
            ChangeState(FORBIDDEN_BOSS_STATE.POWER_BEHAVIOR);
            m_IsAlreadyCast = true;
        }
    }

    /// <summary>
    /// With aDuration at 0 or below, the flourish stays until something else stops it. A positive
    /// value schedules StopFlourishAnimation by its string name through Invoke, so renaming that
    /// method breaks the call.
    /// </summary>
    public void PlayFlourishAnimation(float aDuration = 0f, string aFlourishAnim = "FlourishIn")
    {
        GetAnimator().SetTrigger(aFlourishAnim);
        StartCoroutine(PlayFlourishFX());
        if (aDuration > 0f)
        {
            Invoke("StopFlourishAnimation", aDuration);
        }
    }

    private void StopFlourishAnimation()
    {
        GetAnimator().SetTrigger("FlourishOut");
        StopFlourishFx();
    }

    IEnumerator PlayFlourishFX()
    {
        // This class never assigns m_ShieldAppearDelay, so the wait is 0 seconds unless a subclass
        // sets it.
        yield return new WaitForSeconds(m_ShieldAppearDelay);
        ForbiddenEnemyVisualReference shieldReference = GetComponent<ForbiddenEnemyVisualReference>();
        if (shieldReference && shieldReference.m_ShieldBone && shieldReference.m_ForbiddenShieldRenderer != null)
        {
            m_FlourishFx = MonoSingleton<FXManager>.Instance.PlayFX(GetForbiddenBossData().m_ForbiddenArcFX, shieldReference.m_ShieldBone.transform.position, Vector3.forward, aDuration: 0, aPoolGroupName: "CombatSpecific");
            // Parenting to the shield bone keeps the arc on the shield. StopFlourishFx returns it
            // to the pool.
            m_FlourishFx.transform.parent = shieldReference.m_ShieldBone.transform;
        }
    }

    private void StopFlourishFx()
    {
        if (m_FlourishFx)
        {
            m_FlourishFx.AddToPool();
            m_FlourishFx = null;
        }
    }

    protected virtual IEnumerator TerminatePowerDelayed()
    {
        // The power runs for its data's Duration, is terminated, and then the boss goes idle.
        yield return new WaitForSeconds(m_ForbiddenPowerData.SpecificData.Duration);
        StopPower();
        GoIdle();
    }

    protected void StopPower()
    {
        if (m_CastedPower != null)
        {
            m_CastedPower.TerminatePower(true);
            // Clearing the field makes later StopPower calls do nothing.
            m_CastedPower = null;
        }
    }

    protected void OnExitPowerActivation()
    {
        ForbiddenBossPowerActivation forbiddenActivation = GetComponent<ForbiddenBossPowerActivation>();
        if (forbiddenActivation != null)
        {
            forbiddenActivation.EndPowerActivation();
        }
    }

    protected override void OnEnterKO()
    {
        // The power is stopped on KO so it does not keep running after the boss is knocked out.
        StopPower();
        base.OnEnterKO();
    }

    protected override void Update()
    {
        UpdatePhase();
        base.Update();
    }

    void UpdatePhase()
    {
        if (MaxHP != 0)
        {
            // Example: MaxHP 1000 and mHP 400 give 0.4. In PHASE_ONE, nextPhase is 1, and with
            // m_PhaseHpStart {1, 0.5, 0.25} the check 0.4 <= 0.5 moves the boss to PHASE_TWO. The
            // next frame tests index 2 (0.25), so the boss advances at most one phase per frame.
            // The array length caps the last phase, and a MaxHP of 0 skips the division.
            float hpPercent = mHP / (float)MaxHP;
            int nextPhase = (int)m_CurrentBossPhase + 1;
            if (GetForbiddenBossData().m_PhaseHpStart.Length > nextPhase && hpPercent <= GetForbiddenBossData().m_PhaseHpStart[nextPhase])
            {
                m_CurrentBossPhase = m_CurrentBossPhase + 1;
                m_PhaseChanging = true;
            }
        }
    }

    protected override void UpdateCooldowns()
    {
        m_ForbiddenTimer += Time.deltaTime;
        base.UpdateCooldowns();
    }

    protected virtual void OnEnterPowerBehavior()
    {
        m_BasicAttackCooldown = 0f;
        FreezeRotationY(false);
    }

    protected virtual void OnUpdatePowerBehavior()
    {
        LookAtTarget();
        m_BasicAttackCooldown += Time.deltaTime;
        // Squared distances avoid a square root. Example: with range 3, a distance of 4 gives 16 >
        // 9, so the boss runs toward the target; otherwise it stands and triggers a melee attack
        // each time the accumulated time exceeds the cooldown.
        if ((transform.position - m_Target.transform.position).sqrMagnitude > FBossData.m_BasicAttackRange * FBossData.m_BasicAttackRange)
        {
            mAnimator.SetBool("IsRunning", true);
            MoveTowards(m_Target.transform.position);
        }
        else
        {
            mAnimator.SetBool("IsRunning", false);
            if (m_BasicAttackCooldown > FBossData.m_BasicAttackCooldown)
            {
                m_BasicAttackCooldown = 0f;
                mAnimator.SetTrigger("MeleeAttack");
            }
        }
        
    }

    protected virtual void OnExitPowerBehavior()
    {
        FreezeRotationY(true);
        mAnimator.SetBool("IsRunning", false);
        mAnimator.ResetTrigger("MeleeAttack");
        // This re-arms PowerCastDoneAnimEvent for the next activation.
        m_IsAlreadyCast = false;
    }
        
    protected virtual void OnEnterPhaseChange()
    {
        mAnimator.SetTrigger(PHASE_CHANGE_TRIGGER);
        PhaseChange();
        // The GPI manager is told the new phase index only if it exists.
        if (MonoSingleton<ForbiddenGPIManager>.IsInstantiated)
            ForbiddenGPIManager.Instance.OnBossPhaseChanged((int)m_CurrentBossPhase);
    }

    protected virtual void PhaseChange()
    {
    }

    public ForbiddenBossData GetForbiddenBossData()
    {
        // This reads m_HitableObjectData, while FBossData goes through GetEnemyData. Both use as,
        // so either returns null for any other data type.
        return m_HitableObjectData as ForbiddenBossData;
    }

    protected override void CancelAttackForCutscene()
    {
        if(m_FlourishFx)
        {
            StopFlourishFx();
        }
    }

    public void ChangeShieldTexture(Texture2D aForbiddenTexture)
    {
        ForbiddenEnemyVisualReference visualReference = GetComponent<ForbiddenEnemyVisualReference>();
        if (visualReference && visualReference.m_ForbiddenShieldRenderer)
        {
            // Renderer.materials gives this renderer's own material instances.
            // m_ForbiddenRendererIndex must be a valid slot in that array.
            visualReference.m_ForbiddenShieldRenderer.materials[visualReference.m_ForbiddenRendererIndex].mainTexture = aForbiddenTexture;
        }
    }

    private ForbiddenBossData FBossData
    {
        get
        {
            return GetEnemyData() as ForbiddenBossData;
        }
    }

    /// <summary>
    /// The base boss reports no specific entrance, and its ForbiddenFlourishEntrance only waits one
    /// frame.
    /// </summary>
    public virtual bool IsEnemyEntranceSpecific()
    {
        return false;
    }

    public virtual IEnumerator ForbiddenFlourishEntrance(Vector3 aDestination, Vector3 aFacing, bool aOut)
    {
        yield return null;        
    }

    protected virtual void OnMoveAnimEvent()
    {
        // The sound name is the enemy's Name plus "_Footstep_SFX", so an audio entry with exactly
        // that name must exist.
        MonoSingleton<GameAudioManager>.Instance.Play3DSound(GetEnemyData().Name + "_Footstep_SFX", transform.position);
    }
}
