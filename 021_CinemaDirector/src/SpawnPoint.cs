/*
 * Spawns one enemy near this point. Its position is a random horizontal offset within 2 units, at
 * a height taken from the player spawn point, then clamped into the arena. Elite stats are copied
 * from the spawn data, and a stone armor effect is added when requested.
 */
using UnityEngine;
using BelmeZa;

public class SpawnPoint : MonoBehaviour
{


	public void SpawnEnemy(EnemySpawnData aEnemySpawnData)
	{
		Vector3 spawnRandOffset = transform.position;
		Vector2 randomOffsetVector = UnityEngine.Random.insideUnitCircle * 2f;

		spawnRandOffset.x += randomOffsetVector.x;
		spawnRandOffset.z += randomOffsetVector.y;

		// The height is 0.1 above the player spawn point, not this object's height.
		spawnRandOffset.y = MonoSingleton<CombatManager>.Instance.GetPlayerSpawnPoint().y + 0.1f;

		EnemyController newEnemy = MonoSingleton<EnemySpawnManager>.Instance.CreateEnemy(aEnemySpawnData.Enemy, spawnRandOffset, MonoSingleton<CombatManager>.Instance.GetControlledKnight().transform, EPowerColor.NONE, true, true,false,false);

		newEnemy.transform.position = MonoSingleton<CombatManager>.Instance.GetClosestPositionInArenaForObject( newEnemy.Collider, spawnRandOffset, 0 );

		newEnemy.EliteHealthBonusPercent = aEnemySpawnData.EliteHealthBonusPercent;
		newEnemy.EliteAttackBonusPercent = aEnemySpawnData.EliteAttackBonusPercent;
		newEnemy.EliteSizeBonusPercent = aEnemySpawnData.EliteSizeBonusPercent;
		// Negative damage reduction multipliers are clamped to 0.
		newEnemy.m_EliteDamageReductionPercentMultiplier = Mathf.Max(0f, aEnemySpawnData.m_EliteDamageReductionPercentMultiplier);
		newEnemy.IsElite = aEnemySpawnData.IsElite;

		if (aEnemySpawnData.m_StoneArmor || aEnemySpawnData.m_RegeneratingArmor)
		{
			// Both armor flags use StoneArmorEffect and differ only in m_IsRegenerating; Init runs
			// only if AddStatusEffect returned an effect.
			var armor = newEnemy.AddStatusEffect<StoneArmorEffect>(EPowerColor.NONE, true);
			if (armor != null)
			{
				StoneArmorEffectData newData = new StoneArmorEffectData();
				newData.m_Color = Color.gray;
				newData.m_Duration = -1;
				newData.m_StatusClass = typeof(StoneArmorEffect);
				newData.m_IsRegenerating = aEnemySpawnData.m_RegeneratingArmor;

				armor.Init(newData);
			}
		}

	}
}
