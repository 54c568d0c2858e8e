/*
 * Tracks the marker-tracked shield objects the camera currently sees and judges them against a
 * square target frame on screen. SetupReferences and then SetupTargetSize must run first, since
 * they wire the scanner UI and combo scanner and fill the pixel box and threshold that later
 * checks read. OnShieldFound and RemoveShield keep m_DetectedShields in step with tracking events.
 * In power-only mode ValidateScanningShields colours or activates shields by their distance to the
 * frame. ValidateConfiguration picks the three shields nearest the frame centre and, if their
 * angles and spacing fit, fills the controller's power list in a fixed order.
 */
using System.Collections;
using System.Collections.Generic;
using BelmeZa;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Logic that validates the detected Shield for shield scanning purpose
/// </summary>
public class ShieldDetection
{
    /// <summary>
    /// Live shields in the order their found events arrived. AddShield does no duplicate check, so
    /// the same object can appear twice, and RemoveShield then takes out only one copy.
    /// </summary>
    public List<GameObject> m_DetectedShields = new List<GameObject>();

    /// <summary>
    /// Supplies the scan mode, the tracker colours, the camera that shield positions are projected
    /// with, and the combo flow controller.
    /// </summary>
    public Scanner m_ComboScanner;

    /// <summary>
    /// Set only by SetupReferences; until then any method that reaches the UI fails.
    /// </summary>
    private ShieldScannerUI mScannerUI;
    /// <summary>
    /// Squared pixel radius for the "near" test in ValidateScanningShields. It is filled by
    /// SetupTargetSize and stays 0 before that, so no shield counts as near.
    /// </summary>
    private float sqrDoubleTargetFrameSize;
    /// <summary>
    /// These four bounds form the square target box in screen pixels. The test that reads them is
    /// strict, so a point exactly on an edge is outside.
    /// </summary>
    private int targetMinX;
    private int targetMaxX;
    private int targetMinY;
    private int targetMaxY;
    /// <summary>
    /// Scratch slots for ValidateConfiguration, kept sorted by squared distance to the target,
    /// nearest first. They persist between calls, but a true result needs all three slots written
    /// in that same call.
    /// </summary>
    private NexShields[] m_ShieldsArray = new NexShields[3];
    /// <summary>
    /// Target centre in screen pixels, measured from the first screen camera, not from the tracking
    /// camera.
    /// </summary>
    private Vector2 targetPosition;
    /// <summary>
    /// While true, ValidateScanningShields does nothing; it is cleared only when the plain-shield
    /// popup reports OK.
    /// </summary>
    private bool mIsPlainShieldPopupShown;

    private const float TARGET_MATCH_DIST = 150f;
    /// <summary>
    /// Compared with the marker ID's string form to detect the plain shield.
    /// </summary>
    private const string PLAIN_BORDER_ID = "2148534273";

    public ShieldDetection() { }

    /// <summary>
    /// Must be called before any other method. It also gives the UI a back-reference to this
    /// instance, so the two refer to each other.
    /// </summary>
    public void SetupReferences(ShieldScannerUI aScannerUI, Scanner aComboScanner)
    {
        mScannerUI = aScannerUI;
        mScannerUI.ShieldDetect = this;
        m_ComboScanner = aComboScanner;
    }

    /// <summary>
    /// Gets the target frame size and calcualtes the area of the scanner purposes during
    /// ValidateScanningShields.
    /// </summary>
    public void SetupTargetSize()
    {
        //get the target position
        targetPosition = mScannerUI.GetTargetPosition();
        // Converts the target's world position into screen pixels; all later box and distance
        // tests work in pixels.
        targetPosition = RectTransformUtility.WorldToScreenPoint(mScannerUI.m_ScreenCameras[0], targetPosition);

        // Scales half the frame width from UI units to pixels by the ratio of screen width to the
        // UI rect width. Example: screen 1080, frame 400, rect 800 gives 1080 × 200 / 800 = 270
        // pixels.
        float halfTargetWidth = Screen.width * (mScannerUI.GetTargetFrameSize().x * 0.5f / mScannerUI.gameObject.GetComponent<RectTransform>().rect.width);

        targetMinX = (int)(targetPosition.x - halfTargetWidth);
        targetMaxX = (int)(targetPosition.x + halfTargetWidth);
        // The Y bounds reuse the horizontal half-width, so the box is square. With centre (540,
        // 960) and half-width 270, it spans x 270–810 and y 690–1230.
        targetMinY = (int)(targetPosition.y - halfTargetWidth);
        targetMaxY = (int)(targetPosition.y + halfTargetWidth);

        //As the scanner will be a square we can approximate the distance to half the side size
        //We use double frame size so combos that that are not perfectly centered but still scanned
        //are shown as pink.
        sqrDoubleTargetFrameSize = Mathf.Min(halfTargetWidth,halfTargetWidth) * 2;
        // Squaring here lets callers compare squared distances without a square root. For a
        // half-width of 270: (270 × 2)² = 291600. Any point inside the box is at most 2 × 270² =
        // 145800 away, so it always passes the near test.
        sqrDoubleTargetFrameSize *= sqrDoubleTargetFrameSize;
    }

