/*
 * Drives a skull warrior enemy through idle, approach and three attacks: melee, bash and a timed
 * fire vortex. Update lowers per-attack cooldowns and, whenever no attack is queued, tries to
 * queue a ready one; entering idle clears the queue. After a fixed idle the warrior moves until
 * the target is within the queued attack's reach and then enters that attack, whose exit method
 * refills its cooldown and returns to idle. Effects and sounds are kept in fields so a cutscene
 * can cancel them.
 */
using UnityEngine;
using System.Collections.Generic;
using BelmeZa;

public class SkullWarrior : EnemyController
{
    public enum SKULLWARRIOR_STATE
    {
        MELEE_ATTACK = 10,
        BASHATTACK,
        FIREVORTEX_ENERGY,
        FIREVORTEX_EXPLODE,
        FIREVORTEX_VORTEX,
        COUNT,
    };

    protected SkullWarriorVisualReference m_VisualReference; // The visual reference of the game object.

    private SkullWarriorData m_Data;
    private float m_IdleDuration; // How long the skullWarrior should remain in idle
    private bool m_PhaseChanged; // Tells if the skull warrior has changed phase

    // Attack
    private SkullWarriorAttack m_NextAttack; // Attack choosen for the next attack

    /// <summary>
    /// Seconds left before each attack can be chosen again, indexed by the attack's integer value.
    /// Update lowers every entry each frame with no floor, an entry of zero or below means ready,
    /// and the matching exit method refills it from data.
    /// </summary>
    private float[] m_Cooldown = new float[3];

    // Bash
    private PlayingFX m_BashHitFX; // Bashing hit particles

    // FireVortex
    private PlayingFX m_FireVortexFX_In; // FX Generator for inside
    private PlayingFX m_FireVortexFX_Loop; // FX Generator for burst
    private PlayingFX m_FireVortexFX_Out; // FX Generator for outside
    private SphereCollider m_SlowCollider; // Where the slow effect is happening
    /// <summary>
    /// Reused for every sampler hit: it is created with zero damage and medium strength, and
    /// ApplyHit resets it with the attack's damage before each ReceiveHit.
    /// </summary>
    private HitData m_HitData;
    public EffectZone m_SlowZone; // Slow for the player

    // Audio
    private const string MELEEATTACK_SFX = "SkullWarrior_Attack_SFX";
    private const string WINDUPMELEEATTACK_SFX = "SkullWarrior_WindUp_Attack_SFX";
    private const string WINDUPBASHATTACK_SFX = "SkullWarrior_WindUp_BashAttack_SFX";
    private const string BASHATTACK_SFX = "SkullWarrior_BashAttack_SFX";
    private const string FIREVORTEX_CHANNEL_SFX = "SkullWarrior_FireVortex_Channel_SFX";
    private const string FIREVORTEX_EXPLOSION_SFX = "SkullWarrior_FireVortex_Explosion_SFX";
    private AudioObject m_AttackFX; // The current fx played. Used to cancel it if needed

    // FireVortex
    private float m_ElapseVortexTime; // Time for phases
    protected int m_BashDamage;
    protected int m_FireVortexDamage;

    public override void SetupEnemy(EEnemy aEnemyToSpawn, bool aVortexSpawning)
    {
        base.SetupEnemy(aEnemyToSpawn, aVortexSpawning);

        // Initialize the dynamically assigned member, in case we need references to them.
        m_VisualReference = GetComponent<SkullWarriorVisualReference>();
        m_Data = (SkullWarriorData)GetEnemyData();

        m_BashDamage = GetEnemyStat("BashDmg");
        m_FireVortexDamage = GetEnemyStat("FireVortrexDmg");

        m_HitData = new HitData(0, this, null);
        m_HitData.HitStrength = EHitStrength.MEDIUM;

        // Init the gameObject for slowing. The slowingSphere must be active for at lease one frame to set the size of the collider
        m_VisualReference.m_WeaponGlow.SetActive(false);

        m_SlowZone = m_VisualReference.m_SlowingSphere;
        m_SlowCollider = m_SlowZone.GetComponent<SphereCollider>();
        m_SlowCollider.gameObject.SetActive(false);

        // Orders entries by attack value so that entry i describes the attack whose integer value
        // is i, which ResetCooldown, OnUpdateMoving and the exit methods rely on when they index
        // the list; this must run before ResetCooldown.
        m_Data.m_AttackSkullWarrior.Sort((a, b) => { if (a.m_Attack < b.m_Attack) return -1; else return 1; });

        // Reset all cooldowns
        ResetCooldown();
    }

