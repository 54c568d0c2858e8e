/*
 * Shrinks a character step by step in a coroutine, can also slow it and scale its defense, and
 * restores all of it when the effect ends. Knights scale the root transform, other characters only
 * their visual transform. EffectDone either restores at once or starts Grow, which grows the
 * character back and then calls InstantGrow; InstantGrow undoes speed and defense and destroys the
 * component itself, since this EffectDone does not call the base version. Bosses and elites keep
 * their size but still get the speed and defense changes.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using BelmeZa;

public class ShrinkEffect : StatusEffect
{
    private float m_SpeedMultiplier;
    private float m_DefenseMultiplier;
    private float m_Delay;
    /// <summary>
    /// Defense read before the multiplier is applied; InstantGrow writes it back directly.
    /// </summary>
    private float m_OldDefense;
    private bool m_IsKnight;
    private string m_PoolName;

    private bool m_HasShrink;

    private CharacterController m_Target;
    private ShrinkEffectData mTypedData;
    private Vector3 m_CurrentScale;
    private Vector3 m_BaseScale;
    private Vector3 m_BaseVisualScale;
    private Vector3 m_ShrinkSpeed;
    private RData m_GrowFX;
    private Coroutine m_GrowCoroutine;

    public override void Init(StatusEffectData aData)
    {
        base.Init(aData);
        mTypedData = aData as ShrinkEffectData;
        m_Target = mTypedData.m_Target;
        m_SpeedMultiplier = mTypedData.m_SpeedMultiplier;
        m_Delay = mTypedData.m_Delay;
        m_ShrinkSpeed = mTypedData.m_ScaleSpeed;
        m_DefenseMultiplier = mTypedData.m_DefenseMultiplier;
        m_IsKnight = mTypedData.m_IsKnight;
        m_GrowFX = mTypedData.m_GrowFx;
        m_PoolName = mTypedData.m_PoolName;

        m_HasShrink = false;
        m_BaseScale = m_Target.transform.localScale;
        m_BaseVisualScale = m_Target.VisualTransform.localScale;
        m_CurrentScale = m_IsKnight ? m_BaseScale : m_BaseVisualScale;
        m_OldDefense = m_Target.Stats.Defense;

        // Shrink the controller
        StartCoroutine("Shrink");

        // Slow the controller if needed
        if (m_SpeedMultiplier != 0)
        {
            m_Target.ChangeMoveSpeed(m_SpeedMultiplier);
        }

        // Modify the defense if needed
        if (m_DefenseMultiplier != 0)
        {
            // Adds a fraction of the current defense, truncated to int; e.g. defense 40 with
            // multiplier -0.5 gives 40 + (-20) = 20.
            m_Target.Stats.Defense += (int)(m_Target.Stats.Defense * m_DefenseMultiplier);
        }
    }

    IEnumerator Shrink()
    {
        if (m_Target is EnemyController)
        {
            EnemyController enemy = m_Target as EnemyController;
            if (enemy.IsBoss || enemy.IsElite)
            {
                // Returns without setting m_HasShrink, so Grow later takes the instant restore
                // path.
                yield break;
            }
        }
        // Compares vector lengths, not each axis: e.g. from (1,1,1) with a target of (0.5,0.5,0.5)
        // and a speed of (0.1,0.1,0.1), it steps until each axis is near 0.5. Each step waits
        // about one frame.
        while(m_CurrentScale.magnitude > mTypedData.m_ScaleMultiplier.magnitude)
        {
            if(m_IsKnight)
            {
                m_Target.transform.localScale -= m_ShrinkSpeed;
                m_CurrentScale -= m_ShrinkSpeed;
            }
            else
            {
                m_Target.VisualTransform.localScale -= m_ShrinkSpeed;
                m_CurrentScale -= m_ShrinkSpeed;
            }

            yield return new WaitForSeconds(Time.deltaTime);
        }

        m_HasShrink = true;
        yield return null;
    }

    IEnumerator Grow()
    {
        // If shrinking never finished, it is stopped and scale and stats are restored at once
        // before the effect is removed.
        if(!m_HasShrink)
        {
            StopCoroutine("Shrink");
            yield return null;
            InstantGrow();
            yield break;
        }

        // Play the sound
        if(mTypedData.m_SoundToPlay != null)
            MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(mTypedData.m_SoundToPlay, mTypedData.m_Target.transform, 1, 0);

        PlayingFX grow = null;
        if (m_GrowFX != null)
        {
            grow = MonoSingleton<FXManager>.Instance.PlayFX(m_GrowFX, m_Target.transform.position, Vector3.zero,
                                                                1 + mTypedData.m_FXFadeTime, m_PoolName, 1f);
            // Parented to the target and given the base scale so the FX follows and matches the
            // full-size character.
            grow.transform.parent = m_Target.transform;
            grow.transform.localScale = m_BaseScale;
        }
        yield return new WaitForSeconds(m_Delay);

        // Bring back the original scale
        while (m_CurrentScale.magnitude < m_BaseScale.magnitude)
        {
            if (m_IsKnight)
            {
                m_Target.transform.localScale += m_ShrinkSpeed;
                m_CurrentScale += m_ShrinkSpeed;
            }
            else
            {
                m_Target.VisualTransform.localScale += m_ShrinkSpeed;
                m_CurrentScale += m_ShrinkSpeed;
            }

            yield return new WaitForSeconds(Time.deltaTime);
        }

        // The growth loop compares against m_BaseScale, the root scale, even when m_CurrentScale
        // tracks the visual scale; InstantGrow then sets the exact saved scale, removing any
        // overshoot from the fixed steps.
        InstantGrow();
    }

    void InstantGrow()
    {
        if (m_IsKnight)
        {
            m_Target.transform.localScale = m_BaseScale;
        }
        else
        {
            m_Target.VisualTransform.localScale = m_BaseVisualScale;
        }

        if (m_SpeedMultiplier != 0)
        {
            m_Target.ChangeMoveSpeed(-m_SpeedMultiplier);
        }

        if (m_DefenseMultiplier != 0)
        {
            m_Target.Stats.Defense = (int)m_OldDefense;
        }

        // The handle is cleared before Destroy so OnDisable, which Unity runs when the component
        // is destroyed, skips a second restore.
        m_GrowCoroutine = null;
        Destroy(this);
    }

    void OnDisable()
    {
        // Only a Grow in progress is handled here: disabling the component mid-growth restores
        // scale and stats at once.
        if (m_GrowCoroutine != null)
        {
            StopAllCoroutines();

            InstantGrow();

            Destroy(this);
            m_GrowCoroutine = null;
        }

    }
    protected override void EffectDone()
    {
        // m_WantInstantGrow skips the delay, the sound and the grow FX.
        if (mTypedData.m_WantInstantGrow)
        {
            InstantGrow();
        }
        else
        {
            m_GrowCoroutine = StartCoroutine("Grow");
        }
    }
}
