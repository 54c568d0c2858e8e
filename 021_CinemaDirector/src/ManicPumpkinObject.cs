/*
 * Drives the pumpkin face's animator and crack glow. OnExitPool must run first: it caches the
 * Animator and Renderer from FXReference children, which Fear, Shake and PlayCrack use. Fear and
 * Shake fire an animator trigger and schedule both triggers to be cleared at the end of the frame.
 * PlayCrack ramps the crack material's emission from 0 to 1 over the duration given to Init, then
 * raises OnFadeOutCompleted. OnEnterPool stops both coroutines, zeroes the emission and drops the
 * cached references.
 */
using BelmeZa;
using System.Collections;
using System;
using UnityEngine;

public class ManicPumpkinObject : UnityBehaviour, IPoolableObject
{
    private const string EMISSION_INTENSITY_ID = "_EmissionIntensity";
    private const string FEAR_TRIGGER = "Fear";
    private const string SHAKE_TRIGGER = "Shake";
    
    /// <summary>
    /// Raised once when the crack ramp finishes; ManicPumpkinPower subscribes before calling
    /// PlayCrack and unsubscribes inside its handler.
    /// </summary>
    public Action OnFadeOutCompleted = null;
    public FXReference m_FxRef;
    public int m_AnimatorIndex;
    /// <summary>
    /// Default child index in m_FxRef for the crack renderer.
    /// </summary>
    public int m_CrackRendererIndex = 1;
    private Animator m_Animator;
    private Renderer m_CrackRenderer;
    private Coroutine m_WaitBeforeReset;
    private Coroutine m_CrackLoop;
    private float m_CrackFxDuration;

    /// <summary>
    /// Initializes the value.
    /// </summary>
    public void Init( float a_CrackFxDuration )
    {
        m_CrackFxDuration = a_CrackFxDuration;
    }

    /// <summary>
    /// Show the scary face.
    /// </summary>
    public void Fear()
    {
        m_Animator.SetTrigger( FEAR_TRIGGER );
        // A pending reset is replaced, so only one reset coroutine runs at a time.
        if( m_WaitBeforeReset != null )
        {
            StopCoroutine( m_WaitBeforeReset );
        }
        m_WaitBeforeReset = StartCoroutine( "WaitBeforeReset" );
    }

    /// <summary>
    /// Plays a shake animation (don't loot face).
    /// </summary>
    public void Shake()
    {
        m_Animator.SetTrigger( SHAKE_TRIGGER );
        if( m_WaitBeforeReset != null )
        {
            StopCoroutine( m_WaitBeforeReset );
        }
        m_WaitBeforeReset = StartCoroutine( "WaitBeforeReset" );

    }

    /// <summary>
    /// Reseting the triggers.
    /// </summary>
    private IEnumerator WaitBeforeReset()
    {
        // Waiting to the end of the frame lets the animator consume the trigger first; clearing
        // both afterwards keeps an unconsumed trigger from firing later.
        yield return new WaitForEndOfFrame();
        m_Animator.ResetTrigger( FEAR_TRIGGER );
        m_Animator.ResetTrigger( SHAKE_TRIGGER );
    }

    /// <summary>
    /// Starts the loop of the crack fx.
    /// </summary>
    public void PlayCrack()
    {
        if( m_CrackLoop != null )
        {
            StopCoroutine( m_CrackLoop );
        }
        m_CrackLoop = StartCoroutine( "CrackLoop" );
    }

    /// <summary>
    /// Plays the crack FX until it is fully white.
    /// </summary>
    private IEnumerator CrackLoop()
    {
        // Example with m_CrackFxDuration 2: after frames totalling 1 s the ratio is 0.5, and a
        // last frame that pushes lTime to 2.02 gives 1.01, clamped to 1. A duration of 0 or less
        // skips the loop, so the callback fires during the PlayCrack call itself.
        float lTime = 0;
        float lRatio = 0;
        while( lTime < m_CrackFxDuration )
        {
            lTime += Time.deltaTime;
            lRatio = lTime / m_CrackFxDuration;
            lRatio = lRatio <= 1 ? lRatio : 1;
            // Renderer.material gives this renderer its own material instance, so the glow does
            // not change other renderers sharing the material.
            m_CrackRenderer.material.SetFloat( EMISSION_INTENSITY_ID, lRatio );

            yield return null;
        }

        if ( OnFadeOutCompleted != null )
        {
            OnFadeOutCompleted();
        }
    }

    /// <summary>
    /// Freeing object.
    /// </summary>
    public void OnEnterPool()
    {
        if( m_CrackLoop != null )
        {
            StopCoroutine( m_CrackLoop );
        }

        if( m_WaitBeforeReset != null )
        {
            StopCoroutine( m_WaitBeforeReset );
        }

        if ( m_CrackRenderer != null ) 
        {
            // Zeroing the emission before dropping the reference makes a reused object start
            // without the crack glow.
            m_CrackRenderer.material.SetFloat( EMISSION_INTENSITY_ID, 0f );
            m_CrackRenderer = null;
        }

        if ( m_Animator != null ) 
        {
            m_Animator.ResetTrigger( FEAR_TRIGGER );
            m_Animator.ResetTrigger( SHAKE_TRIGGER );
            m_Animator = null;
        }
        
    }

    /// <summary>
    /// Setting up fx references.
    /// </summary>
    public void OnExitPool()
    {
        // Children are looked up again on every pool exit, so these references are valid only
        // between OnExitPool and OnEnterPool.
        m_Animator = m_FxRef.GetSpecificChild( m_AnimatorIndex ).GetComponent<Animator>();
        m_CrackRenderer = m_FxRef.GetSpecificChild( m_CrackRendererIndex ).GetComponent<Renderer>();
        
    }
}
