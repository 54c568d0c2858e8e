/*
 * A shaman variant whose cast either fires a dark bolt at its target while attacking or lays a
 * healing field at its feet. Both effects are tinted with the data's m_HitFXColors. Either branch
 * returns the druid to IDLE.
 */
using UnityEngine;
using BelmeZa;

public class PebblerDruid : ScurrierShaman
{
	protected override void OnCast()
	{
		if (m_IsAttacking)
		{
			// Dark bolt attack an ennemy	
			MonoSingleton<AudioManager>.Instance.PlaySound("ScurrierShaman_DarkBolt", transform);

			Vector3 pos = m_Ref.m_DarkBoltTransform.position;
	        m_DarkBolt = MonoSingleton<FXManager>.Instance.PlayFX(m_Data.m_DarkBolt, pos, Vector3.zero, 0f, GameConstants.COMBAT_SFX_POOL, 0f);
			ScurrierShamanDarkBolt bolt = m_DarkBolt.GetComponent<ScurrierShamanDarkBolt>();
			bolt.Shoot(m_Target.transform.position, m_DarkProjectileDamage, this, 5.0f, m_Data, (m_Data as PebblerDruidData).m_HitFXColors);

			ChangeState(CHARACTER_STATE.IDLE);
		}
		else
		{
			// Heal an ennemy
			MonoSingleton<AudioManager>.Instance.PlaySound("ScurrierShaman_Healing", transform);

			Vector3 pos = transform.position;
			// Fixes the field's height at 0.1 no matter how high the druid stands.
			pos.y = 0.1f;
			// Healing FX is an AOE field of heal
			m_Healing = MonoSingleton<FXManager>.Instance.PlayFX(m_Data.m_HealingFX, pos, Vector3.forward, 3.0f, GameConstants.COMBAT_SFX_POOL);
			// Parenting the field to the druid makes it follow the druid as it moves.
			m_Healing.transform.parent = transform;
			m_Healing.SetFxColor((m_Data as PebblerDruidData).m_HitFXColors);

			ScurrierShamanHeal bolt = m_Healing.GetComponent<ScurrierShamanHeal>();
			if (bolt != null)
			{
				// With no healing target the druid heals itself. bolt.Init is still passed
				// m_HealingTarget, which may be null.
				CharacterController target = this;
				if (m_HealingTarget != null)
				{
					target = m_HealingTarget;
				}

				bolt.Init(pos, target.transform.position, m_HealingTarget);
				// The heal is applied only when the field carries a ScurrierShamanHeal component.
				target.Heal(0.15f, null, EPowerColor.NONE);
			}

			ChangeState(CHARACTER_STATE.IDLE);
		}
	}
}
