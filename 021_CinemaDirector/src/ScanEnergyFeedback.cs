/*
 * Shows a signed energy change in a text field and fires an animator trigger. Spent energy shows a
 * minus sign with the loss trigger, and a new energy unit shows a plus sign with the gain trigger.
 */
using UnityEngine;
using BelmeZa;
using TMPro;

#region public class ScanEnergyFeedback : MonoBehaviour
public class ScanEnergyFeedback : MonoBehaviour
{   
    #region Variables    
    public TextMeshProUGUI  m_EnergyText         = null;
    public string           m_EnergyGainTrigger;
    public string           m_EnergyLossTrigger;
	#endregion Variables

    /// <summary>
    /// Must reference an Animator before either handler runs, or SetTrigger fails.
    /// </summary>
    private Animator m_Animator = null;

	#region Methods	

	#region Private
	
	#region EnergyValueChanged

    private void HandleEnergySpent(float aEnergy)
    {
        m_EnergyText.text = "-" + aEnergy;
        m_Animator.SetTrigger(m_EnergyLossTrigger);
    }

    private void HandleNewEnergyUnit(int aEnergy)
    {
        m_EnergyText.text = "+" + aEnergy;
        m_Animator.SetTrigger(m_EnergyGainTrigger);
    }

	#endregion EnergyValueChanged

	#endregion Private

	#endregion Methods

}
#endregion
