using UnityEngine;
using BelmeZa;

public class BroomOfDoomData : PowerData
{
}
