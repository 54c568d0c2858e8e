/*
 * Spawns healing chicken FX around the caster one at a time. UnleashPower resets the list and
 * counter and starts SpawnChicken. For each chicken it picks a random point in a distance band
 * that widens with each chicken, clamps it into the arena at a fixed height, plays the FX and
 * initialises its Poulet script. It then waits ChickenSpawnFrequency before the next.
 * ManagePowerDone stops spawning and, only on cancel, returns spawned chickens to the pool.
 */
using System.Collections;
using System.Collections.Generic;
using BelmeZa;
using UnityEngine;

public class MajesticBenevolencePower : Power
{
	private MajesticBenevolenceData mTypedPowerData;

	private List<PlayingFX> m_Chickens;
	/// <summary>
	/// Index of the chicken being spawned; it also selects that chicken's distance band.
	/// </summary>
	private int m_Element;

	public override void Cast()
	{
		mTypedPowerData = mPowerData.SpecificData as MajesticBenevolenceData;

		mCaster.CastPower(mPowerData.PowerID, UnleashPower);
	}

	public override void UnleashPower()
	{
		base.UnleashPower();

		m_Chickens = new List<PlayingFX>();
		m_Element = 0;

		StopCoroutine(SpawnChicken());

		StartCoroutine(SpawnChicken());
	}

	protected override void ManagePowerDone(bool a_IsPowerCanceled)
	{
		
		StopAllCoroutines();

		// On a normal end, chickens are left to expire with their own FX lifetime; only a cancel
		// pools them early.
		if (a_IsPowerCanceled && m_Chickens != null && m_Chickens.Count > 0)
		{
			for (int i = 0; i < m_Chickens.Count; i++)
			{
				PlayingFX currentFx = m_Chickens[i];
				if(currentFx != null)
					currentFx.AddToPool();
			}
			m_Chickens.Clear();
			m_Chickens = null;
		}
	}

	private IEnumerator SpawnChicken()
	{
		// The count rounds up, so an effect value of 4.2 yields 5 chickens.
		int elementMaxCount = Mathf.CeilToInt(GetEffect(mTypedPowerData.ChickenCount));
		float elementAnimationDuration = PowerUtil.GetDuration(mTypedPowerData.m_ElementDuration, mPowerData.PowerColor);
		float elementDuration = elementAnimationDuration;

		while (m_Element < elementMaxCount)
		{
			float elementDistance;
			// With the default bands {5, 10, 15}: chicken 0 uses 0–5, chicken 1 uses 5–10, chicken
			// 2 uses 10–15, and every later chicken stays in 10–15. The else branch needs at least
			// two entries.
			if (m_Element < mTypedPowerData.m_ElementDistanceList.Length)
			{
				elementDistance = m_Element == 0 ? Random.Range(0, mTypedPowerData.m_ElementDistanceList[m_Element])
					: Random.Range(mTypedPowerData.m_ElementDistanceList[m_Element - 1], mTypedPowerData.m_ElementDistanceList[m_Element]);
			}
			else
			{
				elementDistance = Random.Range(mTypedPowerData.m_ElementDistanceList[mTypedPowerData.m_ElementDistanceList.Length - 2],
					mTypedPowerData.m_ElementDistanceList[mTypedPowerData.m_ElementDistanceList.Length - 1]);
			}

			// insideUnitSphere has length at most 1, so the band value caps the distance rather
			// than fixing an exact ring.
			Vector3 spawnPosition = mCaster.transform.position + Random.insideUnitSphere * elementDistance;
			spawnPosition = MonoSingleton<CombatManager>.Instance.GetClosestPositionInArenaForObject(null, spawnPosition, 2.0f);
			// Height is overwritten after clamping, which discards the sphere's vertical
			// component.
			spawnPosition.y = mTypedPowerData.m_ElementStartingY;

			// The FX lives for the raw element duration plus the fade wait, while Poulet later
			// receives the colour-adjusted duration.
			PlayingFX element = MonoSingleton<FXManager>.Instance.PlayFX(EFX.POULET, spawnPosition, new Vector3(), mTypedPowerData.m_ElementDuration + mTypedPowerData.m_WaitingTimeFadeParticules, "Power", mTypedPowerData.m_ElementDuration, false);
			m_Chickens.Add(element);

			Poulet elementScript = element.gameObject.GetComponent<Poulet>();

			// Holds Init until the point tests inside the arena, re-clamping with the chicken's
			// collider each frame.
			while(!MonoSingleton<CombatManager>.Instance.IsPositionInsideArena(spawnPosition))
			{
				spawnPosition = MonoSingleton<CombatManager>.Instance.GetClosestPositionInArenaForObject(element.GetComponent<Collider>(), spawnPosition, 0);
				yield return 0;
			}

			elementScript.Init(mTypedPowerData.ChickenHealValue, "Power", new Vector3(), false, false, elementDuration);

			MonoSingleton<GameAudioManager>.Instance.Play3DSound("MajesticBenevolence_Chicken_SFX", transform.position, 0, 500);

			float time = 0f;
			while (time < mTypedPowerData.ChickenSpawnFrequency)
			{
				time += Time.deltaTime;
				yield return 0;
			}
			m_Element++;
		}
	}
}
