/*
 * Holds the anchor that the bloblin's body flame is attached to.
 */
using UnityEngine;

using BelmeZa.CommonInterface;

using BelmeZa;
public class LavaBloblinVisualReference : EnemyVisualReference
{
    public Transform m_SelfFlameTransform;
}
