/*
 * Holds references to a charge bar, texts and a spacer, plus a table of colour thresholds. The
 * only logic that runs is a one-second tick: Start sets the interval to 1, and Update adds frame
 * time and returns early until the interval is reached. It then restarts the count.
 */
using UnityEngine;
using BelmeZa;
using TMPro;

#region public class ScanCharge : MonoBehaviour
public class ScanCharge : MonoBehaviour
{
    #region Variables

    public RectTransform m_ChargeBar        = null;
    public TextMeshProUGUI m_ChargeText     = null;
    public TextMeshProUGUI m_ChargeTimer     = null;

    public RData m_UnitSpacer               = null;

    public GameObject m_SpacerContainer     = null;

    private float m_UpdateTimer = 0f;
    private float m_Timer       = 0f;

    /// <summary>
    /// Minimums rise from 0 to 0.6, and each one is paired with a name string.
    /// </summary>
    private readonly Threshold[] COLOR_THRESHOLDS = new Threshold[]
    {
        new Threshold{m_Minimum = 0f,   m_String = "UiMeterRed_Ui"   },
        new Threshold{m_Minimum = 0.2f, m_String = "UiMeterOrange_Ui"},
        new Threshold{m_Minimum = 0.4f, m_String = "UiMeterYellow_Ui"},
        new Threshold{m_Minimum = 0.6f, m_String = "UiMeterGreen_Ui" },
    };

    #endregion Variables

    #region Methods

    #region Public

    public void Start()
    {
        m_UpdateTimer = 1f;
        m_Timer = 0f;
    }

    public void Update()
    {
        m_Timer += Time.deltaTime;
        if(m_Timer < m_UpdateTimer)
        {
            return;
        }

        m_Timer = 0f;
    }

	#endregion Public

	#endregion Methods
}
#endregion
