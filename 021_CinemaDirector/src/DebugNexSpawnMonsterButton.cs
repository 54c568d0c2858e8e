/*
 * Spawns the configured enemy through the assigned spawner when the shortcut key goes down, or
 * when OnClickSpawn is called directly.
 */
using UnityEngine;

public class DebugNexSpawnMonsterButton : MonoBehaviour {
	
	public KeyCode m_KeyboardShortCut;
	public DebugNexSpawnMonster m_MonsterSpawner;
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
