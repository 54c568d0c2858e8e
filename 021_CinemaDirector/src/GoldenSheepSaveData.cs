/*
 * Serializable state of the golden sheep: ready and active flags plus a spawn timer.
 */
using System;

[Serializable]
public class GoldenSheepSaveData
{
    public bool m_IsSheepReadyToSpawn;
    public bool m_IsSheepActive;
    public PersistentTimer m_SpawnTimer;
}
