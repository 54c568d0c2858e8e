/*
 * Adds no members; it gives StormbringerBouldron its own visual reference type.
 */
using BelmeZa;
using UnityEngine;

public class StormbringerBouldronVisualReference : FirestarterBloblinVisualReference
{
}
