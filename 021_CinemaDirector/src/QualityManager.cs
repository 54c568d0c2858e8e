/*
 * Picks a graphics quality index by load testing the device. QualityTest spawns the saturator
 * prefab, lets its IQualityTester build objects and start, counts frames over real time, then
 * stops the tester. It keeps the last settings entry whose minimum frame rate the measured rate
 * reaches. The result goes through ForceQuality, which stores it and raises OnQualityChange, and
 * then OnQualityTestEnd is raised with the same index and settings.
 */
using System;
using System.Collections;
using UnityEngine;

namespace BelmeZa
{
    /// <summary>
    /// The quality level (index into m_QualitySettings, lowest first). The quality test instantiates
    /// the FPS saturator item, measures the frame rate for m_TimeForFpsCalculator seconds and keeps
    /// the highest level whose minimum frame rate is reached.
    /// </summary>
    public class QualityManager : MonoSingleton<QualityManager>
    {
        public static event Action<int, QualitySettings> OnQualityChange;
        public static event Action<int, QualitySettings> OnQualityTestEnd;

        public QualitySettings[] m_QualitySettings = new QualitySettings[0];
        public GameObject m_FPSSaturatorItem;
        public float m_TimeForFpsCalculator = 2f;

        private int m_CurrentQuality;

        public int CurrentQuality
        {
            get { return m_CurrentQuality; }
        }

        private QualitySettings GetSettings(int aQuality)
        {
            // Out-of-range indices give null settings instead of throwing, so ForceQuality accepts
            // any int and listeners may receive null.
            return aQuality >= 0 && aQuality < m_QualitySettings.Length ? m_QualitySettings[aQuality] : null;
        }

        public void ForceQuality(int aQuality)
        {
            m_CurrentQuality = aQuality;
            if (OnQualityChange != null)
            {
                OnQualityChange(aQuality, GetSettings(aQuality));
            }
        }

        /// <summary>
        /// Runs the quality test (its caller always forces it).
        /// </summary>
        public void StartQualityCalibration(bool aForce)
        {
            // Every call starts a new test coroutine, even while an earlier one is still running.
            StartCoroutine(QualityTest());
        }

        private IEnumerator QualityTest()
        {
            IQualityTester vTester = null;
            if (m_FPSSaturatorItem != null)
            {
                GameObject vItem = Instantiate(m_FPSSaturatorItem);
                vTester = vItem.GetComponent(typeof(IQualityTester)) as IQualityTester;
            }
            if (vTester != null)
            {
                // Object generation finishes before timing starts, so its cost is not counted in
                // the frame rate.
                yield return StartCoroutine(vTester.GenerateObjects(null));
                vTester.StartTest();
            }
            int vFrames = 0;
            // Real time is used so that Time.timeScale does not affect the measurement.
            float vStart = Time.realtimeSinceStartup;
            while (Time.realtimeSinceStartup - vStart < m_TimeForFpsCalculator)
            {
                vFrames++;
                yield return null;
            }
            // Example: 100 frames counted over 2.01 s give about 49.8 fps. The 0.001 floor keeps
            // the division defined when no time has elapsed.
            float vFps = vFrames / Mathf.Max(Time.realtimeSinceStartup - vStart, 0.001f);
            if (vTester != null)
            {
                vTester.StopTest();
            }
            // The scan keeps the highest index whose threshold is met, not the first. Thresholds
            // 20, 30 and 50 with 45 fps give index 1. If nothing is met, or the array is empty,
            // quality 0 is kept.
            int vQuality = 0;
            for (int i = 0; i < m_QualitySettings.Length; i++)
            {
                if (vFps >= m_QualitySettings[i].m_MinimumFps)
                {
                    vQuality = i;
                }
            }
            ForceQuality(vQuality);
            if (OnQualityTestEnd != null)
            {
                OnQualityTestEnd(vQuality, GetSettings(vQuality));
            }
        }
    }
}
