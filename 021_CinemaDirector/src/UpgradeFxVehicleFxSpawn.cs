/*
 * Drives an upgrade effect on a vehicle. SpawnFx places a parented copy of an effect prefab at
 * each upgrade volume, and KillFX destroys every copy. Enabling the component swaps the renderer
 * to a fresh dissolve material carrying the original textures. Update animates the dissolve value
 * and disables the component when done, which restores the original material and destroys the
 * copy.
 */
using UnityEngine;
using System.Collections.Generic;

public class UpgradeFxVehicleFxSpawn : MonoBehaviour
{
	public GameObject m_FxDissolve;
	public GameObject m_FxGlowOrange;
	public GameObject m_FxGlowWhite;
	public float m_AnimDuration = 2f;

	public Material m_MatDissolveMaster;

	public Material m_OriginialMat;
	public List<GameObject> m_UpgradeVolumes;

	List<GameObject> m_FX = new List<GameObject>(); 

	float m_StartTime;
	Material m_MatDissolve;



	public void SpawnFx(GameObject aFxPrefab)
	{
		foreach(GameObject l_UpgradeVolume in m_UpgradeVolumes)
		{
			GameObject l_SpawnedFX = Instantiate(aFxPrefab,l_UpgradeVolume.transform.position,l_UpgradeVolume.transform.rotation) as GameObject;

			l_SpawnedFX.transform.parent = l_UpgradeVolume.transform;
			l_SpawnedFX.transform.localScale = Vector3.one;
			
			l_SpawnedFX.SetActive(true);

			m_FX.Add(l_SpawnedFX);

		}

	}

	public void KillFX()
	{
		foreach(GameObject l_GameObject in m_FX)
		{
			Destroy(l_GameObject);
		}

		m_FX.Clear();
	}

	public void PlayFXGlowOrange()
	{
		KillFX();
		SpawnFx(m_FxGlowOrange);
	}

	public void PlayFXGlowWhite()
	{
		KillFX();
		SpawnFx(m_FxGlowWhite);
	}

	public void PlayFXDissolve()
	{
		KillFX();
		SpawnFx(m_FxDissolve);
		// OnEnable runs only when the component goes from disabled to enabled, so calling this
		// mid-animation does not restart the timer.
		enabled = true;
	}

	void OnDestroy()
	{
		KillFX();
	}

	void OnEnable()
	{
		m_StartTime = Time.time;
		m_MatDissolve = Material.Instantiate(m_MatDissolveMaster);
		m_MatDissolve.SetTexture("_MainTex",m_OriginialMat.GetTexture("_MainTex"));
		m_MatDissolve.SetTexture("_MatCap",m_OriginialMat.GetTexture("_MatCap"));
		GetComponent<Renderer>().sharedMaterial = m_MatDissolve;

	}


	void OnDisable()
	{
		GetComponent<Renderer>().sharedMaterial = m_OriginialMat;
		Destroy(m_MatDissolve);
	}

	void Update()
	{
		float l_AnimPercentage = (Time.time - m_StartTime)/m_AnimDuration;

		if(l_AnimPercentage >= 1f)
		{
			enabled = false;
		}

		// The dissolve value runs from 1.5 down to -0.5; with a 2-second duration, 1 second in
		// gives 0.5, and Lerp clamps so the last frame writes -0.5.
		float l_Disolve = Mathf.Lerp(1.5f,-0.5f ,l_AnimPercentage);
		m_MatDissolve.SetFloat("_Dissolve",l_Disolve);


	}
}
