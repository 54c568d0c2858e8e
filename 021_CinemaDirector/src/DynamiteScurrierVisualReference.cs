/*
 * Scene references: the hand the throw spawns from and the held dynamite prop.
 */
using UnityEngine;

public class DynamiteScurrierVisualReference : EnemyVisualReference
{
    public Transform RightHand;
    public GameObject Dynamite;

    public DynamiteScurrierVisualReference()
    {
    }
}
