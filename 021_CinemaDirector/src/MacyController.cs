/*
 * Macy variant of KnightController: the charge-cycle hooks toggle Macy's effect objects and then
 * call the base class. Entering the charge attack shows the knight release spin, the hit adds the
 * sword release spin, and leaving the attack hides both. A charge attack hit shakes the camera,
 * damages the enemies the charge collision sampler found, and stuns those still targetable and not
 * crowd-controlled, using the value set in MacyData.
 */
using UnityEngine;
using System.Collections.Generic;

public class MacyController : KnightController
{
    private MacyVisualReference m_MacyVisualRef;
    /// <summary>
    /// One shake instance, handed to CombatManager on every charge attack hit.
    /// </summary>
    private CamShake m_ChargedAttackCamShake;

    public override void InitKnightController ()
    {
        // Built only here, and ChargeAttackHit uses it without a null check, so this init must run
        // before any charge attack can hit.
        m_ChargedAttackCamShake = new CamShake(0.2f, 30.0f, 0.97f);
        base.InitKnightController ();
    }

    protected override void OnEnterCharging ()
    {
        MacyVisualRef.m_SwordCharge.SetActive(true);
        MacyVisualRef.m_KnightCharge.SetActive(true);

        base.OnEnterCharging ();
    }

    protected override void ChargeReady ()
    {
        MacyVisualRef.m_SwordChargeReady.SetActive(true);
        MacyVisualRef.m_KnightChargeReady.SetActive(true);
        base.ChargeReady ();
    }

    protected override void OnExitCharging ()
    {
        MacyVisualRef.m_SwordCharge.SetActive(false);
        MacyVisualRef.m_KnightCharge.SetActive(false);

        MacyVisualRef.m_SwordChargeReady.SetActive(false);
        MacyVisualRef.m_KnightChargeReady.SetActive(false);

        base.OnExitCharging ();
    }

    protected override void InitInstantCharging ()
    {
        MacyVisualRef.m_SwordCharge.SetActive(true);
        MacyVisualRef.m_KnightCharge.SetActive(true);
        base.InitInstantCharging();
    }

    public override void InstantChargingAttackFinished ()
    {
        // Each effect is tested before use; Unity's implicit bool is false for null and destroyed
        // objects alike.
        if(MacyVisualRef.m_SwordCharge)
            MacyVisualRef.m_SwordCharge.SetActive(false);
        if(MacyVisualRef.m_KnightCharge)
            MacyVisualRef.m_KnightCharge.SetActive(false);
        if(MacyVisualRef.m_SwordChargeReady)
            MacyVisualRef.m_SwordChargeReady.SetActive(false);
        if(MacyVisualRef.m_KnightChargeReady)
            MacyVisualRef.m_KnightChargeReady.SetActive(false);

        base.InstantChargingAttackFinished ();
    }

    protected override void OnEnterChargeAttack ()
    {
        KnightVisualRef.m_WeaponTrail.SetActive(true);
        MacyVisualRef.m_KnightReleaseSpin.SetActive(true);

        base.OnEnterChargeAttack ();
    }

    protected override void OnExitChargeAttack ()
    {
        KnightVisualRef.m_WeaponTrail.SetActive(false);
        MacyVisualRef.m_SwordReleaseSpin.SetActive(false);
        MacyVisualRef.m_KnightReleaseSpin.SetActive(false);

        base.OnExitChargeAttack ();
    }

    protected override void ChargeAttackHit ()
    {
        List<GameObject> hitEnemies = KnightVisualRef.m_ChargeHitEnemiesCollision.GetCollisions(LayerMaskConstants.ENEMY);

        // Order is shake, sword spin, damage, then stun; the stun pass reuses the same list, so
        // only enemies found on this hit are stunned.
        CombatManager.Instance.AddCameraShake(m_ChargedAttackCamShake);
        MacyVisualRef.m_SwordReleaseSpin.SetActive(true);
        HitEnemies (hitEnemies, Vector3.zero, true, false);
        StunEnemies(hitEnemies);
    }

    void StunEnemies(List<GameObject> aEnemyList)
    {
        // Skips entries without an EnemyController, untargetable enemies and enemies already
        // crowd-controlled; the rest get GoStun with no power color.
        for(int i=0; i< aEnemyList.Count; ++i)
        {
            EnemyController enemyController = aEnemyList[i].GetComponent<EnemyController>();
            if(enemyController != null && enemyController.IsTargetable() && !enemyController.IsCrowdControlled() && enemyController != null)
            {
                // The knight data is fetched for each stunned enemy; the as-cast needs the
                // registered Macy data to be a MacyData, or the field read fails.
                enemyController.GoStun((EKnightMap.GetKnightData(EKnightType.Macy) as MacyData).m_ChargeAttackStun, EPowerColor.NONE);
            }
        }
    }

    public override EKnightType GetKnightType ()
    {
        return EKnightType.Macy;
    }

    public override string GetKnightStepSFX()
    {
        return "Macy_Run_FootStep_SFX";
    }

    /// <summary>
    /// Lazy cast and cache of KnightVisualRef; it stays null, and retries on each access, when the
    /// reference is not a MacyVisualReference.
    /// </summary>
    private MacyVisualReference MacyVisualRef
    {
        get
        {
            if(m_MacyVisualRef == null)
            {
                m_MacyVisualRef = KnightVisualRef as MacyVisualReference;
            }
            return m_MacyVisualRef;
        }
    }
}