    #region FSM

    /// <summary>
    /// Registers the added states before the base setup, then starts in idle unless already crowd
    /// controlled. Melee and bash register only an enter handler, so they stay in their state until
    /// ExitMeleeAttack or ExitBashAttack runs.
    /// </summary>
    protected override void InitStateMachine()
    {
        // Melee Attack...
        mStateMachine.AddState(SKULLWARRIOR_STATE.MELEE_ATTACK, StateMachineGame.TypeActionState.OnEnter, OnEnterMeleeAttack);

        // Bash Attack...
        mStateMachine.AddState(SKULLWARRIOR_STATE.BASHATTACK, StateMachineGame.TypeActionState.OnEnter, OnEnterBashAttack);

        // Energy charge-up for Fire Vortex...
        mStateMachine.AddState(SKULLWARRIOR_STATE.FIREVORTEX_ENERGY, StateMachineGame.TypeActionState.OnEnter, OnEnterFireVortexEnergy);
        mStateMachine.AddState(SKULLWARRIOR_STATE.FIREVORTEX_ENERGY, StateMachineGame.TypeActionState.Update, OnUpdateFireVortexEnergy);
        mStateMachine.AddState(SKULLWARRIOR_STATE.FIREVORTEX_ENERGY, StateMachineGame.TypeActionState.OnExit, OnExitFireVortexEnergy);

        // Explosion of Fire Vortex...
        mStateMachine.AddState(SKULLWARRIOR_STATE.FIREVORTEX_EXPLODE, StateMachineGame.TypeActionState.OnEnter, OnEnterFireVortexExplode);
        mStateMachine.AddState(SKULLWARRIOR_STATE.FIREVORTEX_EXPLODE, StateMachineGame.TypeActionState.Update, OnUpdateFireVortexExplode);
        mStateMachine.AddState(SKULLWARRIOR_STATE.FIREVORTEX_EXPLODE, StateMachineGame.TypeActionState.OnExit, OnExitFireVortexExplode);

        // Vortex of Fire Vortex...
        mStateMachine.AddState(SKULLWARRIOR_STATE.FIREVORTEX_VORTEX, StateMachineGame.TypeActionState.OnEnter, OnEnterFireVortex);

        base.InitStateMachine();

        // default state
        if (!IsCrowdControlled())
        {
            GoIdle();
        }
    }

    /// <summary>
    /// Loads the three cooldown slots from the list entries at the same indexes, so the list needs
    /// at least three entries; an attack configured with zero cooldown is ready on the first frame.
    /// </summary>
    private void ResetCooldown()
    {
        for (int i = 0; i < m_Cooldown.Length; ++i)
        {
            m_Cooldown[i] = m_Data.m_AttackSkullWarrior[i].m_CoolDown;
        }
    }
    #endregion

    #region Idle State
    /// <summary>
    /// Idle holds for 4 seconds when m_PhaseChanged is set and 1 second otherwise; clearing
    /// m_NextAttack here lets Update pick a fresh attack while idling.
    /// </summary>
    protected override void OnEnterIdle()
    {
        if (m_PhaseChanged)
        {
            m_IdleDuration = 4f;
        }
        else
        {
            m_IdleDuration = 1;
        }

        m_NextAttack = SkullWarriorAttack.None;

        if (m_VisualReference != null)
        {
            m_VisualReference.m_WeaponGlow.SetActive(false);
        }

        mAnimator.SetBool("Idle", true);

    }

    protected override void OnUpdateIdle()
    {
        base.OnUpdateIdle();
        if (mStateMachine.StateTimer > m_IdleDuration)
        {
            mStateMachine.SetState(CHARACTER_STATE.MOVE);
        }
    }

    protected override void OnExitIdle()
    {
        mAnimator.SetBool("Idle", false);
    }

    #endregion

    #region Move Action

    protected override void OnEnterMoving()
    {
        base.OnEnterMoving();
    }

