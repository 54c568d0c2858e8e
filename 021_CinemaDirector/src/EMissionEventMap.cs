using UnityEngine;
using BelmeZa;

public class EMissionEventMap : EnumMapper<EMissionEvent, RData>
{
}
