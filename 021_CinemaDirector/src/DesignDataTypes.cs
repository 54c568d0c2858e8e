/*
 * Serializable plain holders for design-tuned values: a float range, an int range, and counts per
 * rarity tier.
 */
using UnityEngine;
using System;
using BelmeZa;

[Serializable]
public class Range
{
    public float Min;
    public float Max;
}

[Serializable]
public class RangeInt
{
    public int Min;
    public int Max;
}

[Serializable]
public class QuantityFromRarity
{
    public int Bronze;
    public int Silver;
    public int Gold;
}