    protected override void OnUpdateMoving()
    {
        base.OnUpdateMoving();

        Vector3 enemyPos = this.transform.position;
        Vector3 targetPos = m_Target ? m_Target.transform.position : Vector3.zero;

        // Heights are dropped so only horizontal distance counts; with no target the distance is
        // measured to the world origin.
        enemyPos.y = 0;
        targetPos.y = 0;

        // Example: a bash entry with reach 4 queued while the target is 6 units away keeps the
        // warrior moving; at 3.5 units it enters BASHATTACK. With nothing queued it just keeps
        // moving.
        if (m_NextAttack == SkullWarriorAttack.None || Vector3.Distance(enemyPos, targetPos) > m_Data.m_AttackSkullWarrior[(int)m_NextAttack].m_MaxDistanceLength)
        {
            return;
        }

        SKULLWARRIOR_STATE state = SKULLWARRIOR_STATE.COUNT;
        switch (m_NextAttack)
        {
            case SkullWarriorAttack.Melee:
                state = SKULLWARRIOR_STATE.MELEE_ATTACK;
                break;
            case SkullWarriorAttack.Bash:
                state = SKULLWARRIOR_STATE.BASHATTACK;
                break;
            case SkullWarriorAttack.FireVortex:
                state = SKULLWARRIOR_STATE.FIREVORTEX_ENERGY;
                break;
        }
        mStateMachine.SetState(state);
    }

    #endregion

    /// <summary>
    /// Nothing runs, not even the base update, while the current level is TryPowerMech.
    /// </summary>
    protected override void Update()
    {
        if ( MonoSingleton<UnityScreenManagerGame>.Instance.CurrentLevel != EScene.TryPowerMech )
        {
            // Update the FSM.
            base.Update();
            // Decrease the cooldown of every attack
            for (int i = 0; i < m_Cooldown.Length; ++i)
            {
                // Cooldowns keep falling during attacks too, but no new attack is chosen until
                // idle clears m_NextAttack.
                m_Cooldown[i] -= Time.deltaTime;
            }
            // Get the next attack if we don't have one and no attack is going on
            if (m_NextAttack == SkullWarriorAttack.None)
            {
                // If every attack is still cooling down this returns None, so the choice is
                // retried on later frames.
                m_NextAttack = ChooseNextAttack();
            }
        }
    }

    #region MeleeAttack

    private void OnEnterMeleeAttack()
    {
        LookAtTarget();
        mAnimator.SetTrigger("MeleeAttack");

        m_AttackFX = MonoSingleton<GameAudioManager>.Instance.Play2DSound(WINDUPMELEEATTACK_SFX, 1, 0);
    }

    void ExitMeleeAttack()
    {
        // Go back to idle
        m_Cooldown[(int)SkullWarriorAttack.Melee] = m_Data.m_AttackSkullWarrior[(int)SkullWarriorAttack.Melee].m_CoolDown;
        GoIdle();
    }

    // Animation Event
    private void OnMeleeHit()
    {
        // The impact sound plays whenever the sampler returned any object, even one that could not
        // take the hit.
        CollisionSampler sampler = m_VisualReference.m_MeleeAttackSampler;
        if (ApplyHit(sampler, GetEnemyStat(DAMAGE_STAT_NAME)))
        {
            MonoSingleton<GameAudioManager>.Instance.Play2DSound(MELEEATTACK_SFX, 1, 0);
        }
    }

    /// <summary>
    /// The Hurt trigger is set before the base call, whatever the base returns.
    /// </summary>
    public override bool GetCrowdControlled(CrowdControlledInfo aInfo)
    {
        mAnimator.SetTrigger("Hurt");
        return base.GetCrowdControlled(aInfo);
    }
    #endregion

    #region Bashing

    /// <summary>
    /// The glow turned on here stays on until ExitBashAttack, entering idle or
    /// CancelAttackForCutscene turns it off.
    /// </summary>
    private void OnEnterBashAttack()
    {
        LookAtTarget();
        mAnimator.SetTrigger("Bash");
        m_VisualReference.m_WeaponGlow.SetActive(true);

        m_AttackFX = MonoSingleton<GameAudioManager>.Instance.Play2DSound(WINDUPBASHATTACK_SFX, 1, 0);
        
    }

    private void BashSlice()
    {
        m_BashHitFX = MonoSingleton<FXManager>.Instance.PlayFX(m_Data.m_FXBashHit, m_VisualReference.m_HitBashAttackFXParent.position, transform.forward, 0, "CombatSpecific", -1, false, false);
    }

    // Animation Event
    private void OnBashHit()
    {
        CollisionSampler sampler = m_VisualReference.m_BashAttackSampler;
        // Unlike melee, the bash sound plays whether or not anything was hit, and it replaces
        // m_AttackFX.
        ApplyHit(sampler, m_BashDamage);
        m_AttackFX = MonoSingleton<GameAudioManager>.Instance.Play2DSound(BASHATTACK_SFX, 1, 0);
    }

