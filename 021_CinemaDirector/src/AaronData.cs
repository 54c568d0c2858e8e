using UnityEngine;
using BelmeZa;

public class AaronData : KnightData
{
}
