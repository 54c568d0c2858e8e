/*
 * Spear enemy with one special move, the piercing attack. In idle it starts the attack once the
 * countdown has run out and the target is strictly inside range, and otherwise it moves when the
 * target is too far. Entering the attack fires the animation trigger and a spear charge effect.
 * OnPiercingStrike turns on the striking flag, the attack update deals repeated melee hits while
 * that flag is set, and OnPiercingStrikeEnd clears it and pools the charge effect. A flame effect
 * is attached when spawning ends, stopped on KO and pooled when the enemy enters the pool.
 */
using UnityEngine;

public class ScurrierDefender : EnemyController
{
    public enum SCURRIER_DEFENDER_STATE
    {
        PIERCING_ATTACK = 10,
    }
    
    protected ScurrierDefenderData m_Data;
    protected ScurrierDefenderVisualReference m_VisualReference;
    protected float m_PiercingStrikeCountdown;
    protected float m_StrikeDamageCooldown;
    /// <summary>
    /// Read from the "Piercing_Strike" stat in InitEnemyStats rather than from Damage.
    /// </summary>
    protected int m_PiercingStrikeDamage;
    protected bool m_IsStriking;
    protected PlayingFX m_SpearCharge;
    protected PlayingFX m_Fire;

    protected override void InitStateMachine()
    {
        mStateMachine.AddState(SCURRIER_DEFENDER_STATE.PIERCING_ATTACK, StateMachineGame.TypeActionState.OnEnter, OnEnterPiercingAttack);
        mStateMachine.AddState(SCURRIER_DEFENDER_STATE.PIERCING_ATTACK, StateMachineGame.TypeActionState.Update, OnUpdatePiercingAttack);
        base.InitStateMachine();
    }

    public override void SetupEnemy(EEnemy aEnemyToSpawn, bool aVortexSpawning)
    {
        base.SetupEnemy(aEnemyToSpawn, aVortexSpawning);
        this.m_Data = GetData() as ScurrierDefenderData;
        this.m_VisualReference = VisualReference as ScurrierDefenderVisualReference;
        // The countdown starts full, so the first piercing attack waits one whole cooldown.
        this.m_PiercingStrikeCountdown = this.m_Data.m_PiercingStrikeCooldown;
    }

    protected override void OnExitSpawning()
    {
        base.OnExitSpawning();
        // Attached to the flame base with a zeroed local position; OnEnterPool returns it.
        m_Fire = BelmeZa.MonoSingleton<FXManager>.Instance.PlayFX(EFX.GENERIC_GLOBLIN_FIRE, this.transform.position, Vector3.zero);
        m_Fire.transform.parent = m_VisualReference.m_FlameBase;
        m_Fire.transform.localPosition = Vector3.zero;
    }

    protected override void UpdateCooldowns()
    {
        // Can go negative and stays at or below zero until an attack resets it.
        this.m_PiercingStrikeCountdown -= Time.deltaTime;
        base.UpdateCooldowns();
    }

    private bool CanStartPiercingAttack()
    {
        if (this.m_PiercingStrikeCountdown > 0.0f)
            return false;
        // Dereferences m_Target, so callers check it for null first; range uses strict less-than.
        return Vector3.Distance(this.transform.position, this.m_Target.transform.position)
               < this.m_Data.m_PiercingAttackRange;
    }

    protected override void OnUpdateIdle()
    {
        base.OnUpdateIdle();
        if (this.m_Target == null)
            return;
        if (this.CanStartPiercingAttack())
        {
            this.ChangeState(SCURRIER_DEFENDER_STATE.PIERCING_ATTACK);
            // Reset on entry rather than on exit, so the cooldown runs during the attack itself.
            this.m_PiercingStrikeCountdown = this.m_Data.m_PiercingStrikeCooldown;
        }
        else
        {
            float distanceToTarget = Vector3.Distance(this.transform.position, this.m_Target.transform.position);
            // At exactly the range, for example distance 5 with range 5, neither branch fires and
            // the defender stays idle.
            if (distanceToTarget > this.m_Data.m_PiercingAttackRange)
                this.ChangeState(CHARACTER_STATE.MOVE);
        }
    }