    void ExitBashAttack()
    {
        // Go back to idle
        CancelBash();
        m_Cooldown[(int)SkullWarriorAttack.Bash] = m_Data.m_AttackSkullWarrior[(int)SkullWarriorAttack.Bash].m_CoolDown;
        ChangeState(CHARACTER_STATE.IDLE);
        m_VisualReference.m_WeaponGlow.SetActive(false);
    }

    private void CancelBash()
    {
        if (m_BashHitFX != null)
        {
            m_BashHitFX.AddToPool();
            m_BashHitFX = null;
        }
    }

    #endregion

    #region FireVortex

    /// <summary>
    /// Charge-up phase: shows the slow sphere with radius m_SlowZone, spawns the in and out effects
    /// parented to the warrior so they follow it, starts the channel sound and adds the slow
    /// status; the shared timer restarts from zero.
    /// </summary>
    protected void OnEnterFireVortexEnergy()
    {
        m_SlowCollider.gameObject.SetActive(true);
        LookAtTarget();
        mAnimator.SetTrigger("Firefortrex_In");

        m_FireVortexFX_In = MonoSingleton<FXManager>.Instance.PlayFX(m_Data.m_FXFireVortexEnergy, m_VisualReference.m_FireVortexParent.transform.position, transform.forward, 0, "CombatSpecific", -1, false, false);
        m_FireVortexFX_In.transform.SetParent(this.transform);

        m_SlowCollider.radius = m_Data.m_SlowZone;
        m_FireVortexFX_Out = MonoSingleton<FXManager>.Instance.PlayFX(m_Data.m_FXFireVortexVortex, m_VisualReference.m_FireVortexParent.transform.position, Vector3.zero, 0, "CombatSpecific", -1, false, false);
        m_FireVortexFX_Out.transform.SetParent(this.transform);
        m_AttackFX = MonoSingleton<GameAudioManager>.Instance.Play2DSound(FIREVORTEX_CHANNEL_SFX, 1, 0);

        m_ElapseVortexTime = 0.0f;
        ApplySlow();
    }

    protected void OnUpdateFireVortexEnergy()
    {   
        m_ElapseVortexTime += Time.deltaTime;
        // Example: with the default build-up delay of 2.5, the explosion starts on the first frame
        // the accumulated time passes 2.5 seconds.
        if (m_ElapseVortexTime > m_Data.m_EnergyBuildUpDelay)
        {
            mStateMachine.SetState(SKULLWARRIOR_STATE.FIREVORTEX_EXPLODE);
        }
    }

    /// <summary>
    /// Leaving charge-up removes every status the slow zone applied, hides its sphere and pools
    /// both effects, so the slow lasts only during charge-up.
    /// </summary>
    private void OnExitFireVortexEnergy()
    {
        if (m_SlowZone != null)
        {
            m_SlowZone.ClearAllStatuses();
            m_SlowCollider.gameObject.SetActive(false);
            
        }

        if (m_FireVortexFX_In != null)
        {
            m_FireVortexFX_In.AddToPool();
            m_FireVortexFX_In = null;
        }

        if (m_FireVortexFX_Out != null)
        {
            m_FireVortexFX_Out.AddToPool();
            m_FireVortexFX_Out = null;
        }
    }

    protected void OnEnterFireVortexExplode()
    {
        mAnimator.SetTrigger("Firefortrex_Loop");
        OnFireVortexHit();
        m_ElapseVortexTime = 0.0f;

        m_FireVortexFX_Loop = MonoSingleton<FXManager>.Instance.PlayFX(m_Data.m_FXFireVortexExplosion, m_VisualReference.m_FireVortexParent.transform.position, transform.forward, 0, "CombatSpecific", -1, false, false);
        m_FireVortexFX_Loop.transform.SetParent(this.transform);
    }

    protected void OnUpdateFireVortexExplode()
    {
        m_ElapseVortexTime += Time.deltaTime;
        // Example: with the default explosion duration of 3.0, the vortex phase starts just after
        // 3 seconds; the fire vortex hit landed once on entry.
        if (m_ElapseVortexTime > m_Data.m_EnergyExplosionDuration)
        {
            mStateMachine.SetState(SKULLWARRIOR_STATE.FIREVORTEX_VORTEX);
        }
    }

    /// <summary>
    /// Only stops emission on the loop effect; the field stays set, so CancelAttackForCutscene can
    /// still pool it.
    /// </summary>
    private void OnExitFireVortexExplode()
    {
        if (m_FireVortexFX_Loop != null)
        {
            MonoSingleton<FXManager>.Instance.StopParticleEmitters(m_FireVortexFX_Loop.gameObject, false);
        }
    }

