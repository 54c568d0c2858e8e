/*
 * Animates material properties. MaterialAnim ramps one float from its minimum to its maximum each
 * time it is enabled. MaterialAnimEvent plays curve-driven float or color animations on renderers,
 * chosen by ID.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MaterialAnim : MonoBehaviour
{
    public Material m_Mat;
    public string   m_MatPropertyName;
    public float    m_MaxValue;
    public float    m_MinValue;
    public float    m_AnimSpeed;

    private float m_CurValue;
    
	// Use this for initialization
    void OnEnable ()
    {
        // Only the stored value resets here; the material is first written on the next Update.
        m_CurValue = m_MinValue;
	}
	
	// Update is called once per frame
	void Update () 
    {
        // Once at the maximum, the material is no longer written. Example: min 0, max 1 and speed
        // 0.5 reach 1 after two seconds.
        if (m_CurValue >= m_MaxValue)
        {
            return;  
        }

        m_CurValue += m_AnimSpeed*Time.deltaTime;
        m_CurValue  = Mathf.Min(m_CurValue, m_MaxValue);

        m_Mat.SetFloat(m_MatPropertyName, m_CurValue);
	}
}

public class MaterialAnimEvent : MonoBehaviour
{
    [System.Serializable]
    public class AnimationStuff
    {
        public int            m_ID;
        public string         m_PropertyName;
        public Renderer       m_Renderer;
        public AnimationCurve m_Curve;
        public float          m_Duration;
        public bool           m_AnimColor;
        public Color          m_ColorFrom;
        public Color          m_ColorTo;
    }

    public List<AnimationStuff> m_Animations;

    public void AnimateProperty(int aID)
    {
        // Every entry sharing the ID starts its own coroutine, so several properties can animate
        // together.
        FunctionUtil.uForEach<AnimationStuff>(m_Animations.FindAll(a => a.m_ID == aID),
                                              aAnimStuff => StartCoroutine(PlayAnimation(aAnimStuff)));
    }

    private IEnumerator PlayAnimation(AnimationStuff aAnimStuff)
    {
        float elapsedTime = 0.0f;
        float ratio       = 0.0f;

        while (ratio < 1.0f)
        {
            elapsedTime += Time.deltaTime;
            // The loop ends after applying the frame where ratio reaches 1, so the last sample can
            // exceed 1. Example: duration 0.5 with 0.2 s frames samples 0.4, 0.8 and 1.2.
            ratio        = elapsedTime / aAnimStuff.m_Duration;

            if (aAnimStuff.m_AnimColor)
            {
                aAnimStuff.m_Renderer.material.SetColor(aAnimStuff.m_PropertyName, BlendColor(aAnimStuff.m_ColorFrom, aAnimStuff.m_ColorTo, aAnimStuff.m_Curve.Evaluate(ratio)));
            }
            else
            {
                aAnimStuff.m_Renderer.material.SetFloat(aAnimStuff.m_PropertyName, aAnimStuff.m_Curve.Evaluate(ratio));
            }

            yield return null;
        }
    }

    private Color BlendColor(Color aFrom, Color aTo, float aRatio)
    {
        // Unclamped linear blend per channel, so a curve value above 1 or below 0 extrapolates
        // past the two colors.
        return new Color(aFrom.r + (aTo.r - aFrom.r) * aRatio,
                         aFrom.g + (aTo.g - aFrom.g) * aRatio,
                         aFrom.b + (aTo.b - aFrom.b) * aRatio,
                         aFrom.a + (aTo.a - aFrom.a) * aRatio);
    }
}
