/*
 * Stomper mage data, the same fields as lava sorcerer data.
 */
using UnityEngine;
using BelmeZa;

public class StomperMageData : LavaSorcererData
{
}
