/*
 * Builds up an earthquake on the affected character. Every m_QuakeFallChanceInterval seconds,
 * Update raises a fall probability, shakes the camera harder in step with it and plays the quake
 * sound, then rolls against that probability. A successful roll plays a geyser FX and, for a
 * MechController, resets the probability and adds a FallOnBottomEffect stun. The data given to
 * Init must be a QuakeGPIEffectData, since every later step reads from it.
 */
using BelmeZa;
using System;
using UnityEngine;

    public class QuakeGPIEffect : CrowdControlEffect
    {
        private QuakeGPIEffectData m_TypedData;

        private float m_CurrentFallProbability;
        private float m_QuakeFallChanceTimer;
        private CamShake m_CurrentCamShakeIntensity;

        public QuakeGPIEffect() { }

        public override void Init(StatusEffectData aData)
        {
            base.Init(aData);
            m_TypedData = aData as QuakeGPIEffectData;
            // Starts at one step, so the first tick already brings it to two steps.
            m_CurrentFallProbability = m_TypedData.m_IncreaseSpeed;
            m_CurrentCamShakeIntensity = new CamShake(0.3f, 50f, 0.97f);
        }

        protected override void Update()
        {
            m_QuakeFallChanceTimer += Time.deltaTime;
            // Subtracting the interval instead of zeroing keeps the leftover time; at most one
            // tick runs per frame even if deltaTime spans several intervals.
            if (m_QuakeFallChanceTimer > m_TypedData.m_QuakeFallChanceInterval)
            {
                m_QuakeFallChanceTimer -= m_TypedData.m_QuakeFallChanceInterval;
                IncreaseFallProbability();
            }
            base.Update();
        }

        private void IncreaseFallProbability()
        {
            m_CurrentFallProbability += m_TypedData.m_IncreaseSpeed;
            // Both values scale by 1 + 5p; with m_IncreaseSpeed 0.1 the first tick gives p = 0.2,
            // so a 0.5 s shake at intensity 80.
            m_CurrentCamShakeIntensity.m_Duration = 0.25f * (1f + m_CurrentFallProbability * 5);
            m_CurrentCamShakeIntensity.m_Intensity = 40f * (1f + m_CurrentFallProbability * 5);

            MonoSingleton<CombatManager>.Instance.AddCameraShake(m_CurrentCamShakeIntensity);
            if (m_TypedData.m_QuakeSound != null)
            {
                MonoSingleton<GameAudioManager>.Instance.Play2DSound(m_TypedData.m_QuakeSound, 1f, 0f) ;
            }            

            // Random.Range(0f, 1f) can return 0, so a probability of 0 or less never falls, while
            // one above 1 always does.
            if (UnityEngine.Random.Range(0f, 1f) < m_CurrentFallProbability)
            {
                Fall();
            }
        }

        private void Fall()
        {
            MonoSingleton<FXManager>.Instance.PlayFX(m_TypedData.m_Geyser, (base.transform.position), Vector3.zero, 2f, "CombatSpecific");
            
            if (m_Controller is MechController)
            {
                // Set to minus one step so the next tick brings it back to 0, giving that roll no
                // chance of a fall; non-mech characters skip this and keep their climbing
                // probability.
                m_CurrentFallProbability = -m_TypedData.m_IncreaseSpeed;
                FallOnBottomEffect fallEffect = m_Controller.AddStatusEffect<FallOnBottomEffect>(EPowerColor.NONE);
                if (fallEffect)
                {
                    // The stun gets fresh data rather than this effect's, carrying only
                    // m_StunDuration, the forbidden-GPI flag and its class; Init is called here
                    // directly after AddStatusEffect.
                    StatusEffectData data = new StatusEffectData();
                    data.m_Duration = this.m_TypedData.m_StunDuration;
                    data.m_IsForbiddenGPI = true;
                    data.m_StatusClass = typeof(FallOnBottomEffect);
                    fallEffect.Init(data);
                }
            }
        }

        protected override void EffectDone()
        {
            base.EffectDone();
        }
    }
