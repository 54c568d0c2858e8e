/*
 * Serializable reward entry pairing a name, a chance from 0 to 1 and a memory-bit range.
 */
using System;
using BelmeZa;
using UnityEngine;

[Serializable]
public class EndMissionReward
{
  #region FIELDS

  public string name;

  [Range(0f, 1f)]
  public float ChanceRate;

  public RangeInt MemoryBitReward;

  #endregion
}
