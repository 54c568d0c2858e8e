/*
 * Reveals a TextMeshPro label's text progressively. Show captures the current text and empties the
 * label, then Update adds characters at m_CharactersPerSecond times the speed factor until the
 * whole text is back.
 */
using TMPro;
using UnityEngine;

/// <summary>
/// Types its label's text out character by character; Show takes the label's current text.
/// </summary>
public class NexTypeWritterEffect : MonoBehaviour
{
    public TextMeshProUGUI m_Label;
    public float m_CharactersPerSecond = 40f;

    private string m_FullText = string.Empty;
    private float m_ShownCharacters;
    private float m_SpeedFactor;
    private bool m_IsDone = true;

    public bool IsDone
    {
        get { return m_IsDone; }
    }

    public void Show(float aSpeedFactor)
    {
        m_FullText = m_Label.text;
        m_Label.text = string.Empty;
        m_ShownCharacters = 0f;
        m_SpeedFactor = aSpeedFactor;
        // Empty text counts as done at once, so Update never takes a Substring of it.
        m_IsDone = m_FullText.Length == 0;
    }

    public void Finish()
    {
        m_Label.text = m_FullText;
        m_IsDone = true;
    }

    public void ResetToBeginning()
    {
        // Stops typing and empties the label, but m_FullText is kept, so a later Finish still
        // restores the full text.
        m_Label.text = string.Empty;
        m_IsDone = true;
    }

    private void Update()
    {
        if (m_IsDone)
        {
            return;
        }
        // Fractional progress accumulates. At 40 per second, a factor of 1 and 0.016 s frames,
        // this adds 0.64 per frame, so a new character appears about every 1.6 frames.
        m_ShownCharacters += m_CharactersPerSecond * m_SpeedFactor * Time.deltaTime;
        if (m_ShownCharacters >= m_FullText.Length)
        {
            Finish();
        }
        else
        {
            m_Label.text = m_FullText.Substring(0, (int)m_ShownCharacters);
        }
    }
}