    /// <summary>
    /// The final phase only plays the closing animation and stays here until ExitFireVortexAttack
    /// refills the cooldown and returns to idle.
    /// </summary>
    protected void OnEnterFireVortex()
    {
        mAnimator.SetTrigger("Firefortrex_Out");
    }

    void ExitFireVortexAttack()
    {
        // Go back to idle
        m_Cooldown[(int)SkullWarriorAttack.FireVortex] = m_Data.m_AttackSkullWarrior[(int)SkullWarriorAttack.FireVortex].m_CoolDown;
        GoIdle();
    }

    private void OnFireVortexHit()
    {
        m_AttackFX = MonoSingleton<GameAudioManager>.Instance.Play2DSound(FIREVORTEX_EXPLOSION_SFX, 1, 0);
        CollisionSampler sampler = m_VisualReference.m_FireVortexSampler;

        ApplyHit(sampler, m_FireVortexDamage);
    }

    /// <summary>
    /// Builds a global speed change with a negative multiplier, for example m_SlowEffect 0.5 gives
    /// -0.5, and adds it to the slow zone.
    /// </summary>
    private void ApplySlow()
    {
        ChangeGlobalSpeedEffectData data = new ChangeGlobalSpeedEffectData();
        data.m_SpeedMultiplier = -m_Data.m_SlowEffect;
        data.m_Color = Color.white;
        data.m_PoolName = "Power";
        data.m_StatusClass = typeof(ChangeGlobalSpeedEffect);
        m_SlowZone.AddStatus(data);
    }

    #endregion

    #region Attack

    /// <summary>
    /// Allies strike enemies and everyone else strikes knights. Only objects with a targetable
    /// HitableObject take damage, but the result is true as soon as the sampler returns anything.
    /// </summary>
    private bool ApplyHit(CollisionSampler aSampler, int aDamage)
    {
        LayerMaskConstants mask = this.IsAlly() ? LayerMaskConstants.ENEMY : LayerMaskConstants.KNIGHT;
        List<GameObject> sampleresult = aSampler.GetCollisions(mask);

        HitableObject hitableObject;
        bool hasHit = false;
        for (int i = 0; i < sampleresult.Count; ++i)
        {
            GameObject collision = sampleresult[i].gameObject;
            hasHit = true;

            hitableObject = collision.GetComponent<HitableObject>();

            m_HitData.ResetHitData(aDamage);

            if (hitableObject != null && hitableObject.IsTargetable())
            {

                hitableObject.ReceiveHit(m_HitData);

            }
        }
        return hasHit;
    }

    /// <summary>
    /// Among ready attacks, returns the one with the largest configured cooldown; ties go to the
    /// later entry, and None comes back when nothing is ready. Example: cooldowns 2, 5 and 10 all
    /// ready pick the 10 one.
    /// </summary>
    private SkullWarriorAttack ChooseNextAttack()
    {
        SkullWarriorAttack bestAttack = SkullWarriorAttack.None;
        float bestPriority = 0.0f;
        for (int i = 0; i < m_Data.m_AttackSkullWarrior.Count; ++i)
        {
            SkullWarriorAttack attack = m_Data.m_AttackSkullWarrior[i].m_Attack;
            // attack is on cooldown, continue
            if (m_Cooldown[(int)attack] > 0)
            {
                continue;
            }
            float a_Priority = m_Data.m_AttackSkullWarrior[i].m_CoolDown;
            if (a_Priority < bestPriority)
            {
                continue;
            }
            bestPriority = a_Priority;
            bestAttack = attack;
        }
        return bestAttack;
    }

    #endregion

    /// <summary>
    /// Turns off the glow, pools every effect still held, clearing each field, and stops the attack
    /// sound if it is playing.
    /// </summary>
    protected override void CancelAttackForCutscene()
    {
        m_VisualReference.m_WeaponGlow.SetActive(false);
        if (m_FireVortexFX_In != null)
        {
            m_FireVortexFX_In.AddToPool();
            m_FireVortexFX_In = null;
        }
        if (m_FireVortexFX_Loop != null)
        {
            m_FireVortexFX_Loop.AddToPool();
            m_FireVortexFX_Loop = null;
        }
        if (m_FireVortexFX_Out != null)
        {
            m_FireVortexFX_Out.AddToPool();
            m_FireVortexFX_Out = null;
        }
        if (m_BashHitFX != null)
        {
            m_BashHitFX.AddToPool();
            m_BashHitFX = null;
        }
        if (m_AttackFX != null && m_AttackFX.IsPlaying())
        {
            m_AttackFX.Stop();
        }
    }
}
