/*
 * Screen tutorial step that ends on either a successful power scan or a press of the tutorial
 * button. When the power collection screen later loads, it shows a dialog chosen by which of the
 * two happened. Both paths run OnScanOrBack, which unhooks the scan event and the button listener
 * and hides the marker and the dialog.
 */
using UnityEngine.UI;
using System.Collections.Generic;
using System;
using BelmeZa;

public class ScanOrBackTutorialStep : ScreenTutorialStep
{
    public List<DialogTextData> mBackDialog;
    public List<DialogTextData> mScanDialog;
    /// <summary>
    /// Set after OnScanOrBack runs and read in OnNewUILoaded to choose between mScanDialog and
    /// mBackDialog.
    /// </summary>
    bool m_HasScan = false;
    public ScanOrBackTutorialStep ()
	{

	}

    #region Overrides
    public override void Begin(bool aReset = false)
        {
            ProgressionManager.PowerProgressionManager.OnScanPowerSuccessfull += OnScanSuccessfull;
            base.Begin(aReset);
    }

    public override void OnTutorialButtonClick()
    {
        OnScanOrBack();
        m_HasScan = false;
    }

    private void OnScanSuccessfull()
    {
        OnScanOrBack();
        m_HasScan = true;
    }

    private void OnScanOrBack()
    {
        ProgressionManager.PowerProgressionManager.OnScanPowerSuccessfull -= OnScanSuccessfull;

        ((mTutorialButton).onClick).RemoveListener(mTutorialButtonListener);
        MonoSingleton<TutorialManager>.Instance.HideTutorialMarker();
        BelmeZa.MonoSingleton<DialogManager>.Instance.HideDialog();

    }



    /// <summary>
    /// Left empty, so closing either dialog triggers nothing further.
    /// </summary>
    protected override void OnDialogCompleted()
    {
        
    }

    protected override void OnNewUILoaded(RData aScreenData, UIScreen aScreen)
    {
        if(aScreenData == EScreenMap.Value[EScreen.PowerCollectionScreen].m_Screen)
        {
            if(m_HasScan)
            {
                MonoSingleton<DialogManager>.Instance.ShowDialog(mScanDialog, new System.Action(OnDialogCompleted), null, false, EDialogDirection.Left);
            }
            else
            {
                MonoSingleton<DialogManager>.Instance.ShowDialog(mBackDialog, new System.Action(OnDialogCompleted), null, false, EDialogDirection.Left);
            }
            

            // Completion is checked only after the power collection screen loads; other screens
            // are ignored.
            ValidateCompletion();
        }
    }




    #endregion
}
