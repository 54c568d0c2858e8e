/*
 * A MonoBehaviour whose body is empty, so it adds no behaviour.
 */
using UnityEngine;
using BelmeZa;

public class ResetTutorialStepButtonListener : MonoBehaviour
{
    #region public class ResetTutorialStepButtonListener

    #region public Methods

    #endregion

    #endregion
}
