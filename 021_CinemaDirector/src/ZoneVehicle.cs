/*
 * Unity component holding a vehicle's type ID, renderer and texture speed; it has no logic of its
 * own.
 */
using UnityEngine;

public class ZoneVehicle : MonoBehaviour
{
    public EKnightType m_VehicleID;
    public Renderer m_Renderer;
    public float m_TextureSpeed;
}