    /// <summary>
    /// Adds the currently detected shield to the ShieldDetection's list
    /// </summary>
    /// <param name="aShield">Shield to add.</param>
    private void AddShield(GameObject aShield)
    {
        m_DetectedShields.Add(aShield);
    }

    /// <summary>
    /// Called when vuforia detects a new shield.
    /// </summary>
    /// <param name="aShield">The detected Shield.</param>
    public void OnShieldFound(GameObject aShield)
    {
        //add shield to list before it is processed
        AddShield(aShield);
        // Power-only mode re-evaluates every tracked shield at once. The gizmo is switched on
        // after validation, so this new shield ends with its gizmo shown.
        if (m_ComboScanner.ScanType == EScanType.ScanOnlyPower)
        {
            ValidateScanningShields();
            aShield.GetComponent<VuMarkEventHandler>().ShowGizmo = true;
        }
        else
        {
            //shield was found again remove it from the list
            m_ComboScanner.m_ComboScanFlowController.RemoveFromRecentlyLostShields(aShield);
            // The ready state is recomputed after the lost list changes, so it sees the updated
            // list.
            m_ComboScanner.m_ComboScanFlowController.UpdateReadyToScanState();
        }
    }

    /// <summary>
    /// Validates the scanning shields. Called on shield detection event and on update.
    /// </summary>
    public void ValidateScanningShields()
    {
        // Once a centred shield has had its power confirmed, later centred shields in the same
        // pass drop to the near branch. Only the first confirmed one is activated.
        bool isscanFound = false;
        for (int i = 0; i < m_DetectedShields.Count; i++)
        {
            // While the plain-shield popup is open every shield is skipped, so tracker colours
            // stay as they were.
            if(!mIsPlainShieldPopupShown)
            {
                // Always assigned, because IsDetectedShieldInTargetPosition runs before the &&
                // check, even when isscanFound is already true.
                float squaredPixelsDistance;
                //if shield is in middle, show it's power
                if (IsDetectedShieldInTargetPosition(m_DetectedShields[i], out squaredPixelsDistance) && !isscanFound)
                {
                    //shield is in center
                    m_DetectedShields[i].GetComponent<VuMarkEventHandler>().ShowGizmo = false;

                    // A centred plain shield opens the popup and pauses validation rather than
                    // looking up a power.
                    if(IsPlainShield(m_DetectedShields[i]))
                    {
                        MonoSingleton<UnityScreenManagerGame>.Instance.ShowWidgetScreen(EScreen.PlainShieldScan);
                        AnalyticsManager.ScreenAnalytics.GenericShieldEvent();
                        mIsPlainShieldPopupShown = true;
                        // The popup is looked up through a coroutine because the screen object may
                        // not exist yet in the frame it is requested.
                        MonoSingleton<CoroutineManager>.Instance.StartCoroutine(addPopupEvent());
                    }
                    else
                    {
                        // The scan stays unconfirmed if the controller reports no power, so a
                        // later centred shield in this pass can still be tried.
                        isscanFound = m_ComboScanner.GetSingleFlowControler().ValidateIfPowerIsAvailable(m_DetectedShields[i]);
                    }
                }
                //if shield is near don't show it's power, show it pink
                else if(squaredPixelsDistance < sqrDoubleTargetFrameSize)
                {
                    // Near means within twice the half-width of the centre, counted as squared
                    // pixels, but not inside the box, or inside it after a shield has already been
                    // confirmed.
                    m_DetectedShields[i].GetComponent<VuMarkEventHandler>().SetTrackerColor(m_ComboScanner.m_NearScanningShieldColor);
                }
                //if shield is far, show it red
                else
                {
                    m_DetectedShields[i].GetComponent<VuMarkEventHandler>().SetTrackerColor(m_ComboScanner.m_TrackingShieldColor);
                }
            }
        }
    }

