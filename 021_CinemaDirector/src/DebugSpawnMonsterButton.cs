/*
 * Spawns the configured enemy through the linked spawner when the shortcut key is pressed or
 * OnClickSpawn is called.
 */
using UnityEngine;

public class DebugSpawnMonsterButton : MonoBehaviour
{
	public KeyCode m_KeyboardShortCut;
	public DebugSpawnMonster m_MonsterSpawner;
	public EEnemy m_Enemy;
	
	void Start () 
	{
	}
	
	void Update () 
	{
	    if(Input.GetKeyDown(m_KeyboardShortCut))
	    {
	        OnClickSpawn();
	    }
	}

	public void OnClickSpawn()
	{
		m_MonsterSpawner.SpawnMonster(m_Enemy);
	}
}
