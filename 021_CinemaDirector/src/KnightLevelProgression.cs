/*
 * One level's knight stats: level, attack, defense, HP, critical chance and speed.
 */
using System;
using UnityEngine;

[Serializable]
public class KnightLevelProgression
{
	public int Level;
	public int Attack;
	public int Defense;
	public int HP;
	public float CriticalChance;
	public float Speed;

    /// <summary>
    /// Copies all six values into this existing instance, so references to it see the new stats.
    /// </summary>
    public void CopyFrom(KnightLevelProgression aToCopy)
    {
        Level = aToCopy.Level;
        Attack = aToCopy.Attack;
        Defense = aToCopy.Defense;
        HP = aToCopy.HP;
        CriticalChance = aToCopy.CriticalChance;
        Speed = aToCopy.Speed;
    }
}
