/*
 * Plays an animator state for a screen's in or out transition and waits for the clip of the same
 * name. It then passes this object's UIScreen to the given callback and to OnAnimComplete.
 */
using System;
using System.Collections;
using BelmeZa;
using UnityEngine;

/// <summary>
/// Plays a screen's in and out animator states; when the state's clip has played, the callback
/// and OnAnimComplete get the screen.
/// </summary>
public class LegoNexScreenAnimator : MonoBehaviour
{
    public Animator m_Animator;
    public string m_AnimationIn;
    public string m_AnimationOut;

    public event Action<UIScreen> OnAnimComplete;

    public void PlayAnimIn(Action<UIScreen> aCallback)
    {
        StartCoroutine(PlayAnim(m_AnimationIn, aCallback));
    }

    public void PlayAnimOut(Action<UIScreen> aCallback)
    {
        StartCoroutine(PlayAnim(m_AnimationOut, aCallback));
    }

    private IEnumerator PlayAnim(string aState, Action<UIScreen> aCallback)
    {
        // Without an animator or a state name, the callbacks run at once, in the same frame.
        if (m_Animator != null && !string.IsNullOrEmpty(aState))
        {
            m_Animator.Play(aState);
            float vDuration = 0f;
            // The duration comes from a clip named like the state, and the last match wins. With
            // no match it stays 0, so only a frame passes before the callbacks.
            foreach (AnimationClip vClip in m_Animator.runtimeAnimatorController.animationClips)
            {
                if (vClip.name == aState)
                {
                    vDuration = vClip.length;
                }
            }
            yield return new WaitForSeconds(vDuration);
        }
        UIScreen vScreen = GetComponent<UIScreen>();
        if (aCallback != null)
        {
            aCallback(vScreen);
        }
        if (OnAnimComplete != null)
        {
            OnAnimComplete(vScreen);
        }
    }
}
