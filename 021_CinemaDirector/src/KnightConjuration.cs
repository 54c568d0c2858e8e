/*
 * Runs the conjuration phase of the knight combo. It plays activation and casting FX attached to
 * the caster's root bone plus an icon sound and a fading-in magic loop, and gives every living
 * enemy one slow. Each time the base calls CoroutineUpdate, enemies alive and not yet in
 * m_EnemyList are recorded and given a ChangeGlobalSpeedEffect, or have this caster's existing one
 * reset. The slow settings are built lazily once and shared by all enemies. ManagePhaseDone stops
 * the loop sound, at once if the phase is canceled or with a fade otherwise, and drops the enemy
 * list.
 */
using BelmeZa;
using UnityEngine;
using System.Collections.Generic;

public class KnightConjuration : ComboPowerConjuration
{
    private AudioObject m_MagicSfxLoop;
    private KnightConjurationData m_TypedData;
    /// <summary>
    /// Built on first use and reused for every enemy slowed by this conjuration.
    /// </summary>
    private ChangeGlobalSpeedEffectData m_SpeedEffectData;
    /// <summary>
    /// Enemies already slowed during this conjuration, excluded from later passes.
    /// </summary>
    private List<CharacterController> m_EnemyList;
    private float m_FadeOut;

    private const float SLOW_FX_Y = 3.0f;

    public override void InitialisePhase(ComboPowerPhaseData aPhaseData, GenericPowerData aPowerData)
    {
        base.InitialisePhase(aPhaseData, aPowerData);

        m_TypedData = aPhaseData as KnightConjurationData;

        // The fade argument is one second less than the conjuration duration.
        m_FadeOut = PowerUtil.CONJURATION_DURATION - 1.0f;

        PlayingFX activatedFx = PlayComboFX(m_TypedData.m_ActivateFx, m_Caster.KnightVisualRef.RootBone.transform.position, Vector3.zero, PowerUtil.CONJURATION_DURATION, m_FadeOut);
        // Parented to the root bone so the FX follows the caster's body.
        activatedFx.transform.SetParent(m_Caster.KnightVisualRef.RootBone.transform);

        PlayingFX castingFx = PlayComboFX(m_TypedData.m_CastingFx, m_Caster.KnightVisualRef.RootBone.transform.position, Vector3.zero, PowerUtil.CONJURATION_DURATION, m_FadeOut);
        castingFx.transform.SetParent(m_Caster.KnightVisualRef.RootBone.transform);

        GameAudioManager.Instance.Play2DSound(m_TypedData.m_IconAppearSfx, 1.0f, 0.0f);
        // The sound call may return null, hence the check; the completion callback clears the
        // field so ManagePhaseDone does not stop an already finished sound.
        m_MagicSfxLoop = GameAudioManager.Instance.Play2DSound(m_TypedData.m_MagicLoopSfx, 1.0f, m_TypedData.m_MagicLoopFadeIn);

        if (m_MagicSfxLoop != null)
        {
            m_MagicSfxLoop.SetPlayingCompleteCallback(delegate (IAudioObject aAudioObject)
            {
                m_MagicSfxLoop = null;
            });
        }

        m_EnemyList = new List<CharacterController>();
    }

    protected override void CoroutineUpdate()
    {
        // The returned collection is copied into an array before the loop adds to m_EnemyList.
        CharacterController[] enemyArray = CombatEnemyUtil.GetEnemyAliveListExcept(m_EnemyList).ToArray();

        for (int i = 0; i < enemyArray.Length; ++i)
        {
            // Null or dead entries are skipped and not recorded, so they can be considered again
            // on a later pass.
            if (enemyArray[i] != null && !enemyArray[i].IsDead())
            {
                m_EnemyList.Add(enemyArray[i]);
                AddSlowEffect(enemyArray[i]);
            }
        }
    }

    private void AddSlowEffect(CharacterController a_CharacterController)
    {
        ChangeGlobalSpeedEffect comp = a_CharacterController.gameObject.GetComponent<ChangeGlobalSpeedEffect>();

        // An existing slow from this same caster is reset instead of stacking a second effect.
        if (comp != null && comp.Caster == m_Caster)
        {
            comp.Reset();
        }
        else
        {
            comp = a_CharacterController.AddStatusEffect<ChangeGlobalSpeedEffect>(m_PowerData.PowerColor, false);

            if(null != comp)
            {
                // Speed effect data is created from the power color of the first enemy slowed and
                // then reused.
                if (m_SpeedEffectData == null)
                {
                    CreateSpeedEffectData(m_PowerData.PowerColor);
                }

                comp.Init(m_SpeedEffectData);
            }
        }
    }

    private void CreateSpeedEffectData(EPowerColor a_PowerColor)
    {
        m_SpeedEffectData = new ChangeGlobalSpeedEffectData();
        // The slow multiplier is derived from m_SlowDown (default -0.5) and the power color.
        m_SpeedEffectData.m_SpeedMultiplier = PowerUtil.GetNegatifEffect(m_TypedData.m_SlowDown, a_PowerColor);
        m_SpeedEffectData.m_Duration = m_TypedData.m_SlowDownDuration;
        m_SpeedEffectData.m_Caster = m_Caster;
        m_SpeedEffectData.m_PoolName = "Power";
        m_SpeedEffectData.m_SlowFX = m_TypedData.m_SlowFx;
        m_SpeedEffectData.m_SlowFXLocalEulerAngle = Vector3.zero;
        // Places the slow FX SLOW_FX_Y units above the enemy's origin.
        m_SpeedEffectData.m_SlowFXLocalPosition = new Vector3(0.0f, SLOW_FX_Y, 0.0f);
        m_SpeedEffectData.m_StatusClass = typeof(ChangeGlobalSpeedEffect);
        m_SpeedEffectData.m_PowerColor = m_PowerData.PowerColor;
        m_SpeedEffectData.m_PowerElement = m_PowerData.m_PowerElement;
    }

    protected override void CallConjurationDoneEvent()
    {
        ConjurationDone(m_Caster.transform, this);
    }

    public override void ManagePhaseDone(bool aIsPhaseCanceled)
    {
        // A canceled phase cuts the loop sound at once; a normal end fades it over
        // m_MagicLoopFadeOut.
        if (aIsPhaseCanceled)
        {
            if (null != m_MagicSfxLoop)
            {
                m_MagicSfxLoop.Stop();
            }
        }
        else
        {
            if (null != m_MagicSfxLoop)
            {
                m_MagicSfxLoop.Stop(m_TypedData.m_MagicLoopFadeOut);
            }
        }

        if (m_EnemyList != null)
        {
            m_EnemyList.Clear();
            m_EnemyList = null;
        }
    }
}