    /// <summary>
    /// Polls the screen manager once per frame until the popup screen can be cast. It then
    /// subscribes so that pressing OK re-enables validation.
    /// </summary>
    private IEnumerator addPopupEvent()
    {
        PlainShieldScanPopup screen = null;
        while(screen == null)
        {
            screen = ScreenManager.Instance.GetScreen(EScreenMap.GetValue(EScreen.PlainShieldScan).m_Screen) as PlainShieldScanPopup;
            yield return null;
        }
        if (screen != null)
            screen.mOnOkClicked += ResetPlainShieldPopup;
    }

    /// <summary>
    /// Unsubscribes first, so each popup instance clears the flag only once.
    /// </summary>
    private void ResetPlainShieldPopup(PlainShieldScanPopup aScreen)
    {
        aScreen.mOnOkClicked -= ResetPlainShieldPopup;
        mIsPlainShieldPopupShown = false;
    }

    private bool IsPlainShield(GameObject aShield)
    {
        var id = aShield.GetComponent<VuMarkEventHandler>().MarkerID;
        return id.ToString() == PLAIN_BORDER_ID;
    }
    /// <summary>
    /// The distance is measured from the target centre to the shield projected through the tracking
    /// camera. The bool reports whether that point lies strictly inside the box.
    /// </summary>
    private bool IsDetectedShieldInTargetPosition(GameObject aShield, out float aPixelDistance)
    {
        Vector2 shieldScreenPosition = RectTransformUtility.WorldToScreenPoint(m_ComboScanner.m_VuforiaCamera, aShield.transform.position);

        //the distance between the detected shield and the middle of the target
        aPixelDistance = (targetPosition.x - shieldScreenPosition.x) * (targetPosition.x - shieldScreenPosition.x) +
                         (targetPosition.y - shieldScreenPosition.y) * (targetPosition.y - shieldScreenPosition.y);

        //active powers only if the shield is in the middle
        if (shieldScreenPosition.x > targetMinX &&
            shieldScreenPosition.x < targetMaxX &&
            shieldScreenPosition.y > targetMinY &&
            shieldScreenPosition.y < targetMaxY)
            return true;
        else
            return false;
    }

    /// <summary>
    /// Unlike the box test, this projects through the first screen camera, the same camera used to
    /// place targetPosition.
    /// </summary>
    private float CalculateSqrDistanceFromCenter(Vector3 position)
    {
        return (targetPosition - RectTransformUtility.WorldToScreenPoint(mScannerUI.m_ScreenCameras[0], position)).sqrMagnitude;
    }

    /// <summary>
    /// Creates a Nex Shield.
    /// </summary>
    /// <returns>The Nex Shield.</returns>
    /// <param name="aShield">Vuforia Shield.</param>
    public NexShields CreateNexShield(GameObject aShield)
    {
        // Captures the marker ID, world position and Euler rotation at this moment; later movement
        // of the shield object does not change this record.
        return new NexShields
        {
            m_ID = aShield.GetComponent<VuMarkEventHandler>().MarkerID,
            m_Position = aShield.transform.position,
            m_Orientation = aShield.transform.rotation.eulerAngles
        };
    }

    public int ShieldCount { get { return m_DetectedShields.Count; } }

