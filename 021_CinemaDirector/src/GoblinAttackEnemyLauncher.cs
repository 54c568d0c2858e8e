using UnityEngine;

/// <summary>
/// handles the enemy logic for goblinattackLauncher.
/// </summary>
public class GoblinAttackEnemyLauncher : MonoBehaviour
{
	private EnemyController m_EnemyController;
    
	/// <summary>
	/// The controller is switched off so this object does not act as a live enemy.
	/// </summary>
	void Start()
    {
        // get the enemy controller
		m_EnemyController = GetComponent<EnemyController>();
			
		if(m_EnemyController != null)
		{
			// disable enemy controller
			m_EnemyController.enabled = false;
		}
    }
	
	void Update()
    {}
}
