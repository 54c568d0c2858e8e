/*
 * Base for effects that live as components on a character. Init copies the data, finds the
 * CharacterController on the same GameObject and adds a ColorModifier when a color is given;
 * Update counts mTimeLeft down unless the duration is -1. EndEffect notifies listeners and then
 * calls EffectDone, which subclasses override for cleanup and whose base version destroys the
 * component. OnDestroy also goes through EndEffect, and m_IsDestroyed stops that second pass.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using BelmeZa;

public class StatusEffect : UnityBehaviour, IStatusEffect
{
    public bool m_IsForbiddenGPI;

    protected float mDuration = -1;
    protected float mTimeLeft = -1;
    private Type m_StatusClass;
    protected CharacterController m_Caster;

    protected System.Action<CharacterController, StatusEffect> EffectEnded;
    private bool m_IsDestroyed = false;

    private ColorModifier m_ColorModifier;
    protected CharacterController m_Controller;
    protected List<EElement> m_StatusElement = null;

    public float TimeLeft { get { return mTimeLeft; } }
    public Type StatusClass { get { return m_StatusClass; } }
    public CharacterController Caster { get { return m_Caster; } }
    public CharacterController CurrentController { get { return m_Controller; } }

    public bool IsDestroyed { get { return m_IsDestroyed; } }

    protected void OnDestroy()
    {
        EndEffect();

        base.OnDestroy();
    }

    public virtual void Init(StatusEffectData aStatusData)
    {
        m_IsDestroyed    = false;
        mDuration        = aStatusData.m_Duration;
        mTimeLeft        = aStatusData.m_Duration;
        m_StatusClass    = aStatusData.m_StatusClass;
        m_Caster         = aStatusData.m_Caster;
        m_IsForbiddenGPI = aStatusData.m_IsForbiddenGPI;
        m_Controller      = GetComponent<CharacterController>();
        m_StatusElement  = aStatusData.m_PowerElement;

        // Skipped when the object already has a ColorModifier, so only the first colored effect
        // tints the object and owns that modifier.
        if(aStatusData.m_Color != Color.clear && GetComponent<ColorModifier>() == null)
        {
            m_ColorModifier = gameObject.AddComponent<ColorModifier>();
            m_ColorModifier.Init(aStatusData.m_Color, true, 0, null);
        }
    }

    protected virtual void Update()
    {
        if (mDuration != -1)
        {
            UpdateTimeLeft();
        }
    }

    public virtual void EndEffect()
    {
        if (m_IsDestroyed)
            return;

        // Time left is zeroed before listeners run, so they see the effect as finished.
        mTimeLeft = 0;

        if (EffectEnded != null)
        {
            EffectEnded(m_Controller, this);
        }

        EffectDone();

        // Set after EffectDone; Unity delays Destroy until after the current update loop, so the
        // later OnDestroy call returns at the guard above.
        m_IsDestroyed = true;
    }

    protected virtual void EffectDone()
    {
        if (m_ColorModifier)
        {
            m_ColorModifier.EffectDone();
        }

        Destroy(this);
    }

    protected virtual void UpdateTimeLeft()
    {
        // A negative time left is not counted down; e.g. 0.01 s left with a 0.016 s frame drops to
        // -0.006 and ends the effect.
        if (mTimeLeft >= 0)
        {
            mTimeLeft -= Time.deltaTime;

            if(mTimeLeft <= 0)
            {
                EndEffect();
            }
        }
    }

    public virtual void Reset()
    {
        mTimeLeft = mDuration;
    }

    public virtual void RegisterEffectDone(System.Action<CharacterController, StatusEffect> aAction)
    {
        EffectEnded += aAction;
    }

    public virtual void UnregisterEffectDone(System.Action<CharacterController, StatusEffect> aAction)
    {
        EffectEnded -= aAction;
    }
}
