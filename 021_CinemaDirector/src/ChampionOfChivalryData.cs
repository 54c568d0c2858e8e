using UnityEngine;
using BelmeZa;

public class ChampionOfChivalryData : PowerData
{
}
