/*
 * Runs the pooled ground object of the snake den power. Spawn places it, arms its EffectZone with
 * two statuses built from SnakeDenData, and starts a coroutine that dissolves a renderer in, then
 * scales and shows the puddle, then dissolves the renderer back out. Spawn also subscribes
 * OnPowerDone to both the duration-done and canceled events of PowerActivationManager. The first
 * matching event removes both subscriptions and disables the zone. Disappear stops the coroutine
 * and the puddle's particle emitters, and leaving the pool hides the puddle so the next Spawn
 * starts hidden.
 */
using UnityEngine;
using System.Collections;
using BelmeZa;

public class OuroborosPuddle : MonoBehaviour, BelmeZa.IPoolableObject
{
	public GameObject m_ToMove;
	public GameObject m_ToDissolve;
	public GameObject m_Puddle;

	SnakeDenData m_PowerData;
	public EffectZone m_EffectZone;

	public void Spawn(Vector3 aSpawnPosition, Vector3 aSpawnFrom, KnightController aCaster)
	{
		m_EffectZone.enabled = true;
		// Both events go to the same handler, and whichever fires first for this power removes
		// both subscriptions.
		PowerActivationManager.Instance.PowerDurationDone += OnPowerDone;
		PowerActivationManager.Instance.PowerCanceled += OnPowerDone;

		transform.position = aSpawnFrom;
		m_ToMove.transform.position = aSpawnPosition;

		// Stopping by name first restarts the dissolve from progress 0 when the pooled object is
		// reused while an earlier run is still going.
		StopCoroutine("DissolveAndSpawn");
		StartCoroutine("DissolveAndSpawn");

		// m_PowerData is set after the coroutine starts. This works because the coroutine first
		// yields inside its loop (progress starts at 0, below 1) and only reads m_Radius on a
		// later frame.
		m_PowerData = PowerUtil.GetPowerData(EPower.SNAKE_DEN).SpecificData as SnakeDenData;

		// The poison status ticks at m_PoisonFrequency with its own base damage and attack-power
		// percent, separate from the snake strike built below.
		var poisonEffectData = new PoisonStatusData
		{
			HitFrequency = m_PowerData.m_PoisonFrequency,
			m_PowerColor = m_PowerData.GenericData.PowerColor,
			m_Duration = -1,
			m_StatusClass = typeof(PoisonEffect),
			m_Caster = aCaster,
			m_HitData = new HitData(m_PowerData.m_PoisonBaseDamage, aCaster, m_PowerData.GenericData.m_PowerElement)
			{
				AttackPowerPercent = m_PowerData.m_PoisonAttackPowerPercent,
				PowerColor = m_PowerData.GenericData.PowerColor
			}
		};
		m_EffectZone.AddStatus(poisonEffectData);

		var snakeEffectData = new SnakeDenSpawnStatusData
		{
			m_FX_Impact = m_PowerData.m_FX_Impact,
			m_Duration = -1,
			m_StatusClass = typeof(SnakeDenSpawnEffect),
			m_Caster = aCaster,
			m_PowerColor = m_PowerData.GenericData.PowerColor,
			m_Hitdata = new HitData(m_PowerData.m_FlatBaseDamage, aCaster, m_PowerData.GenericData.m_PowerElement)
			{
				AttackPowerPercent = m_PowerData.m_AttackPowerPercent,
				PowerColor = m_PowerData.GenericData.PowerColor
			}
		};
		m_EffectZone.AddStatus(snakeEffectData);
	}

	void OnPowerDone(EPower aPower)
	{
		// Events for other powers are ignored, so the subscriptions stay until this power itself
		// ends or is canceled.
		if (aPower == m_PowerData.GenericData.PowerID)
		{
			PowerActivationManager.Instance.PowerDurationDone -= OnPowerDone;
			PowerActivationManager.Instance.PowerCanceled -= OnPowerDone;
			m_EffectZone.enabled = false;
		}
	}

	IEnumerator DissolveAndSpawn()
	{
		float progress = 0;

		// Progress rises by frame time, so the fade-in takes about one second; at 60 fps that is
		// roughly 60 frames from 0 to just past 1.
		while (progress < 1f)
		{
			m_ToDissolve.GetComponent<Renderer>().material.SetFloat("_Dissolve", progress);
			progress += Time.deltaTime;
			yield return null;
		}

		Vector3 tmpLocalScale = m_Puddle.transform.localScale;
		// The scale is uniform and equal to the configured radius, whatever the prefab's original
		// scale; the default m_Radius of 2 gives (2,2,2).
		tmpLocalScale.x = tmpLocalScale.y = tmpLocalScale.z = m_PowerData.m_Radius;
		m_Puddle.transform.localScale = tmpLocalScale;

		m_Puddle.SetActive(true);

		yield return new WaitForSeconds(0.25f);

		// The fade-out starts from the value just past 1 left by the first loop and steps down, so
		// after the 0.25 s pause it also takes about one second.
		while (progress > 0f)
		{
			m_ToDissolve.GetComponent<Renderer>().material.SetFloat("_Dissolve", progress);
			progress -= Time.deltaTime;
			yield return null;
		}
	}

	public void OnEnterPool()
	{
	}

	public void OnExitPool()
	{
		// The puddle is hidden on reuse, so it only shows again once DissolveAndSpawn reaches its
		// scale step.
		m_Puddle.SetActive(false);
	}

	public void Disappear()
	{
		StopAllCoroutines();

		BelmeZa.MonoSingleton<FXManager>.Instance.StopParticleEmitters(m_Puddle, false);
	}
}
