/*
 * Runs the single-shield scan screen. It keeps a pooled, input-less knight on display, feeds
 * camera frames to a QR reader for shared codes, and adds handlers for two of the scanner's
 * states. A power comes from a tracked shield marker or from a decoded shared code, and it is
 * stored in m_CurrentScannedPower for every later step. Scanning through the progression manager
 * calls back OnScanResult. StartScanningState then plays the scan effects, and once the camera
 * comes down the unlocked power is shown before the collection screen opens. Init must run first.
 */
using System.Collections;
using BelmeZa;
using I2.Loc;
using UnityEngine;
using Vuforia;

public class SingleScanFlowController : ScanFlowController
{
    /// <summary>
    /// Seconds to wait between camera frames handed to the QR reader in FriendQRCodeDetection.
    /// </summary>
    private const float QRCODE_DETECTION_INTERVAL = 0.5f;
    private ScanScreensController m_ScreensController;

    // COMBAT
    protected KnightController m_Knight;

    protected GameObject m_KnightGO;
    protected KnightVisualReference m_KnightVisualReference;
    protected Animator m_KnightAnimationController;

    /// <summary>
    /// Where the knight and podium go when a non-Merlok power is received. The scan effect also
    /// moves here in StartScanFX.
    /// </summary>
    public Vector3 m_KnightPos = new Vector3(-0.75f, 3f, 0f);
    /// <summary>
    /// Knight position for Merlok powers, set in StartScanningState. PlayGoDownFromScanAnim then
    /// leaves it there.
    /// </summary>
    public Vector3 m_MerlokKnightPos = new Vector3(-1f, 3.5f, 0.7f);
    private float mQRCodeDetectionTimer;
    private Image m_FriendScanImage;
    private string m_DetectedQRCode = string.Empty;
    private GenericPowerData m_CurrentScannedPower;
    private int m_CurrentScannedPowerXP;
    /// <summary>
    /// Stays -1 unless a shared code was decoded. It is passed to every end-of-screen analytics
    /// event.
    /// </summary>
    private int m_TrackingSharedPowerXP = -1;
    private FXScanDetected mFXScanUsed;
    private bool m_PopupClosed;

    /// <summary>
    /// Set by StartScanningState and cleared by OnCameraDownFromScanForReal. While set, repeated
    /// StartScanningState calls do nothing and UpdateReadyToScanState skips shield validation and
    /// QR decoding.
    /// </summary>
    private bool m_CurrentlyScanning;
    /// <summary>
    /// Stops OnEnterWaitingForScanResult from starting a second ScanPower until OnScanResult resets
    /// it.
    /// </summary>
    private bool m_ScanStarted;

    private Texture2D m_ShieldTexture;

    private bool m_EnableShieldScanDebugNexger = false;

    private bool m_ShownNoPermissionPopup_ForKindle;
    /// <summary>
    /// Counts down the camera samples in a row that returned no image. It is reset to
    /// PERMISSION_TEST_CAMERA_COUNT on every good sample.
    /// </summary>
    private int m_NullCameraCheckCountBeforeNoPermission_ForKindle = 5;
    private const int PERMISSION_TEST_CAMERA_COUNT = 5;

    public override EScanFlowType FlowType
    {
        get { return EScanFlowType.SINGLE; }
    }

