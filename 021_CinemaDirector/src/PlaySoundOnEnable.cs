using UnityEngine;
using BelmeZa;

/// <summary>
/// Generic behaviour for the GameAudioManager
/// </summary>
public class PlaySoundOnEnable : MonoBehaviour
{
    public string m_SoundToPlay = string.Empty;

    protected virtual void OnEnable()
    {
        // Plays on every enable, including re-enables of a pooled or toggled object.
        MonoSingleton<GameAudioManager>.Instance.Play2DSound(m_SoundToPlay, 1f, 0f);
    }
}
