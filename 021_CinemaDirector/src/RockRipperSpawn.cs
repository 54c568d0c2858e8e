/*
 * Shows the gear FX under the caster. OnFadeOut waits aDelay, shows the white-out gear, and one
 * second later hides the normal gear. OnExitPool restores both, so a reused instance starts with
 * the normal gear visible.
 */
using UnityEngine;
using System.Collections;
using BelmeZa;

public class RockRipperSpawn : UnityBehaviour, IPoolableObject
{
	public GameObject 		m_GearWhiteOut;
	public GameObject 		m_Gear;

	public RockRipperSpawn()
	{

	}

	public IEnumerator OnFadeOut(float aDelay)
	{
		yield return new WaitForSeconds(aDelay);
		m_GearWhiteOut.SetActive(true);

		yield return new WaitForSeconds(1f);
		m_Gear.SetActive(false);
	}

	public virtual void OnEnterPool()
	{
		StopAllCoroutines();
	}

	public virtual void OnExitPool()
	{
		m_Gear.SetActive(true);
		m_GearWhiteOut.SetActive(false);
	}
}
