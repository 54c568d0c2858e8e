/*
 * Inspector data for a tutorial button: its tutorial step, a UI camera, a target RectTransform and
 * a marker flag. It declares no methods.
 */
using UnityEngine;
using UnityEngine.Assertions;
using BelmeZa;

#region public class TutorialStepButton : MonoBehaviour
public class TutorialStepButton : MonoBehaviour
{
    #region Variables

    public ETutorialStep    TutorialStep;

    public Camera           UICamera         = null;
    public RectTransform    Target           = null;

    public bool             m_ShowMarkerOnlyWhenActive;
	#endregion Variables

    #region Methods	

	#region Public
	#endregion Public
	#endregion Methods
}
#endregion
