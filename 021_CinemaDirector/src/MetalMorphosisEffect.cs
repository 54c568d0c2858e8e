/*
 * Slows an enemy to a stop over a set time, then turns it to stone. Init starts the status FX and
 * the SlowEnemy coroutine, which runs UpdateProgression to lower global speed each frame, waits
 * the slow duration, plays the ending sound and adds a PetrifiedEffect. m_MultSpeedSum records the
 * total speed change so that petrification, death or EndEffect can hand the controller the
 * opposite amount and bring it back to its earlier speed.
 */
using BelmeZa;
using System.Collections;
using UnityEngine;

public class MetalMorphosisEffect : CrowdControlEffect
{
    float m_MultSpeedSum = 0f;
    MetalMorphosisEffectData m_Data;
    PetrifiedEffect m_PetrifyEffect;
    PlayingFX m_FX;

    public MetalMorphosisEffect()
    { }

    public override void Init(StatusEffectData aStatusData)
    {
        base.Init(aStatusData);
        m_Data = aStatusData as MetalMorphosisEffectData;

        if (!RData.IsNullOrEmpty(m_Data.m_StatusEffectFX))
        {
            m_FX = MonoSingleton<FXManager>.Instance.PlayFX(m_Data.m_StatusEffectFX, m_Controller.Position
                , Vector3.zero, m_Data.m_SlowDuration + m_Data.m_FadeTime, m_Data.m_PoolName);
            m_FX.SetParent(m_Controller.transform);
        }

        // Coroutines here are started by method name, so renaming SlowEnemy or UpdateProgression
        // means changing these strings too.
        StartCoroutine("SlowEnemy");
    }

    IEnumerator SlowEnemy()
    {
        if (m_Controller != null)
        {
            StartCoroutine("UpdateProgression");
            m_Controller.DeathReached += OnDeathReached;
            yield return new WaitForSeconds(m_Data.m_SlowDuration);
            MonoSingleton<GameAudioManager>.Instance.Play2DSound(m_Data.m_TickingEndSFXName);
            ApplyPetrifiedEffect();
        }
    }

    IEnumerator UpdateProgression()
    {
        float timer = 0f;
        float multSpeedSum = 0f;
        m_MultSpeedSum = 0f;

        while (timer < m_Data.m_SlowDuration && m_Controller.IsTargetable())
        {
            timer += Time.deltaTime;
            // Each frame removes deltaTime / SlowDuration, so a full run totals about -1; with a 2
            // second duration and 0.5 second frames, that is four steps of -0.25.
            m_Controller.ChangeGlobalSpeed(-Time.deltaTime / m_Data.m_SlowDuration);
            multSpeedSum += -Time.deltaTime / m_Data.m_SlowDuration;
            m_MultSpeedSum = multSpeedSum;
            yield return null;
        }
    }

    void ApplyPetrifiedEffect()
    {
        if (m_Controller.IsTargetable())
        {
            if (m_FX != null)
            {
                m_FX.FadeAndAddToPool(m_Data.m_FadeTime);
            }
            m_PetrifyEffect = m_Controller.AddStatusEffect<PetrifiedEffect>(m_Data.m_PowerColor, false);
            if (m_PetrifyEffect != null)
            {
                // The accumulated slow is reversed and cleared here, so a later EndEffect or death
                // handler reverses nothing a second time.
                m_Controller.ChangeGlobalSpeed(-m_MultSpeedSum);
                m_MultSpeedSum = 0f;
                m_PetrifyEffect.Init(m_Data.m_PetrifiedData);
            }
        }
    }

    void OnDeathReached(CharacterController aEnemy)
    {
        aEnemy.DeathReached -= OnDeathReached;
        if (m_PetrifyEffect != null)
        {
            m_PetrifyEffect.EndEffect();
        }
        aEnemy.ChangeGlobalSpeed(-m_MultSpeedSum);
        m_MultSpeedSum = 0f;
    }

    public override void EndEffect()
    {
        StopAllCoroutines();
        if (m_FX != null && m_FX.isActiveAndEnabled)
        {
            m_FX.FadeAndAddToPool(m_Data.m_FadeTime);
        }
        m_Controller.DeathReached -= OnDeathReached;
        m_Controller.ChangeGlobalSpeed(-m_MultSpeedSum);
        m_MultSpeedSum = 0f;
        
        if (m_PetrifyEffect != null)
        {
            m_PetrifyEffect.EndEffect();
        }
        base.EndEffect();
    }
}
