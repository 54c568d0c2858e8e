using UnityEngine;
using BelmeZa;

/// <summary>
/// A defender variant. Guardians created by a power are registered on the ally side, and the others
/// as enemies. Its piercing strike attaches a tinted effect to the spear.
/// </summary>
public class PebblerGuardian : ScurrierDefender
{
	protected override void OnExitSpawning()
	{
		if (m_isCreatedByPower)
		{
			MonoSingleton<CombatManager>.Instance.RegisterEnemyAsAlly(this, true, false);
		}
		else
		{
			MonoSingleton<CombatManager>.Instance.RegisterEnemy(this);
		}
	}
	
	protected override void OnPiercingStrike()
	{
		m_IsStriking = true;
		MonoSingleton<AudioManager>.Instance.PlaySound(GetEnemyData().Name + "_Attack_SFX", transform);
		
		PlayingFX fx = MonoSingleton<FXManager>.Instance.PlayFX(m_Data.m_PiercingStrikeRelease, m_VisualReference.m_Spear.transform.position,
		new Vector3(0f, 0f, 1f), 3f,
		GameConstants.COMBAT_SFX_POOL, -1.0f, false );
		
		// Parenting the effect and then zeroing its local position and rotation pins it to the
		// spear and makes it follow the spear.
		fx.transform.parent = m_VisualReference.m_Spear.transform;
		fx.transform.localPosition = Vector3.zero;
		fx.transform.localRotation = Quaternion.identity;
		fx.SetFxColor((m_Data as PebblerGuardianData).m_HitFXColors);
	}
}
