/*
 * Serializable plain data: two integer costs and two float bonus values.
 */
using System;
using UnityEngine;
using BelmeZa;

[Serializable]
public class ItemProgressionEntry
{
	public int BlueprintCost;
	public int CurrencyCost;
	public float FirstBonus;
	public float SecondBonus;
}
