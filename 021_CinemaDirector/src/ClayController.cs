/*
 * The base KnightController drives the charge states and calls these overrides. Each override
 * toggles the matching charge objects from the ClayVisualReference and then calls the base. At the
 * charged hit, enemies inside the charge-hit collision take damage, the shared camera shake is
 * queued and the release spin turns on; the spin turns off again when the charge attack ends.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Clay knight, the default and tutorial knight. The charged attack damages nearby enemies and
/// shakes the camera.
/// </summary>
public class ClayController : KnightController
{
    private ClayVisualReference m_ClayVisualRef;
    private CamShake m_ChargedAttackCamShake;

    public override void InitKnightController ()
    {
        // One shake is created here and reused for every charged hit.
        m_ChargedAttackCamShake = new CamShake(0.2f, 30.0f, 0.97f);
        base.InitKnightController ();
    }

    protected override void OnEnterCharging ()
    {
        ClayVisualRef.m_SwordCharge.SetActive(true);
        ClayVisualRef.m_KnightCharge.SetActive(true);

        base.OnEnterCharging ();
    }

    protected override void ChargeReady ()
    {
        // Ready effects are added on top of the charging ones, which stay on until OnExitCharging
        // turns all four off.
        ClayVisualRef.m_SwordChargeReady.SetActive(true);
        ClayVisualRef.m_KnightChargeReady.SetActive(true);
        base.ChargeReady ();
    }

    protected override void OnExitCharging ()
    {
        ClayVisualRef.m_SwordCharge.SetActive(false);
        ClayVisualRef.m_KnightCharge.SetActive(false);

        ClayVisualRef.m_SwordChargeReady.SetActive(false);
        ClayVisualRef.m_KnightChargeReady.SetActive(false);

        base.OnExitCharging ();
    }

    protected override void InitInstantCharging ()
    {
        ClayVisualRef.m_SwordCharge.SetActive(true);
        ClayVisualRef.m_KnightCharge.SetActive(true);
        // Instant charging shows only the charging effects, and InstantChargingAttackFinished
        // turns all four off.
        base.InitInstantCharging();
    }

    public override void InstantChargingAttackFinished ()
    {
        // Unlike the other handlers, this one checks each object before turning it off.
        if(ClayVisualRef.m_SwordCharge)
            ClayVisualRef.m_SwordCharge.SetActive(false);
        if(ClayVisualRef.m_KnightCharge)
            ClayVisualRef.m_KnightCharge.SetActive(false);
        if(ClayVisualRef.m_SwordChargeReady)
            ClayVisualRef.m_SwordChargeReady.SetActive(false);
        if(ClayVisualRef.m_KnightChargeReady)
            ClayVisualRef.m_KnightChargeReady.SetActive(false);

        base.InstantChargingAttackFinished ();
    }

    protected override void OnEnterChargeAttack ()
    {
        KnightVisualRef.m_WeaponTrail.SetActive(true);

        base.OnEnterChargeAttack ();
    }

    protected override void OnExitChargeAttack ()
    {
        KnightVisualRef.m_WeaponTrail.SetActive(false);
        // Turns off the release spin that ChargeAttackHit turned on.
        ClayVisualRef.m_SwordReleaseSpin.SetActive(false);

        base.OnExitChargeAttack ();
    }

    protected override void ChargeAttackHit ()
    {
        // Only objects on the enemy layers are taken from the charge-hit collision.
        List<GameObject> hitEnemies = KnightVisualRef.m_ChargeHitEnemiesCollision.GetCollisions(LayerMaskConstants.ENEMY);

        CombatManager.Instance.AddCameraShake(m_ChargedAttackCamShake);
        ClayVisualRef.m_SwordReleaseSpin.SetActive(true);
        HitEnemies (hitEnemies, Vector3.zero, true, false);
    }

    public override EKnightType GetKnightType ()
    {
        return EKnightType.Clay;
    }

    public override string GetKnightStepSFX()
    {
        // Name of this knight's footstep sound.
        return "Clay_Run_FootStep_SFX";
    }

    /// <summary>
    /// The cast result is cached. It stays null, and is tried again on each access, if the
    /// reference is not a ClayVisualReference.
    /// </summary>
    private ClayVisualReference ClayVisualRef
    {
        get
        {
            if(m_ClayVisualRef == null)
            {
                m_ClayVisualRef = KnightVisualRef as ClayVisualReference;
            }
            return m_ClayVisualRef;
        }
    }
}
