/*
 * Popup that fills its texts from localization terms, shows story mission progress and pages
 * through three news images. InitInfos must run first: it stores the close callback, registers the
 * back button, sets the texts and builds the image array that page changes index. The page number
 * is kept 1-based and passed 0-based to ChangeNewsImage. Update counts down a delay and pages
 * forward, wrapping to page 1 after the last. Manual clicks restart the delay.
 */
using UnityEngine;
using UnityEngine.UI;
using BelmeZa;
using TMPro;
using System;

#region public class Teaser2017Popup : UIScreen
public class Teaser2017Popup : UIScreen
{
    private const string KNIGHTON_DAILY_TEXT    = "TransitionPopup/BigTitle";
    private const string TITLE_TEXT_1           = "TransitionPopup/Title3";
    private const string TITLE_TEXT_2           = "TransitionPopup/Title4";
    private const string TITLE_TEXT_3           = "TransitionPopup/Title2";
    private const string REACH_LAVALANDS_TEXT   = "TransitionPopup/ReachLavalands";
    private const string DESCRIPTION_STRING     = "TransitionPopup/Desc06";
    private const string DESCRIPTION_STRING_2   = "TransitionPopup/Desc05";
    private const string DESCRIPTION_STRING_3   = "TransitionPopup/Desc04";
    private const int MAX_NUMBER_OF_NEWS        = 3;

    #region Variables
    public TextMeshProUGUI m_KnightonNews               = null;
    public TextMeshProUGUI m_Title                      = null;
    public TextMeshProUGUI m_CenterDescription          = null;
    public TextMeshProUGUI m_CenterDescription2         = null;
    public TextMeshProUGUI m_CenterDescription3         = null;
    public TextMeshProUGUI m_BottomDescription          = null;
    public TextMeshProUGUI m_MissionsCompleted          = null;
    public ButtonIgloo m_PreviousButton                 = null;
    public ButtonIgloo m_NextButton                     = null;

    public GameObject m_NewsImage1                      = null;
    public GameObject m_NewsImage2                      = null;
    public GameObject m_NewsImage3                      = null;


    public float m_AutoChangeNewsDelay                  = 5f;
    private float m_AutoChangeNewsTimer                 = 0f;

    /// <summary>
    /// 1-based page number, from 1 to MAX_NUMBER_OF_NEWS.
    /// </summary>
    private int m_CurrentNews                           = 1;

    protected System.Action<UIScreen>                   m_CloseCallback = null;

    private GameObject[] m_ImageArray;

    #endregion Variables

    #region Methods

    #region Public

    public override void InitInfos(object a_Infos)
	{
        // a_Infos must be an Action<UIScreen> or null. Any other type throws on this cast, while
        // null leaves no callback.
        m_CloseCallback = (System.Action<UIScreen>)a_Infos;

        InputManager.Instance.RegisterBackButton(CancelButtonClick);
        m_KnightonNews.text                                                 = I2.Loc.LocalizationManager.GetTermTranslation(KNIGHTON_DAILY_TEXT, false, 0);
        m_Title.text                                                        = I2.Loc.LocalizationManager.GetTermTranslation(TITLE_TEXT_1, false, 0);
        m_CenterDescription.text                                            = I2.Loc.LocalizationManager.GetTermTranslation(DESCRIPTION_STRING, false, 0);
        m_CenterDescription2.text                                           = I2.Loc.LocalizationManager.GetTermTranslation(DESCRIPTION_STRING_2, false, 0);
        m_CenterDescription3.text                                           = I2.Loc.LocalizationManager.GetTermTranslation(DESCRIPTION_STRING_3, false, 0);
        m_BottomDescription.text                                            = I2.Loc.LocalizationManager.GetTermTranslation(REACH_LAVALANDS_TEXT, false, 0);
        SetCompletedMissions();

        // Image visibility stays as authored until the first page change.
        m_ImageArray = new GameObject [MAX_NUMBER_OF_NEWS];
        m_ImageArray[0] = m_NewsImage1;
        m_ImageArray[1] = m_NewsImage2;
        m_ImageArray[2] = m_NewsImage3;

        // Page 1 gets a full delay before the first automatic change.
        m_AutoChangeNewsTimer = m_AutoChangeNewsDelay;
    }

