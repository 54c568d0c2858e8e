/*
 * Holds one enemy level's base stats and a list of named custom stats, with a way to copy them and
 * to look up a custom stat by name.
 */
using System;
using BelmeZa;
using OptimizedSerialization;

[Serializable]
public class EnemyLevelProgression
{
  public int Level;
  public int Damage;
  public int HP;
  public int Defense;
  public EnemyCustomStat[] CustomStatList;

  public EnemyLevelProgression(int aCustomStatCount)
  {
    CustomStatList = new EnemyCustomStat[aCustomStatCount];
  }

  public void CopyFrom(EnemyLevelProgression aToCopy)
  {
    Level = aToCopy.Level;
    Damage = aToCopy.Damage;
    HP = aToCopy.HP;
    Defense = aToCopy.Defense;
    // Array.Clone makes a new array but keeps the same stat objects, so a change to an element
    // shows in both copies.
    CustomStatList = (EnemyCustomStat[])aToCopy.CustomStatList.Clone();
  }

  public int this[string aStatName]
  {
    get { return GetCustomStatValueByName(aStatName); }
  }

  /// <summary>
  /// Returns the first stat whose name matches, cast to int; a missing name gives 0, the same as a
  /// stat worth 0.
  /// </summary>
  private int GetCustomStatValueByName(string aStatName)
  {
    EnemyCustomStat stat = null;

    foreach (EnemyCustomStat custoStat in CustomStatList)
    {
      if(custoStat.Name == aStatName)
      {
        stat = custoStat;
        break;
      }
    }

    return stat != null ? (int)stat.Value : 0;
  }
}
