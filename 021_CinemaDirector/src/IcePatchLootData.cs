/*
 * Ice patch settings: spawn chance, fade-in rate, and drag values where lower means slipperier.
 */
using UnityEngine;

public class IcePatchLootData : ScriptableObject
{
    public float m_ChanceToSpawnIcePatch = 0.15f;
    public float m_IcePatchFadeInRate = 0.5f;

    [Header("The following variables control the slipperiness. (Lower is slipperier.)")]
    public float m_Drag = 0.01f;
    public float m_AngularDrag = 0.001f;
}
