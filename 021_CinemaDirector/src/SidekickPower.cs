/*
 * Summons a clone of the casting knight for the power's duration and removes it in stages.
 * UnleashPower plays the activation and knight glow FX and starts SpawnUnspawnClones. After a
 * delay, that coroutine spawns the clone FX for the knight type, sets up link lines, clone glow
 * and end FX, and raises the dissolve-in and link-growth flags. Later it switches to dissolve-out
 * and link resorb, then hides the clone. Update drives the dissolve material while the clone's own
 * Update drives UpdateLinks. When both teardown phases finish, the power forces itself done once.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using BelmeZa;

public class SidekickPower : Power
{
    private const string POWER_ACITVATE_SFX = "Power_Sidekick";
    private const string POWER_LOOP_SFX = "Power_Loop";
    private const float DELAY_UNSPAWN_GLOW_FX = 0.1f;
    private const float DISSOLVE_SPEED = 1.0f;
    private const float DELAY_UNSPAWN_CLONE = 1.0f;

    private SidekickData m_TypedPowerData;
    //Clone
    private PlayingFX m_CloneFX;
    //Glow
    private PlayingFX m_PlayerGlowFX;
    private PlayingFX m_CloneGlowFX;
    //Link
    private PlayingFX m_PlayerLinkFX;
    private LineRenderer m_PlayerLinkLineRenderer;
    private PlayingFX m_CloneLinkFX;
    private LineRenderer m_CloneLinkLineRenderer;
    //EndFX
    private PlayingFX m_EndFX;
    //clone dissolve
    private SidekickClone m_LastCreatedClone;
    //loop SFX
    private AudioObject m_LoopSFX;

    /// <summary>
    /// Keeps the force-done call in Update to a single firing.
    /// </summary>
    private bool m_IsForceDone = false;

    private List<Renderer> m_RenderersToDissolve;
    /// <summary>
    /// Dissolve shader value. It rises from -1 to 1.5 while the clone appears and falls from 1 to
    /// -1 while it vanishes.
    /// </summary>
    private float m_DissolveMat = -1.0f;

    private bool m_StickToKnightBack = false;
    /// <summary>
    /// Seconds left in the current link grow or resorb phase; the same field serves both phases.
    /// </summary>
    private float m_LinkUpdateRemainingTime = -1.0f;
    /// <summary>
    /// Clone position frozen when resorb starts, so the shrinking links do not follow a moving
    /// clone.
    /// </summary>
    private Vector3 m_AtDissolveClonePos = Vector3.zero;

    private bool m_AreTrailsSpawning = false;
    private bool m_AreTrailsUnspawning = false;
    private bool m_TrailsUnspawnDone = false;

    private bool m_AreLinksSpawning = false;
    private bool m_AreLinksUnspawning = false;
    private bool m_LinksSpawnDone = false;
    private bool m_LinksUnspawnDone = false;

    /// <summary>
    /// SidekickClone reads this each frame to decide whether to follow the knight's back.
    /// </summary>
    public bool StickToKnightBack
    {
        get { return m_StickToKnightBack; }
    }
    /// <summary>
    /// Also stops the clone from firing arrows once true.
    /// </summary>
    public bool TrailsUnspawnDone
    {
        get { return m_TrailsUnspawnDone; }
    }

    public override void Cast()
    {
        m_TypedPowerData = mPowerData.SpecificData as SidekickData;
        mCaster.CastPower(mPowerData.PowerID, UnleashPower, null);
    }

    void Update()
    {
        // m_CloneFX is set only when the clone spawns, so this cannot fire earlier. Both teardown
        // phases must be complete before it fires.
        if (m_CloneFX != null && m_TrailsUnspawnDone && m_LinksUnspawnDone && !m_IsForceDone)
        {
            MonoSingleton<PowerActivationManager>.Instance.ForcePowerDone(mPowerData.PowerID);
            m_IsForceDone = true;
        }

        UpdateCloneMat();
    }

    /// <summary>
    /// Dissolve-in waits until the clone's visuals are shown. At DISSOLVE_SPEED 1 it takes 2.5 s to
    /// go from -1 to 1.5. Dissolve-out goes from 1 to -1 in 2 s, then sets m_TrailsUnspawnDone.
    /// Materials are written only on frames where the value changed.
    /// </summary>
    public void UpdateCloneMat()
    {
        bool lToUpdateMat = false;

        if (m_AreTrailsSpawning)
        {
            if (m_LastCreatedClone != null && m_LastCreatedClone.IsVisible)
            {
                if (m_DissolveMat < 1.5f)
                {
                    m_DissolveMat += Time.deltaTime * DISSOLVE_SPEED;
                    lToUpdateMat = true;
                }
                else
                {
                    m_AreTrailsSpawning = false;
                }
            }
        }
        else if (m_AreTrailsUnspawning)
        {
            if (m_DissolveMat > -1.0f)
            {
                m_DissolveMat -= Time.deltaTime * DISSOLVE_SPEED;
                lToUpdateMat = true;
            }
            else
            {
                m_AreTrailsUnspawning = false;
                m_TrailsUnspawnDone = true;
            }
        }

        if (lToUpdateMat && m_RenderersToDissolve != null)
        {
            for (int i = 0; i < m_RenderersToDissolve.Count; ++i)
            {
                m_RenderersToDissolve[i].material.SetFloat("_Dissolve", m_DissolveMat);
            }
        }
    }

    /// <summary>
    /// Called from SidekickClone.Update. The lerp factor is remaining time divided by phase length,
    /// so it goes from 1 to 0. Vector3.Lerp clamps it, so a final frame with a negative remainder
    /// lands exactly on the end point.
    /// </summary>
    public void UpdateLinks()
    {
        if (m_AreLinksSpawning)
        {
            if (m_LinkUpdateRemainingTime >= 0)
            {
                m_LinkUpdateRemainingTime -= Time.deltaTime;

                // Grows the knight's line outward from the knight toward the clone. With
                // m_LinkGrowTime 1 and 0.25 s elapsed, the factor is 0.75, which puts the line's
                // end 25% of the way to the clone. Only the knight line is drawn during growth.
                Vector3 lCloneLinkGround = Vector3.Lerp(m_LastCreatedClone.transform.position, mCaster.transform.position, m_LinkUpdateRemainingTime / m_TypedPowerData.m_LinkGrowTime);
                if (m_PlayerLinkLineRenderer != null)
                    m_PlayerLinkLineRenderer.SetPositions(new Vector3[2] { mCaster.transform.position, lCloneLinkGround });
            }
            else
            {
                m_AreLinksSpawning = false;
                m_LinksSpawnDone = true;
            }
        }
        else if (m_AreLinksUnspawning)
        {
            if (m_LinkUpdateRemainingTime >= 0)
            {
                m_LinkUpdateRemainingTime -= Time.deltaTime;

                // Each line shrinks toward its own start. The knight line's end slides from the
                // frozen clone position back to the knight, and the clone line's end slides from
                // the knight back to that position.
                Vector3 lPlayerLinkDowngrade = Vector3.Lerp(m_AtDissolveClonePos, mCaster.transform.position, m_LinkUpdateRemainingTime / m_TypedPowerData.m_LinkResorbTime);
                Vector3 lCloneLinkDowngrade = Vector3.Lerp(mCaster.transform.position, m_AtDissolveClonePos, m_LinkUpdateRemainingTime / m_TypedPowerData.m_LinkResorbTime);

                if (m_PlayerLinkLineRenderer != null)
                    m_PlayerLinkLineRenderer.SetPositions(new Vector3[2] { mCaster.transform.position, lCloneLinkDowngrade });
                if (m_CloneLinkLineRenderer != null)
                    m_CloneLinkLineRenderer.SetPositions(new Vector3[2] { m_AtDissolveClonePos, lPlayerLinkDowngrade });
            }
            else
            {
                m_AreLinksUnspawning = false;
                m_LinksUnspawnDone = true;
            }
        }
        else if (m_LinksSpawnDone && !m_LinksUnspawnDone)
        {
            if (m_PlayerLinkLineRenderer != null)
                m_PlayerLinkLineRenderer.SetPositions(new Vector3[2] { mCaster.transform.position, m_CloneFX.transform.position });
            if (m_CloneLinkLineRenderer != null)
                m_CloneLinkLineRenderer.SetPositions(new Vector3[2] { m_CloneFX.transform.position, mCaster.transform.position });
        }
    }

    /// <summary>
    /// Picks the clone FX for the caster's knight type; any other type yields null.
    /// </summary>
    RData GetCloneType()
    {
        RData lCloneType = null;
        switch (mCaster.GetKnightType())
        {
            case EKnightType.Clay:
                {
                    lCloneType = m_TypedPowerData.m_ClayClones;
                    break;
                }
            case EKnightType.Macy:
                {
                    lCloneType = m_TypedPowerData.m_MacyClones;
                    break;
                }
            case EKnightType.Aaron:
                {
                    lCloneType = m_TypedPowerData.m_AaronClones;
                    break;
                }
            case EKnightType.Lance:
                {
                    lCloneType = m_TypedPowerData.m_LanceClones;
                    break;
                }
            case EKnightType.Axl:
                {
                    lCloneType = m_TypedPowerData.m_AxlClones;
                    break;
                }
        }

        return lCloneType;
    }

    public override void UnleashPower()
    {
        base.UnleashPower();
        MonoSingleton<AudioManager>.Instance.PlaySound(POWER_ACITVATE_SFX);

        // SidekickClone reads the caster from this data in CloneSetup, so it must be set before
        // the clone spawns.
        m_TypedPowerData.m_Caster = mCaster;
        m_StickToKnightBack = true;

        // The FX lifetime adds the particle fade time to the power's duration so particles can
        // fade after the effect ends.
        float lDuration = GetDuration() + m_TypedPowerData.m_WaitingTimeFadeParticules;
        PlayPowerFX(m_TypedPowerData.m_ActivationFX, mCaster.transform.position, Vector3.zero, lDuration, GetDuration());
        m_PlayerGlowFX = PlayPowerFX(m_TypedPowerData.m_KnightGlowFX, mCaster.transform.position, Vector3.zero, lDuration, GetDuration());
        m_PlayerGlowFX.SetParent(mCaster.transform);

        StartCoroutine(SpawnUnspawnClones());
    }

    /// <summary>
    /// Example with duration 10, m_DelayBeforeSpawn 0.5 and m_UnspawnTime 2: the clone appears at
    /// 0.5 s, teardown starts after a further 7.5 s wait (8 s in), and the clone is hidden at 9 s.
    /// </summary>
    IEnumerator SpawnUnspawnClones()
    {
        yield return new WaitForSeconds(m_TypedPowerData.m_DelayBeforeSpawn);

        float lRealDuration = GetDuration() + m_TypedPowerData.m_WaitingTimeFadeParticules;
        //clone
        m_CloneFX = PlayPowerFX(GetCloneType(), mCaster.transform.position, Vector3.zero, lRealDuration - m_TypedPowerData.m_UnspawnTime, GetDuration() - m_TypedPowerData.m_UnspawnTime);//useless to have different values for waiting time and duration
        m_LastCreatedClone = m_CloneFX.GetComponent<SidekickClone>();
        // Renderers are gathered including inactive ones, because the clone's visuals start
        // hidden.
        m_RenderersToDissolve = new List<Renderer>();
        {
            //only one call to GetComponentsInChildren, milliseconds are important here : it's castable 
            m_LastCreatedClone.m_GeoRef.GetComponentsInChildren<Renderer>(true, m_RenderersToDissolve);
        }
        // Must follow the assignments above, because SetupClone uses m_LastCreatedClone and
        // parents FX to m_CloneFX.
        SetupClone(m_LastCreatedClone);
        m_DissolveMat = -1.0f;
        m_AreTrailsSpawning = true;
        //links
        m_DissolveMat = -1.0f;
        m_AreLinksSpawning = true;
        m_LinkUpdateRemainingTime = m_TypedPowerData.m_LinkGrowTime;
        //loop SFX
        m_LoopSFX = MonoSingleton<GameAudioManager>.Instance.Play2DSound(POWER_LOOP_SFX, 1.0f, GetDuration() - m_TypedPowerData.m_DelayBeforeSpawn - m_TypedPowerData.m_UnspawnTime + 1.0f);
        if (m_LoopSFX != null)
        {
            // Clears the reference when the sound completes, so ManagePowerDone does not touch a
            // finished audio object.
            m_LoopSFX.SetPlayingCompleteCallback(delegate (IAudioObject aAudioObject)
            {
                m_LoopSFX = null;
            });
        }

        yield return new WaitForSeconds(GetDuration() - m_TypedPowerData.m_DelayBeforeSpawn - m_TypedPowerData.m_UnspawnTime);

        m_AreTrailsUnspawning = true;
        // Dissolve-out starts at 1, not at the 1.5 where dissolve-in stopped.
        m_DissolveMat = 1.0f;
        m_AreLinksUnspawning = true;
        m_LinkUpdateRemainingTime = m_TypedPowerData.m_LinkResorbTime;
        m_AtDissolveClonePos = m_CloneFX.transform.position;
        m_StickToKnightBack = false;
        // Detaches the clone glow from the clone FX before the clone is hidden.
        m_CloneGlowFX.transform.parent = null;
        m_EndFX = MonoSingleton<FXManager>.Instance.PlayFX(m_TypedPowerData.m_EndFX, m_CloneFX.transform.position, Vector3.zero, MonoSingleton<PowerActivationManager>.Instance.RemainingTime + m_TypedPowerData.m_WaitingTimeFadeParticules, "Power", MonoSingleton<PowerActivationManager>.Instance.RemainingTime);

        // The clone's visuals are hidden one second into the dissolve and link resorb.
        yield return new WaitForSeconds(DELAY_UNSPAWN_CLONE);

        m_LastCreatedClone.UnspawnClone();
    }

    void SetupClone(SidekickClone aClone)
    {
        float lDuration = GetDuration() + m_TypedPowerData.m_WaitingTimeFadeParticules;

        m_LastCreatedClone.Init(m_TypedPowerData, this);

        SetupTrails(lDuration);

        // The clone glow's lifetime ends DELAY_UNSPAWN_GLOW_FX before teardown starts. It is
        // parented to the clone FX so it moves with the clone.
        m_CloneGlowFX = MonoSingleton<FXManager>.Instance.PlayFX(m_TypedPowerData.m_CloneGlowFX, this.transform.position, Vector3.zero, lDuration - m_TypedPowerData.m_DelayBeforeSpawn - m_TypedPowerData.m_UnspawnTime - DELAY_UNSPAWN_GLOW_FX, "Power", GetDuration() - m_TypedPowerData.m_DelayBeforeSpawn - m_TypedPowerData.m_UnspawnTime - DELAY_UNSPAWN_GLOW_FX);
        m_CloneGlowFX.transform.parent = m_CloneFX.transform;

        m_EndFX = MonoSingleton<FXManager>.Instance.PlayFX(m_TypedPowerData.m_EndFX, m_CloneFX.transform.position, Vector3.zero, 2.0f + m_TypedPowerData.m_WaitingTimeFadeParticules, "Power", 2.0f);
        m_EndFX.transform.parent = m_CloneFX.transform;
    }

    /// <summary>
    /// Each link line is the LineRenderer on the first child of its FX. Both end
    /// DELAY_UNSPAWN_GLOW_FX before the duration minus the spawn delay.
    /// </summary>
    void SetupTrails(float aDuration)
    {
        m_PlayerLinkFX = MonoSingleton<FXManager>.Instance.PlayFX(m_TypedPowerData.m_KnightLinkFX, Vector3.zero, Vector3.zero, aDuration - m_TypedPowerData.m_DelayBeforeSpawn - DELAY_UNSPAWN_GLOW_FX, "Power", GetDuration() - m_TypedPowerData.m_DelayBeforeSpawn - DELAY_UNSPAWN_GLOW_FX);
        m_PlayerLinkLineRenderer = m_PlayerLinkFX.transform.GetChild(0).GetComponent<LineRenderer>();
        m_CloneLinkFX = MonoSingleton<FXManager>.Instance.PlayFX(m_TypedPowerData.m_CloneLinkFX, Vector3.zero, Vector3.zero, aDuration - m_TypedPowerData.m_DelayBeforeSpawn - DELAY_UNSPAWN_GLOW_FX, "Power", GetDuration() - m_TypedPowerData.m_DelayBeforeSpawn - DELAY_UNSPAWN_GLOW_FX);
        m_CloneLinkLineRenderer = m_CloneLinkFX.transform.GetChild(0).GetComponent<LineRenderer>();
    }

    /// <summary>
    /// Fades the loop sound to silence if it is still playing. On a cancel, the link lines are also
    /// collapsed to one zero point and returned to the pool; on a normal end they expire on their
    /// own lifetimes.
    /// </summary>
    protected override void ManagePowerDone(bool aIsPowerCanceled)
    {
        StopAllCoroutines();

        //i don't want the loop SFX to continue when knight dies and receive reviving stone
        {
            if (m_LoopSFX != null && m_LoopSFX.IsPlaying())
            {
                MonoSingleton<GameAudioManager>.Instance.FadeSound(m_LoopSFX, 0.0f);
            }
            m_LoopSFX = null;
        }

        //i don't want the links spawning / unspawning when knight dies and receive reviving stone
        if (aIsPowerCanceled)
        {
            Vector3[] lDefaultLinkPositions = new Vector3[1] { Vector3.zero };
            if (m_PlayerLinkFX != null)
            {
                if (m_PlayerLinkLineRenderer != null)
                    m_PlayerLinkLineRenderer.SetPositions(lDefaultLinkPositions);
                m_PlayerLinkFX.AddToPool();
            }
            if (m_CloneLinkFX != null)
            {
                if (m_CloneLinkLineRenderer != null)
                    m_CloneLinkLineRenderer.SetPositions(lDefaultLinkPositions);
                m_CloneLinkFX.AddToPool();
            }
        }

        // References are dropped in every case so a later cast starts from fresh state.
        m_LastCreatedClone = null;
        m_PlayerLinkLineRenderer = null;
        m_CloneLinkLineRenderer = null;
        if (null != m_RenderersToDissolve)
        {
            m_RenderersToDissolve.Clear();
            m_RenderersToDissolve = null;
        }
    }
}
