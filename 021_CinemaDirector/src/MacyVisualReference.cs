/*
 * Adds Macy's six effect objects, the sword and knight forms of charge, charge-ready and release
 * spin, which MacyController toggles. OnDestroy drops them before the base releases the shared
 * references.
 */
using UnityEngine;

public class MacyVisualReference : KnightVisualReference
{
    public GameObject m_SwordCharge;
    public GameObject m_SwordChargeReady;
    public GameObject m_SwordReleaseSpin;

    public GameObject m_KnightCharge;
    public GameObject m_KnightChargeReady;
    public GameObject m_KnightReleaseSpin;

    protected override void OnDestroy()
    {
        m_SwordCharge = null;
        m_SwordChargeReady = null;
        m_SwordReleaseSpin = null;
        m_KnightCharge = null;
        m_KnightChargeReady = null;
        m_KnightReleaseSpin = null;

        base.OnDestroy();
    }
}
