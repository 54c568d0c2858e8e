/*
 * Holds the transform that ExternalAudioItem uses as an actor's sound position.
 */
using UnityEngine;

public class ExternalAudioAnchor : MonoBehaviour
{
    public Transform m_SoundAnchor;
}
