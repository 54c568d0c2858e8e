/*
 * Points an on-screen arrow from the Fortrex toward a target transform. SetCompassType picks the
 * visual entry for a type and loads its atlas in a coroutine, SetTarget and SetCamera supply the
 * target and the placement camera, and Start caches the Fortrex transform. Each Update decides
 * through In and Out animator triggers whether the compass shows, then places it on a circle
 * around the screen centre, turned toward the target. An optional tutorial arrow screen, loaded
 * through ScreenManager, is shown or hidden by the Fortrex's distance to the target.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

using BelmeZa;

public class Compass : MonoBehaviour {

    /// <summary>
    /// Inspector entry pairing a compass type with an atlas reference and the sprite names for its
    /// arrow and icon; an empty icon name hides the icon.
    /// </summary>
    [Serializable]
    public struct CompassVisual {
        public Compass.EType m_Type;
        public RData          m_Atlas;
        public string              m_ArrowLinkage;
        public string              m_IconLinkage;
    }

    private const string BOSS_COMPASS_LINKAGE = "UiCompassBoss_Ui";
    private const string DEFAULT_COMPASS_LINKAGE = "UiCompass_Ui";
    private const string CHALLENGE_COMPASS_LINKAGE = "UiCompassChallenge_Ui";
    private const string GAUNTLET_COMPASS_LINKAGE = "UiCompassOrange_Ui";
    private const string DEFAULT_ICON_LINKAGE = "UI_ICO_MMStudShop_Ui";
    private const string SONAR_ICON_LINKAGE = "UiIconChallengeBlack_Ui";
    private const string DISTANCE_COMPASS_CLOSE = "UiCompassGreen_Ui";
    private const string DISTANCE_COMPASS_MEDIUM = "UiCompassOrange_Ui";
    private const string DISTANCE_COMPASS_FAR ="UiCompassRed_Ui";

    private const string ANIMATOR_OUT_TRIGGER = "Out";
    private const string ANIMATOR_IN_TRIGGER = "In";

    /// <summary>
    /// Records the last trigger sent so In and Out fire only on a change; NONE lets the next call
    /// of either one fire.
    /// </summary>
    private enum EAnimatorState {
        NONE,
        IN,
        OUT
    }

    /// <summary>
    /// World-unit distances between Fortrex and target: DISTANCE_NEEDED gates the tutorial arrow,
    /// DISTANCE_CLOSE also decides when the sonar compass shows, and the three bands pick its arrow
    /// sprite.
    /// </summary>
    private const float DISTANCE_NEEDED = 4.0f;
    private const float DISTANCE_CLOSE = 25.0f;
    private const float DISTANCE_MEDIUM = 50.0f;
    private const float DISTANCE_FAR = 75.0f;

    public ImageIgloo m_Sprite;
    public ImageIgloo m_Icon;

    public Animator m_Animator;

    public Compass.EType m_CompassType;

    public ScreenManager.Layer        m_UIArrowLayer;

    [Header("Compass setup :")]
    public CompassVisual[] m_CompassVisualArray;

    public enum EType
    {
        NONE,
        LAST_MISSION,
        CHALLENGE,
        SONAR_STUD,
        GAUNTLET_MISSION,
    }

    private EAnimatorState m_AnimatorState;

    private bool                m_IsUIArrowVisible = false;

    private Transform           mTarget = null;
    private Transform           mFortrex = null;
    private Camera              mScreenCamera = null;

    private TutorialArrowScreen mUIArrow;

    private Coroutine m_LoadAtlas = null;
    private Coroutine m_LoadUIArrow = null;

    private float m_MissionConfirmFadeOutDelay = 0;
    private const float MAX_FADE_OUT_MISSION_CONFIRM_DELAY = 2.5f;

    private RectTransform m_IconRectTransform;

    private Compass.CompassVisual m_CompassVisual;

    void Start () {

        m_AnimatorState = Compass.EAnimatorState.NONE;

        mFortrex        = MonoSingleton<WorldMapManager>.Instance.m_Fortrex.transform;
    }

    /// <summary>
    /// The scan keeps the last entry whose type matches, and with no match m_CompassVisual keeps
    /// its earlier value. Update rotates m_IconRectTransform once a target is set, so this must run
    /// before then.
    /// </summary>
    public void SetCompassType(Compass.EType a_CompassType) {

        m_CompassType = a_CompassType;
        for (int i = 0; i < this.m_CompassVisualArray.Length; i++)
        {
            if (this.m_CompassVisualArray[i].m_Type == a_CompassType)
            {
                this.m_CompassVisual = this.m_CompassVisualArray[i];
            }
        }
        // Stopping the earlier load keeps a coroutine started for a previous type from applying
        // its sprites after this one.
        if (this.m_LoadAtlas != null)
        {
            StopCoroutine(this.m_LoadAtlas);
        }
        this.m_LoadAtlas = StartCoroutine(this.LoadAtlas());
        this.m_Icon.gameObject.SetActive(!string.IsNullOrEmpty(this.m_CompassVisual.m_IconLinkage));
        this.m_IconRectTransform = this.m_Icon.gameObject.GetComponent<RectTransform>();
    }

    /// <summary>
    /// Waits for the atlas, hands it to the arrow sprite and disposes the reference, then sets
    /// sprites from the arrow's current atlas: the arrow for every type but NONE, plus the icon for
    /// CHALLENGE and SONAR_STUD.
    /// </summary>
    private IEnumerator LoadAtlas()
    {
        if (this.m_CompassVisual.m_Atlas != null)
        {
            yield return this.m_CompassVisual.m_Atlas.Load();
            this.m_Sprite.SetAtlas((this.m_CompassVisual.m_Atlas.target as AtlasIgloo));
            this.m_CompassVisual.m_Atlas.Dispose();
        }
        switch (this.m_CompassType)
        {
            case Compass.EType.LAST_MISSION:
                this.m_Sprite.ChangeAtlasAndSprite(this.m_Sprite.Atlas, this.m_CompassVisual.m_ArrowLinkage);
                break;
            case Compass.EType.CHALLENGE:
                this.m_Sprite.ChangeAtlasAndSprite(this.m_Sprite.Atlas, this.m_CompassVisual.m_ArrowLinkage);
                this.m_Icon.ChangeAtlasAndSprite(this.m_Sprite.Atlas, this.m_CompassVisual.m_IconLinkage);
                break;
            case Compass.EType.SONAR_STUD:
                this.m_Sprite.ChangeAtlasAndSprite(this.m_Sprite.Atlas, this.m_CompassVisual.m_ArrowLinkage);
                this.m_Icon.ChangeAtlasAndSprite(this.m_Sprite.Atlas, this.m_CompassVisual.m_IconLinkage);
                break;
            case Compass.EType.GAUNTLET_MISSION:
                this.m_Sprite.ChangeAtlasAndSprite(this.m_Sprite.Atlas, this.m_CompassVisual.m_ArrowLinkage);
                break;
        }
    }

    /// <summary>
    /// The first call loads the tutorial arrow screen; once it exists, later calls only retarget it
    /// at mTarget and show its arrow.
    /// </summary>
    public void AddUIArrow () 
    {
        if(mUIArrow == null)
        {
            if(this.m_LoadUIArrow != null)
            {
                StopCoroutine(this.m_LoadUIArrow);
            }
            
            this.m_LoadUIArrow = StartCoroutine("LoadUIArrow");
        }
        else
        {
            mUIArrow.SetTarget(mTarget, Camera.main, TutorialArrowScreen.ArrowOrientation.Down, 0f);
            mUIArrow.ShowOnlyArrow();
        }
    }

    /// <summary>
    /// Clearing mUIArrow first makes Update skip UpdateUIArrow until the new screen is ready and
    /// aimed down at mTarget with the main camera.
    /// </summary>
    private IEnumerator LoadUIArrow()
    {
        mUIArrow = null;

        //load the new screen
        Coroutine<BelmeZa.UIScreen> UIArrowLoadCoroutine = BelmeZa.ScreenManager.Instance.ShowAndGetScreen(
            EScreenMap.Value[EScreen.TutorialArrow].m_Screen,
            m_UIArrowLayer
            );

        yield return UIArrowLoadCoroutine.coroutine;
     
        mUIArrow = UIArrowLoadCoroutine.Value as TutorialArrowScreen;
        mUIArrow.SetTarget(mTarget, Camera.main, TutorialArrowScreen.ArrowOrientation.Down, 0f);
        mUIArrow.ShowOnlyArrow();
        m_IsUIArrowVisible = true;
    }

    /// <summary>
    /// Once the confirm has been open longer than 2.5 seconds in total the compass plays Out; at 60
    /// frames per second that is after about 150 frames.
    /// </summary>
    private void UpdateFadeOutConfirmDelay()
    {
        m_MissionConfirmFadeOutDelay += Time.deltaTime;

        if (m_MissionConfirmFadeOutDelay > MAX_FADE_OUT_MISSION_CONFIRM_DELAY)
        {
            PlayCompassOutState();
        }
    }
	void Update () {

        if (ScreenShotManager.Instance.IsScreenShotActive)
        {
            return;
        }

        MissionConfirm missionConfirm = MonoSingleton<WorldMapManager>.Instance.WorldMapHud.MissionConfirm;
        // A mission confirm that is not a challenge block hides every compass except the sonar
        // one, and positioning is skipped while it shows.
        if (m_CompassType != Compass.EType.SONAR_STUD && //Special behaviour for the compass on sonar
            missionConfirm != null && 
            MonoSingleton<WorldMapManager>.Instance.ShowingMissionConfirm &&
            !missionConfirm.m_IsChallengeBlock
            )
        {
            UpdateFadeOutConfirmDelay();
            return;
        }
        m_MissionConfirmFadeOutDelay = 0.0f;

        if(mTarget != null)
        {       
            if (mUIArrow != null)
            {
                UpdateUIArrow();
            }

            if(Camera.main == null)
            {
                return;
            }

            if(m_CompassType != Compass.EType.SONAR_STUD)
            {
                // The target position, as a zero-size box, is tested against the main camera
                // frustum: off screen plays In, on screen plays Out.
                Plane[] cameraPlanes = GeometryUtility.CalculateFrustumPlanes(Camera.main);

                Bounds bounds = new Bounds(mTarget.transform.position, Vector3.zero);
                bool isVisible = GeometryUtility.TestPlanesAABB(cameraPlanes, bounds);
                if(!isVisible)
                {
                    // Example: a LAST_MISSION compass with highest completed mission order 65
                    // sends no In when off screen and keeps its current state; CHALLENGE and
                    // GAUNTLET_MISSION ignore that order.
                    bool isChallengeUnlocked = true;
                    if (m_CompassType != Compass.EType.CHALLENGE &&
                        m_CompassType != Compass.EType.GAUNTLET_MISSION && //Special behaviour for gauntlet node
                        MonoSingleton<ProgressionManager>.Instance.HighestCompletedMissionOrder >= 65)
                    {
                        isChallengeUnlocked = false;
                    }

                    if(isChallengeUnlocked)
                    {
                        PlayCompassInState();
                    }
                }
                else
                {
                    PlayCompassOutState();
                }
            }
            else
            {
                // The sonar compass ignores visibility: In beyond 25 units from the Fortrex, Out
                // at 25 or nearer.
                if(Vector3.Distance(mFortrex.position, mTarget.position) > DISTANCE_CLOSE)
                {
                    PlayCompassInState();
                }
                else
                {
                    PlayCompassOutState();
                }
            }

            Vector3 vLoot = mTarget.position;
            Vector3 vFortrex = mFortrex.position;

            Vector3 vScreenCenter = new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, 0.0f);
            //1. shift direction towards Fortrex so that point is at ground level
            Vector3 fortrexToLoot = vLoot - vFortrex;
            fortrexToLoot.Normalize();
            Vector3 fortrexPosVirtual = vFortrex + fortrexToLoot;

            //2. get position in screen space
            Vector3 fortrexScreenPos = Camera.main.WorldToScreenPoint(vFortrex);
            fortrexScreenPos.z = 0.0f;
            Vector3 lootScreenPos = Camera.main.WorldToScreenPoint(fortrexPosVirtual);
            lootScreenPos.z = 0.0f;

            //3. Find direction on screen spave
            Vector3 screenLootDirection = lootScreenPos - fortrexScreenPos;
            screenLootDirection.Normalize();
            // The arrow sits on a circle of radius 0.3 screen heights; on 1920x1080 the centre is
            // (960, 540), the radius 324, and a rightward direction gives (1284, 540).
            lootScreenPos = vScreenCenter + screenLootDirection * Screen.height * 0.3f;

            // Atan2 measures from the screen's +x axis: that rightward case gives 0, a straight-up
            // direction gives π/2, which is 90 degrees.
            float angleX = Mathf.Atan2(lootScreenPos.y - vScreenCenter.y, lootScreenPos.x - vScreenCenter.x);
            // Rad2Deg converts radians to degrees. Negating the Euler angles on the icon keeps it
            // upright while the arrow rotates.
            transform.rotation = Quaternion.Euler(new Vector3(0, 0, angleX * Mathf.Rad2Deg));
            m_IconRectTransform.localRotation = Quaternion.Euler(transform.rotation.eulerAngles * -1);

            // mScreenCamera comes from SetCamera and must be set before a target is; the point is
            // moved one world unit along z before the compass is placed there.
            Vector3 vTarget = mScreenCamera.ScreenToWorldPoint(lootScreenPos);
            ++vTarget.z;

            transform.position = vTarget;

            // Sonar compasses also recolour the arrow by distance and reset the icon rotation.
            if (m_CompassType == Compass.EType.SONAR_STUD)
            {
                UpdateDistanceArrow();
            }
        }
    }

    /// <summary>
    /// Counter-rotates the icon and changes the arrow sprite only when the name differs: 80 units
    /// gives red, 60 orange, 30 green; at 25 or less the sprite stays, and Update has already
    /// played Out.
    /// </summary>
    private void UpdateDistanceArrow()
    {
        m_IconRectTransform.localRotation = Quaternion.Inverse(this.transform.localRotation);
        float distance = Vector3.Distance(mFortrex.position, mTarget.position);
        if (distance >= Compass.DISTANCE_FAR)
        {
            if (this.m_Sprite.m_SpriteName != Compass.DISTANCE_COMPASS_FAR)
            {
                this.m_Sprite.ChangeAtlasAndSprite(this.m_Sprite.Atlas, Compass.DISTANCE_COMPASS_FAR);
            }
        }
        else if (distance >= Compass.DISTANCE_MEDIUM)
        {
            if (this.m_Sprite.m_SpriteName != Compass.DISTANCE_COMPASS_MEDIUM)
            {
                this.m_Sprite.ChangeAtlasAndSprite(this.m_Sprite.Atlas, Compass.DISTANCE_COMPASS_MEDIUM);
            }
        }
        else if (distance > Compass.DISTANCE_CLOSE)
        {
            if (this.m_Sprite.m_SpriteName != Compass.DISTANCE_COMPASS_CLOSE)
            {
                this.m_Sprite.ChangeAtlasAndSprite(this.m_Sprite.Atlas, Compass.DISTANCE_COMPASS_CLOSE);
            }
        }
    }

    /// <summary>
    /// Resetting the Out trigger keeps a pending Out from firing after this In, and speed returns
    /// to normal after Out's doubled speed.
    /// </summary>
    void PlayCompassInState()
    {
        if(m_AnimatorState == Compass.EAnimatorState.IN)
        {
            return; 
        }

        m_AnimatorState = Compass.EAnimatorState.IN;

        m_Animator.speed = 1.0f;
        m_Animator.ResetTrigger(ANIMATOR_OUT_TRIGGER);
        m_Animator.SetTrigger(ANIMATOR_IN_TRIGGER);
    }

    void PlayCompassOutState()
    {
        if(m_AnimatorState == Compass.EAnimatorState.OUT)
        {
            return; 
        }

        m_Animator.speed = 2.0f;

        m_AnimatorState = Compass.EAnimatorState.OUT;

        m_Animator.ResetTrigger(ANIMATOR_IN_TRIGGER);
        m_Animator.SetTrigger(ANIMATOR_OUT_TRIGGER);

    }

    /// <summary>
    /// Hides the tutorial arrow when the Fortrex is under 4 units from the target and shows it at 4
    /// or more, calling the screen only on a change: 3 units hides it, 5 shows it.
    /// </summary>
    void UpdateUIArrow()
    {
        float distance = Vector3.Distance(mFortrex.position, mTarget.position);
        bool closeEnough = distance >= DISTANCE_NEEDED;
        if (m_IsUIArrowVisible && !closeEnough)
        {
            m_IsUIArrowVisible = closeEnough;
            mUIArrow.Hide();
            
        }
        else if(!m_IsUIArrowVisible && closeEnough)
        {
            m_IsUIArrowVisible = closeEnough;
            mUIArrow.ShowOnlyArrow();
        }
    }

    /// <summary>
    /// Resetting to NONE makes the next Update send a trigger even if it matches the last one.
    /// </summary>
    public void SetTarget(Transform aTarget)
    {
        m_AnimatorState = Compass.EAnimatorState.NONE;
        mTarget = aTarget;
    }

    public void SetCamera(Camera aCamera)
    {
        mScreenCamera = aCamera;
    }

    /// <summary>
    /// Stops a pending arrow load and, if the arrow screen was loaded, hides it through
    /// ScreenManager and drops the reference.
    /// </summary>
    private void OnDestroy()
    {
        if(m_LoadUIArrow != null)
        {
            StopCoroutine(m_LoadUIArrow);  
        }

        if (mUIArrow != null)
        {
            ScreenManager.Instance.HideScreen(
            EScreenMap.Value[EScreen.TutorialArrow].m_Screen,
            m_UIArrowLayer);

            mUIArrow = null;
        }

        StopCoroutine("FadeOut");
    }

}
