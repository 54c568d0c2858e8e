/*
 * Adds the seconds between acid spits to the base zone settings.
 */
using UnityEngine;

public class ForbiddenGPIAcidData : ForbiddenGPIData
{
    [Header("GPI ACID DATA")]
    public float m_BubbleInterval;
}
