/*
 * Places a mission confirmation panel over a world-map object and starts that mission's combat.
 * InitInfos reads the mission, the object to follow and a panel flag. It then styles the fight
 * button by battle type and, for forbidden missions, fills the forbidden-power panel. Each frame,
 * Update moves the screen camera so the panel tracks the object, and OnClickFight starts combat at
 * most once.
 */
using UnityEngine;
using UnityEngine.UI;
using BelmeZa;
using BelmeZa.Extension;
using TMPro;

public class MissionCompletedConfirm : UIScreen
{
    public TextMeshProUGUI m_CompletedLabel = null;
    public TextMeshProUGUI m_ReplayLabel = null;
    public GameObject m_ForbiddenPanel = null;
    public GameObject m_Panel = null;
    public ImageIgloo m_FightButtonSprite = null;
    public LinkImageIgloo m_FightButtonSpriteIcon = null;
    public ButtonIgloo m_FightButton = null;
    public LocalizationID m_CompletedText = null;
    public LocalizationID m_ReplayText = null;
    [Header("Offset from 0.0 to 1.0")]
    public Vector2 m_Offset = new Vector2(0.0f, 0.0f);

    WorldMapHUD m_MapHUD = null;
    Camera m_ScreenCamera = null;
    Camera m_MainCamera = null;
    MissionData m_FightData = null;
    GameObject m_Parent = null;
    Vector2 m_SizeDelta = Vector2.zero;
    Vector2 m_HalfDelta = Vector2.zero;
    bool m_IsFightLaunched = false;

    const string FIGHT_BUTTON_SPRITE = "UiBtnMission{0}Normal_Ui";
    const string FIGHT_BUTTON_PRESSED = "UiBtnMission{0}Pressed_Ui";
    const string FIGHT_BUTTON_SPRITE_ICON = "UiIconAttackMap{0}_Ui";

    public override void InitInfos(object a_Infos)
    {
        m_MapHUD = ScreenManager.Instance.GetScreen(EScreenMap.GetValue(EScreen.WorldMapHUD).m_Screen) as WorldMapHUD;
        // a_Infos must be an object array holding the MissionData, the GameObject to follow and a
        // bool for the panel. The casts throw if the array or the boxed bool has another type.
        object[] tArray = (object[])a_Infos;
        m_FightData = tArray[0] as MissionData;
        m_Parent = tArray[1] as GameObject;
        m_MainCamera = Camera.main;
        m_ScreenCamera = m_ScreenCameras[0];
        // The rect may still be zero-sized before layout, so Update measures it again until both
        // sides reach 1.
        m_SizeDelta = new Vector2(gameObject.GetComponent<RectTransform>().rect.width, gameObject.GetComponent<RectTransform>().rect.height);
        m_HalfDelta = new Vector2(m_SizeDelta.x * 0.5f, m_SizeDelta.y * 0.5f);

        InitDifficulty(m_FightData.BattleType);

        bool tDisplayPanel = (bool)tArray[2];
        m_Panel.SetActive(tDisplayPanel);

        bool tIsForbidden = (m_FightData.BattleType == EBattleType.MECH_FORBIDDEN);
        if (tIsForbidden)
        {
            SetForbiddenPower();
        }
        
        // Localization
        m_CompletedLabel.text = m_CompletedText.Text;
        m_ReplayLabel.text = m_ReplayText.Text;

        base.InitInfos(a_Infos);
    }

