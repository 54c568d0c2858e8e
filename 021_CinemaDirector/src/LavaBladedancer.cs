/*
 * Drives a melee enemy that closes in on its target, performs a timed combo, and raises its own
 * move speed with each combo until it drops into a stunned rest. Idle and move updates share
 * UpdateBehavior, which chooses moving, waiting or a combo from the squared distance to the target
 * and a cooldown. Inside the combo, a per-speed-level anticipation delay gates the StartCombo
 * trigger. CheckExaustion either applies the next speed boost and enters SPEEDBUFF, or strips
 * every boost and enters the exhausted state for a set time. m_SpeedLevel indexes the data arrays
 * and selects the weapon and movement trails, which are pooled and tracked so they can be cleared
 * on death or when a cutscene cancels the attack.
 */
using UnityEngine;
using UnityEngine.AI;
using System.Collections.Generic;


using BelmeZa;
using BelmeZa.CommonInterface;


public class LavaBladedancer : EnemyController
{
    public enum LAVABLADEDANCER_STATE
    {
        MELEECOMBO = 10,
        MELEECOMBOOUT,
        MELEECOMBOEXAUSTED,
        SPEEDBUFF
    }

    /// <summary>
    /// Both are cast from the base's data and visual reference in SetupEnemy and stay null until
    /// then.
    /// </summary>
    LavaBladedancerData m_Data = null;
    LavaBladedancerVisualReference m_VisualData = null;

    /// <summary>
    /// Seconds left before another combo may start; it counts down in UpdateBehavior and is
    /// refilled when a combo begins.
    /// </summary>
    float m_MeleeAttackComboCooldown = 0.0f;

    /// <summary>
    /// Compared against a squared distance, so the default 4 means a reach of 2 units.
    /// </summary>
    protected float m_SqrMeleeAttackComboRange = 4.0f;

    /// <summary>
    /// Set by CheckExaustion to the data's rest time at the top speed level, or to zero otherwise,
    /// and that value decides the next state.
    /// </summary>
    float m_ExaustedDuration = 0.0f;

    /// <summary>
    /// Index into the anticipation, boost and FX arrays; it rises by one per non-exhausting combo
    /// and returns to 0 when the boosts are reset.
    /// </summary>
    int m_SpeedLevel = 0;

    /// <summary>
    /// Makes the StartCombo trigger fire only once per entry into MELEECOMBO.
    /// </summary>
    bool m_StartComboDone = false;

    /// <summary>
    /// One pooled trail per weapon bone, kept so they can be returned to the pool before new ones
    /// are made.
    /// </summary>
    List<PlayingFX> m_WeaponTrail = new List<PlayingFX>();

    PlayingFX m_MoveTrail = null;

    PlayingFX m_StunnedFX = null;

    /// <summary>
    /// MELEECOMBOOUT gets no callbacks, and SPEEDBUFF is registered bare before its OnEnter action
    /// is added; the base states are registered after these.
    /// </summary>
    protected override void InitStateMachine()
    {
        mStateMachine.AddState(LAVABLADEDANCER_STATE.MELEECOMBO, StateMachineGame.TypeActionState.OnEnter, EnterMeleeCombo);
        mStateMachine.AddState(LAVABLADEDANCER_STATE.MELEECOMBO, StateMachineGame.TypeActionState.Update, UpdateMeleeCombo);

        mStateMachine.AddState(LAVABLADEDANCER_STATE.MELEECOMBOEXAUSTED, StateMachineGame.TypeActionState.OnEnter, EnterMeleeComboExausted);
        mStateMachine.AddState(LAVABLADEDANCER_STATE.MELEECOMBOEXAUSTED, StateMachineGame.TypeActionState.Update, UpdateMeleeComboExausted);
        mStateMachine.AddState(LAVABLADEDANCER_STATE.MELEECOMBOEXAUSTED, StateMachineGame.TypeActionState.OnExit, ExitMeleeComboExausted);

        mStateMachine.AddState(LAVABLADEDANCER_STATE.MELEECOMBOOUT);

        mStateMachine.AddState(LAVABLADEDANCER_STATE.SPEEDBUFF);
        mStateMachine.AddState(LAVABLADEDANCER_STATE.SPEEDBUFF, StateMachineGame.TypeActionState.OnEnter, EnterSpeedBuff);      

        base.InitStateMachine();
    }

    public override void SetupEnemy(EEnemy aEnemyToSpawn, bool aVortexSpawning)
    {
        base.SetupEnemy(aEnemyToSpawn, aVortexSpawning);

        // Hard casts: a data or visual reference of another type throws here rather than yielding
        // null.
        m_Data = (LavaBladedancerData)GetEnemyData();
        m_VisualData = (LavaBladedancerVisualReference)VisualReference;

        // The first combo also waits a full cooldown after setup.
        m_MeleeAttackComboCooldown = m_Data.m_MeleeComboCooldownDuration;
        // Goes through the virtual getter so a subclass can supply its own squared range; this
        // class's version returns the field unchanged.
        m_SqrMeleeAttackComboRange = this.GetAttackRange();

        // Sets the trails to match the current speed level.
        UpdateSpeedFX();
    }

