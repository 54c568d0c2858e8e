using UnityEngine;
using BelmeZa;

public class DaringDeliveranceData : PowerData
{
}
