/*
 * Tags a scene object with the zone and icon type that WorldMinimapPopup collects.
 */
using UnityEngine;

public class MinimapIcon : MonoBehaviour
{
    public EZone m_Zone;
    public EMinimapIconType m_IconType;
}
