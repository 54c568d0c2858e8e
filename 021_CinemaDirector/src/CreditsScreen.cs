/*
 * Shows a scrolling credits text and keeps it drifting upward at a steady speed. At start, the
 * size placeholders in the text are replaced with font sizes and the first velocity is set. Update
 * holds that speed while no finger is down and stops the scroll on any touch. Once the text passes
 * either scroll limit, Update snaps it back to its start position. The back button is registered
 * in Start and removed in OnBackBtnClick, which returns to the options screen.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using BelmeZa;

public class CreditsScreen : UIScreen
{
    public UnityEngine.TextAsset m_CreditText;
    public ScrollRect m_ScrollWindow;
    public Text m_Creds;
    public RectTransform m_ScrollingText;
    public float m_ScrollSpeed = 100.0f;
    private Dictionary<string, int> m_TagsSizeDictionnary;

    void Start()
    {
        MonoSingleton<InputManager>.Instance.RegisterBackButton(OnBackBtnClick);

        m_TagsSizeDictionnary = new Dictionary<string, int>();
        m_TagsSizeDictionnary.Add("{COMPAGNY_TITLE_SIZE}", 100);
        m_TagsSizeDictionnary.Add("{TRADES_SIZE}", 68);
        m_TagsSizeDictionnary.Add("{NAME_SIZE}", 60);

        m_Creds.text = ResizeFont();

        if (MonoSingleton<WorldMapManager>.IsInstantiated)
            MonoSingleton<WorldMapManager>.Instance.m_Fortrex.DisableControls(false);

        m_ScrollWindow.velocity = new Vector2(0.0f, m_ScrollSpeed);
    }

    private string ResizeFont()
    {
        string newText = m_CreditText.text;

        // Each placeholder is replaced everywhere in the text by its size. On the Fastest quality
        // setting the size is first scaled by the hardware factor and truncated, so a factor of
        // 0.75 turns 68 into 51.
        foreach (KeyValuePair<string, int> kv in m_TagsSizeDictionnary)
        {
            int size = kv.Value;
            if (MonoSingleton<QualityManagerNex>.Instance.GetQuality() == EQualitySettings.Fastest)
            {
                size = (int)(MonoSingleton<QualityManagerNex>.Instance.GetHardwareScalingFactor() * size);
            }
            newText = newText.Replace(kv.Key, size.ToString());
        }

        return newText;
    }

    void Update()
    {
        if (Input.touchCount < 1)
        {
            // Only slower speeds are raised back, so a fling faster than m_ScrollSpeed is left to
            // slow down on its own.
            if (m_ScrollWindow.velocity.y < m_ScrollSpeed)
            {
                m_ScrollWindow.velocity = new Vector2(0.0f, m_ScrollSpeed);
            }
        }
        else
        {
            m_ScrollWindow.velocity = new Vector2(0.0f, 0.0f);
        }

        // Both limits reset to -(2.4 × screen height), which is -2400 on a 1000-pixel screen. The
        // lower limit only wraps when no world map exists.
        if (IsCreditPastScrollLimitUp())
        {
            // Reset scroll position
            m_ScrollingText.anchoredPosition = new Vector2(m_ScrollingText.anchoredPosition.x, -(Screen.height * 2.4f));
        }
        else if (IsCreditPastScrollLimitDown() && !MonoSingleton<WorldMapManager>.IsInstantiated)
        {
            // Reset scroll position
            m_ScrollingText.anchoredPosition = new Vector2(m_ScrollingText.anchoredPosition.x, -(Screen.height * 2.4f));
        }
    }

    bool IsCreditPastScrollLimitUp()
    {
        return m_ScrollingText.anchoredPosition.y < -(Screen.height * 2.4f);
    }

    bool IsCreditPastScrollLimitDown()
    {
        float creditContentHeight = m_Creds.preferredHeight;

        // True once the position is more than one screen height past the text's preferred height.
        // For example, a 5000-tall text on a 1000 screen wraps above 6000.
        return creditContentHeight < m_ScrollingText.anchoredPosition.y - Screen.height;
    }

    public void OnBackBtnClick()
    {
        MonoSingleton<InputManager>.Instance.UnregisterBackButton(OnBackBtnClick);
        MonoSingleton<UnityScreenManagerGame>.Instance.ChangeScreen(EScreen.OptionsScreen);
    }
}
