/*
 * Shows more layers of one Swift Sting impact the further along the bounce chain it lands, turning
 * on the base, line, pixel and explosion objects in that order.
 */
using UnityEngine;

/// <summary>
/// Handles Swift Sting visual feedback of one FX.
/// </summary>
public class SwiftStingExplosion : MonoBehaviour
{
    public GameObject m_FXBase;
    public GameObject m_FXLine;
    public GameObject m_FXPixels;
    public GameObject m_FXExplosion;
    private int m_FXNbStep = 4;

    public void Init(int aEnemyCount, int aEnemyAlreadyTargetted)
    {
        float lPercent = aEnemyAlreadyTargetted / (float)aEnemyCount;
        // Example: 2 of 4 targets hit gives 0.5 × 4 = 2, so the base, line and pixels turn on.
        int lParticleCount = (int)(lPercent * m_FXNbStep);
        if (lParticleCount >= 0)
        {
            m_FXBase.SetActive(true);
            if (lParticleCount >= 1)
            {
                m_FXLine.SetActive(true);
                if (lParticleCount >= 2)
                {
                    m_FXPixels.SetActive(true);
                    if (lParticleCount >= 3)
                    {
                        m_FXExplosion.SetActive(true);
                    }
                }
            }
        }
    }
}
