/*
 * Turns on a firewall object the first time a knight enters the trigger. It then destroys the
 * trigger collider and this component, so it fires once.
 */
using UnityEngine;

public class JestroVehicleMapFirewall : MonoBehaviour
{
	public GameObject m_FirewallGO;

    public Collider m_Trigger;
	
    private void OnTriggerEnter(Collider other)
    {
        KnightController aKnight = other.GetComponent<KnightController>();
        if (aKnight == null)
        {
            return;
        }
        m_FirewallGO.SetActive(true);
        Destroy(m_Trigger);
        Destroy(this);
    }
}
