/*
 * Runs a timed series of growing damage waves from the caster's position. ActivateEffects builds
 * one HitData per damage ratio, then adds charge FX, a 2D loop sound, a white flash and camera
 * shake. It then starts WaveInterval, which waits each wave's delay and calls AddWave. Each wave
 * is a pooled SpeedBehaviorWave whose collision event reaches OnCollisionStarted and hits the
 * enemy with that wave's HitData; when the wave returns to the pool it is unsubscribed and dropped
 * from m_WaveList. ManagePhaseDone stops the coroutine, detaches every listed wave and stops the
 * loop sound, at once on cancel and with a fade otherwise.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SpeedBehavior : ComboPowerBehavior
{
    SpeedBehaviorData m_TypedData = null;
    HitData[] m_HitDataArray = null;
    List<SpeedBehaviorWave> m_WaveList = null;
    /// <summary>
    /// The handle is kept so the coroutine can be stopped on a repeat activation and in
    /// ManagePhaseDone.
    /// </summary>
    Coroutine m_WaveInterval = null;
    Vector3 m_InitialPos = Vector3.zero;
    /// <summary>
    /// The completion callback in AddLoopSfx sets this to null, so ManagePhaseDone does not stop a
    /// sound that has already ended.
    /// </summary>
    AudioObject m_LoopSfx = null;
    CombatCamera m_Cam = null;
    /// <summary>
    /// Index of the next wave to spawn; it indexes every per-wave array and becomes the wave's
    /// HitData index.
    /// </summary>
    int m_CurrentWave = 0;

    #region Methods
    public override void InitialisePhase(ComboPowerPhaseData aPhaseData, GenericPowerData aPowerData)
    {
        base.InitialisePhase(aPhaseData, aPowerData);
        // The as cast yields null for any other data type, and every later method dereferences
        // m_TypedData.
        m_TypedData = aPhaseData as SpeedBehaviorData;        
    }

    public override void ActivateEffects()
    {
        m_Cam = CombatManager.Instance.GetCombatCamera;

        Camera cam = CombatManager.Instance.GetCamera;
        CameraFlashController flash = cam.GetComponent<CameraFlashController>();

        m_WaveList = new List<SpeedBehaviorWave>();

        CreateHitDataArray();

        // Add charge FX
        AddChargingFx(m_Caster.transform);

        // Add loop SFX
        AddLoopSfx();

        m_InitialPos = m_Caster.VisualTransform.position;
        // A visual at or below the ground uses the configured height instead; y = 0 becomes 0.05
        // with the default data, while y = 1.2 is kept.
        m_InitialPos.y = (m_InitialPos.y <= 0) ? m_TypedData.m_WaveFxDefaultY : m_InitialPos.y;
        m_CurrentWave = 0;

        // Stops a coroutine left from an earlier activation, so two loops never spawn waves from
        // the shared m_CurrentWave.
        if (m_WaveInterval != null)
        {
            StopCoroutine(m_WaveInterval);
            m_WaveInterval = null;
        }

        if(flash)
        {
            flash.WhiteFlash();
        }

        if(m_Cam != null)
        {
            m_Cam.AddCameraShake(m_TypedData.m_CamShake);
        }

        // Started by method name, so renaming WaveInterval breaks both this call and the
        // StopCoroutine calls on the handle.
        m_WaveInterval = StartCoroutine("WaveInterval");
    }

    void CreateHitDataArray()
    {
        // One crit hit per damage ratio; the array must hold at least m_WaveMaxCount entries,
        // because OnCollisionStarted indexes it by wave index.
        m_HitDataArray = new HitData[m_TypedData.m_WaveDamageRatioArray.Length];
        for (int i = 0; i < m_TypedData.m_WaveDamageRatioArray.Length; i++)
        {
            m_HitDataArray[i] = new HitData(m_TypedData.m_FlatDamage, m_Caster, m_PowerData.m_PowerElement)
            {
                AttackPowerPercent = m_TypedData.m_WaveDamageRatioArray[i],
                PowerColor = m_PowerData.PowerColor,
                HitSoundName = m_TypedData.m_HitSfx,
                IsCrit = true
            };
        }
    }

    IEnumerator WaveInterval()
    {
        float time = 0.0f;

        // Delays count from the previous wave. With delays {0, 0.3}, wave 0 spawns in the same
        // frame and wave 1 about 0.3 s later. AddWave raises m_CurrentWave, which ends the loop
        // after m_WaveMaxCount waves.
        while(m_CurrentWave < m_TypedData.m_WaveMaxCount)
        {
            time = 0.0f;

            while (time < m_TypedData.m_WaveDelayArray[m_CurrentWave])
            {
                time += Time.deltaTime;
                yield return null;
            }

            AddWave();
        }
    }
    
    void AddLoopSfx()
    {
        m_LoopSfx = GameAudioManager.Instance.Play2DSound(m_TypedData.m_LoopSfx);

        if(m_LoopSfx != null)
        {
            m_LoopSfx.SetPlayingCompleteCallback((aAudioObject) =>
            {
                m_LoopSfx = null;
            });
        }
    }
    
    void AddChargingFx(Transform a_Transform)
    {
        // The FX is parented and then zeroed locally, so it sits on the caster and follows it.
        PlayingFX fx = PlayComboFX(m_TypedData.m_ChargeFx, a_Transform.position, Vector3.zero, m_Duration, m_Duration - 3);
        fx.transform.SetParent(a_Transform, true);
        fx.transform.localEulerAngles = Vector3.zero;
        fx.transform.localPosition = Vector3.zero;
    }

    void AddWave()
    {
        // The FX spawns at the position captured at activation, so waves do not follow the caster
        // once it moves.
        PlayingFX fx = PlayComboFX(m_TypedData.m_WaveFx, m_InitialPos, Vector3.zero, m_TypedData.m_WaveFxDuration, m_TypedData.m_WaveFxDuration - 3.0f);
        SpeedBehaviorWave speedWave = fx.gameObject.GetComponent<SpeedBehaviorWave>();
        // Subscribing before Init and Tween ensures that collisions during the tween already reach
        // this behavior.
        speedWave.OnCollisionStarted += OnCollisionStarted;
        speedWave.OnEnterPoolCallback += OnEnterPoolCallback;
        speedWave.Init(m_CurrentWave, m_TypedData.m_WaveRadiusArray[m_CurrentWave], m_TypedData.m_WaveStartSizeArray[m_CurrentWave],
            m_TypedData.m_WaveStartSpeedArray[m_CurrentWave], m_TypedData.m_WaveFxAnimationCurve);
        speedWave.Tween(m_TypedData.m_WaveTweenDuration, 0.0f);
        m_WaveList.Add(speedWave);
        // The counter is incremented after Init, so each wave keeps the index it was spawned with.
        m_CurrentWave++;        
    }

    void OnCollisionStarted(int a_Index, CharacterController a_Enemy)
    {
        PlayingFX fx = PlayComboFX(m_TypedData.m_ImpactFx, a_Enemy.Position, Vector3.zero, m_TypedData.m_ImpactFxDuration);
        FXReference fxReference = fx.GetComponent<FXReference>();
        fxReference.ChildFx.GetComponent<FXStartColor>().SetColor(m_TypedData.m_ImpactFxColor);

        // Each collision start reported by a wave applies that wave's HitData once.
        a_Enemy.ReceiveHit(m_HitDataArray[a_Index]);
    }

    void OnEnterPoolCallback(SpeedBehaviorWave a_Wave)
    {
        // Both handlers are removed, so a pooled wave reused later cannot call back into this
        // phase.
        a_Wave.OnEnterPoolCallback -= OnEnterPoolCallback;
        a_Wave.OnCollisionStarted -= OnCollisionStarted;
        m_WaveList.Remove(a_Wave);
    }

    // Override this to handle special cases(like destroying list objects, pauses, etc)
    public override void ManagePhaseDone(bool aIsPhaseCanceled)
    {
        // Camera shake is cut only on cancel; on a normal end it runs out by itself.
        if(aIsPhaseCanceled && m_Cam != null)
        {
            m_Cam.StopCamShake();
        }

        if (m_WaveInterval != null)
        {
            StopCoroutine(m_WaveInterval);
            m_WaveInterval = null;
        }

        if (m_WaveList != null)
        {
            int count = m_WaveList.Count;

            for (int i = 0; i < count; i++)
            {
                m_WaveList[i].OnEnterPoolCallback -= OnEnterPoolCallback;
                m_WaveList[i].OnCollisionStarted -= OnCollisionStarted;
            }

            // Waves still playing after this point keep their FX but no longer deal damage through
            // this behavior.
            m_WaveList.Clear();
            m_WaveList = null;
        }

        if (m_LoopSfx != null)
        {
            if (aIsPhaseCanceled)
            {
                // Instant stop
                m_LoopSfx.Stop();
            }
            else
            {
                m_LoopSfx.Stop(m_TypedData.m_LoopSfxFadeOut);
            }
        }
    }
    #endregion
}