    public override void Init(Scanner aScanner)
    {
        m_Scanner = aScanner;

        m_ScanStarted = false;
        m_CurrentlyScanning = false;
        m_ScreensController = aScanner.m_ScreensController;

        m_PopupClosed = false;
        QRCodeHandler.StartCodeReader(OnQRCodeDetected);

        // DisplayUnlockedPower reuses UpdateWaitingForScanResultState. A set m_PopupClosed
        // therefore moves either state on to SingleScanFinished.
        m_Scanner.m_StateMachine.AddState(COMBO_SCAN_STATE.WaitingForScanResult, StateMachineGame.TypeActionState.OnEnter, OnEnterWaitingForScanResult);
        m_Scanner.m_StateMachine.AddState(COMBO_SCAN_STATE.WaitingForScanResult, StateMachineGame.TypeActionState.Update, UpdateWaitingForScanResultState);
        m_Scanner.m_StateMachine.AddState(COMBO_SCAN_STATE.DisplayUnlockedPower, StateMachineGame.TypeActionState.OnEnter, OnEnterDisplayUnlockedPowerState);
        m_Scanner.m_StateMachine.AddState(COMBO_SCAN_STATE.DisplayUnlockedPower, StateMachineGame.TypeActionState.Update, UpdateWaitingForScanResultState);

        // Knight creation and the background color both use the last first-used mech or knight
        // from ProgressionManager.
        CreateKnight();
        m_Scanner.SetBackgroundColorFromKnightType(MonoSingleton<ProgressionManager>.Instance.GetLastFirstUsedMech());
    }

    protected void OnDestroy()
    {
        DeleteKnight();
        // Removes exactly the four delegate registrations Init added. Any new AddState in Init
        // needs a matching removal here.
        m_Scanner.m_StateMachine.RemoveState(COMBO_SCAN_STATE.WaitingForScanResult, StateMachineGame.TypeActionState.OnEnter, OnEnterWaitingForScanResult);
        m_Scanner.m_StateMachine.RemoveState(COMBO_SCAN_STATE.WaitingForScanResult, StateMachineGame.TypeActionState.Update, UpdateWaitingForScanResultState);
        m_Scanner.m_StateMachine.RemoveState(COMBO_SCAN_STATE.DisplayUnlockedPower, StateMachineGame.TypeActionState.OnEnter, OnEnterDisplayUnlockedPowerState);
        m_Scanner.m_StateMachine.RemoveState(COMBO_SCAN_STATE.DisplayUnlockedPower, StateMachineGame.TypeActionState.Update, UpdateWaitingForScanResultState);
    }

    private void DeleteKnight()
    {
        if (m_KnightGO == null)
            return;

        Destroy(m_KnightGO.gameObject);
        m_KnightGO = null;
        m_KnightAnimationController = null;
    }

    /// <summary>
    /// Takes the knight from the FX pool and keeps it inactive until StartPlayerCharacterEntrance.
    /// It faces Vector3.back, gets the controller class named in its knight data, has input,
    /// gravity and its blob shadow turned off, and becomes a display-only model.
    /// </summary>
    protected virtual void CreateKnight()
    {
        m_KnightGO = MonoSingleton<FXManager>.Instance.GetFromPool(EKnightMap.GetKnightData(MonoSingleton<ProgressionManager>.Instance.GetLastFirstUsedKnight()).m_VisualReference, "CombatSpecific");
        m_KnightGO.SetActive(false);
        m_KnightGO.transform.position = Vector3.zero;
        m_KnightGO.transform.LookAt(m_KnightGO.transform.position + Vector3.back, Vector3.up);
        m_Knight = m_KnightGO.AddComponent(EKnightMap.GetKnightData(MonoSingleton<ProgressionManager>.Instance.GetLastFirstUsedKnight()).CharacterScriptClass) as KnightController;
        m_KnightGO.AddComponent<PlayerKnightController>();
        m_KnightVisualReference = m_KnightGO.GetComponent<KnightVisualReference>();
        m_KnightGO.GetComponent<KnightVisualController>().InitVisualController(MonoSingleton<ProgressionManager>.Instance.GetLastFirstUsedKnight());

        m_Knight.IsListeningInput = false;

        // Every knight type other than Aaron has its weapon trail hidden.
        if (MonoSingleton<ProgressionManager>.Instance.GetLastFirstUsedKnight() != EKnightType.Aaron)
        {
            m_KnightVisualReference.m_WeaponTrail.SetActive(false);
        }

        m_KnightAnimationController = m_KnightGO.GetComponent<Animator>();

        m_KnightGO.GetComponent<CapsuleCollider>().enabled = false;

        // Assumes the pooled prefab always has a BlobShadowTracking child; the knight was made
        // inactive above, so the search takes inactive children.
        Destroy(m_KnightGO.GetComponentInChildren<BlobShadowTracking>(true).gameObject);

        m_KnightGO.GetComponent<Rigidbody>().useGravity = false;

        // Destroy colliders
        Collider[] colliders = m_KnightGO.GetComponentsInChildren<Collider>();
        foreach (Collider collider in colliders)
        {
            Destroy(collider);
        }
    }

