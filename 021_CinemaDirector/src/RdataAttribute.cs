using UnityEngine;

/// <summary>
/// Marks an RData field for the inspector; no behaviour.
/// </summary>
public class RdataAttribute : PropertyAttribute
{
}
