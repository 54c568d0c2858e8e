/*
 * Holds two inspector lists, one of tutorial steps and one of MonoBehaviour components. Its Update
 * body is empty.
 */
using UnityEngine;
using BelmeZa;
using System.Collections.Generic;

public class TutorialComponentDisabler : MonoBehaviour {

    #region Variables
    public List<ETutorialStep> m_TutorialStepToDisableList = null;
    public List<MonoBehaviour> m_Component = null;
    #endregion


    #region Unity functions

    void Update()
    {
    }
    #endregion
}
