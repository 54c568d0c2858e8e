/*
 * Drives the scan-screen effects in two ways: a timed sequence of five steps, and an array of scan
 * phases switched by enum index with a "forbidden" variant. Each step is a GameObject switched on
 * after a delay and, optionally, off again after a duration. Play launches one coroutine per step.
 * StopAllParticleSystems switches every step off, stops its particle systems and cancels pending
 * coroutines, and mIsPlaying stops the sequence from starting twice. Init should run first, to
 * parent the object under the scan UI and pass the shield texture to the particle displays. The
 * forbidden methods change particle rotation, and recolor particles through an FXStartColor found
 * above the first phase.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FXScanDetected : MonoBehaviour
{
    /// <summary>
    /// One step of the timed sequence. m_StartDelayFX counts from the previous step's start, not
    /// from Play, and a zero m_DurationFX leaves the object on.
    /// </summary>
    [System.Serializable]
    public class FXScanStep
    {
        public GameObject m_FX = null;
        public float m_DurationFX = 0;
        public float m_StartDelayFX = 0;
    }
    public FXScanStep m_ScanningActivation = null;
    public FXScanStep m_ScanningCompleted = null;
    public FXScanStep m_PowerDownload = null;
    public FXScanStep m_ShieldImpact = null;
    public FXScanStep m_UltimatePowerShape = null;
    /// <summary>
    /// Built lazily by PopulateFXSteps from the five step fields in declaration order, and that
    /// order sets the order of the sequence.
    /// </summary>
    private List<FXScanStep> m_FXSteps = null;

    public ScannedShieldTextureParticleDisplay m_ShieldTextureController;
    public ScannedShieldTextureParticleDisplay m_ShieldChargingTextureController;
    public ScannedShieldTextureParticleDisplay m_PowerShapeDustMeshDisplay;

    /// <summary>
    /// True from StartAllParticleSystems until StopAllParticleSystems; Start reads it so that an
    /// early start is not undone.
    /// </summary>
    private bool mIsPlaying;

    private void Play()
    {
        float totalDelay = 0f;

        PopulateFXSteps();

        // Delays accumulate: step delays of 0, 1 and 2 start the steps 0, 1 and 3 seconds after
        // Play.
        for (int i = 0; i < m_FXSteps.Count; i++)
        {
            totalDelay += m_FXSteps[i].m_StartDelayFX;
            StartCoroutine(EnableFX(m_FXSteps[i], 
                                    m_FXSteps[i].m_DurationFX,
                                    totalDelay));
        }
    }

    private IEnumerator EnableFX(FXScanStep aFX,
                                 float aDuration,
                                 float aStartDelay)
    {
        // The cumulative delay is zero or more whenever every step delay is, so this wait runs
        // each time; a zero wait still yields for one frame.
        if (aStartDelay >= 0)
        {
            yield return new WaitForSeconds(aStartDelay);
        }

        aFX.m_FX.SetActive(true);

        // With a zero or negative duration the object stays active until StopAllParticleSystems
        // switches it off.
        if(aDuration > 0)
        {
            yield return new WaitForSeconds(aDuration);
            aFX.m_FX.SetActive(false);
        }
    }

    void Start()
    {
        // If StartAllParticleSystems ran before Start, for instance right after instantiation, the
        // effects keep playing; otherwise all steps begin switched off.
        if (!mIsPlaying)
        {
            StopAllParticleSystems();
        }
    }

    /// <summary>
    /// Called to initialize the FXs class.
    /// </summary>
    /// <param name="ScanScreenTransform">The transform to center our object into the scan UI.</param>
    public void Init(Transform ScanScreenTransform, Texture2D aShieldTexture)
    {
        gameObject.transform.SetParent(ScanScreenTransform);
        m_PowerShapeDustMeshDisplay.Init(aShieldTexture);
        m_ShieldTextureController.Init(aShieldTexture);

        // The charging display may be left unassigned; the other two displays must be assigned.
        if (m_ShieldChargingTextureController != null)
        {
            m_ShieldChargingTextureController.Init(aShieldTexture);
        }
    }

    /// <summary>
    /// Called to start all FXs
    /// </summary>
    public void StartAllParticleSystems()
    {
        // Repeated calls while playing do nothing, so coroutines are not started a second time.
        if (!mIsPlaying)
        {
            Play();

            mIsPlaying = true;
        }
    }

    /// <summary>
    /// Called to stop all FXs
    /// </summary>
    public void StopAllParticleSystems()
    {
        PopulateFXSteps();

        for (int i = 0; i < m_FXSteps.Count; i++)
        {
            if (m_FXSteps[i] != null && m_FXSteps[i].m_FX != null)
            {
                m_FXSteps[i].m_FX.SetActive(false);

                // Deactivating the root does not clear particles already emitted, so each child
                // system is also stopped.
                ParticleSystem[] particleSystems = m_FXSteps[i].m_FX.GetComponentsInChildren<ParticleSystem>();

                for (int j = 0; j < particleSystems.Length; j++)
                {
                    particleSystems[j].Stop();
                }
            }            
        }

        // Cancels EnableFX coroutines that are still waiting and would otherwise switch steps on
        // or off after the stop.
        StopAllCoroutines();

        mIsPlaying = false;
    }

    private void PopulateFXSteps()
    {
        // The list is built only once; later changes to the step fields do not reach it unless it
        // is empty.
        if (m_FXSteps == null || m_FXSteps.Count == 0)
        {
            m_FXSteps = new List<FXScanStep>()
            {
                m_ScanningActivation,
                m_ScanningCompleted,
                m_PowerDownload,
                m_ShieldImpact,
                m_UltimatePowerShape
            };
        }
    }

    /// <summary>
    /// The values are used as indices into m_ScanFXList, so the serialized array must list the
    /// phases in this order, START_AND_IDLE at 0 through DATA_IMPACT at 4.
    /// </summary>
    public enum ScanFXName
    {
        START_AND_IDLE,
        SCAN_DETECTED,
        SCAN_COMPLETED,
        DOWNLOAD,
        DATA_IMPACT
    }

    [SerializeField]
    private ScanPhase[] m_ScanFXList;

    [System.Serializable]
    public struct ScanPhase
    {
        public GameObject m_Parent;
        public GameObject m_GenericFx;
        public GameObject m_ForbiddenFx;

        public void SetActive(bool aActive, bool aForbidden)
        {
            m_Parent.SetActive(aActive);

            // The generic and forbidden variants are swapped only when both are assigned;
            // otherwise only the parent is toggled.
            if (m_GenericFx && m_ForbiddenFx)
            {
                m_GenericFx.SetActive(!aForbidden);
                m_ForbiddenFx.SetActive(aForbidden);
            }
        }

        public void SetForbiddenSDRotation(bool aForbidden)
        {
            ParticleSystem[] lParticles = m_Parent.GetComponentsInChildren<ParticleSystem>();
            for (int j = 0; j < lParticles.Length; j++)
            {
                var main = lParticles[j].main;
                // Start rotation is in radians, so Mathf.PI turns forbidden particles half a turn.
                main.startRotation = aForbidden ? Mathf.PI : 0;
            }
        }
    };

    public void SetActive(ScanFXName aIndex, bool aActive, bool aForbidden)
    {
        m_ScanFXList[(int)aIndex].SetActive(aActive, aForbidden);
    }
    public void SetActiveAll(bool aActive, bool aForbidden)
    {
        for(int i = 0; i < m_ScanFXList.Length; ++i)
        {
            m_ScanFXList[i].SetActive(aActive, aForbidden);
        }
    }

    public Transform GetTransform(ScanFXName aIndex)
    {
        // Returns the transform above the phase's parent object, not the transform of the phase
        // object itself.
        return m_ScanFXList[(int)aIndex].m_Parent.gameObject.transform.parent;
    }

    public void SetComboForbidden(bool aForbiddenPower1, bool aForbiddenPower2, bool aForbiddenPower3)
    {
        // The color component is searched for from the first phase upward, so one FXStartColor
        // serves every phase.
        FXStartColor lFXStartColor = m_ScanFXList[0].m_Parent.GetComponentInParent<FXStartColor>();

        if(lFXStartColor != null)
        {
            Color lColorForbidden = new Color(1f, 0.2313f, 1f);
            Color lColor = new Color(1f, 0.7647f, 0f);

            // Entries 0–2 set COLOR_02, and entries 3–5 and 6–8 set COLOR_03, each group in power
            // 1, 2, 3 order. A forbidden power gets the forbidden color or black; any other power
            // gets the default color or white.
            lFXStartColor.SetColor(0, FX_COLOR_INDEX.COLOR_02, aForbiddenPower1 ? lColorForbidden : lColor);
            lFXStartColor.SetColor(1, FX_COLOR_INDEX.COLOR_02, aForbiddenPower2 ? lColorForbidden : lColor);
            lFXStartColor.SetColor(2, FX_COLOR_INDEX.COLOR_02, aForbiddenPower3 ? lColorForbidden : lColor);
            lFXStartColor.SetColor(3, FX_COLOR_INDEX.COLOR_03, aForbiddenPower1 ? Color.black : Color.white);
            lFXStartColor.SetColor(4, FX_COLOR_INDEX.COLOR_03, aForbiddenPower2 ? Color.black : Color.white);
            lFXStartColor.SetColor(5, FX_COLOR_INDEX.COLOR_03, aForbiddenPower3 ? Color.black : Color.white);
            lFXStartColor.SetColor(6, FX_COLOR_INDEX.COLOR_03, aForbiddenPower1 ? Color.black : Color.white);
            lFXStartColor.SetColor(7, FX_COLOR_INDEX.COLOR_03, aForbiddenPower2 ? Color.black : Color.white);
            lFXStartColor.SetColor(8, FX_COLOR_INDEX.COLOR_03, aForbiddenPower3 ? Color.black : Color.white);

        }
    }

    public void SetSingleForbidden(bool aForbidden)
    {
        // Rotation is applied to every phase, but color only through the first phase's
        // FXStartColor.
        for (int i = 0; i < m_ScanFXList.Length; ++i)
        {
            m_ScanFXList[i].SetForbiddenSDRotation(aForbidden);
        }

        SetForbiddenColor(m_ScanFXList[0].m_Parent, aForbidden);
    }

    private void SetForbiddenColor(GameObject aFxParent, bool aForbidden)
    {
        Color[] lColorsForbidden = new Color[]
        {
            new Color(0.6274f, 0.5803f, 0.9764f),
            new Color(1f, 0.2313f, 1f),
            Color.black
        };

        Color lColor = new Color(1f, 0.7647f, 0f);

        FXStartColor lFXStartColor = aFxParent.GetComponentInParent<FXStartColor>();

        if (lFXStartColor != null)
        {
            // Sets each color slot without an entry index, to the forbidden set or to the default
            // color (white for COLOR_03).
            lFXStartColor.SetColor(FX_COLOR_INDEX.COLOR_01, aForbidden ? lColorsForbidden[0] : lColor);
            lFXStartColor.SetColor(FX_COLOR_INDEX.COLOR_02, aForbidden ? lColorsForbidden[1] : lColor);
            lFXStartColor.SetColor(FX_COLOR_INDEX.COLOR_03, aForbidden ? lColorsForbidden[2] : Color.white);
        }
    }
}
