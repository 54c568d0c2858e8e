/*
 * Enemy that throws fused dynamites at its target. It adds one throw state to the base state
 * machine, also allowed on a pillar, and caches its data in whichever of Start or OnExitSpawning
 * runs first. In idle it counts down the attack cooldown and throws when within 6 units or on a
 * pillar; farther away it moves, and moving switches back to idle once it is in range. The throw
 * spawns a pooled projectile at the right hand and launches it with the scurrier's damage, elite
 * size and medium hit strength.
 */
using UnityEngine;

public class DynamiteScurrier : EnemyController
{
    public enum DYNAMITE_SCURRIER_STATE : int
    {
        THROW_ONE_DYNAMITE = 10,
    }

    protected DynamiteScurrierData m_DynamiteScurrierData;

    /// <summary>
    /// Seconds until the next throw; it ticks in idle only while there is a target, and always
    /// while moving.
    /// </summary>
    private float mAttackCountDown;

    protected override void Start()
    {
        base.Start();
        if (m_DynamiteScurrierData == null)
        {
            m_DynamiteScurrierData = GetData() as DynamiteScurrierData;
        }
    }

    /*********************************
     * Initialize the Character
     *********************************/
    protected override void InitStateMachine()
    {
        base.InitStateMachine();
        // Only an enter callback is registered; OnThrowDone is what leaves this state for idle.
        mStateMachine.AddState(DYNAMITE_SCURRIER_STATE.THROW_ONE_DYNAMITE, StateMachineGame.TypeActionState.OnEnter,
            OnEnterThrowDynamite);

        m_AllowedPillarState.Add(DYNAMITE_SCURRIER_STATE.THROW_ONE_DYNAMITE);
    }

    protected override void OnExitSpawning()
    {
        base.OnExitSpawning();
        if (m_DynamiteScurrierData == null)
        {
            m_DynamiteScurrierData = GetData() as DynamiteScurrierData;
        }

        (VisualReference as DynamiteScurrierVisualReference).Dynamite.SetActive(true);
        // The first throw waits the full MaxCooldown after spawning, e.g. 3 s with the default
        // data.
        mAttackCountDown = m_DynamiteScurrierData.MaxCooldown;
    }

    /*********************************
     * Idle
     *********************************/
    protected override void OnUpdateIdle()
    {
        base.OnUpdateIdle();

        if (m_Target == null)
        {
            return;
        }

        mAttackCountDown -= Time.deltaTime;

        float distanceToTarget = Vector3.Distance(this.transform.position, m_Target.transform.position);
        // On a pillar the range check is skipped: the scurrier always faces the target and never
        // switches to moving.
        if (distanceToTarget <= 6.0f || m_IsOnPillar)
        {
            LookAtTarget();

            if (mAttackCountDown <= 0)
            {
                // The countdown is reset before the state change, so the next throw waits
                // MaxCooldown again.
                mAttackCountDown = m_DynamiteScurrierData.MaxCooldown;
                ChangeState(DYNAMITE_SCURRIER_STATE.THROW_ONE_DYNAMITE);
            }
        }
        else if (!m_IsOnPillar)
        {
            ChangeState(CHARACTER_STATE.MOVE);
        }
    }

    /*********************************
     * Moving
     *********************************/
    protected override void OnUpdateMoving()
    {
        base.OnUpdateMoving();
        // The countdown keeps running while moving, so a scurrier that reaches range after the
        // cooldown has run out throws on its first idle update.
        mAttackCountDown -= Time.deltaTime;

        if (m_Target)
        {
            float distanceToTarget = Vector3.Distance(gameObject.transform.position, m_Target.transform.position);

            if (distanceToTarget <= 6.0f || m_IsOnPillar)
            {
                ChangeState(CHARACTER_STATE.IDLE);
            }
        }
    }

    /*********************************
    * Bombardment
    *********************************/
    protected void OnEnterThrowThreeDynamite()
    {
        mAnimator.SetTrigger("SpecialAttack");
        // The default factor of 0.8 plays the animation at 80% speed; OnExitThrowThreeDynamite
        // sets the speed back to 1.
        mAnimator.speed = m_DynamiteScurrierData.m_BombardmentSpeedFactor;

        GameAudioManager.Instance.Play3DSound(GetEnemyData().Name + "_SpecialAttack_SFX", transform.position);
    }

    protected void OnExitThrowThreeDynamite()
    {
        mAnimator.speed = 1.0f;
    }

    protected void OnEnterThrowDynamite()
    {
        // Only starts the animation; the projectile is spawned in OnThrowDynamite.
        mAnimator.SetTrigger("NormalAttack");
    }

    /*********************************
     * KO
     *********************************/
    protected override void OnEnterKO()
    {
        // Hides the held dynamite prop while knocked out; OnExitSpawning is where it is shown.
        base.OnEnterKO();

        (VisualReference as DynamiteScurrierVisualReference).Dynamite.SetActive(false);
    }

    /*********************************
     * Dynamite Throw 
     *********************************/
    protected virtual void OnThrowDynamite()
    {
        // No throw while crowd controlled, knocked out or without a target, even after the throw
        // animation has started.
        if (mStateMachine.CompareState(ENEMY_STATE.CROWD_CONTROLLED) || mStateMachine.CompareState(ENEMY_STATE.KO) || m_Target == null)
        {
            return;
        }

        GameAudioManager.Instance.Play3DSound(GetEnemyData().Name + "_Attack_SFX", transform.position);

        PlayingFX FX = FXManager.Instance.PlayFX(m_DynamiteScurrierData.m_ProjectileRData, (VisualReference as DynamiteScurrierVisualReference).RightHand.transform.position, Vector3.zero, 0.0f,
            "CombatSpecific", -1, false, false);

        int damage = Damage;
        // With explode false the projectile runs a fuse instead of exploding on contact; elites
        // pass EliteSizeBonusPercent as its uniform scale, and others keep scale 1.
        bool explode = false;
        Dynamite dynamite = FX.GetComponent<Dynamite>();
        dynamite.m_IsSplittingInSubDynamites = false;
        dynamite.Shoot(m_Target.transform.position, damage, explode, this, IsElite, EliteSizeBonusPercent, EHitStrength.MEDIUM);
    }

    private void OnThrowDone()
    {
        // Goes back to idle only when no crowd-control or KO state has taken over, so those states
        // are not overridden.
        if (mStateMachine.CompareState(ENEMY_STATE.CROWD_CONTROLLED) || mStateMachine.CompareState(ENEMY_STATE.KO))
        {
            return;
        }

        ChangeState(CHARACTER_STATE.IDLE);
    }

    protected override void InitEnemyStats()
    {
        base.InitEnemyStats();
    }

    /// <summary>
    /// Empty override: nothing is cancelled for cutscenes.
    /// </summary>
    protected override void CancelAttackForCutscene()
    {

    }

}
