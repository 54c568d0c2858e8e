/*
 * A targetable part of the vehicle boss that acts on nothing by itself. Its lifecycle, movement,
 * state and status-effect methods are overridden empty or with fixed returns. Init links it to a
 * JestroVehicle, takes that vehicle's Stats and makes it immune to crowd control. Each hit it
 * receives goes to the vehicle: at full damage while the vehicle reports Sparkk as hooked, and
 * otherwise as a zero-damage hit.
 */
using BelmeZa;
using System.Collections.Generic;
using UnityEngine;

public class Sparkk : EnemyController
{
    private JestroVehicle m_JestroVehicle;

    private CharacterData m_CharacterData;

    public void Init(JestroVehicle aJestroVehicle)
    {
        m_JestroVehicle = aJestroVehicle;
        VisualReference.HitFXParent = this.transform;
        Stats = m_JestroVehicle.Stats;
        IsImmuneToCrowdControl = true;
    }

    public override void ReceiveHit(HitData aHitData)
    {
        // Before Init, hits are dropped entirely.
        if (m_JestroVehicle == null)
        {
            return;
        }
        if (m_JestroVehicle.IsSparkkHooked())
        {
            m_JestroVehicle.ReceiveHit(aHitData);
            return;
        }
        // Outside the hooked window the vehicle still gets a ReceiveHit call, but with 0 damage
        // and Sparkk as the hitter instead of the original attacker.
        HitData hitData = new HitData(0, this);
        m_JestroVehicle.ReceiveHit(hitData);
        return;
    }

    public override CharacterData GetData()
    {
        // Builds a minimal CharacterData on the first request and reuses it afterwards; only
        // TargetType is set, to BIG.
        if (m_CharacterData == null)
        {
            m_CharacterData = new CharacterData();
            m_CharacterData.TargetType = ETargetType.BIG;
        }
        return m_CharacterData;
    }

    /// <summary>
    /// Awake and Start are emptied without calling base, so setup happens only through Init.
    /// </summary>
    protected override void Awake()
    {
    }

    protected override void Start()
    {
    }

    public override void SetupEnemy(EEnemy aEnemyToSpawn, bool aVortexSpawning)
    {
    }

    protected override void InitEnemyStats()
    {
    }

    protected override void InitStateMachine()
    {
    }

    protected override void OnEnterVortexSpawning()
    {
    }

    protected override void OnExitSpawning()
    {
    }

    public override void StartCombat()
    {
    }

    protected override void Update()
    {
    }

    /// <summary>
    /// Every state change request is ignored, so any state logic reaching Sparkk has no effect.
    /// </summary>
    protected override void ChangeState(System.Enum aState)
    {
    }

    protected override void LookAtTarget()
    {
    }

    public override void SetVisible(bool aValue, bool aSelectedVFX = false)
    {
    }

    protected override void OnDisable()
    {
    }

    public override void SetPaused(bool aValue)
    {
    }

    protected override Vector3 ComputeNextVelocity(Vector3 aDirection)
    {
        // Zero velocity, together with MoveTowards returning false, keeps Sparkk from moving on
        // its own.
        return Vector3.zero;
    }

    protected override void MeleeHit(CollisionSampler aCollisionSampler, int aDamage, bool aCreateByPower = false, RData aFx = null, string aFxPoolName = "CombatSpecific", List<FXColor> aHitFXColors = null)
    {
    }

    protected override void AddRedCircleVFX()
    {
    }

    public override void GoIdle()
    {
    }

    protected override void OnEnterIdle()
    {
    }

    protected override void OnUpdateIdle()
    {
    }

    protected override void OnExitIdle()
    {
    }

    protected override void OnEnterMoving()
    {
    }

    protected override void OnUpdateMoving()
    {
    }

    protected override void OnExitMoving()
    {
    }

    public override bool MoveTowards(Vector3 aPos, bool aSteer = false, bool aLookAtDirection = true)
    {
        return false;
    }

    protected override void StopMoving()
    {
    }

    public override void GetHurt()
    {
    }

    protected override void OnEnterHurt()
    {
    }

    protected override void OnUpdateHurt()
    {
    }

    protected override void OnExitHurt()
    {
    }

    protected override void HurtDone()
    {
    }

    public override bool GetCrowdControlled(CrowdControlledInfo aInfo)
    {
        // Refuses crowd control and stun, consistent with the immunity set in Init.
        return false;
    }

    public override void ReleaseCrowdControl(string aID)
    {
    }

    protected override void OnUpdateCrowdControlled()
    {
    }

    public override bool GoStun(float aStunDuration, EPowerColor aPowerColor)
    {
        return false;
    }

    public override void RemoveStun()
    {
    }

    public override void ChangeGlobalSpeed(float aSpeedMultiplier)
    {
    }

    public override void EndAllStatusEffect()
    {
    }

    protected override void OnEnterFlee()
    {
    }

    protected override void OnUpdateFlee()
    {
    }

    protected override void OnExitFlee()
    {
    }

    protected override void StopFleeing()
    {
    }

    protected override void OnFleeDone()
    {
    }

    protected override void OnUpdateFall()
    {
    }

    public override void Resurect(float aHealthPerc)
    {
    }

    public override void GoKO()
    {
    }

    protected override void OnEnterKO()
    {
    }

    protected override void OnUpdateKO()
    {
    }

    protected override void OnExitKO()
    {
    }

    protected override void OnEnemyDeath()
    {
    }

    public override bool IsDead()
    {
        // Never reports itself dead and refuses death-lock removal, so Sparkk cannot die through
        // this class.
        return false;
    }

    public override bool RemoveDeathLock(string aLock)
    {
        return false;
    }

    protected override void CancelAttackForCutscene()
    {
    }

    protected override void EndAllPowers()
    {
    }

    public override void OnEnterPool()
    {
    }

    public override void OnExitPool()
    {
    }

    public override bool IsTargetable()
    {
        // Always targetable, and reports itself as neither knight nor ally.
        return true;
    }

    public override bool IsKnight()
    {
        return false;
    }

    public override bool IsAlly()
    {
        return false;
    }

    public override KnightController GetKnightController()
    {
        return null;
    }

    public override EnemyController GetEnemyController()
    {
        // Returns itself, so callers that ask for the enemy controller get Sparkk, not the
        // vehicle.
        return this;
    }
}
