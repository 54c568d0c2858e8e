/*
 * Routes dialog requests to a single DialogPopup screen and relays its events to per-call
 * callbacks. LoadDialogPopup must run first. Its coroutine shows the Dialog screen, stores the
 * popup, hides it while mHideUponCompletion is true and raises OnDialogReady. Until then
 * mDialogPopup is null, and every method that forwards to it would throw. ShowDialog subscribes to
 * the popup's done and display events, HideDialog unsubscribes, and mIsVisible records which of
 * the two ran last.
 */
using System;
using System.Collections.Generic;
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using BelmeZa;

public class DialogManager : MonoSingleton<DialogManager>, DialogInterface
{
	public event Action OnDialogReady;

	DialogPopup mDialogPopup;
	Action mOnDialogCompleteCallbak;
	Action mOnDialogDisplayCompleteCallbak;

	bool mHideUponCompletion = true;
	bool mIsVisible;

	protected override void Init ()
	{
	}
	
	public void ShowDialog(EDialog aDialog, Action aOnDialogCompleteCallback = null, Action aOnDialogDisplayCompleteCallback = null, bool aHideUponCompletion = true, EDialogDirection aDirection = EDialogDirection.Left )
	{
		// Looks up the list for the enum value; when no data is found the call does nothing and
		// neither callback ever runs.
		DialogData lDialogData = EDialogMap.GetDialogData(aDialog);
		
		if (lDialogData != null)
		{
			Instance.ShowDialog(lDialogData.m_DialogList, aOnDialogCompleteCallback, aOnDialogDisplayCompleteCallback, aHideUponCompletion, aDirection );
		}
	}

	public void ShowDialog(List<DialogTextData> aDialogList, Action aOnDialogCompleteCallback = null, Action aOnDialogDisplayCompleteCallback = null, bool aHideUponCompletion = true, EDialogDirection aDirection = EDialogDirection.Left )
	{
		mOnDialogCompleteCallbak = aOnDialogCompleteCallback;
		mOnDialogDisplayCompleteCallbak = aOnDialogDisplayCompleteCallback;

		// The handlers are added on each call and removed only by HideDialog, or by
		// OnDialogComplete for the done handler, so the popup events stay wired between a show and
		// its hide.
		mDialogPopup.OnDialogDone += OnDialogComplete;
		mDialogPopup.OnDialogDisplayCompleted += OnDialogDisplayComplete;

		mDialogPopup.ShowDialog(aDialogList);
		mHideUponCompletion = aHideUponCompletion;

		mIsVisible = true;
	}

	public void HideDialog()
	{
		// Only the first call after a ShowDialog hides the popup and drops the handlers; repeated
		// calls do nothing.
		if (mIsVisible)
		{
			mDialogPopup.HideDialog();

			mDialogPopup.OnDialogDone -= OnDialogComplete;
			mDialogPopup.OnDialogDisplayCompleted -= OnDialogDisplayComplete;

			mIsVisible = false;
		}
	}

	public void CanSkipDialog( bool aCanSkip, int aFrameDelay )
	{
		StartCoroutine( DelayedCanSkipDialog( aCanSkip, aFrameDelay ) );
	}

	private System.Collections.IEnumerator DelayedCanSkipDialog( bool aCanSkip, int aFrameDelay )
	{
		// With aFrameDelay 2 the flag changes after two end-of-frame waits; with 0 or less the
		// loop is skipped and the flag is set inside the StartCoroutine call itself.
		for( int i = 0; i < aFrameDelay; ++i )
		{
			yield return new WaitForEndOfFrame();
		}

		mDialogPopup.CanSkipDialog = aCanSkip;
	}

	public void LoadDialogPopup()
	{
		StartCoroutine(LoadDialogPopupCoroutine());
	}

	public bool IsVisible
	{
		get { return mIsVisible; }
	}

	System.Collections.IEnumerator LoadDialogPopupCoroutine()
	{
		Coroutine<UIScreen> screenLoad = ScreenManager.Instance.ShowAndGetScreen(EScreenMap.Value[EScreen.Dialog].m_Screen);
		yield return screenLoad.coroutine;
		mDialogPopup = screenLoad.Value as DialogPopup;
		// The flag holds its default true unless a ShowDialog ran first, so a freshly loaded popup
		// normally starts hidden.
		if (mHideUponCompletion)
		{
			mDialogPopup.HideDialog();
		}

		if (OnDialogReady != null)
		{
			OnDialogReady();
		}
	}

	void OnDialogComplete()
	{
        // When mHideUponCompletion is set, the dialog is hidden before the callback runs, so the callback
        // already sees IsVisible as false, and the second unsubscribe inside HideDialog is a no-op.
        mDialogPopup.OnDialogDone -= OnDialogComplete;
        if (mHideUponCompletion)
        {
            HideDialog();
        }

		if (mOnDialogCompleteCallbak != null)
		{
			mOnDialogCompleteCallbak();
			// The callback is cleared after it runs, so it fires once per ShowDialog.
			mOnDialogCompleteCallbak = null;
		}
	}

	void OnDialogDisplayComplete()
	{
		if (mOnDialogDisplayCompleteCallbak != null)
		{
			mOnDialogDisplayCompleteCallbak();
			// This handler stays subscribed until HideDialog, and clearing the callback here keeps
			// it to one run per ShowDialog.
			mOnDialogDisplayCompleteCallbak = null;
		}
	}

	public DialogPopup GetDialogPopup()
	{
		return mDialogPopup;
	}

	public void SetDialogWaitForInput( Func<bool> aInputCallback )
	{
		mDialogPopup.SetDialogWaitForInput( aInputCallback );
	}
	
	public void DisplayDialog( string aDialog )
	{
		mDialogPopup.DisplayDialog(aDialog);
	}


	public void OnCutsceneEndHideDialog(CutsceneLoader aCutsceneLoader)
    {
        if( aCutsceneLoader != null )
        {
            // Removing itself means this handler runs at most once per subscription to the
            // loader's finish event; mIsVisible is left unchanged.
            aCutsceneLoader.m_OnCutsceneFinished -= OnCutsceneEndHideDialog;
        }

		mDialogPopup.OnCutsceneEndHideDialog();
    }

}
