/*
 * Visual reference type for the squirebot; it adds no members.
 */
using UnityEngine;
using BelmeZa;

public class UnluckySquirebotVisualReference : EnemyVisualReference
{


}