    /// <summary>
    /// Moves the knight and the podium to the same point, so the knight stands on it.
    /// </summary>
    public void SetKnightReceivePowerPosition()
    {
        m_Knight.gameObject.transform.position = m_KnightPos;
        m_Scanner.m_KnightPodium.transform.position = m_KnightPos;
    }


    /// <summary>
    /// Entering the presentation state shows the knight. UpdatePresentation reports back to the
    /// screens controller two seconds later.
    /// </summary>
    public override void OnEnterPresentationState()
    {
        StartPlayerCharacterEntrance();
    }

    public override void OnEnterIntroState()
    {
        m_Scanner.GetSingleScanFX().Stop();
        m_KnightAnimationController.SetTrigger("StartPower");
    }

    public override void StartScanFX()
    {
        m_Scanner.GetSingleScanFX().Simulate(-0.1f);
        m_Scanner.GetSingleScanFX().Play();
        StartCoroutine(SmoothMove(m_Scanner.GetSingleScanFX().transform.parent, m_Scanner.GetSingleScanFX().transform.parent.position, m_KnightPos, 1f));
    }

    public override void PlayGoUpAnim()
    {
        m_Scanner.m_WorldCamera.PlayGoUpScanOnly();
    }

    public override void StartPlayerCharacterEntrance()
    {
        m_KnightGO.SetActive(true);
        m_Knight.VisualTransform.LookAt(m_Knight.transform.position + Vector3.back);
        StartCoroutine(UpdatePresentation());
    }

    private IEnumerator UpdatePresentation()
    {
        yield return new WaitForSeconds(2f);
        m_Scanner.m_ScreensController.OnPresentationDone();
    }

    /// <summary>
    /// Checks Merlok before forbidden, so a power with both flags plays the Merlok rising sound.
    /// </summary>
    public override void PlayGoDownFromScanAnim()
    {
        string receiveShieldSound;
        if (m_CurrentScannedPower.m_IsMerlokPower)
        {
            receiveShieldSound = EShieldScanningSound.MERLOK_SHIELD_RISING;
        }
        else if (m_CurrentScannedPower.m_IsForbiddenPower)
        {
            receiveShieldSound = EShieldScanningSound.FORBIDDEN_SHIELD_RISING;
        }
        else
        {
            receiveShieldSound = EShieldScanningSound.SHIELD_RISING;
        }
        m_Scanner.PlaySound(receiveShieldSound);

        m_Scanner.m_WorldCamera.PlayGoDownPowerScanOnly();
        // Merlok powers skip this move and keep m_MerlokKnightPos from StartScanningState.
        if (!m_CurrentScannedPower.m_IsMerlokPower)
        {
            SetKnightReceivePowerPosition();
        }
    }

    /// <summary>
    /// Shows the shield texture loaded in StartScanningState, then triggers Flourish half a second
    /// later. The new-power title appears only when a progression entry exists with XP of 0 or
    /// less; a null progression shows no title.
    /// </summary>
    public override void ShowShield()
    {
        KnightVisualController knightPowerController = m_KnightGO.GetComponent<KnightVisualController>();
        knightPowerController.ChangeShieldTexture(m_ShieldTexture);
        StartCoroutine(DelayFlourishAnim());

        PowerProgression powerProgression = MonoSingleton<ProgressionManager>.Instance.PowerProgression.GetProgression(m_CurrentScannedPower.PowerID);
        if (powerProgression != null && powerProgression.PowerXP <= 0)
        {
            m_ScreensController.ComboScanUI.ShowTitleText(LocalizationManager.GetTermTranslation("ShieldScanUI/NewPowerUnlocked"));
        }
    }

