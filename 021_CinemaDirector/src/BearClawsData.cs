using UnityEngine;
using BelmeZa;

public class BearClawsData : PowerData
{
}
