/*
 * Sets the particle start colour and turns the pulse object on or off for one shield slot.
 */
using UnityEngine;
using UnityEngine.UI;

public class MechMissionShieldOverlay : MonoBehaviour
{
	[SerializeField] public GameObject[] m_Pulses;
	[SerializeField] public ParticleSystem[] m_Colors;

    /// <summary>
    /// aShieldIndex must be valid in both arrays, which are matched by index.
    /// </summary>
    public void SetShieldColor(int aShieldIndex, Color aColor, bool aEnablePulse)
	{
        var colorModule = m_Colors[aShieldIndex].main;
        colorModule.startColor = aColor;

        m_Pulses[aShieldIndex].SetActive(aEnablePulse);
	}
}
