/*
 * Inspector-set references to Aaron's arrow spawn point and to his weapon and self charge effects.
 */
using UnityEngine;
using UnityEngine.Assertions;

public class AaronVisualReference : KnightVisualReference
{            
	public Transform m_ArrowSpawnReference;
    public GameObject m_WeaponChargeFX;
    public GameObject m_WeaponChargeReadyFX;
    public GameObject m_SelfChargeFX;
    public GameObject m_SelfChargeReadyFX;

    /// <summary>
    /// Nulls every reference before base cleanup, so this destroyed component no longer points at
    /// those objects.
    /// </summary>
    protected override void OnDestroy()
    {
        m_ArrowSpawnReference = null;
        m_WeaponChargeFX = null;
        m_WeaponChargeReadyFX = null;
        m_SelfChargeFX = null;
        m_SelfChargeReadyFX = null;

        base.OnDestroy();
    }
}