    /// <summary>
    /// Returns true and refills m_Powers only when three shields are available and consecutive
    /// pairs pass both the angle and the spacing checks.
    /// </summary>
    public bool ValidateConfiguration()
    {
        float d1 = 0f, d2 = 0f, d3 = 0f, d4 = 0f;
        int oi = 0;
        // First pass: only live shields with a valid power count. It walks the list backwards,
        // newest first, and keeps the three with the smallest squared distance to the target in
        // ascending order.
        for (int i = m_DetectedShields.Count - 1; i >= 0; i--)
        {
            if (m_ComboScanner.m_ComboScanFlowController.ValidatePower(m_DetectedShields[i]) != null)
            {
                // oi counts the slots filled so far. Branches 0–2 place each new shield in sorted
                // position; later shields only replace an entry they are closer than.
                if (oi == 0)
                {
                    m_ShieldsArray[0] = CreateNexShield(m_DetectedShields[i]);
                    d1 = CalculateSqrDistanceFromCenter(m_DetectedShields[i].transform.position);
                    oi++;
                }
                else if (oi == 1)
                {
                    d2 = CalculateSqrDistanceFromCenter(m_DetectedShields[i].transform.position);

                    // If the second shield is closer than the first, their distances and slots are
                    // swapped, so slot 0 stays the nearest.
                    if (d2 < d1)
                    {
                        float d = d1;
                        d1 = d2;
                        d2 = d;

                        m_ShieldsArray[1] = m_ShieldsArray[0];
                        m_ShieldsArray[0] = CreateNexShield(m_DetectedShields[i]);
                    }
                    else
                    {
                        m_ShieldsArray[1] = CreateNexShield(m_DetectedShields[i]);
                    }
                    oi++;
                }
                else if (oi == 2)
                {
                    d3 = CalculateSqrDistanceFromCenter(m_DetectedShields[i].transform.position);
                    oi++;
                    if (d3 < d1)
                    {
                        float d = d2;
                        d2 = d1;
                        d1 = d3;
                        d3 = d;

                        m_ShieldsArray[2] = m_ShieldsArray[1];
                        m_ShieldsArray[1] = m_ShieldsArray[0];
                        m_ShieldsArray[0] = CreateNexShield(m_DetectedShields[i]);
                    }
                    else if (d3 < d2)
                    {
                        float d = d2;
                        d2 = d3;
                        d3 = d;

                        m_ShieldsArray[2] = m_ShieldsArray[1];
                        m_ShieldsArray[1] = CreateNexShield(m_DetectedShields[i]);
                    }
                    else
                    {
                        m_ShieldsArray[2] = CreateNexShield(m_DetectedShields[i]);
                    }
                }
                else
                {
                    // Once three are held, a closer shield shifts the farther entries down a slot,
                    // and the previous slot 2 entry is dropped.
                    d4 = CalculateSqrDistanceFromCenter(m_DetectedShields[i].transform.position);
                    if (d4 < d1)
                    {
                        d3 = d2;
                        d2 = d1;
                        d1 = d4;

                        m_ShieldsArray[2] = m_ShieldsArray[1];
                        m_ShieldsArray[1] = m_ShieldsArray[0];
                        m_ShieldsArray[0] = CreateNexShield(m_DetectedShields[i]);
                    }
                    else if (d4 < d2)
                    {
                        d3 = d2;
                        d2 = d4;

                        m_ShieldsArray[2] = m_ShieldsArray[1];
                        m_ShieldsArray[1] = CreateNexShield(m_DetectedShields[i]);
                    }
                    else if (d4 < d3)
                    {
                        d3 = d4;
                        m_ShieldsArray[2] = CreateNexShield(m_DetectedShields[i]);
                    }
                }
            }
        }

        // Records how many live shields were found, so that lost shields cannot take a slot ahead
        // of them.
        int tempOi = oi;

        if (oi < 3)
        {
            // Second pass: recently lost shields fill the remaining slots. This loop keeps going
            // after three are held, so a nearer lost shield can still replace a lost one in a
            // later slot.
            for (int j = m_ComboScanner.m_ComboScanFlowController.m_RecentlyLostShieldsList.Count - 1; j >= 0; j--)
            {
                if (oi == 0)
                {
                    m_ShieldsArray[0] = m_ComboScanner.m_ComboScanFlowController.m_RecentlyLostShieldsList[j];
                    d1 = CalculateSqrDistanceFromCenter(m_ShieldsArray[0].m_Position);
                    oi++;
                }
                else if (oi == 1)
                {
                    d2 = CalculateSqrDistanceFromCenter(m_ComboScanner.m_ComboScanFlowController.m_RecentlyLostShieldsList[j].m_Position);
                    // A lost shield can take slot 0 only when no live shield was found; otherwise
                    // it just goes into slot 1.
                    if (d2 < d1 && tempOi == 0)
                    {
                        float d = d1;
                        d1 = d2;
                        d2 = d;

                        m_ShieldsArray[1] = m_ShieldsArray[0];
                        m_ShieldsArray[0] = m_ComboScanner.m_ComboScanFlowController.m_RecentlyLostShieldsList[j];
                    }
                    else
                    {
                        m_ShieldsArray[1] = m_ComboScanner.m_ComboScanFlowController.m_RecentlyLostShieldsList[j];
                    }
                    oi++;
                }
                else if (oi == 2)
                {
                    d3 = CalculateSqrDistanceFromCenter(m_ComboScanner.m_ComboScanFlowController.m_RecentlyLostShieldsList[j].m_Position);
                    oi++;
                    if (d3 < d1 && tempOi == 0)
                    {
                        float d = d2;
                        d2 = d1;
                        d1 = d3;
                        d3 = d;

                        m_ShieldsArray[2] = m_ShieldsArray[1];
                        m_ShieldsArray[1] = m_ShieldsArray[0];
                        m_ShieldsArray[0] = m_ComboScanner.m_ComboScanFlowController.m_RecentlyLostShieldsList[j];
                    }
                    else if (d3 < d2 && tempOi <= 1)
                    {
                        float d = d2;
                        d2 = d3;
                        d3 = d;

                        m_ShieldsArray[2] = m_ShieldsArray[1];
                        m_ShieldsArray[1] = m_ComboScanner.m_ComboScanFlowController.m_RecentlyLostShieldsList[j];
                    }
                    else
                    {
                        m_ShieldsArray[2] = m_ComboScanner.m_ComboScanFlowController.m_RecentlyLostShieldsList[j];
                    }
                }
                else
                {
                    d4 = CalculateSqrDistanceFromCenter(m_ComboScanner.m_ComboScanFlowController.m_RecentlyLostShieldsList[j].m_Position);
                    // Each replacement is gated by tempOi, so only slots held by lost shields can
                    // be overwritten. With tempOi 2, only slot 2 can change.
                    if (d4 < d1 && tempOi < 1)
                    {
                        d3 = d2;
                        d2 = d1;
                        d1 = d4;

                        m_ShieldsArray[2] = m_ShieldsArray[1];
                        m_ShieldsArray[1] = m_ShieldsArray[0];
                        m_ShieldsArray[0] = m_ComboScanner.m_ComboScanFlowController.m_RecentlyLostShieldsList[j];
                    }
                    else if (d4 < d2 && tempOi < 2)
                    {
                        d3 = d2;
                        d2 = d4;

                        m_ShieldsArray[2] = m_ShieldsArray[1];
                        m_ShieldsArray[1] = m_ComboScanner.m_ComboScanFlowController.m_RecentlyLostShieldsList[j];
                    }
                    else if (d4 < d3)
                    {
                        d3 = d4;
                        m_ShieldsArray[2] = m_ComboScanner.m_ComboScanFlowController.m_RecentlyLostShieldsList[j];
                    }
                }
            }
        }

        // With fewer than three candidates some slots are unset or stale from an earlier call, so
        // the method stops here.
        if (oi < 3)
            return false;

        // Squared difference of the Y Euler angles of neighbouring slots. Example: 120° and 0°
        // give 14400, which falls in the first accepted range.
        float dif = (m_ShieldsArray[0].m_Orientation.y - m_ShieldsArray[1].m_Orientation.y) * (m_ShieldsArray[0].m_Orientation.y - m_ShieldsArray[1].m_Orientation.y);

        if ((dif > 10225f && dif < 17625f) || (dif > 51225f && dif < 63025f))
        {
            dif = (m_ShieldsArray[1].m_Orientation.y - m_ShieldsArray[2].m_Orientation.y) * (m_ShieldsArray[1].m_Orientation.y - m_ShieldsArray[2].m_Orientation.y);

            if ((dif > 10225f && dif < 17625f) || (dif > 51225f && dif < 63025f))
            {
                // Squared world distance between neighbours must lie strictly between 250 and
                // 1000. For example, 20 units apart gives 400 and passes.
                float dif2 = (m_ShieldsArray[0].m_Position - m_ShieldsArray[1].m_Position).sqrMagnitude;

                if (dif2 > 250 && dif2 < 1000)
                {
                    dif2 = (m_ShieldsArray[1].m_Position - m_ShieldsArray[2].m_Position).sqrMagnitude;

                    if (dif2 > 250 && dif2 < 1000)
                    {
                        // The power list is cleared only after every check has passed, so a failed
                        // call leaves earlier powers in place.
                        m_ComboScanner.m_ComboScanFlowController.m_Powers.Clear();
                        // The shield with the largest z goes first, and the other two follow in
                        // descending x order. Ties on z go to the later branches; for example,
                        // equal z in slots 1 and 2 puts slot 2 first.
                        if (m_ShieldsArray[0].m_Position.z > m_ShieldsArray[1].m_Position.z && m_ShieldsArray[0].m_Position.z > m_ShieldsArray[2].m_Position.z)
                        {
                            m_ComboScanner.m_ComboScanFlowController.m_Powers.Add(PowerUtil.GetByShieldBorderID(m_ShieldsArray[0].m_ID.ToString()));
                            if (m_ShieldsArray[1].m_Position.x > m_ShieldsArray[2].m_Position.x)
                            {
                                m_ComboScanner.m_ComboScanFlowController.m_Powers.Add(PowerUtil.GetByShieldBorderID(m_ShieldsArray[1].m_ID.ToString()));
                                m_ComboScanner.m_ComboScanFlowController.m_Powers.Add(PowerUtil.GetByShieldBorderID(m_ShieldsArray[2].m_ID.ToString()));
                            }
                            else
                            {
                                m_ComboScanner.m_ComboScanFlowController.m_Powers.Add(PowerUtil.GetByShieldBorderID(m_ShieldsArray[2].m_ID.ToString()));
                                m_ComboScanner.m_ComboScanFlowController.m_Powers.Add(PowerUtil.GetByShieldBorderID(m_ShieldsArray[1].m_ID.ToString()));
                            }
                        }
                        else if (m_ShieldsArray[1].m_Position.z > m_ShieldsArray[2].m_Position.z)
                        {
                            m_ComboScanner.m_ComboScanFlowController.m_Powers.Add(PowerUtil.GetByShieldBorderID(m_ShieldsArray[1].m_ID.ToString()));
                            if (m_ShieldsArray[0].m_Position.x > m_ShieldsArray[2].m_Position.x)
                            {
                                m_ComboScanner.m_ComboScanFlowController.m_Powers.Add(PowerUtil.GetByShieldBorderID(m_ShieldsArray[0].m_ID.ToString()));
                                m_ComboScanner.m_ComboScanFlowController.m_Powers.Add(PowerUtil.GetByShieldBorderID(m_ShieldsArray[2].m_ID.ToString()));
                            }
                            else
                            {
                                m_ComboScanner.m_ComboScanFlowController.m_Powers.Add(PowerUtil.GetByShieldBorderID(m_ShieldsArray[2].m_ID.ToString()));
                                m_ComboScanner.m_ComboScanFlowController.m_Powers.Add(PowerUtil.GetByShieldBorderID(m_ShieldsArray[0].m_ID.ToString()));
                            }
                        }
                        else
                        {
                            m_ComboScanner.m_ComboScanFlowController.m_Powers.Add(PowerUtil.GetByShieldBorderID(m_ShieldsArray[2].m_ID.ToString()));
                            if (m_ShieldsArray[0].m_Position.x > m_ShieldsArray[1].m_Position.x)
                            {
                                m_ComboScanner.m_ComboScanFlowController.m_Powers.Add(PowerUtil.GetByShieldBorderID(m_ShieldsArray[0].m_ID.ToString()));
                                m_ComboScanner.m_ComboScanFlowController.m_Powers.Add(PowerUtil.GetByShieldBorderID(m_ShieldsArray[1].m_ID.ToString()));
                            }
                            else
                            {
                                m_ComboScanner.m_ComboScanFlowController.m_Powers.Add(PowerUtil.GetByShieldBorderID(m_ShieldsArray[1].m_ID.ToString()));
                                m_ComboScanner.m_ComboScanFlowController.m_Powers.Add(PowerUtil.GetByShieldBorderID(m_ShieldsArray[0].m_ID.ToString()));
                            }
                        }
                        return true;
                    }
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Removes the shield from to ShieldDetection's list
    /// </summary>
    /// <param name="aShieldLost">Shield to remove.</param>
    public void RemoveShield(GameObject aShieldLost)
    {
        // Removes only the first matching entry and does nothing if the shield is absent.
        m_DetectedShields.Remove(aShieldLost);

        // Power-only mode forgets lost shields at once. Other modes remember them so
        // ValidateConfiguration can still use their last snapshot.
        if (m_ComboScanner.ScanType != EScanType.ScanOnlyPower)
        {
            if (m_ComboScanner.m_ComboScanFlowController != null)
                m_ComboScanner.m_ComboScanFlowController.AddToRecentlyLostShields(aShieldLost);
        }
    }
}
