/*
 * Runs Screaming Shatter, which either a hero or an enemy can cast. On unleash it plays an aura
 * and an icon FX at a random point. Two coroutines then start together: one plays the inhale, and
 * the other later plays the scream, marks each target with a broken-sword FX and makes the caster
 * invincible. Cast chooses the caster path and sets m_PowerCaster, which every later step uses.
 * ManagePowerDone stops the coroutines and sounds and sends the icon out. It removes invincibility
 * only when m_HasSetImmunity shows this power set it.
 */
using System.Collections.Generic;
using BelmeZa;
using UnityEngine;

public class ScreamingShatterPower : Power
{
    #region Private Constants

    private const string APPEAR_SFX = "ScreamingShatter_Appear";
    private const string INHALE_SFX = "ScreamingShatter_Inhale";
    private const string SCREAM_SFX = "ScreamingShatter_Shriek";
    private const string LOOP_SFX = "ScreamingShatter_Loop";
    private const string LAUGH_LOOP = "ScreamingShatter_Laugh";

    private const float FX_LIFETIME = 2f;
    private const float FX_FADETIME = 1f;

    private const float UPDATE_DELAY = 0.1f;

    #endregion

    #region Private Variables

    /// <summary>
    /// Either mCaster or mEnemyCaster, whichever cast the power. It is used for sounds and
    /// invincibility.
    /// </summary>
    private CharacterController m_PowerCaster;

    private ScreamingShatterData m_PowerData;

    private AudioObject m_LoopSFX;
    private AudioObject m_ShriekLoopSFX;
    private AudioObject m_LaughLoopSFX;

    private GameObject m_BreakSword;
    private GameObject m_SubBolt;
    private Animator m_IconAnimator;

    private Vector3 m_SpawnPoint;

    /// <summary>
    /// True only after WaitAndGetImmune has made the caster invincible.
    /// </summary>
    private bool m_HasSetImmunity;

    #endregion

    #region Public Methods

    public override void Cast()
    {
        m_PowerData = mPowerData.SpecificData as ScreamingShatterData;
        // A null mCaster means an enemy cast it. In that case the power is started through
        // PowerActivationManager with the combo duration sum, not through a cast animation.
        if (mCaster != null)
        {
            m_PowerCaster = mCaster;
            mCaster.CastPower(m_PowerData.GenericData.PowerID, UnleashPower, null);
        }
        else
        {
            m_PowerCaster = mEnemyCaster;
            PowerActivationManager.Instance.ActivatePower(EPower.SCREAMING_SHATTER, ComboPowerManager.Instance.DurationSum, false);
        }   
    }

    public override void UnleashPower()
    {
        base.UnleashPower();

        GameAudioManager.Instance.Play3DSoundWithParent(APPEAR_SFX, m_PowerCaster.transform);

        m_LaughLoopSFX = GameAudioManager.Instance.Play2DSound(LAUGH_LOOP);

        if (m_LaughLoopSFX != null)
        {
            m_LaughLoopSFX.SetPlayingCompleteCallback(delegate (IAudioObject aAudioObject)
            {
                m_LaughLoopSFX = null;
            });
        }

        // The spawn point is chosen once and shared by the icon, inhale and scream FX.
        m_SpawnPoint = GetRandomPositionAroundCenter(1f, 0f, null, 0.2f);

        PlayAuraFX(m_PowerData.m_AuraFX, m_PowerData.m_AuraColors);

        // The icon lives for the power's duration plus the particle fade time.
        PlayingFX fx = PlayPowerFX(m_PowerData.m_IconFX, m_SpawnPoint, Vector3.zero, GetDuration() + m_PowerData.m_WaitingTimeFadeParticules, GetDuration());
        fx.OnAddedToPool += OnIconPooled;

        FXReference reference = fx.GetComponent<FXReference>();
        // The icon prefab must have its animator, broken sword and sub bolt at child indices 0, 1
        // and 2.
        m_IconAnimator = reference.GetSpecificChild(0).GetComponent<Animator>();
        m_BreakSword = reference.GetSpecificChild(1);
        m_SubBolt = reference.GetSpecificChild(2);

        m_IconAnimator.enabled = true;
        // The sub bolt stays hidden until the scream step.
        m_SubBolt.SetActive(false);

        // Both coroutines start in the same frame and each waits its own delay. With the defaults,
        // the inhale comes at 0.5 s and the scream at 1.0 s.
        StartCoroutine("WaitAndInhale");

        StartCoroutine("WaitAndScream");
    }

    #endregion

    #region Private Base Overrides