    private IEnumerator DelayFlourishAnim()
    {
        yield return new WaitForSeconds(0.5f);
        m_KnightAnimationController.SetTrigger("Flourish");
    }

    private void OnEnterWaitingForScanResult()
    {
        if (m_ScanStarted)
        {
            return;
        }

        // m_PopupClosed is reset as well, so a stale close from an earlier popup cannot end this
        // scan early.
        m_ScanStarted = true;
        m_PopupClosed = false;
        // ScanPower is given OnScanResult as its callback. The negation of its return value is
        // stored in PowerSelectorManager.PowerIsRescan, and the game is saved right away.
        PowerSelectorManager.PowerIsRescan = !ProgressionManager.PowerProgressionManager.ScanPower(m_CurrentScannedPower.PowerID, m_CurrentScannedPowerXP, OnScanResult);

        MonoSingleton<SaveManager>.Instance.SaveGameData();
    }

    /// <summary>
    /// Consumes the one-shot m_PopupClosed flag set by OnScanResult and ends the single scan.
    /// </summary>
    private void UpdateWaitingForScanResultState()
    {
        if (m_PopupClosed)
        {
            m_PopupClosed = false;
            m_Scanner.ChangeState(COMBO_SCAN_STATE.SingleScanFinished);
        }
    }

    public override void StartScanningState()
    {
        // Stopping the reader and closing its popup run on every call, before the
        // m_CurrentlyScanning guard.
        if (QRCodeHandler.IsCodeReaderActive)
        {
            QRCodeHandler.StopCodeReader();
        }

        QRCodeHandler.ClosePopup();

        if (m_CurrentlyScanning)
            return;

        m_CurrentlyScanning = true;

        MonoSingleton<ProgressionManager>.Instance.PowerProgression.m_FirstTimeScanned = false;
        m_ScreensController.ComboScanUI.HideTitleText();
        m_ScreensController.ComboScanUI.HideTargetFrame();
        m_ScreensController.ComboScanUI.DisableScreenButtonBlocker();
        m_ScreensController.ComboScanUI.SetBusy(true);
        StartCoroutine(m_ScreensController.LoadSinglePower(m_CurrentScannedPower));

        if (m_CurrentScannedPower != null)
        {
            m_ShieldTexture =  PowerUtil.GetPowerShieldTexture(m_CurrentScannedPower.PowerID);
        }

        FXScanDetected forbiddenFX = m_ScreensController.FxForbiddenScanDetected;
        bool forbiddenFXUsed = forbiddenFX != null;
        // && binds tighter than ?:, so this reads (forbiddenFXUsed && forbidden) ? forbidden FX :
        // single FX. For example, a forbidden power with no forbidden FX assigned gets
        // FXSingleScan.
        mFXScanUsed = forbiddenFXUsed && 
            m_CurrentScannedPower.m_IsForbiddenPower ? m_ScreensController.FxForbiddenScanDetected : m_ScreensController.FXSingleScan;

        // Merlok powers override that choice. They also turn off the world camera's Camera
        // component and move the knight to m_MerlokKnightPos.
        if (m_CurrentScannedPower.m_IsMerlokPower)
        {
            mFXScanUsed = m_ScreensController.FXMerlokScanDetected;
            m_Scanner.m_WorldCamera.gameObject.GetComponent<Camera>().enabled = false;
            m_Knight.gameObject.transform.position = m_MerlokKnightPos;
        }

        if (mFXScanUsed != null)
        {
            PowerColorData colorData = EPowerColorMap.GetPowerColorData(m_CurrentScannedPower.PowerColor);

            // Only non-forbidden powers are tinted with their color's scan color, and only when
            // the effect has an FXStartColor.
            if (!m_CurrentScannedPower.m_IsForbiddenPower && mFXScanUsed.GetComponent<FXStartColor>() != null)
            {
                mFXScanUsed.GetComponent<FXStartColor>().SetColor(colorData.m_ScanColor);
            }

            mFXScanUsed.gameObject.SetActive(true);
            mFXScanUsed.Init(m_Scanner.transform, m_ShieldTexture);
            mFXScanUsed.transform.position = m_Scanner.GetSingleScanFX().transform.parent.position;
            mFXScanUsed.StartAllParticleSystems();

            // With no separate forbidden effect, the single-scan effect is told the forbidden flag
            // instead.
            if (!forbiddenFXUsed)
            {
                mFXScanUsed.SetSingleForbidden(m_CurrentScannedPower.m_IsForbiddenPower);
            }
        }
    }

