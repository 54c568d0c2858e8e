/*
 * Specializes KnightController for Axl through its override hooks. The charge hooks switch Axl's
 * weapon and self effect objects on and off. ChargeAttackHit resolves the charged attack: it
 * shakes the camera, knocks back every character found by the charge collision sampler, launches
 * eligible ones into the air, and passes the collisions to HitEnemies. m_AttackHit limits that
 * resolution to once per charge and is reset when charging exits.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Assertions;

public class AxlController : KnightController 
{
	private AxlVisualReference m_AxlVisualRef;
	private bool m_AttackHit;
    private CamShake m_ChargedAttackCamShake;

    /// <summary>
    /// Casts lazily from KnightVisualRef. If the reference is not an AxlVisualReference, the cast
    /// yields null and is retried on each access.
    /// </summary>
    private AxlVisualReference AxlVisualRef
    {
		get{	
			if(m_AxlVisualRef == null) { 
					m_AxlVisualRef = KnightVisualRef as AxlVisualReference; 
				}
				return m_AxlVisualRef;
			}
	}

    public override void InitKnightController()
    {
        // Built once before base initialization and reused for every charged hit.
        m_ChargedAttackCamShake = new CamShake(0.2f, 40.0f, 0.97f);
        base.InitKnightController();
    }

    public override EKnightType GetKnightType()
    {
        return EKnightType.Axl;
    }

    public override string GetKnightStepSFX()
    {
        return "Axl_Run_FootStep_SFX";
    }

    #region Specific Functionalities

    /// <summary>
    /// Runs once per charge. Later calls do nothing until OnExitCharging clears m_AttackHit.
    /// </summary>
    protected override void ChargeAttackHit()
    {
		if(!m_AttackHit)
		{
			m_AttackHit = true;
			CombatManager.Instance.AddCameraShake(m_ChargedAttackCamShake);
			List<GameObject> lHitEnemies = KnightVisualRef.m_ChargeHitEnemiesCollision.GetCollisions(LayerMaskConstants.ENEMY);
			int lHitEnemiesCount = lHitEnemies.Count;
			for(int i=0; i < lHitEnemiesCount; ++i) 
			{
				CharacterController lCharacter = lHitEnemies[i].GetComponent<CharacterController>();
                if(lCharacter)
                {
                    Vector3 dir = (lCharacter.transform.position - transform.position).normalized;
                    // The normalized direction gets its Y replaced rather than renormalized. For
                    // an enemy due east at the same height, (1,0,0) becomes (1,0.75,0) with the
                    // default data, so the knockback aims outward and upward.
                    dir.y = GetAxlData().m_KnockbackHeightOrientation;
                    lCharacter.KnockBack(dir, GetAxlData().m_KnockbackStrength);

                    // Knockback applies to every character hit. The air launch only applies to
                    // living enemies that are not already crowd-controlled.
                    if (!lCharacter.IsDead() && !lCharacter.IsCrowdControlled())
                    {
                        lCharacter.GetCrowdControlled(new CrowdControlledInfo("AxlSpecialAttack", typeof(KnockedInAirBehavior), global::ECrowdControlPriority.MIN, global::EPowerColor.NONE));
                    }
                }
                // Disabling and then enabling restarts the impact effect. This happens for each
                // collision entry, including ones without a CharacterController.
                AxlVisualRef.m_ChargeAttackImpactFX.SetActive(false);
                AxlVisualRef.m_ChargeAttackImpactFX.SetActive(true);
			}

			HitEnemies(lHitEnemies, Vector3.zero);
		}
	}

	#endregion Specific Functionalities

	#region Charge Interface
	
	protected override void ChargeReady()
	{
        AxlVisualRef.m_SelfChargeReadyFX.SetActive(true);
        AxlVisualRef.m_WeaponChargeReadyFX.SetActive(true);

		base.ChargeReady();
	}

	protected override void OnEnterCharging()
	{
		AxlVisualRef.m_SelfChargeFX.SetActive(true);
		AxlVisualRef.m_WeaponChargeFX.SetActive(true);

		base.OnEnterCharging ();
	}

	/// <summary>
	/// Turns off all four charge effects and clears m_AttackHit, so the next charge can hit again.
	/// </summary>
	protected override void OnExitCharging()
	{
        AxlVisualRef.m_SelfChargeFX.SetActive(false);
		AxlVisualRef.m_WeaponChargeFX.SetActive(false);
        AxlVisualRef.m_SelfChargeReadyFX.SetActive(false);
        AxlVisualRef.m_WeaponChargeReadyFX.SetActive(false);

		m_AttackHit = false;
		base.OnExitCharging ();
	}

	protected override void InitInstantCharging ()
	{
		AxlVisualRef.m_SelfChargeFX.SetActive(true);
		AxlVisualRef.m_WeaponChargeFX.SetActive(true);
        base.InitInstantCharging();
	}

	public override void InstantChargingAttackFinished ()
	{
		// Each effect is checked before it is disabled, unlike the other charge hooks.
		if(AxlVisualRef.m_SelfChargeFX) { AxlVisualRef.m_SelfChargeFX.SetActive(false); }
		if(AxlVisualRef.m_WeaponChargeFX) { AxlVisualRef.m_WeaponChargeFX.SetActive(false); }
        if (AxlVisualRef.m_SelfChargeReadyFX) { AxlVisualRef.m_SelfChargeReadyFX.SetActive(false); }
        if (AxlVisualRef.m_WeaponChargeReadyFX) { AxlVisualRef.m_WeaponChargeReadyFX.SetActive(false); }
		base.InstantChargingAttackFinished ();
	}
	
	#endregion Charge Interface

	/// <summary>
	/// Returns null if the knight's data is not an AxlData.
	/// </summary>
	private AxlData GetAxlData()
	{
		return  this.GetKnightData() as AxlData;
	}
}