    protected override void OnUpdateMoving()
    {
        base.OnUpdateMoving();
        if (this.m_Target == null)
            return;
        float distanceToTarget = Vector3.Distance(this.transform.position, this.m_Target.transform.position);
        if (this.CanStartPiercingAttack() || distanceToTarget < this.m_Data.m_PiercingAttackRange)
            this.ChangeState(CHARACTER_STATE.IDLE);
    }

    protected void OnEnterPiercingAttack()
    {
        this.mAnimator.SetTrigger("StartPiercingStrike");

        // The charge effect is parented to the spear with a zeroed pose, and OnPiercingStrikeEnd
        // or KO pools it.
        this.m_SpearCharge = BelmeZa.MonoSingleton<FXManager>.Instance.PlayFX(m_Data.m_PiercingStrikeCharge, this.m_VisualReference.m_Spear.transform.position, Vector3.forward, 4.6f);
        this.m_SpearCharge.transform.parent = this.m_VisualReference.m_Spear.transform;
        this.m_SpearCharge.transform.localPosition = Vector3.zero;
        this.m_SpearCharge.transform.localRotation = Quaternion.identity;
        this.m_IsStriking = false;
        // Zero makes the first hit land on the first update after striking begins.
        this.m_StrikeDamageCooldown = 0.0f;
    }

    protected void OnUpdatePiercingAttack()
    {
        if (this.m_IsStriking)
        {
            // With an interval of 0.25, one hit lands at once and another every 0.25 s while
            // striking stays true.
            this.m_StrikeDamageCooldown -= Time.deltaTime;
            if (this.m_StrikeDamageCooldown > 0.0f)
                return;
            this.m_StrikeDamageCooldown = this.m_Data.m_StrikeDmgInterval;
            CollisionSampler collSampler = (this.VisualReference as ScurrierDefenderVisualReference).m_PiercingStrikeCollider;
            this.MeleeHit(collSampler, this.m_PiercingStrikeDamage, this.IsAlly());
        }
        else
        {
            // Runs every frame while not striking, so the attack sound only lasts from
            // OnPiercingStrike until the striking flag is cleared.
            BelmeZa.MonoSingleton<BelmeZa.AudioManager>.Instance
                .StopSound(GetEnemyData().Name + "_Attack_SFX");
        }
    }

    protected virtual void OnPiercingStrike()
    {
        this.m_IsStriking = true;
        BelmeZa.MonoSingleton<BelmeZa.AudioManager>.Instance
            .PlaySound(GetEnemyData().Name+"_Attack_SFX", this.transform);
        // The release effect is parented to the spear but not kept in a field, so nothing here
        // pools it.
        PlayingFX playingFx = BelmeZa.MonoSingleton<FXManager>.Instance.PlayFX(m_Data.m_PiercingStrikeRelease, this.m_VisualReference.m_Spear.transform.position, Vector3.forward, 3f);
        playingFx.transform.parent = this.m_VisualReference.m_Spear.transform;
        playingFx.transform.localPosition = Vector3.zero;
        playingFx.transform.localRotation = Quaternion.identity;
    }

    protected void OnPiercingStrikeEnd()
    {
        this.m_IsStriking = false;
        // Unity's boolean test on an object is false for null and for destroyed objects.
        if (!this.m_SpearCharge)
            return;
        this.m_SpearCharge.AddToPool();
        this.m_SpearCharge = null;
    }

    protected override void InitEnemyStats()
    {
        base.InitEnemyStats();
        this.m_PiercingStrikeDamage = this.GetEnemyStat("Piercing_Strike");
    }

    protected override void OnEnterKO()
    {
        // On KO the flame's particles are only stopped; pooling the flame waits for OnEnterPool.
        if (this.m_Fire != null)
        {
            // turn off fire particlesystems
            ParticleSystem[] ps = this.m_Fire.GetComponentsInChildren<ParticleSystem>();
            for (int i = 0; i < ps.Length; i++)
            {
                ps[i].Stop();
            }
        }

        base.OnEnterKO();
        if (!this.m_SpearCharge)
            return;
        this.m_SpearCharge.AddToPool();
        this.m_SpearCharge = null;
    }

    public override void OnEnterPool()
    {
        if (this.m_Fire != null)
        {
            this.m_Fire.AddToPool();
            this.m_Fire = null;
        }
        
        base.OnEnterPool();
    }

    protected override void CancelAttackForCutscene()
    {
    }
}
