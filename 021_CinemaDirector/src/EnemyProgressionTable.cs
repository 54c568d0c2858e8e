/*
 * Enemy progression rows, read either by raw position or by casting a mission difficulty to its
 * int value.
 */
using UnityEngine;

public class EnemyProgressionTable : ScriptableObject
{
	public EnemyProgression[] Table;

	public EnemyProgression this[int aIndex]
	{
		get { return Table[aIndex]; }
	}

	public EnemyProgression this[EMissionDifficulty aDifficulty]
	{
		get { return Table[(int)aDifficulty]; }
	}
}