    public void CancelButtonClick()
    {
        // Unregistered first, so the back button stops reaching this screen. The callback receives
        // the screen before it is hidden.
        InputManager.Instance.UnregisterBackButton(CancelButtonClick);
        if (m_CloseCallback != null)
        {
            m_CloseCallback(this);
        }
        UnityScreenManagerGame.Instance.HideWidgetScreen(this);
    }

    public void OnNextButtonClick()
    {
        // The chosen page gets a full delay. On page 3 the click only restarts the timer.
        m_AutoChangeNewsTimer = m_AutoChangeNewsDelay;
        if (m_CurrentNews < MAX_NUMBER_OF_NEWS)
        {
            m_CurrentNews += 1;
            ChangeNewsImage(m_CurrentNews - 1);
        }
    }

    public void OnPreviousButtonClick()
    {
        m_AutoChangeNewsTimer = m_AutoChangeNewsDelay;
        // Stops at page 1 and does not wrap backwards.
        if (m_CurrentNews > 1)
        {
            m_CurrentNews -= 1;
            ChangeNewsImage(m_CurrentNews - 1);
        }
    }

    /// <summary>
    /// Wraps to page 1; Update calls this after the last page.
    /// </summary>
    private void ResetNews()
    {
        m_AutoChangeNewsTimer = m_AutoChangeNewsDelay;
        m_CurrentNews = 1;
        ChangeNewsImage(m_CurrentNews - 1);
    }

    /// <summary>
    /// Takes a 0-based index and shows only the matching image. Index 0 gets TITLE_TEXT_1, 1 gets
    /// TITLE_TEXT_2 and 2 gets TITLE_TEXT_3. Any other index hides every image and keeps the title.
    /// m_ImageArray must already be built.
    /// </summary>
    private void ChangeNewsImage(int aCurrentNews)
    {
        for (int i = 0; i < MAX_NUMBER_OF_NEWS; i++)
        {
            m_ImageArray[i].SetActive(i == aCurrentNews);
        }
        switch (aCurrentNews)
        {
            case 0:
                m_Title.text = I2.Loc.LocalizationManager.GetTermTranslation(TITLE_TEXT_1, false, 0);
                break;
            case 1:
                m_Title.text = I2.Loc.LocalizationManager.GetTermTranslation(TITLE_TEXT_2, false, 0);
                break;
            case 2:
                m_Title.text = I2.Loc.LocalizationManager.GetTermTranslation(TITLE_TEXT_3, false, 0);
                break;
        }
    }

    public void SetCompletedMissions()
    {
        // Completed over total: for example, 4 of 12 story missions shows as 4/12.
        m_MissionsCompleted.text                                            = ProgressionManager.Instance.TotalStoryMissionsCompleted + "/" + ProgressionManager.Instance.TotalStoryMissions;

    }
    #endregion Public

    /// <summary>
    /// With a delay of 5, page 1 shows for about 5 seconds, then page 2, then page 3, then page 1
    /// again. Each change restarts the countdown.
    /// </summary>
    private void Update()
    {
        if(m_AutoChangeNewsTimer > 0)
        {
            m_AutoChangeNewsTimer -= Time.deltaTime;
        }
        else
        {
            if(m_CurrentNews < MAX_NUMBER_OF_NEWS)
            {
                OnNextButtonClick();
            }
            else
            {
                ResetNews();
            }
        }
    }

    #region Overrides

    /// <summary>
    /// Forwards to UIScreen's own OnDestroy.
    /// </summary>
    protected void OnDestroy()
	{
		base.OnDestroy();
	}
	#endregion Overrides

	#endregion Methods
}
#endregion
