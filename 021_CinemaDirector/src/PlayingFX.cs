/*
 * Runs a pooled visual effect instance. Play places and re-enables the object, sets a dissolve
 * value on its renderer materials, and starts coroutines for auto-return, dissolve-in and a timed
 * fade-out. Stop and FadeAndAddToPool begin the fade early, and AddToPool stops the running
 * coroutines and hands the object to FXManager under the group name saved by Play. The coroutine
 * handles and the countdown in m_TimeBeforeAutoKill are shared between these methods. Dissolve
 * values move between 1 and -1 by Time.deltaTime, so a full ramp takes about two seconds.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class PlayingFX : BelmeZa.UnityBehaviour
{
    #region Properties
    //=============================
    // Properties
    //=============================
    //
    private FXStartColor m_FXStartColor;
    private Transform m_Transform;
    /// <summary>
    /// Set by OnDestroy and cleared by Play; AutoKillAfterTime checks it before returning the
    /// object to the pool.
    /// </summary>
    private bool m_WasDestroy;
    /// <summary>
    /// Saved by Play. While it is empty, AddToPool does not call FXManager.
    /// </summary>
    private string mPoolGroupName = string.Empty;
    public event Action<PlayingFX> OnAddedToPool;
    private Coroutine m_AutoKillAfterTime;
    private Coroutine m_FxWithMat;
    private Coroutine m_FadeAfterEffect;
    private Coroutine m_FollowParent;
    public Collider Collider
    {
        get { return m_Collider; }
    }
    private Collider m_Collider;
    #endregion

    /// <summary>
    /// Seconds left on the auto-return countdown. FadeAndAddToPool reads it to decide whether to
    /// keep the current countdown.
    /// </summary>
    private float m_TimeBeforeAutoKill;

    #region Unity Methods
    //=============================
    // Unity Methods
    //=============================
    //

    protected new void OnDestroy()
    {
        StopAllCoroutines();
        m_WasDestroy = true;
    }

    void Awake()
    {
        m_Collider = GetComponent<Collider>();
    }
    #endregion

    #region Management
    //=============================
    // Management
    //=============================
    //
    public void Play(Vector3 aPos, Vector3 aOrientation, float aDuration, string aPoolGroupName, 
        float aFadeEffectStartTime = -1f, bool aInitRenderers = false)
    {
        //ReInit
        m_WasDestroy = false;
        mPoolGroupName = aPoolGroupName;

        // Pos
        gameObject.SetActive(false);
        Renderer[] lRenderers = gameObject.GetComponentsInChildren<Renderer>();
        // With aInitRenderers the materials start at 0, and SpawnFXWithMat then overwrites them
        // from about -1 upward. Otherwise they are set to 1, the value the fade-out starts from.
        InitRenderers(lRenderers, aInitRenderers ? 0f : 1f);
        transform.position = aPos;
        transform.LookAt(aPos + aOrientation, Vector3.up);
        gameObject.SetActive(true);

        // Duration
        if (aDuration > 0f)
        {
            // A duration of zero or less starts no countdown, so the object stays out of the pool
            // until AddToPool or FadeAndAddToPool is called.
            m_AutoKillAfterTime = StartCoroutine(AutoKillAfterTime(aDuration));
        }

        if (aInitRenderers)
        {
            m_FxWithMat = StartCoroutine(SpawnFXWithMat(lRenderers));
        }

        // The fade only starts inside the lifetime. For example, with aDuration 3 and a fade at 2,
        // the fade gets about one second before the countdown calls AddToPool, which stops it.
        if (aFadeEffectStartTime > 0f && aFadeEffectStartTime <= aDuration)
        {
            m_FadeAfterEffect = StartCoroutine(FadeEffectAfterTime(aFadeEffectStartTime, lRenderers));
        }
        FXManager.Instance.PlayParticleEmitters(this.gameObject);
    }

    public void SetFxColor(List<FXColor> fxColorList)
    {
        // Null or empty input leaves the current colours unchanged.
        if (fxColorList == null || fxColorList.Count <= 0)
            return;
        if (m_FXStartColor == null)
        {
            // The lookup includes inactive children and is cached once found. If nothing is found,
            // the next call searches again.
            m_FXStartColor = this.gameObject.GetComponentInChildren<FXStartColor>(true);
            if (m_FXStartColor != null)
            {
                m_FXStartColor.SetColor(fxColorList);
            }
        }
        else
        {
            m_FXStartColor.SetColor(fxColorList);
        }
    }

    public void SetFxColor(FXColor[] fxColorArray)
    {
        if (fxColorArray == null || fxColorArray.Length <= 0)
            return;
        if (m_FXStartColor == null)
        {
            m_FXStartColor = this.gameObject.GetComponentInChildren<FXStartColor>(true);
            if (m_FXStartColor != null)
            {
                m_FXStartColor.SetColor(fxColorArray);
            }
        }
        else
        {
            m_FXStartColor.SetColor(fxColorArray);
        }
    }

    /// <summary>
    /// Starts the fade at once and stops any dissolve-in. The auto-return countdown keeps running.
    /// </summary>
    public void Stop()
    {
        if (m_FxWithMat != null)
        {
            StopCoroutine(m_FxWithMat);
        }

        if (m_FadeAfterEffect != null)
        {
            StopCoroutine(m_FadeAfterEffect);
        }

        Renderer[] lRenderers = gameObject.GetComponentsInChildren<Renderer>();
        m_FadeAfterEffect = StartCoroutine(FadeEffectAfterTime(0f, lRenderers));
    }

    public void AddToPool()
    {
        // Parent
        if (transform.parent != null)
        {
            // Unparenting happens before the activity check, so even an inactive object is
            // detached.
            transform.SetParent(null);
        }

        // An object no longer active in the hierarchy leaves here without stopping coroutines or
        // calling FXManager.
        if (gameObject != null && !this.gameObject.activeInHierarchy)
            return;

        if (m_FollowParent != null)
        {
            StopCoroutine(m_FollowParent);
            m_FollowParent = null;
        }

        if (m_FxWithMat != null)
        {
            StopCoroutine(m_FxWithMat);
        }

        if (m_FadeAfterEffect != null)
        {
            StopCoroutine(m_FadeAfterEffect);
        }

        if (m_AutoKillAfterTime != null)
        {
            StopCoroutine(m_AutoKillAfterTime);
            m_AutoKillAfterTime = null;
        }

        // The pool hand-off needs both a live manager and a group name from Play.
        if (FXManager.IsInstantiated && !string.IsNullOrEmpty(mPoolGroupName))
        {
            FXManager.Instance.AddToPool(this.gameObject, mPoolGroupName, OnAddedToPool);
        }
    }

    public void FadeAndAddToPool(float aDelayBeforeAddToPool = 1f)
    {
        Stop();

        // A shorter delay replaces the countdown. For example, with 3 seconds left and the default
        // 1, the object returns after 1 second. With 0.5 seconds left, the current countdown is
        // kept and finishes sooner.
        if (m_AutoKillAfterTime != null && aDelayBeforeAddToPool < m_TimeBeforeAutoKill)
        {
            StopCoroutine(m_AutoKillAfterTime);
            m_AutoKillAfterTime = null;
        }

        if (!this.gameObject.activeInHierarchy)
            return;

        if (m_AutoKillAfterTime == null && this.gameObject.activeInHierarchy)
        {
            m_AutoKillAfterTime = StartCoroutine(AutoKillAfterTime(aDelayBeforeAddToPool));
        }
    }

    public void SetParent(Transform aParent)
    {
        if (m_Transform == null)
        {
            m_Transform = transform;
        }

        m_Transform.SetParent(aParent);
    }

    public void SetFollowParent(Transform aParent, Vector3 aOffset)
    {
        // A null parent only stops the current following coroutine.
        if (aParent)
        {
            if (m_Transform == null)
            {
                m_Transform = transform;
            }

            m_FollowParent = StartCoroutine(UpdateFollowParent(aParent, aOffset));
        }
        else
        {
            if (m_FollowParent != null)
            {
                StopCoroutine(m_FollowParent);
                m_FollowParent = null;
            }
        }
    }

    /// <summary>
    /// Copies the parent's position plus the offset every frame and leaves rotation alone. If the
    /// parent is destroyed, the object stays where it is, but the loop keeps running until it is
    /// stopped.
    /// </summary>
    private IEnumerator UpdateFollowParent(Transform aParent, Vector3 aOffset)
    {
        while (true)
        {
            if (aParent)
            {
                m_Transform.position = aParent.position + aOffset;
            }

            yield return null;
        }
    }

    private IEnumerator AutoKillAfterTime(float aDuration)
    {
        m_TimeBeforeAutoKill = aDuration;
        // The countdown uses scaled frame time and ends once it drops below zero.
        while (m_TimeBeforeAutoKill >= 0f)
        {
            m_TimeBeforeAutoKill -= Time.deltaTime;
            yield return null;
        }

        // The handle is cleared before AddToPool so AddToPool and FadeAndAddToPool do not treat
        // this finished coroutine as still running.
        m_AutoKillAfterTime = null;

        if (!m_WasDestroy)
        {
            AddToPool();
        }
    }

    /// <summary>
    /// After the delay the particle emitters stop, then every material's dissolve value falls from
    /// 1 to -1.
    /// </summary>
    private IEnumerator FadeEffectAfterTime(float aDuration, Renderer[] aRenderer)
    {
        yield return new WaitForSeconds(aDuration);

        // With no renderers, only the emitters are stopped.
        if (aRenderer == null)
        {
            FXManager.Instance.StopParticleEmitters(this.gameObject, false);
            yield break;
        }

        FXManager.Instance.StopParticleEmitters(this.gameObject, false);
        float dissolve = 1f;
        while (dissolve > -1f)
        {
            dissolve -= Time.deltaTime;
            for (int i = 0; i < aRenderer.Length; i++)
            {
                if (aRenderer[i] != null)
                {
                    for (int ii = 0; ii < aRenderer[i].materials.Length; ii++)
                    {
                        aRenderer[i].materials[ii].SetFloat(FXManager.m_HashedDissolveString, dissolve);
                    }
                }
            }
            yield return null;
        }
    }

    /// <summary>
    /// Writes one dissolve value to every material of every renderer and skips null entries.
    /// </summary>
    private void InitRenderers(Renderer[] aRenderers, float aDissolve)
    {
        for (int i = 0; i < aRenderers.Length; i++)
        {
            if (aRenderers[i] != null)
            {
                for (int ii = 0; ii < aRenderers[i].materials.Length; ii++)
                {
                    aRenderers[i].materials[ii].SetFloat(FXManager.m_HashedDissolveString, aDissolve);
                }
            }
        }
    }

    /// <summary>
    /// Raises dissolve from -1 to 1, the reverse of FadeEffectAfterTime. A null array does nothing.
    /// </summary>
    private IEnumerator SpawnFXWithMat(Renderer[] aRenderers)
    {
        if (aRenderers != null)
        {
            float dissolve = -1f;
            while (dissolve < 1f)
            {
                dissolve += Time.deltaTime;
                for (int i = 0; i < aRenderers.Length; i++)
                {
                    if (aRenderers[i] != null)
                    {
                        for (int ii = 0; ii < aRenderers[i].materials.Length; ii++)
                        {
                            aRenderers[i].materials[ii].SetFloat(FXManager.m_HashedDissolveString, dissolve);
                        }
                    }
                }
                yield return null;
            }
        }
    }

    #endregion

}
