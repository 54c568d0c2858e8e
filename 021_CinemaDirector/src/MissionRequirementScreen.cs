/*
 * Shows a popup with team, required-level and level texts, each revealed by its typewriter effect,
 * and keeps the popup tied to a world object. InitInfos takes the parent object and fight data
 * from a ShowConfirmStack and caches the screen size and half size. Update then moves the screen
 * camera every frame, based on where the parent sits in the main camera's viewport plus m_Offset.
 */
using UnityEngine;
using System;
using BelmeZa;

public class MissionRequirementScreen : UIScreen
{
    [Serializable]
    public struct TextInfo
    {
        public TMPro.TextMeshProUGUI m_Text;
        public LocalizationID m_LocID;
        public NexTypeWritterEffect m_TypeEffect;
    }

    public TextInfo m_TextInfoTeam;
    public TextInfo m_TextInfoRequiredLevel;
    public TextInfo m_TextInfoLevel;

    [Header("Offset from 0.0 to 1.0")]
    public Vector2 m_Offset = new Vector2(0.0f, 0.0f);

    private Camera m_ScreenCamera;
    private Camera m_MainCamera;

    private GameObject m_Parent;

    private Vector2 m_SizeDelta;
    private Vector2 m_HalfDelta;

    public override void InitInfos(object a_Infos)
    {
        ShowConfirmStack info = (ShowConfirmStack)a_Infos;
        m_Parent = info.Parent;

        m_MainCamera = Camera.main;
        m_ScreenCamera = m_ScreenCameras[0];

        m_SizeDelta = GetComponent<RectTransform>().sizeDelta;
        m_HalfDelta = new Vector2(m_SizeDelta.x / 2f, m_SizeDelta.y / 2f);

        m_TextInfoTeam.m_Text.text = m_TextInfoTeam.m_LocID.Text;
        m_TextInfoTeam.m_TypeEffect.Show(1);

        m_TextInfoRequiredLevel.m_Text.text = m_TextInfoRequiredLevel.m_LocID.Text;
        m_TextInfoRequiredLevel.m_TypeEffect.Show(1);

        // The level text is the fight's numeric requirement, while the other two texts come from
        // their localization IDs.
        m_TextInfoLevel.m_Text.text = info.FightData.BattleLevelRequirement.ToString();
        m_TextInfoLevel.m_TypeEffect.Show(1);

        base.InitInfos(a_Infos);
    }

    private void Update()
    {
        // With a 1000×600 size, a viewport point of (0.75, 0.5) and zero offset, x becomes -(750 -
        // 500) = -250 and y becomes 0. The camera therefore moves opposite to the parent's shift
        // from the viewport centre, and its own z is kept.
        Vector3 viewPortPos	= m_MainCamera.WorldToViewportPoint(m_Parent.transform.position);

        viewPortPos = new Vector3(viewPortPos.x + m_Offset.x, viewPortPos.y + m_Offset.y, viewPortPos.z);
        Vector3 newPos = new Vector3(-((viewPortPos.x * m_SizeDelta.x) - m_HalfDelta.x), -((viewPortPos.y * m_SizeDelta.y) - m_HalfDelta.y), m_ScreenCamera.transform.localPosition.z);

        m_ScreenCamera.transform.localPosition = newPos;
    }
}
