using UnityEngine;

/// <summary>
/// Trigger area of a world map zone. The fortrex entering or leaving it is told, so it can switch
/// to the zone's vehicle once the zone's gate is unlocked.
/// </summary>
public class WorldZone : MonoBehaviour
{
    public EZone m_Zone;
    public ZoneRequirementSpawn m_ZoneRequirement;

    /// <summary>
    /// Checks the zone's gate again against the current progression.
    /// </summary>
    public void UpdateZone()
    {
        if (m_ZoneRequirement != null)
        {
            m_ZoneRequirement.InitRequirement();
        }
    }

    private void OnTriggerEnter(Collider aCollider)
    {
        FortrexController fortrex = aCollider.GetComponentInParent<FortrexController>();
        if (fortrex != null)
        {
            fortrex.OnZoneEnter(this);
        }
    }

    private void OnTriggerExit(Collider aCollider)
    {
        FortrexController fortrex = aCollider.GetComponentInParent<FortrexController>();
        if (fortrex != null)
        {
            fortrex.OnZoneExit(this);
        }
    }
}
