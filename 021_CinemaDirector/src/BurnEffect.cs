/*
 * Burns the controller. Init either builds a HitData or reuses the one in the data, chooses an FX
 * position, and plays a burn FX parented to this object. It can also play a 3D sound, then starts
 * two coroutines. BurnTarget applies the hit at once and then every HitFrequency seconds until
 * EffectDone stops all coroutines. FadeSoundAfterTime lowers the sound's volume starting one
 * second before the duration ends. The audio source is kept on the shared status data, and its
 * completion callback clears it so later code skips a finished source.
 */
using UnityEngine;
using BelmeZa;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Implements the burn effect
/// </summary>
public class BurnEffect : StatusEffect
{
    private const float SOUND_FADE_TIME_OFFSET = 1.0f;

    private PlayingFX m_BurnFX;
    private BurnStatusData m_TypedData;

    private Vector3 m_FXPosition;

    private HitData m_HitData;

    public BurnEffect()
    {
    }

    // Use this for initialization
    public override void Init(StatusEffectData aStatusData)
    {
        base.Init(aStatusData);

        m_TypedData = aStatusData as BurnStatusData;

        // Without a HitData in the data, one is built from DamagePerHit and the power element.
        // Otherwise the data's own instance is used, so the FX fields set below are written into
        // that shared object.
        if (m_TypedData.m_HitData == null)
        {
            m_HitData = new HitData(m_TypedData.DamagePerHit, null, m_TypedData.m_PowerElement);
            m_HitData.PowerColor = m_TypedData.m_DamageColor;
        }
        else
        {
            m_HitData = m_TypedData.m_HitData;
        }

        if (m_TypedData.m_StatusEffectFX != null)
        {
            m_HitData.HitFX = m_TypedData.m_StatusEffectFX;
            m_HitData.FxPoolName = m_TypedData.m_PoolName;
        }

        // A hit FX parent is used only when the data asks for one and the controller isn't immune
        // to the power color. Enemies use their BurnFXParent, other visual references use
        // HitFXParent, and in every other case the FX sits at this effect's position.
        if (m_TypedData.m_WantHitFxParent && !m_Controller.IsImmuneToColor(m_TypedData.m_PowerColor))
        {
            EnemyVisualReference lEnemyReference = m_Controller.VisualReference as EnemyVisualReference;
            if (lEnemyReference == null)
            {
                m_FXPosition = m_Controller.VisualReference.HitFXParent.position;
            }
            else
            {
                m_FXPosition = lEnemyReference.BurnFXParent.position;
            }
        }
        else
        {
            m_FXPosition = transform.position;
        }

        if (m_TypedData.BurnFX != null) {
            // The FX lifetime is Duration plus FadeTime, so a 5 s burn with a 1 s fade gives 6 s,
            // with Duration also passed as the final argument.
            m_BurnFX = MonoSingleton<FXManager>.Instance.PlayFX(m_TypedData.BurnFX, m_FXPosition, Vector3.up, m_TypedData.m_Duration + m_TypedData.m_FadeTime, m_TypedData.PoolName, m_TypedData.m_Duration );
        } else {
            m_BurnFX = MonoSingleton<FXManager>.Instance.PlayFX( EFX.GENERIC_BURN, m_FXPosition, Vector3.up, m_TypedData.m_Duration + m_TypedData.m_FadeTime, "CombatGeneric", m_TypedData.m_Duration );
        }

        if( m_TypedData.m_PlaySound )
        {
            m_TypedData.m_AudioSource = MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent( m_TypedData.m_AudioName, gameObject.transform , 1f, 0f );

            if( m_TypedData.m_AudioSource != null )
            {
                m_TypedData.m_AudioSource.SetPlayingCompleteCallback( ( aSource ) => {
                    m_TypedData.m_AudioSource = null;
                } );
            }
        }

        m_BurnFX.transform.parent = this.transform;
        m_BurnFX.transform.rotation = Quaternion.Euler(m_TypedData.m_FXRotation);

        // Both coroutines run until EffectDone calls StopAllCoroutines.
        StartCoroutine("BurnTarget");

        StartCoroutine(FadeSoundAfterTime());
    }

    private IEnumerator BurnTarget()
    {
        // This is where the burn deals damage
        while (true)
        {
            // The first hit lands on the same frame as Init, before any wait. With frequency 0.5,
            // hits land at 0, 0.5, 1.0 … seconds until the effect ends.
            m_Controller.ReceiveHit(m_HitData);

            float lTimer = 0.0f;
            // Time is summed per frame, so the wait ends on the first frame whose total reaches
            // HitFrequency, and intervals can run slightly long.
            while (lTimer < m_TypedData.HitFrequency)
            {
                lTimer += Time.deltaTime;
                yield return 0;
            }
        }
    }

    /// <summary>
    /// Called right before before the effect is destroyed.
    /// </summary>
    protected override void EffectDone()
    {
        if (m_BurnFX != null )
        {
            // Fading to the pool happens only while FXManager still exists and the FX is active.
            // The reference is cleared in every case so it isn't touched again.
            if (MonoSingleton<FXManager>.IsInstantiated && m_BurnFX != null && m_BurnFX.isActiveAndEnabled)
            {
                m_BurnFX.FadeAndAddToPool(m_TypedData.m_FadeDuration);
                m_BurnFX = null;
            }
            m_BurnFX = null;
        }

        if (m_TypedData.m_AudioSource != null)
        {
            m_TypedData.m_AudioSource.Stop();
        }

        StopAllCoroutines();
        base.EffectDone();
    }

    private IEnumerator FadeSoundAfterTime()
    {
        // A 4 s duration starts the fade at 3 s.
        yield return new WaitForSeconds(m_TypedData.m_Duration - SOUND_FADE_TIME_OFFSET);

        // Volume drops by deltaTime each frame, so a volume of 1 reaches 0 in about one second.
        // The loop also ends once the completion callback clears the source.
        while (m_TypedData.m_AudioSource != null && m_TypedData.m_AudioSource.volume > 0)
        {
            m_TypedData.m_AudioSource.volume -= Time.deltaTime;
            yield return null;
        }

    }
}
