/*
 * Extra transforms on the FlamaUltimate model that mark launch and attach points for its attacks
 * and effects.
 */
using UnityEngine;

public class FlamaUltimateVisualReference : EnemyVisualReference
{
    public Transform m_HammerBombLaunchPos;
    public Transform m_FireCycloneLaunchPos;
    public Transform m_FlyingFireHeadPosition;
    public Transform m_FlyingFireTrailPosition;
    public Transform m_FlameWreckSword;
}