    /// <summary>
    /// Picks a colour and an icon ID for the battle type and puts them in place of {0}. For HARD
    /// the names become UiBtnMissionRedNormal_Ui, UiBtnMissionRedPressed_Ui and
    /// UiIconAttackMap03_Ui. A type with no case leaves both strings empty, which gives names such
    /// as UiBtnMissionNormal_Ui.
    /// </summary>
    void InitDifficulty(EBattleType aEBattleType)
    {
        string tColorName = string.Empty;
        string tIDName = string.Empty;
        switch (aEBattleType)
        {
            
            case EBattleType.EASY:
                tColorName = "Green";
                tIDName = "01";
                break;
            case EBattleType.REGULAR:
                tColorName = "Orange";
                tIDName = "02";
                break;
            case EBattleType.HARD:
                tColorName = "Red";
                tIDName = "03";
                break;
            case EBattleType.BOSS:
                tColorName = "Red";
                tIDName = "03";
                break;
            case EBattleType.BOSS_GAUNTLET:
                tColorName = "Purple";
                tIDName = "04";
                break;
            case EBattleType.ARENA:
                tColorName = "Green";
                tIDName = "01";
                break;
            case EBattleType.MECH_EASY:
                tColorName = "Green";
                tIDName = "MMission";
                break;
            case EBattleType.MECH_REGULAR:
                tColorName = "Orange";
                tIDName = "MMission";
                break;
            case EBattleType.MECH_HARD:
                tColorName = "Red";
                tIDName = "MMission";
                break;
            case EBattleType.MECH_FORBIDDEN:
                tColorName = "Purple";
                tIDName = "FMission";
                break;
        }

        m_FightButtonSprite.ChangeSprite(FIGHT_BUTTON_SPRITE.Replace("{0}", tColorName));
        m_FightButton.PressedSpriteName = FIGHT_BUTTON_PRESSED.Replace("{0}", tColorName);
        m_FightButtonSpriteIcon.ChangeSprite(FIGHT_BUTTON_SPRITE_ICON.Replace("{0}", tIDName));
        // Highlight reuses the normal sprite and Disabled reuses the pressed one, so both depend
        // on the lines above. Refresh comes last so it sees every name.
        m_FightButton.HighlightSpriteName = m_FightButtonSprite.SpriteName;
        m_FightButton.DisabledSpriteName = m_FightButton.PressedSpriteName;
        m_FightButton.Refresh();
    }

    private void Update()
    {
        // Until a main camera and a parent exist, only the camera lookup is retried each frame.
        if (m_MainCamera == null || m_Parent == null)
        {
            m_MainCamera = Camera.main;
            return;
        }
        if (m_SizeDelta.x < 1.0f || m_SizeDelta.y < 1.0f)
        {
            m_SizeDelta = new Vector2(gameObject.GetComponent<RectTransform>().rect.width, gameObject.GetComponent<RectTransform>().rect.height);
            m_HalfDelta = new Vector2(m_SizeDelta.x * 0.5f, m_SizeDelta.y * 0.5f); 
        }
            
        // Viewport coordinates run from 0 to 1 across the screen, and the offset is added in the
        // same units.
        Vector3 tPosOnUI = m_MainCamera.WorldToViewportPoint(m_Parent.transform.position);
        tPosOnUI = new Vector3(tPosOnUI.x + m_Offset.x, tPosOnUI.y + m_Offset.y, tPosOnUI.z);
        // The screen camera moves to the negated position around the rect centre, so the panel
        // appears over the parent. With width 800 and viewport x 0.25, x becomes -200 + 400 = 200.
        // The camera keeps its own z.
        Vector3 tUpdatedPosition = new Vector3(((-tPosOnUI.x * m_SizeDelta.x) + m_HalfDelta.x), ((-tPosOnUI.y * m_SizeDelta.y) + m_HalfDelta.y), m_ScreenCamera.transform.localPosition.z);

        m_ScreenCamera.transform.localPosition = tUpdatedPosition;

        // The canvas is shown only while IsFortrexEnabled holds, and only when a WorldMapManager
        // and its m_Fortrex exist. Otherwise the canvas stays as it was.
        if (MonoSingleton<WorldMapManager>.Instance && MonoSingleton<WorldMapManager>.Instance.m_Fortrex)
        {
            GetComponent<Canvas>().enabled = MonoSingleton<WorldMapManager>.Instance.IsFortrexEnabled();
        }
    }

    public void OnClickFight()
    {
        // The flag is set before PrepareCombat and never cleared here, so repeated clicks start
        // combat only once.
        if (m_IsFightLaunched == false)
        {
            MonoSingleton<WorldMapManager>.Instance.ForceStopFortrex();
            if (m_MapHUD != null)
            {
                m_MapHUD.ButtonsInteractables = false;
            }
            m_IsFightLaunched = true;
            MonoSingleton<CombatTransitionManager>.Instance.PrepareCombat(m_FightData, false);
        }
    }

    void SetForbiddenPower()
    {
        // The panel is shown even when this object has no ForbiddenMissionConfirm. In that case
        // its name and icon stay unset.
        m_ForbiddenPanel.SetActive(true);
        ForbiddenMissionConfirm tConfirm = GetComponent<ForbiddenMissionConfirm>();
        if (tConfirm != null)
        {
            tConfirm.SetForbiddenPower(m_FightData.m_ForbiddenPower);
        }
    }
}
