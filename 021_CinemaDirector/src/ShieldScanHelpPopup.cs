/*
 * A help popup whose back button and continue button both hide it and clear the power progression
 * popup flag. The back handler registered in Start is removed on a back click or on destruction.
 */
using UnityEngine;
using UnityEngine.UI;
using BelmeZa;

public class ShieldScanHelpPopup : UIScreen
{
    #region unity
    private void Start()
    {
        InputManager.Instance.RegisterBackButton(OnBackClick);
    }

    protected void OnDestroy()
    {
        // Unregistering is skipped when InputManager reports it is not instantiated.
        if(InputManager.IsInstantiated)
            InputManager.Instance.UnregisterBackButton(OnBackClick);
        base.OnDestroy();
    }
    #endregion

    #region event
    public void OnBackClick()
    {
        OnContinueButtonClick();
        if(InputManager.IsInstantiated)
            InputManager.Instance.UnregisterBackButton(OnBackClick);        
    }

    public void OnContinueButtonClick()
    {
        UnityScreenManagerGame.Instance.HideWidgetScreen(EScreen.ShieldScanHelpPopup);
        ProgressionManager.PowerProgressionManager.IsPopupPoppedUp = false;
    }
    #endregion
}
