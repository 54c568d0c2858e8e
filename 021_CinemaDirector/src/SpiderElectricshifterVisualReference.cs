/*
 * Electric spider visuals, inheriting the fire spider's anchors without additions.
 */
using BelmeZa;
using UnityEngine;

public class SpiderElectricshifterVisualReference : SpiderFireshifterVisualReference
{
}
