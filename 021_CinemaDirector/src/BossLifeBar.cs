/*
 * SetCharacter moves the HPChanged subscription to the new character and refreshes at once; each
 * later HP change resets the fill, and OnDestroy drops the subscription.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The boss's life bar: its fill follows the boss's HP over its max HP.
/// </summary>
public class BossLifeBar : MonoBehaviour
{
    public Image MeterFrontground;

    private CharacterController m_Character;

    public void SetCharacter(CharacterController aCharacter)
    {
        if (m_Character != null)
        {
            m_Character.HPChanged -= OnHPChanged;
        }
        m_Character = aCharacter;
        m_Character.HPChanged += OnHPChanged;
        // Refreshes now so the bar is right before any HP change.
        OnHPChanged();
    }

    private void OnHPChanged()
    {
        // A zero MaxHP is skipped to avoid dividing by zero; HP 30 of 120 gives fill 0.25.
        if (MeterFrontground != null && m_Character.MaxHP > 0)
        {
            MeterFrontground.fillAmount = (float)m_Character.HP / m_Character.MaxHP;
        }
    }

    private void OnDestroy()
    {
        if (m_Character != null)
        {
            m_Character.HPChanged -= OnHPChanged;
        }
    }
}
