/*
 * Turns an enemy into a temporary ally of the knight. Init reads both from the data, optionally
 * moves the enemy onto the knight's layer and picks a target for it. EffectDone reverses those
 * steps and points the enemy back at the knight.
 */
using UnityEngine;

public class AllyEffect : CrowdControlEffect
{
	public event System.Action<CharacterController> SetTargetFor;
	private EnemyController m_EnemyAlly;
	private CharacterController m_Knight;
	private AllyEffectData m_Data;
	private int m_AllyLayer;

	public override void Init(StatusEffectData aStatusData)
	{
		m_Data = aStatusData as AllyEffectData;
		m_EnemyAlly = m_Data.m_Enemy;
		m_Knight = m_Data.m_Knight;

		if (m_Data.m_WantLayerSwitch)
		{
			m_AllyLayer = m_EnemyAlly.gameObject.layer;
			m_EnemyAlly.gameObject.layer = m_Knight.gameObject.layer;
			m_EnemyAlly.m_isCreatedByPower = true;
		}

		// If the ally dies while the effect runs, this handler resets its target to the knight and
		// detaches itself.
		m_EnemyAlly.DeathReached += this.OnDeathReached;
		// SetTargetFor handlers must be attached before Init to choose the target; without them,
		// the ally targets the closest enemy that GetAllyEnemies returns.
		if (SetTargetFor != null)
		{
			SetTargetFor(m_EnemyAlly);
		}
		else
		{
			m_EnemyAlly.SetTarget(CombatEnemyUtil.GetClosestEnemy(m_EnemyAlly.transform.position, CombatEnemyUtil.GetAllyEnemies(), true));
		}
	}

	private void OnDeathReached(CharacterController aEnemy)
	{
		aEnemy.DeathReached -= this.OnDeathReached;
		aEnemy.GetEnemyController().SetTarget(m_Knight);
	}

	protected override void EffectDone()
	{
		if (m_EnemyAlly != null)
		{
			m_EnemyAlly.SetTarget(m_Knight);

			if (m_Data.m_WantLayerSwitch)
			{
				m_EnemyAlly.gameObject.layer = m_AllyLayer;
			}

			m_EnemyAlly.DeathReached -= this.OnDeathReached;
			m_EnemyAlly.m_isCreatedByPower = false;
		}
        base.EffectDone();
	}
}
