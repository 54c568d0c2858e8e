/*
 * Pins a fire-breath hit effect to the controlled knight's position, raised by 1.5 on Y, and
 * matches its rotation to the Lavaria caster's.
 */
using UnityEngine;
using BelmeZa;

public class LavariaFireBreathHitFX : MonoBehaviour
{
	/* ATTRIBUTES ****************************/
	private Transform m_Caster;

	/* MONOBEHAVIORS *************************/
	private void OnEnable()
	{
		// The caster is searched for only while it is still unset. If no Lavaria exists, it stays
		// null.
		if (m_Caster == null)
		{
			Lavaria lavaria = FindObjectOfType<Lavaria>();
			if (lavaria == null)
				return;
			m_Caster = lavaria.transform;
		}
	}

	/// <summary>
	/// LateUpdate runs after every Update, so the effect follows positions already moved this
	/// frame.
	/// </summary>
	private void LateUpdate()
	{
		transform.rotation = m_Caster.rotation;
		transform.position = MonoSingleton<CombatManager>.Instance.GetControlledKnight().transform.position + new Vector3(0,1.5f,0);
	}
}
