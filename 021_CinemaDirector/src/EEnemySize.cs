using UnityEngine;

/// <summary>
/// Sizes rise with value (NORMAL 0, MEDIUM 1, BIG 2), and a zero default reads as NORMAL.
/// </summary>
public enum EEnemySize {

	
	NORMAL = 0,
	MEDIUM,			//for grimroc
	BIG
}
