/*
 * Lance variant of KnightController: each charge-cycle hook switches the lance's effect objects on
 * or off and then calls the base class. Entering charging, by either path, clears the release spin
 * left by the previous hit and shows the charge effects. On a charge attack hit, the lance
 * collects enemies, dashes forward and damages them.
 */
using UnityEngine;
using System.Collections.Generic;

public class LanceController : KnightController
{
    private LanceVisualReference m_LanceVisualRef;

    protected override void OnEnterCharging ()
    {
        // The knight release spin is switched on by ChargeAttackHit and off only here and in
        // InitInstantCharging, so it stays visible until the next charge starts.
        LanceVisualRef.m_KnightReleaseSpin.SetActive(false);

        LanceVisualRef.m_SwordCharge.SetActive(true);
        LanceVisualRef.m_KnightCharge.SetActive(true);

        base.OnEnterCharging ();
    }

    protected override void ChargeReady ()
    {
        LanceVisualRef.m_SwordChargeReady.SetActive(true);
        LanceVisualRef.m_KnightChargeReady.SetActive(true);
        base.ChargeReady ();
    }

    protected override void OnExitCharging ()
    {
        LanceVisualRef.m_SwordCharge.SetActive(false);
        LanceVisualRef.m_KnightCharge.SetActive(false);

        LanceVisualRef.m_SwordChargeReady.SetActive(false);
        LanceVisualRef.m_KnightChargeReady.SetActive(false);

        base.OnExitCharging ();
    }

    protected override void InitInstantCharging ()
    {
        LanceVisualRef.m_KnightReleaseSpin.SetActive(false);

        LanceVisualRef.m_SwordCharge.SetActive(true);
        LanceVisualRef.m_KnightCharge.SetActive(true);
        base.InitInstantCharging();
    }

    public override void InstantChargingAttackFinished ()
    {
        // Unlike the other hooks, this one tests each object before use; Unity's implicit bool is
        // false for null and destroyed objects alike.
        if(LanceVisualRef.m_SwordCharge)
            LanceVisualRef.m_SwordCharge.SetActive(false);
        if(LanceVisualRef.m_KnightCharge)
            LanceVisualRef.m_KnightCharge.SetActive(false);
        if(LanceVisualRef.m_SwordChargeReady)
            LanceVisualRef.m_SwordChargeReady.SetActive(false);
        if(LanceVisualRef.m_KnightChargeReady)
            LanceVisualRef.m_KnightChargeReady.SetActive(false);

        base.InstantChargingAttackFinished ();
    }

    protected override void OnEnterChargeAttack ()
    {
        KnightVisualRef.m_WeaponTrail.SetActive(true);
        LanceVisualRef.m_SwordReleaseSpin.SetActive(true);

        base.OnEnterChargeAttack ();
    }

    protected override void OnExitChargeAttack ()
    {
        KnightVisualRef.m_WeaponTrail.SetActive(false);
        LanceVisualRef.m_SwordReleaseSpin.SetActive(false);

        base.OnExitChargeAttack ();
    }

    /// <summary>
    /// Does not call the base implementation: targets are gathered first, then the effect and the
    /// dash, then the damage.
    /// </summary>
    protected override void ChargeAttackHit ()
    {
        List<GameObject> hitEnemies = KnightVisualRef.m_ChargeHitEnemiesCollision.GetCollisions(LayerMaskConstants.ENEMY);

        LanceVisualRef.m_KnightReleaseSpin.SetActive(true);
        // VelocityChange ignores mass: with the default m_ChargeAttackDash of 10, the body gains
        // 10 units per second along its facing.
        GetComponent<Rigidbody>().AddForce((gameObject.transform.forward * (EKnightMap.GetKnightData(EKnightType.Lance) as LanceData).m_ChargeAttackDash), ForceMode.VelocityChange);
        HitEnemies (hitEnemies, Vector3.zero, true, false);
    }

    public override EKnightType GetKnightType ()
    {
        return EKnightType.Lance;
    }

    public override string GetKnightStepSFX()
    {
        return "Lance_Run_FootStep_SFX";
    }

    /// <summary>
    /// Casts the base reference once and caches it; if it is not a LanceVisualReference the cache
    /// stays null and every access retries the cast.
    /// </summary>
    private LanceVisualReference LanceVisualRef
    {
        get
        {
            if(m_LanceVisualRef == null)
            {
                m_LanceVisualRef = KnightVisualRef as LanceVisualReference;
            }
            return m_LanceVisualRef;
        }
    }
}
