/*
 * Drives the current challenge banner: Reset loads the challenge text and icon, a click on the
 * icon restarts the banner animation, and a one-second buffer blocks repeat clicks. Reset must run
 * before the first click takes effect, because the buffer flag starts false and Reset sets it.
 */
using BelmeZa;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PowerSelectorChallengeNotif : MonoBehaviour 
{
    public TextMeshProUGUI m_Text;
    public RawImage m_ButtonIcon;
    public RawImage m_PanelIcon;
    public Animator m_Animator;
    public CanvasGroup m_PanelCanvasGroup;
    public CanvasGroup m_PanelAnimCanvasGroup;
    private const string CHALLENGE_NOTIFICATION_IN_SFX = "ChallegeBanner_Appear_SFX";
    private const string CHALLENGE_NOTIFICATION_OUT_SFX = "ChallengeBanner_Disappear_SFX";
    private bool m_IsButtonBufferCompleted;

    Coroutine m_ButtonBuffer;

    void OnDestroy()
    {
        if (m_ButtonBuffer != null)
        {
            StopCoroutine(m_ButtonBuffer);
        }
    }

    public void Reset()
    {
        // Clears any buffer state so that the icon accepts a click right after Reset.
        m_IsButtonBufferCompleted = true;
        m_Text.text = MonoSingleton<ChallengeManager>.Instance.GetCurrentChallengeDescription();

        //destroy previous challenge icon
        if (m_ButtonIcon.texture != null)
        {
            // Each image holds its own texture reference, so the previous one is released before
            // the next challenge's texture is added.
            MonoSingleton<SpriteResourcesManager>.InstanceOrCreate.DeleteReference(m_ButtonIcon.texture);
            m_ButtonIcon.texture = null;
        }
        if (m_PanelIcon.texture != null)
        {
            MonoSingleton<SpriteResourcesManager>.InstanceOrCreate.DeleteReference(m_PanelIcon.texture);
            m_PanelIcon.texture = null;
        }

        string lChallengeIconName = MonoSingleton<ChallengeManager>.Instance.CurrentChallengeLinkageTexture;
        // The same texture name is referenced twice, once per image, which matches the two
        // releases on the next Reset.
        m_ButtonIcon.texture = MonoSingleton<SpriteResourcesManager>.InstanceOrCreate.AddTextureReference(lChallengeIconName);
        m_PanelIcon.texture = MonoSingleton<SpriteResourcesManager>.InstanceOrCreate.AddTextureReference(lChallengeIconName);
    }

    public void OnChallengeIconClicked()
    {
        // Acts only while the panel is fully hidden, the animation group is fully visible and no
        // buffer is running.
        if (m_PanelCanvasGroup.alpha <= 0
            && m_PanelAnimCanvasGroup.alpha >= 1
            && m_IsButtonBufferCompleted)
        {
            m_Animator.SetTime(0);

            if (m_ButtonBuffer != null)
            {
                StopCoroutine(m_ButtonBuffer);
            }
            // A running buffer is stopped first so that only one coroutine sets the flag;
            // StartCoroutine by name finds the ButtonBuffer method.
            m_ButtonBuffer = StartCoroutine("ButtonBuffer");
        }
    }

    IEnumerator ButtonBuffer()
    {
        m_IsButtonBufferCompleted = false;
        float time = 0;
        // Time.deltaTime is scaled game time, so the block lasts one second of game time, about 60
        // frames at 60 fps.
        while (time < 1)
        {
            time += Time.deltaTime;
            yield return null;
        }
        m_IsButtonBufferCompleted = true;
    }

    private void NotificationFadedOut()
    {
        
    }

    public void PlaySFXIn()
    {
        // Play sound in
        MonoSingleton<GameAudioManager>.Instance.Play2DSound(CHALLENGE_NOTIFICATION_IN_SFX, 1f, 0f);
    }

    public void PlaySFXOut()
    {
        // Play sound out
        MonoSingleton<GameAudioManager>.Instance.Play2DSound(CHALLENGE_NOTIFICATION_OUT_SFX, 1f, 0f);
    }
}
