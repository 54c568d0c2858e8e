using UnityEngine;
using BelmeZa;

[System.Serializable]
public class CommonRandomBattleData
{
}
