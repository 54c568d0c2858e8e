using UnityEngine;
using BelmeZa;

/// <summary>
/// A spearmaster variant. It throws a tinted sticky spear at its target, hides the spear it holds
/// until ReloadSpear runs, and its piercing strike attaches a tinted effect to the spear.
/// </summary>
public class PebblerLancer : ScurrierSpearmaster
{
    protected override void OnSpearThrown()
    {
		// Visual Launch (fly)
		m_ThrownSpear = MonoSingleton<FXManager>.Instance.PlayFX(m_Data.m_Spear, m_VisualReference.m_Spear.transform.position, transform.forward, 0.0f, GameConstants.COMBAT_SFX_POOL);
		// Overrides the PlayFX direction with the enemy's visual facing.
		m_ThrownSpear.transform.forward = VisualTransform.forward;
		StickyProjectile stickycomponent = m_ThrownSpear.GetComponent<StickyProjectile>();
		stickycomponent.Shoot(m_Target.transform.position, m_SpearHitData, m_Data.m_SpearImpact, (m_Data as PebblerLancerData).m_HitFXColors);
        m_VisualReference.m_Spear.SetActive(false);

        // ReloadSpear is started by name, so it can also be stopped by name.
        StartCoroutine("ReloadSpear");
		MonoSingleton<AudioManager>.Instance.PlaySound(GetEnemyData().Name + "_Attack_SFX", transform);
    }
	
	protected override void OnPiercingStrike()
	{
		m_IsStriking = true;
		
		// Goes through PlayEnemyFX with only the basic arguments, where the guardian calls
		// FXManager directly.
		PlayingFX fx = PlayEnemyFX(m_Data.m_PiercingStrikeRelease, m_VisualReference.m_Spear.transform.position, new Vector3(0f, 0f, 1f), 3.0f);
		fx.transform.parent = m_VisualReference.m_Spear.transform;
		fx.transform.localPosition = Vector3.zero;
		fx.transform.localRotation = Quaternion.identity;
		fx.SetFxColor((m_Data as PebblerLancerData).m_HitFXColors);

		MonoSingleton<AudioManager>.Instance.PlaySound(GetEnemyData().Name + "_SpecialAttack_SFX", transform);
	}
}
