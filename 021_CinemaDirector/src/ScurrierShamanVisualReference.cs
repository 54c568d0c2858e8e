/*
 * Holds two Transform references on the shaman's rig, named for fire and dark bolt.
 */
using UnityEngine;

public class ScurrierShamanVisualReference : EnemyVisualReference
{
    public Transform m_FireTransform;
    public Transform m_DarkBoltTransform;
}
