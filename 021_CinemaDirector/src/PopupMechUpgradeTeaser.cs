/*
 * Shows a mech upgrade teaser that plays a sound on Start. On Hide or the back button, it runs the
 * close callback, stops the sound and hides itself.
 */
using UnityEngine;
using BelmeZa;

public class PopupMechUpgradeTeaser : UIScreen
{
    private AudioObject m_TeaserSFX;

    public event System.Action OnPopupClosed;

    public override void InitInfos(object aInfos)
    {
        base.InitInfos(aInfos);
        if (aInfos != null)
        {
            // The info object itself, not an array, must be the close callback.
            OnPopupClosed = (System.Action)aInfos;
        }
    }

    void Start()
    {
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
