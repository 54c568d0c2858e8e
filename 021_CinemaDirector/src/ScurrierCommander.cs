/*
 * Melee enemy that closes on its target and strikes when it is in range and its cooldown has run
 * out. When combat starts it also spawns an aura zone that gives a damage modifier and a speed
 * multiplier. The idle and moving updates both route into UpdateBehavior, which picks move, idle
 * or melee attack each frame. The aura effect and the aura zone are created in SpawnAura. KillAura
 * tears both down on death or when an attack is cancelled for a cutscene, and it is guarded so
 * that calling it twice does nothing.
 */
using UnityEngine;

public class ScurrierCommander : EnemyController
{
    public enum SCURRRIER_COMMANDER_STATE
    {
        MELEEATTACK = 10
    }

    private ScurrierCommanderData m_Data;
    private ScurrierCommanderVisualReference m_VisualData;

    /// <summary>
    /// Compared as a squared value, so a range of 2 gives a threshold of 4.
    /// </summary>
    private float m_MeleeAttackRange = 2.0f;
    private float m_MeleeAttackCooldown;
    private PlayingFX m_AuraFX;

    protected override void InitStateMachine()
    {
        mStateMachine.AddState(SCURRRIER_COMMANDER_STATE.MELEEATTACK, StateMachineGame.TypeActionState.OnEnter, EnterMeleeAttack);
        base.InitStateMachine();
    }

    public override void SetupEnemy(EEnemy aEnemyToSpawn, bool aVortexSpawning)
    {
        base.SetupEnemy(aEnemyToSpawn, aVortexSpawning);
        m_Data = (ScurrierCommanderData) GetEnemyData();
        m_VisualData = (ScurrierCommanderVisualReference) VisualReference;
        // The cooldown starts full, so the first attack comes one full cooldown after setup.
        m_MeleeAttackCooldown = m_Data.m_MeleeAttackCooldownDuration;
    }

    public override void StartCombat()
    {
        base.StartCombat();
        SpawnAura();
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

    protected void UpdateBehavior()
    {
        // Ticks before the target check, but only while idle or moving, because only those updates
        // call this method.
        m_MeleeAttackCooldown -= Time.deltaTime;

        if (m_Target == null)
        {
            return;
        }

        // Squared distances avoid a square root; a target 3 units away gives 9 > 4, so the
        // commander keeps moving.
        if (Vector3.SqrMagnitude(transform.position - m_Target.transform.position) > m_MeleeAttackRange * m_MeleeAttackRange)
        {
            ChangeState(CHARACTER_STATE.MOVE);
        }
        else if (m_MeleeAttackCooldown > 0)
        {
            ChangeState(CHARACTER_STATE.IDLE);
        }
        else
        {
            // The cooldown resets at the moment of the switch, so the next in-range frames fall
            // into the idle branch.
            m_MeleeAttackCooldown = m_Data.m_MeleeAttackCooldownDuration;
            ChangeState(SCURRRIER_COMMANDER_STATE.MELEEATTACK);
        }
    }

    private void EnterMeleeAttack()
    {
        BelmeZa.MonoSingleton<GameAudioManager>.Instance
            .Play2DSound(GetEnemyData().Name+"_MeleeAttack");
        mAnimator.SetTrigger("MeleeAttack");
    }

    protected virtual void DealDamage()
    {
        // Hits whatever the melee sampler overlaps, using the base Damage value, the ally flag and
        // the generic impact effect.
        MeleeHit(m_VisualData.m_MeleeAttackCollisionSampler, Damage, IsAlly(), FXToRDataMapper.GetValue(EFX.GENERIC_IMPACT));
    }

    protected override void OnEnemyDeath()
    {
        base.OnEnemyDeath();
        KillAura();
    }

    protected override void CancelAttackForCutscene()
    {
        KillAura();
    }

    private void SpawnAura()
    {
        // The effect is played at the world origin and then reparented with a zeroed local pose,
        // so it follows the aura transform.
        m_AuraFX = BelmeZa.MonoSingleton<FXManager>.Instance.PlayFX(m_Data.m_GenericAuraFX, Vector3.zero, Vector3.zero, 0f, "CombatSpecific").GetComponent<PlayingFX>();
        m_AuraFX.transform.SetParent(m_VisualData.m_Aura);
        m_AuraFX.transform.localPosition = Vector3.zero;
        m_AuraFX.transform.localRotation = Quaternion.identity;
        // The flag stays hidden while the aura is alive; KillAura turns it back on before the
        // effect is pooled.
        m_AuraFX.GetComponent<ScurrierCommanderFX>().m_FlagObj.SetActive(false);
        
        m_VisualData.m_Aura.gameObject.SetActive(true);
        // The collider radius comes from data, 15 by default.
        m_VisualData.m_Aura.GetComponent<SphereCollider>().radius = m_Data.m_AuraRadius; // change aura radius
        EffectZone effect = m_VisualData.m_Aura.GetComponent<EffectZone>();
        ReceivedDamageModifierEffectData damageModData = new ReceivedDamageModifierEffectData();
        // Defaults to -0.5 from data; the aura effect is also reused as the vulnerability effect.
        damageModData.DamageReduction = m_Data.m_AuraDmgReduction;
        damageModData.VulnerabilityFX = m_Data.m_GenericAuraFX;
        damageModData.PoolName = "CombatSpecific";
        damageModData.m_StatusClass = typeof(ReceivedDamageModifierEffect);

        ChangeMoveSpeedEffectData moveSpeedData = new ChangeMoveSpeedEffectData();
        moveSpeedData.m_StatusClass = typeof(ChangeMoveSpeedEffect);
        moveSpeedData.SpeedMultiplier = m_Data.m_AuraSpeedBoost;

        effect.AddStatus(damageModData);
        effect.AddStatus(moveSpeedData);
        // Set after the statuses are added.
        effect.m_CanStack = false;
    }

    private void KillAura()
    {
        // Both death and cutscene cancellation call this method, and this check makes a second
        // call do nothing.
        if (m_AuraFX == null)
        {
            return;
        }

        m_AuraFX.GetComponent<ScurrierCommanderFX>().m_FlagObj.SetActive(true);
        m_AuraFX.AddToPool();
        m_AuraFX = null;
        m_VisualData.m_Aura.gameObject.SetActive(false);
    }
}
