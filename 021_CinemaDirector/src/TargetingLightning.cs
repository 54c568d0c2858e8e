/*
 * Draws and fades a two-point line effect. One constructor pins the ends to two characters, raised
 * one unit, and the other to fixed points. Both take the line renderer from the effect's children
 * and start a fade on CoroutineManager. Owners call Update each frame so the line follows the
 * characters, and when the fade ends the effect goes back to its pool.
 */
using System.Collections;
using UnityEngine;
using BelmeZa;

public class TargetingLightning
{
    CharacterController m_Origin;
    CharacterController m_Target;
    Vector3 m_OriginPos;
    Vector3 m_TargetPos;
    
    LineRenderer m_Line;
    PlayingFX m_ChainLight;

    /// <summary>
    /// Built once and reused for every fade step.
    /// </summary>
    WaitForSeconds mFadeDelay;

    bool mIsUsingWorldSpace;
    
    /// <summary>
    /// Character-based lines default to local space; the fixed-point constructor defaults to world
    /// space.
    /// </summary>
    public TargetingLightning(PlayingFX aFX_ChainLight, CharacterController aOrigin, CharacterController aTarget, float aFadeSpeed, bool isUsingWorldSpace = false)
    {
        mFadeDelay = new WaitForSeconds(aFadeSpeed);
        
        m_Line = aFX_ChainLight.GetComponentInChildren<LineRenderer>();
        m_Origin = aOrigin;
        m_Line.useWorldSpace = isUsingWorldSpace;
        mIsUsingWorldSpace = isUsingWorldSpace;
        m_Target = aTarget;
        m_ChainLight = aFX_ChainLight;

        ReplacePosition(m_Origin, m_Target);

        MonoSingleton<CoroutineManager>.Instance.StartCoroutine(FadeChainLight());
    }

    public TargetingLightning(PlayingFX aFX_ChainLight, Vector3 aOrigin, Vector3 aTarget, float aFadeSpeed, bool isUsingWorldSpace = true)
    {
        mFadeDelay = new WaitForSeconds(aFadeSpeed);

        m_Line = aFX_ChainLight.GetComponentInChildren<LineRenderer>();
        m_Line.useWorldSpace = isUsingWorldSpace;
        mIsUsingWorldSpace = isUsingWorldSpace;
        m_OriginPos = aOrigin;
        m_TargetPos = aTarget;
        m_ChainLight = aFX_ChainLight;

        ReplacePosition(m_OriginPos, m_TargetPos);
        MonoSingleton<CoroutineManager>.Instance.StartCoroutine(FadeChainLight());
        
    }

    public void Update()
    {
        ReplacePosition(m_Origin, m_Target);

        // In world space the fixed points are applied after the character positions, so they take
        // precedence.
        if ( mIsUsingWorldSpace ) {
            ReplacePosition(m_OriginPos, m_TargetPos);
        }
    }
    
    public void UpdateOriginPos(Vector3 origin)
    {
        m_Line.SetPosition(0, origin);    
    }
    
    public void UpdateTargetPos(Vector3 target)
    {
        m_Line.SetPosition(1, target);
    }
    
    /// <summary>
    /// Index 0 is the origin and index 1 the target, matching UpdateOriginPos and UpdateTargetPos.
    /// </summary>
    private void ReplacePosition(Vector3 aOrigin, Vector3 aTarget)
    {
        m_Line.SetPosition(1, aTarget);
        m_Line.SetPosition(0, aOrigin);
    }
    
    private void ReplacePosition(CharacterController aOrigin, CharacterController aTarget)
    {
        m_Line.SetPosition(1, aTarget.transform.position + Vector3.up);
        m_Line.SetPosition(0, aOrigin.transform.position + Vector3.up);
    }
    
    IEnumerator FadeChainLight()
    {
        // Renderer.material gives this renderer its own material instance, so fading one line
        // leaves other lines unchanged.
        Material shader = m_Line.material;
        float alpha = 1.0f;
        Color color = shader.color;
        
        
        bool stop = false;
        
        while(!stop)
        {
            // Alpha drops by 0.1 per step, taking about ten steps; with a 0.1-second delay the
            // line fades in roughly one second.
            alpha -= 0.1f;
            
            color.a = alpha;
            shader.color = color;

            if (alpha <= 0.0f)
            {
                stop = true;

                if (m_ChainLight != null)
                {
                    m_ChainLight.AddToPool();
                    m_ChainLight = null;
                }
            }
            
            yield return mFadeDelay;
        }
    }
}
