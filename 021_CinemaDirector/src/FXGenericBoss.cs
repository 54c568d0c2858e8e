/*
 * Replaces the boss particle renderer's material with an entry from m_Materials, chosen by boss
 * enemy type.
 */
using UnityEngine;
using System.Collections.Generic;
using BelmeZa;

public class FXGenericBoss : MonoBehaviour {

	public List<Material> m_Materials = new List<Material>(); // danug bosses VFX custom materials

	// boss
	public ParticleSystemRenderer m_BossPartSystem;

	/*************************************************************/

	public void SetBoss(EEnemy aBoss)
	{
		// Enemies without a case keep index 0, the same material as JESTRO. m_Materials needs at
		// least 13 entries for GENERAL_MAGMAR_VEHICLE's index 12.
		int aIndex = 0;
		switch (aBoss)
		{
		case EEnemy.JESTRO:
			aIndex = 0;
			break;
		case EEnemy.GENERAL_MAGMAR:
			aIndex = 11;
			break;
		case EEnemy.GENERAL_MAGMAR_VEHICLE:
			aIndex = 12;
			break;
		case EEnemy.LAVALAND_BEASTMASTER:
			aIndex = 2;
			break;
		case EEnemy.LAVALAND_FLAMA:
			aIndex = 4;
			break;
		case EEnemy.LAVALAND_WHIPARELLA:
			aIndex = 6;
			break;
		case EEnemy.LAVALAND_MOLDRON:
			aIndex = 7;
			break;
		case EEnemy.LAVALAND_LAVARIA:
			aIndex = 10;
			break;
		}

		m_BossPartSystem.material = m_Materials [aIndex];

	}

}