    /// <summary>
    /// Converts the VuMark marker ID to its decimal string to look up the power, and resets XP to
    /// 0, unlike shared codes. A found power enters WaitingForScanResult; otherwise the scanner
    /// shows its not-available state. Returns whether the power was found.
    /// </summary>
    public bool ValidateIfPowerIsAvailable(GameObject aShield)
    {
        uint markerID = aShield.GetComponent<VuMarkEventHandler>().MarkerID;

        m_CurrentScannedPower = PowerUtil.GetByShieldBorderID(markerID.ToString());
        m_CurrentScannedPowerXP = 0;

        bool powerFound = m_CurrentScannedPower != null;

        if (powerFound)
        {
            m_Scanner.ChangeState(COMBO_SCAN_STATE.WaitingForScanResult);
        }
        else
        {
            m_Scanner.EnterShieldNotAvailableState(aShield, markerID);
        }

        return powerFound;
    }

    /// <summary>
    /// Samples a grayscale camera frame whenever the timer reaches zero and then rearms it. At 0.5
    /// s this gives about two samples per second. The Kindle popup needs five null samples in a row
    /// (about 2.5 s), no other active popup and a Kindle device, and it is shown at most once.
    /// </summary>
    private void FriendQRCodeDetection()
    {
        if (mQRCodeDetectionTimer <= 0f)
        {
            mQRCodeDetectionTimer = QRCODE_DETECTION_INTERVAL;
            m_FriendScanImage = CameraDevice.Instance.GetCameraImage(Image.PIXEL_FORMAT.GRAYSCALE);
            if (m_FriendScanImage != null)
            {
                QRCodeHandler.UpdateCodeReaderSource(m_FriendScanImage.Pixels, m_FriendScanImage.Width, m_FriendScanImage.Height);
                m_NullCameraCheckCountBeforeNoPermission_ForKindle = PERMISSION_TEST_CAMERA_COUNT;
            }
            else if (!m_ShownNoPermissionPopup_ForKindle)
            {
                m_NullCameraCheckCountBeforeNoPermission_ForKindle--;
                // Once it reaches zero, the counter keeps falling on null samples. The popup then
                // appears as soon as the other conditions hold.
                if (m_NullCameraCheckCountBeforeNoPermission_ForKindle <= 0 && 
                    !MonoSingleton<PopupManagerGame>.Instance.IsPopupActive() && AndroidPermissionGranter.IsKindle())
                {
                    string desc = string.Format(m_Scanner.m_InvalidCamera_Desc.Text, 9);
                    MonoSingleton<PopupManagerGame>.Instance.ShowInfoPopup(m_Scanner.m_InvalidCamera_Title.Text, desc);
                    m_ShownNoPermissionPopup_ForKindle = true;
                }
            }
        }
        else
        {
            mQRCodeDetectionTimer -= Time.deltaTime;
        }
    }

    public override void UpdateReadyToScanState()
    {
        FriendQRCodeDetection();
        if (m_CurrentlyScanning)
            return;

        // Shield validation can call ValidateIfPowerIsAvailable, which starts the
        // WaitingForScanResult flow.
        m_Scanner.ShieldDetection.ValidateScanningShields();

        // m_DetectedQRCode is cleared only by the popup callbacks. DecodeQRCode is therefore
        // called again on each update while the text is still set.
        if (!string.IsNullOrEmpty(m_DetectedQRCode))
        {
            PowerSharer.DecodeQRCode(m_DetectedQRCode, OnSharedPowerDetected, OnSharedPowerError);
            m_Scanner.m_IsAnalyzingCode = true;
        }
    }

