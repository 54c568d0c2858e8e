/*
 * Try room screen that forwards its button clicks to events, with a one-second throttle and a
 * charge check on the combo cast.
 */
using BelmeZa;
using UnityEngine;

public class MechMissionTryRoom : UIScreen
{
	public Transform m_ComboButtonArrowTransform;
	public GameObject m_ContinueButton;
	public ComboTriangulator m_Triangulator;

    private float m_ButtonSpamDelay = 0f;

    public event System.Action OnScan;
	public event System.Action OnBack;
	public event System.Action OnContinue;
	public event System.Action OnComboCast;

    public void OnScanClicked()
    {
		if(OnScan != null)
		{
			OnScan();
        }
    }

	public void OnBackClicked()
	{
		if(OnBack != null)
		{
			OnBack();
		}
	}

	public void OnContinueClicked()
	{
		if(OnContinue != null)
		{
			OnContinue();
		}
		// The charge is reset after the listeners run, so they still see the charged state.
		m_Triangulator.ResetCharge();
	}

	public void OnComboCastClicked()
    {
        // The delay moves forward on any accepted press, even when not fully charged, so a press
        // while uncharged also blocks casting for one second.
        if (m_ButtonSpamDelay < Time.time)
        {
            m_ButtonSpamDelay = Time.time + 1.0f;
            if (m_Triangulator.IsFullyCharged() && OnComboCast != null)
            {
                OnComboCast();
            }
        }
    }
}
