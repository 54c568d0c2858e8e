/*
 * Serializable holder for an array of 2D anchor positions.
 */
using System;
using UnityEngine;

[Serializable]
public class AnchorList
{
    public Vector2[] Anchors;
}
