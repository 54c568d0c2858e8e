/*
 * Designer tuning copied by ForbiddenGPIRot into its rot puddle status.
 */
using UnityEngine;

public class ForbiddenGPIRotData : ForbiddenGPIData
{
    public float m_Frequency;
    public float m_SlowAdded;
    public float m_MaxSlow;
}
