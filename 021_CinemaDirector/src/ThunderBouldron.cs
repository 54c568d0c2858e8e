/*
 * Volcano bloblin variant that, when spawning ends, registers as an ally if a power created it and
 * as an enemy otherwise. It then plays the electric aura from its own data and attaches it to the
 * flame base with zero offset.
 */
using BelmeZa;

public class ThunderBouldron : VolcanoBloblin
{
	protected ThunderBouldronData m_Nex17Data;

	public override void SetupEnemy(EEnemy aEnemyToSpawn, bool aVortexSpawning)
	{
		base.SetupEnemy(aEnemyToSpawn, aVortexSpawning);
		m_Nex17Data = GetEnemyData() as ThunderBouldronData;
	}

	protected override void OnExitSpawning()
	{
		if (m_isCreatedByPower)
		{
			MonoSingleton<CombatManager>.Instance.RegisterEnemyAsAlly(this, true);
		}
		else
		{
			MonoSingleton<CombatManager>.Instance.RegisterEnemy(this);
		}
		m_Fire = PlayEnemyFX(m_Nex17Data.m_ElectricAuraFX, base.transform.position, UnityEngine.Vector3.zero, 0f, -1f, "CombatSpecific");
		if ((bool)m_Fire)
		{
			m_Fire.transform.parent = m_Visual.m_FlameBase;
			m_Fire.transform.localPosition = UnityEngine.Vector3.zero;
		}
	}
}
