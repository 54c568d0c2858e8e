/*
 * Holds one enemy stat row, with three fixed stats plus a named list of custom stats. The string
 * indexer serves "Damage", "HP" and "Defense" from fields and searches the custom list for any
 * other name.
 */
using UnityEngine;

[System.Serializable]
public class EnemyProgression
{
	public float Damage;
	public float HP;
	public float Defense;

	public EnemyCustomStat[] CustomStatList;

	public EnemyProgression(int aCustomStatCount)
	{
		CustomStatList = new EnemyCustomStat[aCustomStatCount];
	}

	public float this[string aStatName]
	{
		get 
		{ 
			switch(aStatName)
			{
				case "Damage":
					return Damage;
				case "HP":
					return HP;
				case "Defense":
					return Defense;

				default:
					return GetCustomStatValueByName(aStatName);
			}
		}
	}

	/// <summary>
	/// Returns the first non-null entry whose name matches exactly; null entries are skipped, and
	/// an unknown name yields 0 rather than an error.
	/// </summary>
	float GetCustomStatValueByName(string aStatName)
	{
		EnemyCustomStat wantedStat = null;

		foreach(EnemyCustomStat custom in CustomStatList)
		{
			if(custom != null && custom.Name == aStatName)
			{
				wantedStat = custom;
				break;
			}
		}

		return wantedStat != null ? wantedStat.Value : 0f;
	}
}

[System.Serializable]
public class EnemyCustomStat
{
	public string 	Name;
	public float	Value;

	public EnemyCustomStat(string aName, float aValue)
	{
		Name = aName;
		Value = aValue;
	}
}
