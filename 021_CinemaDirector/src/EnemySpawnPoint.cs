#if UNITY_EDITOR
#define TO_STRING
#endif // #define UNITY_EDITOR

using System;
using UnityEngine;

[Serializable]
public class EnemySpawnPoint
{
    public int SpawnPointIndex;
}