    protected virtual float GetAttackRange()
    {
        return m_SqrMeleeAttackComboRange;
    }

    protected override void OnUpdateIdle()
    {
        base.OnUpdateIdle();        

        UpdateBehavior();
    }

    protected override void OnUpdateMoving()
    {
        base.OnUpdateMoving();

        UpdateBehavior();
    }

    /// <summary>
    /// Shared decision step for idle and move. With the default squared range 4, a target 3 units
    /// away (squared 9) sends the enemy to MOVE; at 1.5 units (squared 2.25) it idles while the
    /// cooldown is positive, and otherwise refills the cooldown and starts a combo.
    /// </summary>
    protected void UpdateBehavior()
    {
        // Ticks down even without a target, so a combo can be ready as soon as one appears.
        m_MeleeAttackComboCooldown -= Time.deltaTime;

        if (m_Target == null)
        {
            return;
        }
  
        if (Vector3.SqrMagnitude(this.transform.position - m_Target.transform.position) > m_SqrMeleeAttackComboRange)
        {
            ChangeState(CHARACTER_STATE.MOVE);
        }
        else if (m_MeleeAttackComboCooldown > 0)
        {
            ChangeState(CHARACTER_STATE.IDLE);
        }
        else
        {
            m_MeleeAttackComboCooldown = m_Data.m_MeleeComboCooldownDuration;

            ChangeState(LAVABLADEDANCER_STATE.MELEECOMBO);
        }
    }
    
    void EnterMeleeCombo()
    {
        m_StartComboDone = false;

        mAnimator.SetTrigger("MeleeCombo");
    }

    /// <summary>
    /// Waits the anticipation time for the current speed level before triggering the combo proper;
    /// the enemy keeps facing the target during both phases.
    /// </summary>
    void UpdateMeleeCombo()
    {   
        if(!m_StartComboDone && mStateMachine.StateTimer > m_Data.m_AnticipationDuration[m_SpeedLevel])
        {
            m_StartComboDone = true;

            GameAudioManager.Instance.Play2DSound(GetEnemyData().Name + "_SpecialAttack_SFX");

            mAnimator.SetTrigger("StartCombo");
        }

        this.LookAtTarget();
    }

    /// <summary>
    /// Usable levels are capped by the shorter of the anticipation and boost arrays. With three
    /// entries in each, level 0 adds boost[0] and moves to level 1, level 1 adds boost[1] and moves
    /// to level 2, and level 2 is the top, so every boost is removed, the level returns to 0 and
    /// the enemy rests for the data's exhausted duration instead of buffing.
    /// </summary>
    void CheckExaustion()
    {
        int maxSpeedLevel = Mathf.Min(m_Data.m_AnticipationDuration.Length, m_Data.m_SpeedBoost.Length);

        if (m_SpeedLevel >= maxSpeedLevel - 1)
        {
            this.SetWeaponTrailFX(m_Data.m_WeaponTrailOrange);

            ResetMoveSpeedBoost();

            m_ExaustedDuration = m_Data.m_ExaustedDuration;
        }
        else
        {
            m_ExaustedDuration = 0.0f;

            this.ChangeMoveSpeed(m_Data.m_SpeedBoost[m_SpeedLevel], true);

            m_SpeedLevel = (m_SpeedLevel + 1) % maxSpeedLevel;
        }

        // Runs after the level change so the trails match the new level.
        UpdateSpeedFX();

        if (m_ExaustedDuration > 0.0f)
        {
            mStateMachine.SetState(LAVABLADEDANCER_STATE.MELEECOMBOEXAUSTED);
        }
        else
        {
            mStateMachine.SetState(LAVABLADEDANCER_STATE.SPEEDBUFF);
        }
    }

    void EnterMeleeComboExausted()
    {
        mAnimator.SetTrigger("EnterExausted");

        // Kept so the exit step can return it to the pool.
        m_StunnedFX = MonoSingleton<FXManager>.Instance.PlayFX(EFX.STUNNED_FX, m_VisualData.OverheadTransform.position, Vector3.zero, 0f, "CombatGeneric");
    }

    void UpdateMeleeComboExausted()
    {
        // Stays exhausted until the state timer reaches the duration chosen in CheckExaustion.
        if (mStateMachine.StateTimer < m_ExaustedDuration)
        {
            return;
        }

        mStateMachine.SetState(LAVABLADEDANCER_STATE.MELEECOMBOOUT);
    }

    /// <summary>
    /// Leaving the exhausted state by any route removes the stun effect.
    /// </summary>
    void ExitMeleeComboExausted()
    {
        mAnimator.SetTrigger("ExitExausted");

        if (m_StunnedFX != null)
        {
            m_StunnedFX.AddToPool();
            m_StunnedFX = null;
        }
    }