    /// <summary>
    /// The shared level is converted at 20 XP per level. For example, level 3 gives 60 XP, and
    /// level 5 gives 100 XP, which also marks the power mastered. ScanPower is called with an extra
    /// true argument and OnScanResult as its callback, and the game is saved.
    /// </summary>
    private void OnSharedPowerDetected(GenericPowerData aData, int aPowerLevel)
    {
        m_CurrentScannedPower = aData;
        m_CurrentScannedPowerXP = aPowerLevel * 20;
        m_TrackingSharedPowerXP = aPowerLevel * 20;
        m_Scanner.m_IsAnalyzingCode = false;
        ProgressionManager.PowerProgressionManager.ScanPower(m_CurrentScannedPower.PowerID, m_CurrentScannedPowerXP, OnScanResult, true);

        if (m_CurrentScannedPowerXP >= 100)
        {
            ProgressionManager.PowerProgressionManager.SetPowerMastered(m_CurrentScannedPower.PowerID);
        }

        MonoSingleton<SaveManager>.Instance.SaveGameData();
    }

    private void OnSharedPowerPopup()
    {
        m_Scanner.m_IsAnalyzingCode = false;
        m_DetectedQRCode = string.Empty;
    }

    /// <summary>
    /// Drops the pending code, leaves the screen with GoBack, and logs the ErrorPopup end
    /// condition.
    /// </summary>
    private void OnCameraPopupClicked()
    {
        m_Scanner.m_IsAnalyzingCode = false;
        m_DetectedQRCode = string.Empty;
        MonoSingleton<UnityScreenManagerGame>.Instance.GoBack();
        
        EndScreenAnalytic("ErrorPopup");
    }

    /// <summary>
    /// With no scanned power, EPower.NONE is logged in the power's place. The shared XP (-1 if
    /// none) is passed either way.
    /// </summary>
    private void EndScreenAnalytic(string aEndCondition)
    {
        if (m_CurrentScannedPower != null)
        {
            AnalyticsManager.ScreenAnalytics.EndLogScanScreenEvent(aEndCondition, m_CurrentScannedPower.PowerID, EPower.NONE, EPower.NONE, m_TrackingSharedPowerXP);
        }
        else
        {
            AnalyticsManager.ScreenAnalytics.EndLogScanScreenEvent(aEndCondition, EPower.NONE, EPower.NONE, EPower.NONE, m_TrackingSharedPowerXP);
        }
    }

    private void OnQRCodeDetected(string aCodeText)
    {
        m_DetectedQRCode = aCodeText;
    }

    /// <summary>
    /// Each of the four handled errors shows its own title and description, with OnSharedPowerPopup
    /// as the close callback that clears the pending code. Any other error value shows no popup.
    /// </summary>
    private void OnSharedPowerError(EPowerSharerError aError)
    {
        switch (aError)
        {
            case EPowerSharerError.TimeDifference:
                {
                    MonoSingleton<PopupManagerGame>.Instance.ShowInfoPopup(m_Scanner.m_PowerShare_TimeDifference_Title.Text, m_Scanner.m_PowerShare_TimeDifference_Desc.Text, OnSharedPowerPopup);
                }
                break;
            case EPowerSharerError.CodeExpired:
                {
                    MonoSingleton<PopupManagerGame>.Instance.ShowInfoPopup(m_Scanner.m_PowerShare_CodeExpired_Title.Text, m_Scanner.m_PowerShare_CodeExpired_Desc.Text, OnSharedPowerPopup);
                }
                break;
            case EPowerSharerError.CodeNotSupported:
                {
                    MonoSingleton<PopupManagerGame>.Instance.ShowInfoPopup(m_Scanner.m_PowerShareError_InvalidCode_Title.Text, m_Scanner.m_PowerShareError_InvalidCode_Desc.Text, OnSharedPowerPopup);
                }
                break;
            case EPowerSharerError.TimeZoneError:
                {
                    MonoSingleton<PopupManagerGame>.Instance.ShowInfoPopup(m_Scanner.m_PowerShare_TimeZoneError_Title.Text, m_Scanner.m_PowerShare_TimeZoneError_Desc.Text, OnSharedPowerPopup);
                }
                break;
        }
    }

