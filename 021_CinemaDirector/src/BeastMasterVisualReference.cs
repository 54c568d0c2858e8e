using UnityEngine;

/// <summary>
/// The beast master's visual: the guides its arrows fly through.
/// </summary>
public class BeastMasterVisualReference : EnemyVisualReference
{
    public Transform[] m_ShotGuides;
}
