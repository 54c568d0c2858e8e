/*
 * Applies the shield texture given to Init to the particle material on this object; a null
 * argument clears the texture.
 */
using UnityEngine;

public class ScannedShieldTextureParticleDisplay : MonoBehaviour
{
    private ParticleSystem mParticleSystem;
    private Texture2D m_ShieldTexture;
    
    public void Init(Texture2D aShieldTexture = null)
    {
        m_ShieldTexture = aShieldTexture;

        mParticleSystem = gameObject.GetComponent<ParticleSystem>();

        SetShieldTexture(m_ShieldTexture);
    }

    private void SetShieldTexture(Texture aTexture)
    {
        // Renderer.material makes a copy for this renderer, so the change stays local to this
        // object.
        mParticleSystem.GetComponent<Renderer>().material.mainTexture = aTexture;
    }
}
