using UnityEngine;

/// <summary>
/// Clay-only charge effects that ClayController turns on and off. They are cleared on destroy
/// before the base cleanup.
/// </summary>
public class ClayVisualReference : KnightVisualReference
{
    public GameObject m_SwordCharge;
    public GameObject m_SwordChargeReady;
    public GameObject m_SwordReleaseSpin;

    public GameObject m_KnightCharge;
    public GameObject m_KnightChargeReady;

    protected override void OnDestroy()
    {
        m_SwordCharge = null;
        m_SwordChargeReady = null;
        m_SwordReleaseSpin = null;
        m_KnightCharge = null;
        m_KnightChargeReady = null;

        base.OnDestroy();
    }
}
