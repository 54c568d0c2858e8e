/*
 * Inspector-set references to Axl's charge effects and charge impact effect, which AxlController
 * toggles while charging and on hit.
 */
using UnityEngine;
using UnityEngine.Assertions;

public class AxlVisualReference : KnightVisualReference
{	        
    public GameObject m_WeaponChargeFX;
    public GameObject m_WeaponChargeReadyFX;
    public GameObject m_SelfChargeFX;
    public GameObject m_SelfChargeReadyFX;
    public GameObject m_ChargeAttackImpactFX;

    /// <summary>
    /// Nulls every reference before base cleanup, so this destroyed component no longer points at
    /// those effect objects.
    /// </summary>
    protected override void OnDestroy()
    {
        m_WeaponChargeFX = null;
        m_WeaponChargeReadyFX = null;
        m_SelfChargeFX = null;
        m_SelfChargeReadyFX = null;
        m_ChargeAttackImpactFX = null;

        base.OnDestroy();
    }
}