    void EnterSpeedBuff()
    {
        mAnimator.SetTrigger("SpeedBuff");
    }

    /// <summary>
    /// Applies a hit through the weapon collision sampler with this enemy's damage and its ally
    /// flag.
    /// </summary>
    protected virtual void DealDamage()
    {
        MeleeHit(m_VisualData.m_MeleeAttackCollisionSampler, Damage, IsAlly());
    }

    /// <summary>
    /// Plays the effect for the current speed level, if that entry is set, parented to the visual
    /// root with zero local offset and rotation so it follows the body.
    /// </summary>
    void PlaySpeedBuffFX()
    {
        if (RData.IsNullOrEmpty(m_Data.m_AnticipationFX[m_SpeedLevel]))
        {
            return;
        }

        Transform fxTransform = MonoSingleton<FXManager>.Instance.PlayFX(m_Data.m_AnticipationFX[m_SpeedLevel], transform.position, Vector3.zero, 3f).transform;
        fxTransform.SetParent(m_VisualData.m_VisualParent);
        fxTransform.localPosition = Vector3.zero;
        fxTransform.localRotation = Quaternion.identity;

        GameAudioManager.Instance.Play2DSound(GetEnemyData().Name + "_BUFF_SFX");
    }

    /// <summary>
    /// Levels above 2 change nothing, and level 1 leaves any existing move trail in place.
    /// </summary>
    void UpdateSpeedFX()
    {
        switch (m_SpeedLevel)
        {
            case 0:
                this.ClearMoveTrail();
                this.SetWeaponTrailFX(m_Data.m_WeaponTrailOrange);
                break;
            case 1:
                this.SetWeaponTrailFX(m_Data.m_WeaponTrailPurple);
                break;
            case 2:
                this.SetMoveTrail();
                break;
        }
    }

    override protected void OnEnemyDeath()
    {
        base.OnEnemyDeath();

        KillAllFX();
    }

    /// <summary>
    /// Only removes the effects and the speed boost; the state machine is left as it is.
    /// </summary>
    override protected void CancelAttackForCutscene()
    {
        KillAllFX();
    }

    private void KillAllFX()
    {
        ResetMoveSpeedBoost();

        ClearAllFX();
    }

    /// <summary>
    /// Undoes the boosts applied so far by subtracting the sum of the boosts for every level below
    /// the current one: at level 2 with boosts 1 and 0.5, the speed drops by 1.5. The sum must be
    /// taken before the level is reset to 0.
    /// </summary>
    private void ResetMoveSpeedBoost()
    {
        float speedDifference = 0f;

        for (int i = 0; i < m_SpeedLevel; i++)
        {
            speedDifference += m_Data.m_SpeedBoost[i];
        }

        m_SpeedLevel = 0;

        this.ChangeMoveSpeed(-speedDifference, true);
    }

    void ClearAllFX()
    {
        this.ClearMoveTrail();

        this.ClearWeaponTrailFX();
    }

    /// <summary>
    /// Parents the trail to the chest bone so it travels with the body.
    /// </summary>
    private void SetMoveTrail()
    {
        m_MoveTrail = MonoSingleton<FXManager>.Instance.PlayFX(m_Data.m_MoveTrail, Vector3.zero, Vector3.zero).GetComponent<PlayingFX>();
        m_MoveTrail.transform.SetParent(m_VisualData.m_ChestBone);
        m_MoveTrail.transform.localPosition = Vector3.zero;
        m_MoveTrail.transform.localRotation = Quaternion.identity;
    }

    /// <summary>
    /// The null check makes repeated clears harmless.
    /// </summary>
    private void ClearMoveTrail()
    {
        if (m_MoveTrail == null)
        {
            return;
        }

        m_MoveTrail.AddToPool();

        m_MoveTrail = null;
    }

    /// <summary>
    /// Clears the old trails first so each bone carries one trail at a time.
    /// </summary>
    private void SetWeaponTrailFX(RData aWeaponTrailFX)
    {
        this.ClearWeaponTrailFX();

        for (int i = 0; i < m_VisualData.m_WeaponBone.Length; i++)
        {
            Transform weaponTrail = MonoSingleton<FXManager>.Instance.PlayFX(aWeaponTrailFX, Vector3.zero, Vector3.zero).transform;
            weaponTrail.SetParent(m_VisualData.m_WeaponBone[i]);
            weaponTrail.localPosition = Vector3.zero;
            weaponTrail.localRotation = Quaternion.identity;
            m_WeaponTrail.Add(weaponTrail.GetComponent<PlayingFX>());
        }
    }

    /// <summary>
    /// Returns every tracked trail to the pool, then empties the list so the same objects are not
    /// pooled twice.
    /// </summary>
    private void ClearWeaponTrailFX()
    {
        for (int i = 0; i < m_WeaponTrail.Count; i++)
        {
            m_WeaponTrail[i].AddToPool();
        }

        m_WeaponTrail.Clear();
    }
}
