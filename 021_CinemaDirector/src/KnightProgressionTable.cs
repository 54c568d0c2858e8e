/*
 * Per-level knight stats, read through the indexer by zero-based position.
 */
using UnityEngine;

public class KnightProgressionTable : ScriptableObject, ICsvImporter
{
	public KnightLevelProgression[] Table;

	public KnightLevelProgression this[int aIndex]
	{
		get { return Table[aIndex]; }
	}
}
