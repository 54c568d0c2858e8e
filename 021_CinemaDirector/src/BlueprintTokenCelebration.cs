/*
 * Tints every particle system of a celebration effect, attaches it to a target transform and hides
 * it again after m_VFXLifetime seconds.
 */
using UnityEngine;
using System.Collections;

public class BlueprintTokenCelebration : MonoBehaviour
{
    public float m_VFXLifetime;
    public ParticleSystem[] m_ParticleSystems;

    private Color m_VFXColor;
    private Transform m_Parent;
    public void  Init(Color aColor, Transform aParent)
    {
        m_VFXColor = aColor;
        m_Parent = aParent;
        SetupVFXColor();
        StartFX();
    }
    private void SetupVFXColor()
    {
        for (int i = 0; i < m_ParticleSystems.Length; i++)
        {
            var psMain = m_ParticleSystems[i].main;
            psMain.startColor = m_VFXColor;
        }
    }
    private void StartFX()
    {
        // The object must be active before StartCoroutine, because Unity cannot start a coroutine
        // on an inactive object.
        gameObject.SetActive(true);
        transform.SetParent(m_Parent);
        StartCoroutine(VFXLife());
    }
    private IEnumerator VFXLife()
    {
        yield return new WaitForSeconds(m_VFXLifetime);
        Kill();
    }
    public void Kill()
    {        
        // If the parent has been destroyed, the effect is only hidden. Otherwise it first snaps
        // back onto the parent.
        if(m_Parent != null)
        {
            transform.position = m_Parent.position;
            transform.SetParent(m_Parent);
        }        
        gameObject.SetActive(false);

    }

}
