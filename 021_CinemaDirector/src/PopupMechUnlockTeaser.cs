/*
 * Shows a teaser for an unlocked mech. InitInfos reads the knight type and a close callback. Start
 * shows the matching portrait, builds the localized name line and plays a sound. Hide runs the
 * callback, stops the sound and hides the popup.
 */
using UnityEngine;
using BelmeZa;

public class PopupMechUnlockTeaser : UIScreen
{
    public GameObject m_AxlImage;
    public GameObject m_AaronImage;
    public GameObject m_LanceImage;
    public GameObject m_MacyImage;
    public TMPro.TextMeshProUGUI m_MechNameLabel;
    private EKnightType m_KnightType;

    private AudioObject m_TeaserSFX;

    private event System.Action OnPopupClosed;
    public override void InitInfos(object aInfos)
    {
        base.InitInfos(aInfos);

        object[] infos = (object[])aInfos;
        // Both values are read only when the array has at least two elements. Otherwise the knight
        // type keeps its default and no callback is set.
        if (infos != null && infos.Length > 1)
        {
            m_KnightType = (EKnightType)infos[0];
            OnPopupClosed = (System.Action)infos[1];
        }
    }

    void Start()
    {
        // Missing portrait objects are skipped, and of those present only the one matching
        // m_KnightType is shown.
        if (m_AxlImage != null)
        {
            m_AxlImage.SetActive( m_KnightType == EKnightType.AxlMech );
        }

        if (m_AaronImage != null)
        {
            m_AaronImage.SetActive( m_KnightType == EKnightType.AaronMech );
        }

        if (m_LanceImage != null)
        {
            m_LanceImage.SetActive( m_KnightType == EKnightType.LanceMech );
        }

        if (m_MacyImage != null)
        {
            m_MacyImage.SetActive( m_KnightType == EKnightType.MacyMech );
        }

        // The knight type name forms the character term key, and the translated name is placed
        // into the toast format string.
        var knightType = MechUtil.GetKnightTypeByMechType(m_KnightType).ToString();
        var knightName = I2.Loc.LocalizationManager.GetTermTranslation("Cutscene/Character/" + knightType);
        var knightMechToast = I2.Loc.LocalizationManager.GetTermTranslation("Battlesuit/ToastDesc");
        m_MechNameLabel.text = string.Format(knightMechToast, knightName);

        // Registered here and unregistered in Hide and OnDestroy, so back works until the popup
        // closes.
        MonoSingleton<InputManager>.Instance.RegisterBackButton(Hide);
        m_TeaserSFX = MonoSingleton<GameAudioManager>.Instance.Play2DSound("FullMeter_SFX");
    }

    public void Hide()
    {
        MonoSingleton<InputManager>.Instance.UnregisterBackButton(Hide);
        if (OnPopupClosed != null)
        {
            OnPopupClosed();
        }
        // The reference is cleared after stopping, so a later Hide does not stop the sound again.
        if (m_TeaserSFX)
        {
            m_TeaserSFX.Stop();
            m_TeaserSFX = null;
        }

        MonoSingleton<UnityScreenManagerGame>.Instance.HideWidgetScreen(this);
    }

    void OnDestroy()
    {
        MonoSingleton<InputManager>.Instance.UnregisterBackButton(Hide);
        base.OnDestroy();
    }
}
