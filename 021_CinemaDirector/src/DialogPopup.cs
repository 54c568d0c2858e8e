/*
 * Drives a dialog popup in two modes. List mode (ShowDialog) steps through DialogTextData entries:
 * PlayNextText fills the left or right panel with text, name, portrait and voice-over, and each
 * click either finishes the typing or advances, raising OnDialogDone after the last entry. Trigger
 * mode (DisplayDialog) parses a tagged string for side, speaker and term and shows one line, and a
 * callback decides when a click may close it. Update sends clicks to the mode flagged by
 * m_IsLatestDialogSystem, and combat pause and resume hide and restore the popup.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using TMPro;
using BelmeZa;

public class DialogPopup : UIScreen {
    public event Action OnDialogDisplayCompleted;
    public event Action OnDialogDone;

    /// <summary>
    /// Seconds of unscaled time after ShowDialog before SkipDialog may advance. The timer is reset
    /// nowhere else, so this gate applies only to the first two seconds of a list.
    /// </summary>
    private const float TIME_BEFORE_CLOSE = 2f;
    private static string PORTRAIT_NAME_FORMAT = "UiPict{0}_Ui";
    private static string KNIGHT_PORTRAIT_NAME_FORMAT = "UiKnightPict{0}_Ui";

    public bool CanSkipDialog { get; set; }

    /// <summary>
    /// Index 0 is the left-side panel and index 1 is the right-side panel, so the code needs at
    /// least two entries.
    /// </summary>
    public List<DialogPanel> DialogPanelList;

    /// <summary>
    /// Set when the typewriter finishes or is forced to finish. Either this flag or the
    /// typewriter's IsDone makes a click advance instead of completing the text.
    /// </summary>
    private bool mCurrentTextDone;
    private List<DialogTextData> mCurrentDialog;
    private int  mCurrentDialogIndex;
    /// <summary>
    /// Guards OnDialogDisplayCompleted so it fires once for the last entry rather than on every
    /// frame.
    /// </summary>
    private bool mIsDialopDisplayComplete;
    private DialogPanel mCurrentSelectedPanel;

    private EDialogSpeaker   mCurrentSpeaker;
    private EDialogDirection mCurrentDirection;

    float m_TimerToClose;

    /// <summary>
    /// Records whether the popup was visible when the game paused, so QuickShow reopens it only in
    /// that case.
    /// </summary>
    bool m_WasActive = false;

    protected void OnDestroy()
    {
        if (MonoSingleton<CombatManager>.IsInstantiated)
        {
            MonoSingleton<CombatManager>.Instance.GamePaused -= QuickHide;
            MonoSingleton<CombatManager>.Instance.GameResumed -= QuickShow;
        }
        base.OnDestroy();
    }

    void Start()
    {
        // Pause hides the popup and resume restores it; OnDestroy removes both handlers.
        MonoSingleton<CombatManager>.Instance.GamePaused += QuickHide;
        MonoSingleton<CombatManager>.Instance.GameResumed += QuickShow;

        CanSkipDialog = true;

        if (MonoSingleton<CombatManager>.IsInstantiated && MonoSingleton<CombatManager>.Instance.CombatHUD != null)
        {
            MonoSingleton<CombatManager>.Instance.CombatHUD.PauseGame();
        }
    }

    private void OnEnable()
    {
        MonoSingleton<InputManager>.Instance.RegisterBackButton(OnBackPressed);
    }

    private void OnDisable()
    {
        MonoSingleton<InputManager>.Instance.UnregisterBackButton(OnBackPressed);
    }

    void OnBackPressed()
    {
        // While the popup is shown, the back button is refused through a popup instead of closing
        // the dialog.
        if (base.gameObject.activeSelf)
        {
            MonoSingleton<PopupManagerGame>.Instance.ShowForbiddenBackButton();
        }
    }

    public static string GetPortraitSpriteName(EDialogSpeaker aSpeaker)
    {
        // The speaker's enum name is placed into the format, so Merlock gives UiPictMerlock_Ui.
        return string.Format(PORTRAIT_NAME_FORMAT, aSpeaker.ToString());
    }

    public static string GetPortraitSpriteName(EKnightType aSpeaker)
    {
        string path = KNIGHT_PORTRAIT_NAME_FORMAT;
        return string.Format(path, aSpeaker.ToString());
    }

    public void ShowDialog(List<DialogTextData> aDialog)
    {
        // ShowDialog expects a non-empty list, because PlayNextText reads entry 0 straight away.
        m_TimerToClose = 0;
        mCurrentDialogIndex = 0;
        mCurrentDialog = aDialog;
        gameObject.SetActive(true);
        PlayNextText();
    }

    public void HideDialog()
    {
        if (mCurrentSelectedPanel != null)
        {
            mCurrentSelectedPanel.m_Typewritter.ResetToBeginning();
            mCurrentSelectedPanel.m_NextTriangle.SetActive(false);
            mCurrentSelectedPanel.gameObject.SetActive(false);
            mCurrentSelectedPanel = null;

            mCurrentSpeaker = EDialogSpeaker.None;
            mCurrentDirection = EDialogDirection.None;
        }
        base.gameObject.SetActive(false);
        mCurrentSelectedPanel = null;
        // Clearing the callback and the mode flag sends Update's click handling back to
        // SkipDialog.
        m_WaitingForInput = null;
        m_IsLatestDialogSystem = false;
    }

    public void QuickHide()
    {
        // The state is read before the popup is deactivated, so a popup that was already hidden
        // stays hidden on resume.
        m_WasActive = gameObject.activeInHierarchy;
        gameObject.SetActive(false);
    }

    public void QuickShow()
    {
        if (mCurrentSelectedPanel != null)
        {
            mCurrentSelectedPanel.gameObject.SetActive(m_WasActive);
        }
        gameObject.SetActive(m_WasActive);
    }

    void PlayNextText()
    {
        if (mCurrentSelectedPanel != null)
        {
            mCurrentSelectedPanel.gameObject.SetActive(false);
        }

        // Anim entries carry no side of their own, so the stored direction flips between Left and
        // Right whenever the speaker changes.
        if (mCurrentDialog[mCurrentDialogIndex].DialogDirection == EDialogDirection.Anim)
        {
			if(mCurrentSpeaker != mCurrentDialog[mCurrentDialogIndex].Speaker)
			{
	            if (mCurrentDirection == EDialogDirection.Left)
	            {
	                mCurrentDirection = EDialogDirection.Right;
	                mCurrentSelectedPanel = DialogPanelList[1];
	            }
	            else
	            {
	                mCurrentDirection = EDialogDirection.Left;
	                mCurrentSelectedPanel = DialogPanelList[0];
	            }
			}
			mCurrentSelectedPanel = DialogPanelList[0];		
        }
        else
        {
            // Any direction other than Left, None included, uses the right panel.
            mCurrentSelectedPanel = (mCurrentDialog[mCurrentDialogIndex].DialogDirection == EDialogDirection.Left ? DialogPanelList[0] : DialogPanelList[1]);
            mCurrentDirection = mCurrentDialog[mCurrentDialogIndex].DialogDirection;
        }
        mCurrentSelectedPanel.gameObject.SetActive(true);

        mCurrentSpeaker   = mCurrentDialog[mCurrentDialogIndex].Speaker;
        
        mCurrentSelectedPanel.m_NextTriangle.SetActive(false);
        mCurrentTextDone = false;

        // An empty text leaves the panel's previous message in place.
        string dialog = mCurrentDialog[mCurrentDialogIndex].m_LocID.Text;
        if (!string.IsNullOrEmpty(dialog))
        {
            mCurrentSelectedPanel.m_MessageLabel.text = dialog;
        }
        // The name comes from the term Cutscene/Character/<speaker>; when there is no translation,
        // the raw enum name is shown.
        string locTerm = "Cutscene/Character/" + mCurrentDialog[mCurrentDialogIndex].Speaker.ToString();
        string translation = I2.Loc.LocalizationManager.GetTermTranslation(locTerm);

        if (!string.IsNullOrEmpty(translation))
        {
            mCurrentSelectedPanel.m_NameLabel.text = translation;
        }
        else
        {
            mCurrentSelectedPanel.m_NameLabel.text = mCurrentDialog[mCurrentDialogIndex].Speaker.ToString();
        }

        // The portrait loads from Resources in a folder chosen by the current retina value:
        // Combat/UI/Portraits/<retina>/UiPict<speaker>_Ui.
        mCurrentSelectedPanel.m_Speaker.sprite = Resources.Load<Sprite>("Combat/UI/Portraits/" + MonoSingleton<AssetBundleManager>.Instance.CurrentRetinaValue + "/" + GetPortraitSpriteName(mCurrentDialog[mCurrentDialogIndex].Speaker));
        mCurrentSelectedPanel.m_Typewritter.Show(1);
        mIsDialopDisplayComplete = false;


        string audioName = mCurrentDialog[mCurrentDialogIndex].AudioToPlay;

        if (!string.IsNullOrEmpty(audioName))
        {
            string bankName = mCurrentDialog[mCurrentDialogIndex].m_SoundBankToLoadAsync;

            if (!string.IsNullOrEmpty(bankName))
            {
                // First let's replace the I2 Loc language for any vo that relies on it ie dialog vo
                string pathAndName = bankName.Replace(I2.Loc.LocalizationManager.ENGLISH_US, I2.Loc.LocalizationManager.CurrentLanguageCodeVO);

                // Remove the assets/Resources
                pathAndName = pathAndName.Replace("Assets/Resources/", string.Empty);
                // Remove the extension
                pathAndName = pathAndName.Replace(".prefab", string.Empty);

                // Last slash will be the position of the last / character
                int lastSlash = pathAndName.LastIndexOf('/');

                // Keep the assetName for later
                string assetName = pathAndName.Substring(lastSlash + 1);

                // the directory will everything else in front up to the / char
                pathAndName = pathAndName.Remove(lastSlash);

                // For Assets/Resources/Audio/Bank.prefab the steps above give the directory Audio
                // and the asset name Bank. The trimmed path needs at least one slash for Remove to
                // succeed.
                RData rData = new RData(pathAndName, assetName, typeof(GameObject));

                // Play The VO with the sound bank
                MonoSingleton<GameAudioManager>.Instance.PlayVOAsync(audioName, VOType.DialogVO, rData);
            }
            else
            {
                // With no bank path, the VO plays directly instead of after an async bank load.
                MonoSingleton<GameAudioManager>.Instance.PlayVO(audioName, VOType.DialogVO);
            }
        }
    }

    public void OnTypewritterDone()
    {
        mCurrentTextDone = true;
    }

    void Update()
    {
        // Unscaled time keeps this timer running even while Time.timeScale is zero.
        m_TimerToClose += Time.unscaledDeltaTime;

        if (Input.GetMouseButtonUp(0))
        {
            if (m_IsLatestDialogSystem)
            {
                CutsceneToolSkipDialog();
            }
            else
            {
                SkipDialog();
            }
        }

        // Fires OnDialogDisplayCompleted as soon as the last entry's text has fully typed, before
        // any click.
        if (mCurrentSelectedPanel != null && mCurrentSelectedPanel.m_Typewritter.IsDone && !mIsDialopDisplayComplete)
        {
            if (mCurrentDialog != null && mCurrentDialogIndex == mCurrentDialog.Count - 1)
            {
                mIsDialopDisplayComplete = true;
                if (OnDialogDisplayCompleted != null)
                {
                    OnDialogDisplayCompleted();
                }
            }
        }

        if (mCurrentSelectedPanel != null)
        {
            // In list mode the next arrow appears once typing ends; in trigger mode it appears
            // whenever a wait callback is set, even during typing.
            if ((!m_IsLatestDialogSystem && mCurrentSelectedPanel.m_Typewritter.IsDone) ||
                (m_IsLatestDialogSystem && m_WaitingForInput != null))
            {
                mCurrentSelectedPanel.m_NextTriangle.SetActive(true);
            }
        }
    }

    public void SkipDialog()
    {
        if (!CanSkipDialog)
        {
            return;
        }

        // A click during typing only completes the text. A click after completion advances, but
        // only once TIME_BEFORE_CLOSE has passed.
        if (mCurrentTextDone || (mCurrentSelectedPanel != null && mCurrentSelectedPanel.m_Typewritter != null && mCurrentSelectedPanel.m_Typewritter.IsDone))
        {
            if (m_TimerToClose > TIME_BEFORE_CLOSE)
            {
                mCurrentDialogIndex++;

                // Past the last entry only OnDialogDone is raised; nothing here hides the popup.
                if (mCurrentDialog != null && mCurrentDialogIndex >= mCurrentDialog.Count)
                {
                    if (OnDialogDone != null)
                    {
                        OnDialogDone();
                    }
                }
                else if (mCurrentDialog != null)
                {
                    PlayNextText();
                }
                else
                {
                    HideDialog();
                }
            }
        }
        else
        {
            // Forces the full text at once and marks it done, so the next click takes the advance
            // branch.
            mCurrentSelectedPanel.m_NextTriangle.SetActive(true);
            mCurrentSelectedPanel.m_Typewritter.Finish();
            OnTypewritterDone();
        }
    }

    public void CutsceneToolSkipDialog()
    {
        if (m_WaitingForInput == null)
        {
            return;
        }

        if (mCurrentTextDone || (mCurrentSelectedPanel != null && mCurrentSelectedPanel.m_Typewritter != null && mCurrentSelectedPanel.m_Typewritter.IsDone))
        {
            // The callback can refuse the close by returning false, which leaves the line on
            // screen for a later click.
            if (!m_WaitingForInput())
            {
                return;
            }
            HideDialog();
            m_IsLatestDialogSystem = false;
            m_WaitingForInput = null;
        }
        else
        {
            mCurrentSelectedPanel.m_NextTriangle.SetActive(true);
            mCurrentSelectedPanel.m_Typewritter.Finish();
            OnTypewritterDone();
        }
    }

    Func<bool> m_WaitingForInput; 

    /// <summary>
    /// Simple bool based on cutscene tool way of trying to see if the incoming dialog shown is new way
    /// Used to determein which system to handle for skipping the incoming dialog panels.
    /// </summary>
    bool m_IsLatestDialogSystem = false;
    const string DIRECTION = "Direction=";
    const string SPEAKER = "Speaker=";
    const string LOCID = "LocID=";

    const string DIRECTIONEND = "#Direction";
    const string SPEAKEREND = "#Speaker";
    const string LOCIDEND = "#LocID";

    /// <summary>
    /// Trigger-mode clicks do nothing until this is set, because CutsceneToolSkipDialog returns
    /// early while the callback is null.
    /// </summary>
    public void SetDialogWaitForInput(Func<bool> aInputCallback)
    {
        m_WaitingForInput = aInputCallback;
    }

    /// <summary>
    /// A known issue with this system of dialogs is that if I call it too close between dialogs, IE CS to CS, or Popup to Popup
    /// I am considering calling it outside of a combat lvl type of scene not valid.
    /// 
    /// is required to be handled in edit CS and popup manager to make sure that it releases off correctly in a safe manner.
    /// </summary>
    public void DisplayDialog(string aLocalizationTerm)
    {
        gameObject.SetActive(true);
        if (mCurrentSelectedPanel != null)
        {
            mCurrentSelectedPanel.gameObject.SetActive(false);
        }

        //Set the panel to the correct position based on direction
        //Parse the input here
        string locTerm = ParseDialogTrigger(aLocalizationTerm);
        if (mCurrentSpeaker == EDialogSpeaker.None)
        {
            HideDialog();
        }
        // The side comes from the Direction tag parsed above; anything other than Left uses the
        // right panel.
        mCurrentSelectedPanel = (mCurrentDirection == EDialogDirection.Left ? DialogPanelList[0] : DialogPanelList[1]);
        mCurrentSelectedPanel.gameObject.SetActive(true);

        mCurrentSelectedPanel.m_NextTriangle.SetActive(false);
        mCurrentTextDone = false;

        // Unlike list mode, the message is looked up from the parsed term, and a missing
        // translation shows a fixed error text.
        string dialog = I2.Loc.LocalizationManager.GetTermTranslation(locTerm);
        if (!string.IsNullOrEmpty(dialog))
        {
            mCurrentSelectedPanel.m_MessageLabel.text = dialog;
        }
        else
        {
            mCurrentSelectedPanel.m_MessageLabel.text = "Error In Dialog Trigger or Translation Term in not Contained in I2 Loc";
        }
        string characterLocTerm = "Cutscene/Character/" + mCurrentSpeaker.ToString();
        string translation = I2.Loc.LocalizationManager.GetTermTranslation(characterLocTerm);

        if (!string.IsNullOrEmpty(translation))
        {
            mCurrentSelectedPanel.m_NameLabel.text = translation;
        }
        else
        {
            mCurrentSelectedPanel.m_NameLabel.text = mCurrentSpeaker.ToString();
        }

        mCurrentSelectedPanel.m_Speaker.sprite = Resources.Load<Sprite>("Combat/UI/Portraits/" + MonoSingleton<AssetBundleManager>.Instance.CurrentRetinaValue + "/" + GetPortraitSpriteName(mCurrentSpeaker));
        mCurrentSelectedPanel.m_Typewritter.Show(3);
        mIsDialopDisplayComplete = false;
        // Marks trigger mode so Update sends clicks to CutsceneToolSkipDialog.
        m_IsLatestDialogSystem = true;
    }

    /// <summary>
    /// Parsing sets mCurrentDirection and mCurrentSpeaker as side effects and returns only the
    /// LocID value. Enum.Parse throws if a tag value is not an enum member name. Empty input
    /// returns a fixed message and leaves direction and speaker unchanged.
    /// </summary>
    string ParseDialogTrigger(string aLocalizationTerm)
    {
        if (string.IsNullOrEmpty(aLocalizationTerm))
        {
            return "DialogPopup::ParseDialogTrigger Something horribly Wrong Happend.";
        }
        // #Direction=Left#LocID=UI.Tutorials.MerlockPowerGainNewPower.Content#Direction#Speaker=Merlock#Speaker

        string assetDirection = GetSubstringByString(DIRECTION, DIRECTIONEND, aLocalizationTerm);
        string assetsSpeaker = GetSubstringByString(SPEAKER, SPEAKEREND, aLocalizationTerm);
        string assetLocID = GetSubstringByString(LOCID, LOCIDEND, aLocalizationTerm);

        // convert to Enums for easier usage
        mCurrentDirection = (EDialogDirection)Enum.Parse(typeof(EDialogDirection), assetDirection);
        mCurrentSpeaker = (EDialogSpeaker)Enum.Parse(typeof(EDialogSpeaker), assetsSpeaker);

        return assetLocID;
    }

    /// <summary>
    /// Returns the text between the end of the first occurrence of from and the start of the last
    /// occurrence of to. For Speaker=Merlock#Speaker that is Merlock. Because to is searched from
    /// the end, a closing tag that appears again later widens the result.
    /// </summary>
    string GetSubstringByString(string from, string to, string aString)
    {
        int startIndex = aString.IndexOf(from) + from.Length;
        int lastIndex = aString.LastIndexOf(to);

        return aString.Substring(startIndex, lastIndex - startIndex);

    }

    // We need this method to determiner to hide it after cs ends incase that the timing for calling HideDialog()
    // call gets mixed up.
    public void OnCutsceneEndHideDialog()
    {
        HideDialog();
    }
}
