/*
 * Relays names passed to SendEvent to OnAnimationEvent subscribers; the empty initial handler
 * means raising it never needs a null check.
 */
using UnityEngine;

public class EventProxy : MonoBehaviour
{
    public event System.Action<string> OnAnimationEvent = (a)=> { };

    void SendEvent(string aEventName)
    {
        OnAnimationEvent(aEventName);
    }
}
