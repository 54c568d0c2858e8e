using UnityEngine;
using BelmeZa;

public class ChimeraOfCourtesyData : PowerData
{
}
