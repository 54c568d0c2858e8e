using UnityEngine;
using BelmeZa;

public class BeamJumpData : PowerData
{
}