    private void OnIconPooled(PlayingFX aFX)
    {
        // Unsubscribes so the pooled FX, when reused, does not call back into this power.
        aFX.OnAddedToPool -= OnIconPooled;

        if (m_BreakSword != null)
            m_BreakSword.SetActive(false);
    }

    #endregion

    #region Private Methods

    private System.Collections.IEnumerator WaitAndInhale()
    {
        yield return new WaitForSeconds(m_PowerData.m_InhaleDelay);

        GameAudioManager.Instance.Play3DSoundWithParent(INHALE_SFX, m_PowerCaster.transform);

        PlayPowerFX(m_PowerData.m_DarkMatterFX, m_SpawnPoint, Vector3.zero, m_PowerData.m_InhaleDuration, m_PowerData.m_InhaleDuration);
    }


    private System.Collections.IEnumerator WaitAndScream()
    {
        yield return new WaitForSeconds(m_PowerData.m_ScreamDelay);

        // The scream needs the icon children found in UnleashPower.
        m_SubBolt.SetActive(true);

        m_ShriekLoopSFX = GameAudioManager.Instance.Play3DSoundWithParent(SCREAM_SFX, m_PowerCaster.transform);

        PlayPowerFX(m_PowerData.m_ScreamingFX, m_SpawnPoint, Vector3.zero, m_PowerData.m_ScreamDuration, m_PowerData.m_ScreamDuration);

        m_IconAnimator.SetTrigger("Scream");

        ApplyEffect();
    }

    private void ApplyEffect()
    {
        // Read once at scream time. Every broken-sword FX lasts this long plus the fade time.
        float remaining = PowerActivationManager.Instance.RemainingTime;

        m_LoopSFX = GameAudioManager.Instance.Play2DSound(LOOP_SFX);

        if (m_LoopSFX != null)
        {
            m_LoopSFX.SetPlayingCompleteCallback(delegate (IAudioObject aAudioObject)
            {
                m_LoopSFX = null;
            });
        }

        StartCoroutine("WaitAndGetImmune");

        List<CharacterController> l_EnemyCharacters = new List<CharacterController>();

        // A hero's cast marks every targetable enemy. An enemy's cast marks only the knight the
        // player controls.
        if (mCaster != null)
        {
            l_EnemyCharacters = CombatEnemyUtil.GetTargetableEnemyList();
        }
        else
        {
            l_EnemyCharacters.Add(CombatManager.Instance.GetControlledKnight());
        }

        for(int i = 0; i < l_EnemyCharacters.Count; i++)
        {
            Transform l_EnemyTransform = l_EnemyCharacters[i].transform;

            // Each broken-sword FX is parented to its target so it follows that target.
            PlayPowerFX(m_PowerData.m_BrokenSwordFX, l_EnemyTransform.position, Vector3.zero, remaining + m_PowerData.m_WaitingTimeFadeParticules, remaining).transform.SetParent(l_EnemyTransform);
        }
    }

    private System.Collections.IEnumerator WaitAndGetImmune()
    {
        // Waits, polling every UPDATE_DELAY seconds, while the caster is already invincible from
        // elsewhere. This power never takes over invincibility it did not set.
        while (m_PowerCaster.IsInvincible)
        {
            yield return new WaitForSeconds(UPDATE_DELAY);
        }

        m_PowerCaster.IsInvincible = true;
        m_HasSetImmunity = true;
    }

    protected override void ManagePowerDone(bool a_IsPowerCanceled)
    {
        // Also stops a WaitAndGetImmune that is still waiting, so invincibility is never set after
        // the power ends.
        StopAllCoroutines();

        if (m_SubBolt)
        {
            m_SubBolt.SetActive(false);
        }

        // A cancel stops the sounds at once; a normal end fades them over 1 second.
        float l_Fade = a_IsPowerCanceled ? 0f : 1f;
        if(m_LaughLoopSFX != null)
        {
            m_LaughLoopSFX.Stop(l_Fade);
        }
        if (m_LoopSFX != null)
        {
            m_LoopSFX.Stop(l_Fade);
        }
        if (m_ShriekLoopSFX != null)
        {
            m_ShriekLoopSFX.Stop(l_Fade);
        }
        if (m_IconAnimator != null)
        {
            m_IconAnimator.SetTrigger("Out");
        }

        if (m_PowerCaster != null && m_HasSetImmunity)
        {
            // Clears invincibility only when it was set by this power.
            m_PowerCaster.IsInvincible = false;
        }
        // Resets the flag so a later run of this power starts without it.
        m_HasSetImmunity = false;
    }

    #endregion
}
