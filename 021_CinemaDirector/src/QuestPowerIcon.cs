/*
 * Shows a quest's reward power as an icon with a lock state, a completion checkmark and a tooltip
 * on click. Awake caches the icon's normal position and a shifted one used for forbidden powers.
 * SetPower loads the icon texture through the sprite manager, sets alpha and checkmark from the
 * unlock state, and places the icon. A click converts the icon's world position into coordinates
 * centered on the quest menu for the tooltip, and OnDestroy releases the sprite reference taken in
 * SetPower.
 */
using UnityEngine;
using UnityEngine.UI;
using BelmeZa;

public class QuestPowerIcon : GenericPowerIcon
{
    public RawImage m_Image;
    public GameObject m_CheckmarkCompletion;
    public Quest m_Quest;

    private string m_PowerPath;
    private bool m_PowerUnlocked;
    private EPower m_QuestPower;

    protected override void Awake()
    {
        if (m_Image != null)
        {
            m_IconPos = m_Image.rectTransform.localPosition;

            // The forbidden position is the normal one shifted by m_ForbiddenIconOffset; both stay
            // as captured here for every later SetPower.
            m_IconForbiddenPos = m_IconPos;
            m_IconForbiddenPos.x += m_ForbiddenIconOffset.x;
            m_IconForbiddenPos.y += m_ForbiddenIconOffset.y;
        }
        base.Awake();
    }

    public override void SetPower(EPower aPower, bool aIsComboPower = false, bool aComboUI = false)
    {
       
        m_PowerUnlocked = ProgressionManager.PowerProgressionManager.IsPowerUnlocked(aPower);
        m_CheckmarkCompletion.SetActive(m_PowerUnlocked);

        // Kept so OnDestroy can release the reference added on the next line.
        m_PowerPath = SpriteResourcesManager.InstanceOrCreate.PowerIconPath(PowerUtil.GetPowerData(aPower).PowerNameID);

        m_Image.texture = SpriteResourcesManager.InstanceOrCreate.AddSpriteReference(m_PowerPath).texture;
        SetImageAlpha();

        // Stored before the base call; OnQuestPowerClick reads it to look up the tooltip text.
        m_QuestPower = aPower;
        base.SetPower(aPower, aIsComboPower);

        if (PowerData.m_IsForbiddenPower)
        {
            if (m_Image != null)
            {
                if (aIsComboPower)
                {
                    // Forbidden combo icons are turned upside down as well as shifted.
                    m_Image.rectTransform.Rotate(Vector3.forward, 180);
                }

                m_Image.rectTransform.localPosition = m_IconForbiddenPos;
            }
        }
        else
        {
            if (m_Image != null)
            {
                m_Image.rectTransform.localPosition = m_IconPos;
            }
        }
    }
    
    private void SetImageAlpha()
    {
        float l_Alpha = (m_PowerUnlocked) ? m_UnlockedAlpha : m_LockedAlpha;
        Color l_Color = m_Image.color;
        l_Color.a = l_Alpha;
        m_Image.color = l_Color;
    }

    public void OnQuestPowerClick(int aIndex = -1)
    {
        Vector2 l_IconOffsetLocal = GetPowerQuestIconOffset();
        bool l_OnRight = false;
        // Indices 2 and 5 get the tooltip shifted 180 units left and flagged as right-side: an
        // offset of (270, 100) becomes (90, 100).
        if (aIndex == 2 || aIndex == 5)
        {
            l_IconOffsetLocal = new Vector2(l_IconOffsetLocal.x - 180, l_IconOffsetLocal.y);
            l_OnRight = true;
        }
        MonoSingleton<QuestManager>.Instance.AddToolTip(PowerUtil.GetPowerData(m_QuestPower).m_PowerNameLocID.m_TextID, l_IconOffsetLocal, l_OnRight);
    }

    public Vector2 GetPowerQuestIconOffset()
    {
        Vector2 l_ScreenOffSet = Vector2.zero;

        QuestMenu l_QuestMenu = ScreenManager.Instance.GetScreen(EScreenMap.GetValue(EScreen.QuestMenu).m_Screen) as QuestMenu;
        RectTransform l_ParentRect = l_QuestMenu.GetComponent<RectTransform>();
        l_ScreenOffSet = l_QuestMenu.m_ScreenCameras[0].WorldToViewportPoint(this.gameObject.transform.position);
        // Maps viewport 0..1 to coordinates centered on the menu: with a 1080x1920 menu and
        // viewport (0.75, 0.5), x = 810 - 540 = 270 and y = 960 - 960 = 0. The icon's own height
        // is then added to y so the tooltip sits above it.
        Vector2 l_IconOffset = new Vector2(l_ScreenOffSet.x * l_ParentRect.sizeDelta.x - (l_ParentRect.sizeDelta.x * 0.5f), l_ScreenOffSet.y * l_ParentRect.sizeDelta.y - (l_ParentRect.sizeDelta.y * 0.5f));
        l_IconOffset.y += ((RectTransform)transform).sizeDelta.y;
        return l_IconOffset;
    }

    protected override void OnDestroy()
    {
        SpriteResourcesManager.InstanceOrCreate.DeleteReference(m_PowerPath);
        m_Image = null;
        base.OnDestroy();
    }
}
