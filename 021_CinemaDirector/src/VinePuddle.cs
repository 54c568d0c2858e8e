/*
 * Grows a ring of vines around a point, and while they stand, an effect zone applies
 * ForceOfNatureStatusEffect to targets inside it. Spawn places the puddle, sizes the zone collider
 * and starts a timeline. The timeline waits the pre-root time, adds the status to the zone,
 * enables the collision sampler and grows the roots. It then waits the spawn plus root time,
 * disables the sampler and sends the roots to their end animation. ResetVineData stops the
 * timeline, pools the vine FX and resets their hubs; it runs on cancel and on entering the pool.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using BelmeZa;

public class VinePuddle : MonoBehaviour, IPoolableObject
{
	#region Variables

	private VineAttackData m_PowerData;

	private List<PlayingFX> m_ListFXs;
	private List<VineHub> m_ListVines;

	private EffectZone m_EffectZone;
	private SphereCollider m_ZoneCollider;

    #endregion

    #region Behaviours

    private void Awake()
	{
		m_EffectZone = GetComponent<EffectZone> ();
		m_ZoneCollider = m_EffectZone.m_CollisionSampler.GetComponent<SphereCollider>();
	}

	public void Spawn(Vector3 aSpawnPosition, ForceOfNatureData aData)
	{
		// Copies the power settings into a VineAttackData and adds the root sound name.
		VineAttackData lVineData = new VineAttackData {
			GenericData = aData.GenericData,
			m_AttackPowerPercent = aData.m_AttackPowerPercent,
			m_Caster = aData.m_Caster,
			m_FlatBaseDamage = aData.m_FlatBaseDamage,
			m_FX_Impact = aData.m_FX_Impact,
			m_FX_Vines = aData.m_FX_Vines,
			m_HitFrequency = aData.m_HitFrequency,
			m_PreRootDuration = aData.m_PreRootDuration,
			m_RecessRootDuration = aData.m_RecessRootDuration,
			m_RootAmount = aData.m_RootAmount,
			m_RootColliderRadius = aData.m_RootColliderRadius,
			m_RootDuration = aData.m_RootDuration,
			m_RootSpawningDistance = aData.m_RootSpawningDistance,
			m_RootStartAngle = aData.m_RootStartAngle,
			m_SpawnRootDuration = aData.m_SpawnRootDuration,
			m_RootSfx = "Power_ForceOfNature_Root"
		};
		Spawn (aSpawnPosition, lVineData);
	}

	public void Spawn(Vector3 aSpawnPosition, VineAttackData aData)
	{
		transform.position = aSpawnPosition;
		m_PowerData = aData;

		m_ZoneCollider.radius = m_PowerData.m_RootColliderRadius;

		StartCoroutine (SpawnRootsAfterDelay ());
	}

	private IEnumerator SpawnRootsAfterDelay()
	{
		// All targets share this status data and its hit data, which carries the power's element,
		// colour and ID.
		ForceOfNatureStatusEffectData lData = new ForceOfNatureStatusEffectData {
			m_HitFrequency = m_PowerData.m_HitFrequency,
			m_Duration = -1,
			m_StatusClass = typeof(ForceOfNatureStatusEffect),
			m_Caster = m_PowerData.m_Caster,
			m_PowerColor = m_PowerData.GenericData.PowerColor,
			m_FX_Impact = m_PowerData.m_FX_Impact,
			m_DamageData = new HitData (m_PowerData.m_FlatBaseDamage, null, m_PowerData.GenericData.m_PowerElement) {
				AttackPowerPercent = m_PowerData.m_AttackPowerPercent,
				PowerColor = m_PowerData.GenericData.PowerColor,
				MerlokPowerWeakness = m_PowerData.GenericData.PowerID
			}
		};

		yield return new WaitForSeconds (m_PowerData.m_PreRootDuration);
		m_EffectZone.AddStatus (lData);

		m_EffectZone.m_CollisionSampler.gameObject.SetActive(true);
		SpawnRoots ();
		// With the defaults (1.5 s pre-root, 1 s spawn, 5 s root), the zone is active from 1.5 s
		// to 7.5 s after Spawn.
		yield return new WaitForSeconds (m_PowerData.m_SpawnRootDuration + m_PowerData.m_RootDuration);
		m_EffectZone.m_CollisionSampler.gameObject.SetActive(false);
		RecedeRoots ();
		yield return new WaitForSeconds (m_PowerData.m_RecessRootDuration);
	}

	private void SpawnRoots()
	{
		// Roots are spread evenly on a circle in the XZ plane. With 6 roots the step is 60
		// degrees, and a start angle of 0 puts them at 0, 60, 120 degrees and so on, each
		// m_RootSpawningDistance from the centre.
		float lStep = Mathf.PI * 2 / m_PowerData.m_RootAmount;
		float lStartAngle = (m_PowerData.m_RootStartAngle / 360) * Mathf.PI * 2;

		if (m_ListFXs == null)
		{
			m_ListFXs = new List<PlayingFX> (m_PowerData.m_RootAmount);
		}

		if (m_ListVines == null) 
		{
			m_ListVines = new List<VineHub> (m_PowerData.m_RootAmount);
		}

		VineHub lFXObj;

		for (int i = 0; i < m_PowerData.m_RootAmount; i ++)
		{
			Vector3 lPos = new Vector3 (Mathf.Cos (lStep * i + lStartAngle), 0, Mathf.Sin (lStep * i + lStartAngle));
			lPos *= m_PowerData.m_RootSpawningDistance;
			lPos += transform.position;
			m_ListFXs.Add(MonoSingleton<FXManager>.Instance.PlayFX(m_PowerData.m_FX_Vines, lPos, Vector3.zero, -1f, "Power"));
			// Indexing by i assumes m_ListFXs starts empty, which ResetVineData ensures by
			// dropping the list.
			lFXObj = m_ListFXs [i].GetComponentInChildren<VineHub> ();
			lFXObj.SetAllVinesToState (VinePointCacheState.Start);
			// Each vine plays its start animation, then switches to idle when that animation's
			// loop ends.
			lFXObj.SetAllVinesNextState (VinePointCacheState.Idle);
			m_ListVines.Add (lFXObj);
		}
		MonoSingleton<AudioManager>.Instance.PlaySound(m_PowerData.m_RootSfx);
	}

	private void RecedeRoots()
	{
		int lCount = m_ListVines.Count;
		for (int i = 0; i < lCount; i++)
		{
			m_ListVines [i].SetAllVinesToState (VinePointCacheState.End);
		}
		MonoSingleton<AudioManager>.Instance.PlaySound("Power_ForceOfNature_Root");
	}

	public void ResetVineData()
	{
		m_EffectZone.m_CollisionSampler.gameObject.SetActive(false);
		StopAllCoroutines ();

		if (m_ListFXs != null)
		{
			for (int i = 0; i < m_ListFXs.Count; i++)
			{
				if(m_ListFXs[i] != null) {m_ListFXs [i].AddToPool ();}
			}
			m_ListFXs.Clear ();
			m_ListFXs = null;
		}

		if (m_ListVines != null)
		{
			for (int i = 0; i < m_ListVines.Count; i++)
			{
				m_ListVines [i].OnEnterPool ();
			}
			m_ListVines.Clear ();
		}
	}

    #endregion

    #region PoolCallback

    public void OnEnterPool()
    {
    	ResetVineData ();
    }
    public void OnExitPool(){}

    #endregion
}
