using UnityEngine;
using BelmeZa;

/// <summary>
/// Tutorial sonar popup screen with no behaviour of its own yet.
/// </summary>
public class TutorialSonarPopup : UIScreen {

    #region Unity functions
    // Update is called once per frame
    void Update () {
	
	}
    #endregion

}
