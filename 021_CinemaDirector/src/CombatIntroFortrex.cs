using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// The fortrex of a combat intro: once it is in the scene it rolls in, then opens its door
/// (DoorStartOpen after m_ArrivalDuration, DoorOpened m_DoorOpenDuration later). Knights come out
/// at m_SpawnPoint and walk over m_MoveToBridgePoint.
/// </summary>
public class CombatIntroFortrex : MonoBehaviour
{
    public Transform m_SpawnPoint;
    public Transform m_MoveToBridgePoint;
    public Transform m_CamTarget;
    public float m_ArrivalDuration = 2f;
    public float m_DoorOpenDuration = 1f;

    public event Action DoorStartOpen;
    public event Action DoorOpened;

    private IEnumerator Start()
    {
        yield return new WaitForSeconds(m_ArrivalDuration);
        if (DoorStartOpen != null)
        {
            DoorStartOpen();
        }
        yield return new WaitForSeconds(m_DoorOpenDuration);
        if (DoorOpened != null)
        {
            DoorOpened();
        }
    }
}