    /// <summary>
    /// Frees OnEnterWaitingForScanResult for another run and sets m_PopupClosed. Success moves to
    /// Scanning and failure returns to ReadyToScan. Either way, the detected shields are cleared
    /// afterwards.
    /// </summary>
    private void OnScanResult(bool aSuccess)
    {
        ProgressionManager.PowerProgressionManager.IsPopupPoppedUp = false;
        m_ScanStarted = false;
        m_PopupClosed = true;

        if (aSuccess)
        {
            m_Scanner.ChangeState(COMBO_SCAN_STATE.Scanning);
        }
        else
        {
            m_Scanner.ChangeState(COMBO_SCAN_STATE.ReadyToScan);
        }

        // clear other shields
        ClearShields();
    }

    /// <summary>
    /// Stops the object tracker if one exists. It then hides and deactivates every non-null
    /// detected shield and empties the list, so shield validation starts from nothing.
    /// </summary>
    private void ClearShields()
    {
        ObjectTracker objectTracker = TrackerManager.Instance.GetTracker<ObjectTracker>();
        if (objectTracker != null)
        {
            objectTracker.Stop();
        }

        for (int i = 0; i < m_Scanner.ShieldDetection.m_DetectedShields.Count; ++i)
        {
            if (m_Scanner.ShieldDetection.m_DetectedShields[i] != null)
            {
                m_Scanner.ShieldDetection.m_DetectedShields[i].GetComponent<VuMarkEventHandler>().HideTracker();
                m_Scanner.ShieldDetection.m_DetectedShields[i].SetActive(false);
            }
        }

        m_Scanner.ShieldDetection.m_DetectedShields.Clear();
    }

    public override void PlayFlourishAnim()
    {
        // not used in single scanning
    }

    public override void CameraDownAnimCompleted()
    {
        // not used in solo scanning
    }

    /// <summary>
    /// Clearing m_CurrentlyScanning here lets a later ReadyToScan state validate shields and decode
    /// codes again.
    /// </summary>
    public override void OnCameraDownFromScanForReal()
    {
        m_CurrentlyScanning = false;
        m_Scanner.ChangeState(COMBO_SCAN_STATE.DisplayUnlockedPower);
    }

    /// <summary>
    /// Plays the forbidden or the normal activation sound; a Merlok power that is not forbidden
    /// gets the normal one. The power's callout follows, then a wait before the collection screen.
    /// </summary>
    private void OnEnterDisplayUnlockedPowerState()
    {
        m_ScreensController.ComboScanUI.SetPower(m_CurrentScannedPower);
        m_ScreensController.ComboScanUI.HideTitleText();

        if (m_CurrentScannedPower.m_IsForbiddenPower)
        {
            m_Scanner.PlaySound(EShieldScanningSound.FORBIDDEN_POWER_ACTIVATED);
        }
        else
        {
            m_Scanner.PlaySound(EShieldScanningSound.POWER_ACTIVATED);
        }

        MonoSingleton<GameAudioManager>.Instance.PlayPowerCalloutSound(m_CurrentScannedPower.PowerID);
        StartCoroutine(WaitBeforeCollection());
    }

    /// <summary>
    /// Records the unlocked power for PowerSelectorManager after 3 seconds, opens the collection,
    /// and logs the PowerScanCompleted end condition.
    /// </summary>
    private IEnumerator WaitBeforeCollection()
    {
        yield return new WaitForSeconds(3f);
        PowerSelectorManager.PowerUnlocked = m_CurrentScannedPower.PowerID;
        m_ScreensController.GoToCollection();
        EndScreenAnalytic("PowerScanCompleted");
    }

    public GenericPowerData CurrentScannedPower
    {
        get {
            return m_CurrentScannedPower;
        }
    }


    public GameObject KnightGO
    {
        get
        {
            return m_KnightGO;
        }
    }

    public Animator KnightAnimController
    {
        get
        {
            return m_KnightAnimationController;
        }
    }
}
